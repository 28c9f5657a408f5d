using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvenex.Models
{
    // Modelo intermedio que contiene todas las propiedades para crear una columna 
    // en Revit a partir de un barra de estructura (apilable)
    public class Column
    {
        // Propiedad para el nombre del piso base.
        public string BaseFloor { get; set; }
        // Propiedad para el nombre del piso superior.
        public string TopFloor { get; set; }
        // Propiedad para almacenar el punto de inicio de la línea.
        public XYZ StartPoint { get; set; }
        // Propiedad para almacenar el punto de fin de la línea.
        public XYZ EndPoint { get; set; }
        // Propiedad para almacenar la rotacion del elemento.
        public double PlanRotation { get; set; }

        // Resistencia del concreto
        public double Fc { get; set; }
        // Propiedad para la forma de la seccion.
        public string SectionShape { get; set; }
        // Lista de puntos en la UV de la seccion. Solo si es forma custom
        public IList<UV> SectionLocalCoords { get; set; } // Solo si SectionShape == Custom
        // en caso de ser una seccion rectangular, este es su base.
        public double SectionB { get; set; }
        // en caso de ser una seccion rectangular, este es su altura.
        public double SectionH { get; set; }

        // Propiedad para comentarios.
        public string Comments { get; set; }
        // Barras de refuerzo que esta pieza aloja.
        public IList<Rebar> Rebars { get; set; } = new List<Rebar>();
        public FamilyInstance RvtColumn { get; set; }

        /// <summary>
        /// When a level name does not match, the level nearest the matching endpoint's Z is used
        /// instead. The exception below is thrown only when the document has no levels at all.
        /// </summary>
        public FamilyInstance Create(Document doc)
        {
            Level baseLevel = GetLevelByName(doc, BaseFloor);
            Level topLevel = GetLevelByName(doc, TopFloor);
            if (baseLevel == null)
            {
                baseLevel = GetClosestLevel(doc, StartPoint.Z);
            }

            if (topLevel == null)
            {
                topLevel = GetClosestLevel(doc, EndPoint.Z);
            }

            if (baseLevel == null || topLevel == null)
            {
                throw new Exception("No se encontraron los niveles especificados en el documento.");
            }

            // Obtener el tipo de columna adecuado 
            FamilySymbol columnType = GetColumnType(doc);
            if (columnType == null)
            {
                throw new Exception("No se encontró un tipo de columna adecuado.");
            }

            // Crear la línea del eje de la columna
            Line columnCurve = Line.CreateBound(StartPoint, EndPoint);

            // Verificar si el tipo de columna está activo y activarlo si es necesario
            if (!columnType.IsActive)
            {
                // Placing an instance of an inactive symbol fails. Regenerate applies the
                // activation before NewFamilyInstance.
                columnType.Activate();
                doc.Regenerate();
            }

            // Crear la nueva instancia de la columna estructural
            FamilyInstance column = doc.Create.NewFamilyInstance(columnCurve, columnType, baseLevel, StructuralType.Column);

            // Asignar el nivel superior como parámetro de la columna
            Parameter topLevelParam = column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM);
            if (topLevelParam != null)
            {
                // The top level is set after placement, and the step is skipped when the family
                // lacks this parameter.
                topLevelParam.Set(topLevel.Id);
            }

            // Aplicar rotación (convertir de grados a radianes)
            if (PlanRotation != 0)
            {
                // Rotation is about the vertical line through StartPoint, so the column turns in
                // plan around its base. PlanRotation is in degrees; for example, 90 gives π/2 ≈
                // 1.5708 rad. A value of zero skips the call.
                ElementTransformUtils.RotateElement(doc, column.Id,
                    Line.CreateBound(StartPoint, StartPoint + XYZ.BasisZ),
                    PlanRotation * (Math.PI / 180));
            }

            // Asignar concretoFc como parámetro específico en Revit
            Parameter concreteClassParam = column.get_Parameter(BuiltInParameter.STRUCTURAL_CONCRETE_STRENGTH);
            if (concreteClassParam != null)
            {
                concreteClassParam.Set(this.Fc.ToString());
            }

            // Asignar dimensiones de la columna
            if (SectionShape.ToLower().Contains("rectangular"))
            {
                // SectionShape is matched by substring, ignoring case. A rectangular shape sets
                // both b and h, in internal units.
                Parameter widthParam = column.LookupParameter("b");
                if (widthParam != null)
                {
                    widthParam.Set(this.SectionB);
                }

                Parameter heightParam = column.LookupParameter("h");
                if (heightParam != null)
                {
                    heightParam.Set(this.SectionH);
                }
            }
            // The shape checks are separate ifs, so a name containing several keywords runs each
            // matching branch. A circle sets only b.
            if (SectionShape.ToLower().Contains("circle"))
            {
                Parameter widthParam = column.LookupParameter("b");
                if (widthParam != null)
                {
                    widthParam.Set(this.SectionB);
                }
            }
            if (SectionShape.ToLower().Contains("custom"))
            {
                IList<UV> listCoords = this.SectionLocalCoords;
            }

            // Asigna parámetros si es necesario (Ejemplo: Fc, dimensiones, comentarios)
            Parameter FcParam = column.LookupParameter("fc");
            if (FcParam != null)
            {
                FcParam.Set(this.Fc);
            }

            // Asignar la instancia la propiedad de la instancia
            this.RvtColumn = column;
            return RvtColumn;
        }

        // Método para obtener el nivel por nombre
        private Level GetLevelByName(Document doc, string levelName)
        {
            // Obtener todos los niveles del documento
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Level));

            // Iterar a través de los niveles y buscar el que tiene el nombre
            foreach (Level level in collector)
            {
                // The comparison ignores case, the first match in collector order wins, and a null
                // name never matches.
                if (level.Name.Equals(levelName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return level;  // Retornar el nivel con el nombre correspondiente
                }
            }
            return null;
        }

        // Método para obtener un tipo de columna adecuado
        private FamilySymbol GetColumnType(Document doc)
        {
            // ---------------------------
            // Rutas y nombres de familias
            // ---------------------------
            string assemblyLocation = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string assemblyFolder = System.IO.Path.GetDirectoryName(assemblyLocation);
            string familiesFolder = System.IO.Path.Combine(assemblyFolder, "Families");

            string rectRfa = System.IO.Path.Combine(familiesFolder, "Column rectangular - Free dimensions.rfa");
            string circleRfa = System.IO.Path.Combine(familiesFolder, "Column round.rfa");
            string lRfa = System.IO.Path.Combine(familiesFolder, "Colum L shaped.rfa");

            // A null SectionShape becomes empty. It then gets the L-shaped family, like every
            // shape that is neither rectangular nor circle.
            string shape = this.SectionShape?.ToLowerInvariant() ?? string.Empty;

            string searchName;
            string fallbackRfa;

            // Determina el término de búsqueda y la familia de respaldo según la forma
            if (shape.Contains("rectangular"))
            {
                // Search terms are lowercase to match the lowercased family names below. They
                // mirror the RFA file names because a loaded family takes its file's name, so the
                // family is found on later calls.
                searchName = "column rectangular - free dimensions";
                fallbackRfa = rectRfa;
            }
            else if (shape.Contains("circle"))
            {
                searchName = "column round";
                fallbackRfa = circleRfa;
            }
            else
            {
                searchName = "colum l shaped";
                fallbackRfa = lRfa;
            }

            // ---------------------------
            // Intenta usar una familia ya cargada en el documento
            // ---------------------------
            var columnTypeInDoc = new FilteredElementCollector(doc)
                .OfClass(typeof(FamilySymbol))
                .OfCategory(BuiltInCategory.OST_StructuralColumns)
                .Cast<FamilySymbol>()
                .FirstOrDefault(fs => fs.FamilyName
                    .ToLowerInvariant()
                    .Contains(searchName));

            // A family already in the document is reused before anything is loaded from disk.
            if (columnTypeInDoc != null)
                return columnTypeInDoc;

            // ---------------------------
            // Carga el .rfa de respaldo
            // ---------------------------
            if (!System.IO.File.Exists(fallbackRfa))
                throw new System.IO.FileNotFoundException("Family file not found: " + fallbackRfa);

            Family family;
            if (!doc.LoadFamily(fallbackRfa, out family) || family == null)
                throw new System.InvalidOperationException("Failed to load family: " + fallbackRfa);

            // Toma el primer tipo de la familia cargada
            var firstTypeId = family.GetFamilySymbolIds().FirstOrDefault();
            // Only the first type of the loaded family is used.
            columnTypeInDoc = firstTypeId != ElementId.InvalidElementId
                ? doc.GetElement(firstTypeId) as FamilySymbol
                : null;

            return columnTypeInDoc;
        }

        // Método para obtener el nivel más cercano a una altura específica
        public static Level GetClosestLevel(Document doc, double z)
        {
            // Obtener todos los niveles en el documento
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Level));

            // Convertir el resultado a una lista y luego usar OrderBy en esa lista
            IEnumerable<Level> sortedLevels = collector
                .Cast<Level>()
                .OrderBy(level => Math.Abs(level.Elevation - z));  // Ordenar por la distancia más cercana

            // Devolver el primer nivel en la lista ordenada (el más cercano)
            return sortedLevels.FirstOrDefault();
        }
    }
}
