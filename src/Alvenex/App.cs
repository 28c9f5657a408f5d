using Autodesk.Revit.UI;
using System.Drawing; // Para la imagen del icono
using System.Reflection; // Para obtener la ruta de la aplicación
using System.Windows.Media.Imaging; // Para imágenes en formato BitmapImage

namespace Alvenex
{
    /// <summary>
    /// IExternalApplication es una interfaz proporcionada por la API de Revit
    /// que permite inicializar y cerrar la aplicación.
    /// </summary>
    public class App : IExternalApplication
    {
        /// <summary>
        /// Este método se ejecuta al inicio de Revit y permite crear pestañas, paneles y botones en la interfaz.
        /// </summary>
        /// <param name="application">Representa la sesión actual de Revit.</param>
        /// <returns>Devuelve un resultado que indica si la inicialización fue exitosa.</returns>
        public Result OnStartup(UIControlledApplication application)
        {
            // Nombre de la pestaña que se agregará en la cinta de opciones de Revit.
            string tabName = "Alvenex";

            // Crear una nueva pestaña en la cinta de opciones.
            application.CreateRibbonTab(tabName);

            // Nombre del panel donde se agregará el botón.
            string panelName = "Conversion Tools";

            // Crear un panel dentro de la pestaña.
            RibbonPanel panel = application.CreateRibbonPanel(tabName, panelName);

            // Obtener la ruta de la DLL actual, necesaria para enlazarla al botón.
            string assemblyPath = Assembly.GetExecutingAssembly().Location;

            // Cargar la imagen del icono que se mostrará en el botón, directamente desde el recurso.
            Image iconImage = SyteDor.Properties.Resources.alvenex_ico;

            // Convertir la imagen `System.Image` a `BitmapImage` para que sea compatible con Revit.
            System.Windows.Media.ImageSource iconSource = GetImageSource(iconImage);

            // Crear el botón con sus propiedades, incluyendo el icono.
            PushButtonData buttonData = new PushButtonData(
                "Import Model",
                "Import\nModel",
                assemblyPath,
                "Alvenex.Commands.ImportCommand"
            )
            {
                Image = iconSource,
                LargeImage = iconSource,
                ToolTip = "Import alvenex Model"
            };

            // Agregar el botón con el icono a la cinta de opciones.
            PushButton button = panel.AddItem(buttonData) as PushButton;


            // The button finds its command by full class name inside this assembly's path, so
            // renaming or moving that class breaks the button without a compile error.
            return Result.Succeeded;
        }

        /// <summary>
        /// Este método se ejecuta al cerrar Revit.
        /// </summary>
        /// <param name="application">Representa la sesión actual de Revit.</param>
        /// <returns>Devuelve un resultado que indica si la ejecución finalizó correctamente.</returns>
        public Result OnShutdown(UIControlledApplication application)
        {
            return Result.Succeeded;
        }

        /// <summary>
        /// Método auxiliar para convertir un objeto `System.Image` en un `BitmapImage`.
        /// </summary>
        /// <param name="img">Imagen que se desea convertir.</param>
        /// <returns>Devuelve una imagen compatible con Revit.</returns>
        private System.Windows.Media.Imaging.BitmapSource GetImageSource(System.Drawing.Image img)
        {
            var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();

            // The stream only has to live until EndInit because of the OnLoad cache option below.
            using (var ms = new System.IO.MemoryStream())
            {
                // Revit ribbon images must be WPF image sources, so the GDI+ bitmap is encoded to
                // PNG in memory and decoded again by WPF.
                img.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the stream positioned at its end, so it is rewound before decoding;
                // otherwise the decoder would read no bytes.
                ms.Position = 0;

                bitmapImage.BeginInit();
                // OnLoad makes the decoder read all pixels during EndInit, so the bitmap stays
                // usable after the using block disposes the stream.
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.UriSource = null;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
            }

            return bitmapImage;
        }

    }
}
