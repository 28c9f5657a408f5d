// Stand-in de la API de Revit (RevitAPIUI.dll): no es Revit. Aplicación, comandos externos y la cinta de opciones.
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Windows.Media;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public UIApplication Application { get; set; }
    }

    public class UIApplication
    {
        public UIDocument ActiveUIDocument { get; set; }
    }

    public class UIDocument
    {
        public UIDocument(Document document) { Document = document; }
        public Document Document { get; }
    }

    // Pestañas de la cinta, cada una con sus paneles.
    public class UIControlledApplication
    {
        private readonly Dictionary<string, List<RibbonPanel>> tabs = new Dictionary<string, List<RibbonPanel>>();

        public void CreateRibbonTab(string tabName) => tabs.Add(tabName, new List<RibbonPanel>());

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName)
        {
            RibbonPanel panel = new RibbonPanel { Name = panelName };
            tabs[tabName].Add(panel);
            return panel;
        }
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> items = new List<RibbonItem>();

        public string Name { get; internal set; }

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            // Only PushButtonData is accepted here, so other item data throws
            // InvalidCastException, unlike Revit, which also adds other ribbon items such as
            // pulldown and split buttons; the new button keeps only the name and class name.
            PushButtonData data = (PushButtonData)itemData;
            RibbonItem item = new PushButton { Name = data.Name, ClassName = data.ClassName };
            items.Add(item);
            return item;
        }
    }

    public abstract class RibbonItemData
    {
        public string Name { get; protected set; }
        public string ToolTip { get; set; }
    }

    public class PushButtonData : RibbonItemData
    {
        public PushButtonData(string name, string text, string assemblyName, string className)
        {
            Name = name;
            Text = text;
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string Text { get; set; }
        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
    }

    public class RibbonItem
    {
        public string Name { get; internal set; }
    }

    public class PushButton : RibbonItem
    {
        public string ClassName { get; internal set; }
    }
}
