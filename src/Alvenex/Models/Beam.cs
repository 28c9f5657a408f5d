using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvenex.Models
{
    /// <summary>
    /// Intermediate model for a structural beam. Create adds elements, so it must run inside an
    /// open transaction.
    /// </summary>
    public class Beam
    {
        // Propiedad para el nombre del piso base.
        public string BaseFloor { get; set; }
        // Propiedad para almacenar el punto de inicio de la línea.
        public XYZ StartPoint { get; set; }
        // Propiedad para almacenar el punto de fin de la línea.
        public XYZ EndPoint { get; set; }
        // Propiedad para la resistencia del concreto.
        public double Fc { get; set; }
        // Propiedad para ancho de la seccion.
        public double SectionB { get; set; }
        // Propiedad para el la altura de la seccion.
        public double SectionH { get; set; }
        // Propiedad para comentarios.
        public string Comments { get; set; }
        // Barras de refuerzo que esta pieza aloja.
        public IList<Rebar> Rebars { get; set; } = new List<Rebar>();
        public FamilyInstance RvtBeam { get; set; }

        /// <summary>
        /// Crea una viga a partir de un Beam
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public FamilyInstance Create(Document doc)
        {
            // When no level matches BaseFloor, no beam is created and null is returned. Column
            // instead falls back to the nearest elevation.
            Level level = GetLevelByName(doc, BaseFloor);
            if (level != null)
            {
                // Obtener el tipo de viga de Revit
                FamilySymbol beamType = GetBeamType(doc);

                if (beamType == null)
                    throw new Exception("No se encontró un tipo de viga rectangular adecuado.");

                // Crear la línea del eje de la viga
                Line beamCurve = Line.CreateBound(StartPoint, EndPoint);

                // Verificar si el tipo de viga está activo y activarlo si es necesario
                if (!beamType.IsActive)
                {
                    // Placing an instance of an inactive symbol fails. Regenerate makes the
                    // activation take effect before NewFamilyInstance.
                    beamType.Activate();
                    doc.Regenerate();
                }

                // Crear la nueva instancia de la viga estructural
                FamilyInstance beam = doc.Create.NewFamilyInstance(beamCurve, beamType, level, StructuralType.Beam);

                // Asignar concretoFc como parámetro específico en Revit
                Parameter concreteClassParam = beam.get_Parameter(BuiltInParameter.STRUCTURAL_CONCRETE_STRENGTH);
                // Here the built-in concrete strength parameter receives text. The ?. skips it
                // when the instance does not expose that parameter.
                concreteClassParam?.Set(this.Fc.ToString());

                // Asignar dimensiones de la viga
                Parameter widthParam = beam.LookupParameter("b");
                // "b" and "h" are looked up by name on the instance, and a missing parameter is
                // skipped silently. Set with a double takes Revit internal units (feet).
                widthParam?.Set(this.SectionB);

                Parameter heightParam = beam.LookupParameter("h");
                heightParam?.Set(this.SectionH);


                // Asigna parámetros si es necesario (Ejemplo: Fc, dimensiones, comentarios)
                Parameter FcParam = beam.LookupParameter("fc");
                // Fc is written again as a number, to a family parameter named "fc" when one
                // exists.
                FcParam?.Set(this.Fc);


                // Asignar la instancia la propiedad de la instancia
                this.RvtBeam = beam;
                return RvtBeam;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Obtiene un nivel de Revit por su nombre
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="levelName"></param>
        /// <returns></returns>
        private Level GetLevelByName(Document doc, string levelName)
        {
            // Obtener todos los niveles del documento
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Level));
            foreach (Level level in collector)
            {
                // The comparison ignores case, the first match in collector order wins, and a null
                // levelName never matches.
                if (level.Name.Equals(levelName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return level;
                }
            }
            return null;
        }

        /// <summary>
        /// Busca el tipo de viga que se necesita en el modelo de Revit.
        /// Si es que no existe, la crea
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private FamilySymbol GetBeamType(Document doc)
        {
            // Obtener la carpeta del plugin y construir la ruta hacia la familia
            string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string assemblyFolder = System.IO.Path.GetDirectoryName(assemblyLocation);
            string familiesFolder = System.IO.Path.Combine(assemblyFolder, "Families");

            // Archivo RFA de la viga rectangular
            string beamRfa = System.IO.Path.Combine(familiesFolder, "Beam rectangular - Free dimensions.rfa");

            // Normalizar el término de búsqueda a minúsculas
            string search = "beam rectangular - free dimensions".ToLowerInvariant();

            // Buscar tipo de viga rectangular ya existente en el proyecto
            var beamTypeInDoc = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_StructuralFraming)
                .Cast<FamilySymbol>()
                .FirstOrDefault(fs => fs.FamilyName.ToLowerInvariant().Contains(search));

            // Any framing type whose family name contains the search text is reused, including
            // renamed copies that extend the name. The RFA is loaded only when none exists.
            if (beamTypeInDoc != null)
                return beamTypeInDoc;

            // Si no se encontró, cargar la familia desde disco
            if (!System.IO.File.Exists(beamRfa))
                throw new System.IO.FileNotFoundException("No se encontró el archivo de familia: " + beamRfa);

            Family beamFamily;
            // A false return from LoadFamily is treated as a failure, the same as a null family.
            if (!doc.LoadFamily(beamRfa, out beamFamily) || beamFamily == null)
                throw new System.InvalidOperationException("Error al cargar la familia: " + beamRfa);

            // Only the first type of the loaded family is used.
            var firstTypeId = beamFamily.GetFamilySymbolIds().FirstOrDefault();
            return firstTypeId != ElementId.InvalidElementId
                ? doc.GetElement(firstTypeId) as FamilySymbol
                : null;
        }

    }
}
