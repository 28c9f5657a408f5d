using Autodesk.Revit.DB;

namespace Alvenex.Models
{
    // Modelo intermedio que contiene todas las propiedades para crear una 
    // linea de referencia (Revit) a partir de un Axis de estructura (apilables)
    public class Axis
    {
        // Propiedad para almacenar el punto de inicio de la línea.
        public XYZ StartPoint { get; set; }
        // Propiedad para almacenar el punto de fin de la línea.
        public XYZ EndPoint { get; set; }

        // propiedades del mapeo de Revit: identificador de la linea. 
        public string Name { get; set; }

        public Grid RvtGrid { get; set; }
        /// <summary>
        /// StartPoint and EndPoint must be distinct for Line.CreateBound. Revit rejects a grid Name
        /// that another grid already uses, so names must be unique.
        /// </summary>
        public Grid Create(Document doc)
        {
            Line rvtLine = Line.CreateBound(this.StartPoint, this.EndPoint);
            Grid rvtGrid = Grid.Create(doc, rvtLine);
            rvtGrid.Name = this.Name;
            this.RvtGrid = rvtGrid;
            return RvtGrid;
        }
    }
}
