// Ejemplo que hace el papel de Revit (no es Revit): un documento nuevo del stand-in, el comando del botón
// "Import Model" creado por su nombre de clase, Execute con ese documento activo, y lo que el documento contiene.
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
using System.Reflection;

namespace RevitHost
{
    internal static class Program
    {
        [STAThread]
        private static int Main()
        {
            Document doc = new Document();
            ExternalCommandData commandData = new ExternalCommandData { Application = new UIApplication { ActiveUIDocument = new UIDocument(doc) } };

            // Como Revit: la clase que nombra el botón, en Alvenex.dll
            IExternalCommand command = (IExternalCommand)Assembly.Load("Alvenex").CreateInstance("Alvenex.Commands.ImportCommand");
            string message = "";
            Result result = command.Execute(commandData, ref message, new ElementSet());
            Console.WriteLine("Result: " + result + (message.Length > 0 ? " - " + message : ""));

            foreach (Element element in new FilteredElementCollector(doc))
            {
                Curve curve = (element.Location as LocationCurve)?.Curve ?? (element as Grid)?.Curve;
                string place = element.Location is LocationPoint at ? " " + at.Point : curve == null ? "" : " " + curve.GetEndPoint(0) + "-" + curve.GetEndPoint(1);
                string host = element is Autodesk.Revit.DB.Structure.Rebar rebar ? " host=" + rebar.GetHostId() : "";
                Console.WriteLine("{0} {1} '{2}' type='{3}' level='{4}'{5}{6}{7}", element.Id, element.GetType().Name, element.Name,
                    doc.GetElement(element.GetTypeId())?.Name, doc.GetElement(element.LevelId)?.Name,
                    place, host,
                    string.Concat(element.Parameters.Select(p => " " + p.Definition.Name + "=" + p.AsValueString())));
            }
            return result == Result.Failed ? 1 : 0;
        }
    }
}
