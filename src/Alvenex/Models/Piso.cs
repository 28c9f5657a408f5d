using Autodesk.Revit.DB;

namespace Alvenex.Models
{
    // Modelo intermedio que contiene todas las propiedades para crear un 
    // nivel o piso en revit a partir de un apilable. 
    public class Piso
    {
        // Propiedad para almacenar la elevacion con respecto al 0.
        public double Elevation { get; set; }

        // Propiedad para almacenar el nombre del piso.
        public string Name { get; set; }

        // Propiedad para almacenar el nivel.
        public Level RvtLevel { get; set; }
        /// <summary>
        /// Elevation is taken in Revit internal units (feet). Revit rejects a Name that another
        /// level already uses, so names must be unique.
        /// </summary>
        public Level Create(Document doc)
        {
            Level level = Level.Create(doc, this.Elevation);
            level.Name = this.Name;
            this.RvtLevel = level;
            return RvtLevel;
        }
    }
}
