using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Alvenex.Models
{
    /// <summary>
    /// Every method here creates or modifies elements, so callers must have a Revit transaction
    /// open.
    /// </summary>
    public class Wall
    {
        public string BaseFloor { get; set; }
        public string TopFloor { get; set; }
        public XYZ StartPoint { get; set; }
        public XYZ EndPoint { get; set; }
        public double PlanRotation { get; set; }
        public double Fc { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public string Comments { get; set; }

        // Miembro interno para guardar el elemento Revit
        public Autodesk.Revit.DB.Wall RvtWall { get; set; }

        /// <summary>
        /// Crea y coloca un objeto Wall en Revit
        /// </summary>
        public Autodesk.Revit.DB.Wall Create(Document doc)
        {
            // Obtener niveles
            Level baseLevel = GetLevelByName(doc, BaseFloor);
            Level topLevel = GetLevelByName(doc, TopFloor);

            if (baseLevel == null)
            {
                // Falls back to the level whose elevation is nearest the start point's Z, so an
                // empty or unknown floor name does not stop creation.
                baseLevel = GetClosestLevel(doc, StartPoint.Z);
            }
            if (topLevel == null)
            {
                topLevel = GetClosestLevel(doc, EndPoint.Z);
            }

            // Because of the nearest-level fallback, this only throws when the document has no
            // levels at all.
            if (baseLevel == null || topLevel == null)
            {
                throw new Exception("No se encontraron los niveles especificados en el documento.");
            }

            // Obtener tipo de muro adecuado (simplificado)
            WallType wallType = GetOrCreateWallType(doc, Width, Fc);
            if (wallType == null)
            {
                throw new Exception("No se encontró un tipo de muro adecuado.");
            }

            // Crear la curva del muro
            Line wallLine = Line.CreateBound(StartPoint, EndPoint);

            // Crear el muro en Revit
            Autodesk.Revit.DB.Wall wall = Autodesk.Revit.DB.Wall.Create(
                doc,
                wallLine,
                wallType.Id,
                baseLevel.Id,
                Height,
                0,
                false,
                true
            );

            // Aplicar la rotación original si es necesario
            if (PlanRotation != 0)
            {
                // Rotates about a vertical axis through StartPoint. PlanRotation is in degrees, so
                // 90 becomes π/2 radians.
                ElementTransformUtils.RotateElement(
                    doc,
                    wall.Id,
                    Line.CreateBound(StartPoint, StartPoint + XYZ.BasisZ),
                    PlanRotation * (Math.PI / 180.0)
                );
            }

            // Aplicar parámetros adicionales si es necesario
            Parameter fireRatingParam = wall.get_Parameter(BuiltInParameter.DOOR_FIRE_RATING);
            if (fireRatingParam != null)
            {
                fireRatingParam.Set(Fc.ToString());
            }

            // Kept so callers can reach the created Revit element later.
            RvtWall = wall;
            return RvtWall;
        }

        // Método helper para obtener nivel por nombre
        private Level GetLevelByName(Document doc, string levelName)
        {
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Level));

            foreach (Level level in collector)
            {
                // Names are compared ignoring case. A null name never matches, which leads to the
                // nearest-level fallback.
                if (level.Name.Equals(levelName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return level;
                }
            }
            return null;
        }

        /// <summary>
        /// Busca un WallType de concreto (Kind=Basic) cuyo nombre coincida con
        /// "Concrete wall e={thicknessMeters:0.##}m fc={fc:00}".
        /// Si no existe, duplica un Basic Wall existente y crea una capa de concreto
        /// con el grosor TOTAL del muro (width) para {fc}.
        /// </summary>
        private WallType GetOrCreateWallType(Document doc, double width, double fc)
        {
            if (doc == null) throw new ArgumentNullException(nameof(doc));
            if (width <= 0) throw new ArgumentOutOfRangeException(nameof(width), "Width must be > 0.");

            // Revit almacena distancias en PIES; para nombrar usamos METROS (como pide el naming)
            double thicknessM = UnitUtils.Convert(width, UnitTypeId.Feet, UnitTypeId.Meters);
            // Width is in feet but the name uses metres with at most two decimals, and fc is
            // padded to two digits, so a width of 0.5 ft and fc 25 gives "Concrete wall e=0.15m
            // fc=25", and fc 4 gives "fc=04".
            string targetName = string.Format("Concrete wall e={0:0.##}m fc={1:00}", thicknessM, fc);

            // 1) ¿Ya existe ese WallType?
            WallType existing = new FilteredElementCollector(doc)
                                .OfClass(typeof(WallType))
                                .Cast<WallType>()
                                .FirstOrDefault(wt => wt.Kind == WallKind.Basic
                                                   && wt.Name.Equals(targetName, StringComparison.OrdinalIgnoreCase));
            // Reuses a matching Basic type, so repeated calls with the same width and fc share one
            // type instead of duplicating it again.
            if (existing != null) return existing;

            // 2) Plantilla base: un Basic WallType cualquiera de la plantilla
            WallType baseType = new FilteredElementCollector(doc)
                                .OfClass(typeof(WallType))
                                .Cast<WallType>()
                                .FirstOrDefault(wt => wt.Kind == WallKind.Basic);
            if (baseType == null)
                throw new InvalidOperationException("No Basic WallType found to duplicate.");

            // 3) Duplicar
            WallType dup = baseType.Duplicate(targetName) as WallType;
            if (dup == null)
                throw new InvalidOperationException("Failed to duplicate base WallType.");

            // 4) Asegurar un material "Concrete"
            ElementId concreteMatId = FindOrCreateConcreteMaterial(doc);

            // 5) Construir compound con UNA capa de concreto = width (grosor total)
            var layers = new List<CompoundStructureLayer>
            {
                new CompoundStructureLayer(width, MaterialFunctionAssignment.Structure, concreteMatId)
            };

            // The duplicate copies the template's layers, so they are replaced outright. The
            // structural index is 0 because the only layer sits there.
            CompoundStructure cs = dup.GetCompoundStructure();
            // En Basic Wall suele ser válido tener 1 sola capa de estructura
            cs.SetLayers(layers);
            // Marca el índice de la capa estructural principal:
            cs.StructuralMaterialIndex = 0;

            // The edited structure only takes effect once it is written back to the type.
            dup.SetCompoundStructure(cs);

            // A missing "fc" parameter is not an error; the value is then carried only by the type
            // name.
            Parameter fcParam = dup.LookupParameter("fc");
            if (fcParam != null)
            {
                // Si el parámetro es NÚMERO se guarda fc directamente; si es TEXTO, redondeado
                if (fcParam.StorageType == StorageType.Double)
                    fcParam.Set(fc);
                else if (fcParam.StorageType == StorageType.String)
                    fcParam.Set(fc.ToString("0")); // p. ej. "25"
            }

            return dup;
        }

        private ElementId FindOrCreateConcreteMaterial(Document doc)
        {
            // Buscar material por nombre (exacto o contiene "concret")
            Material mat = new FilteredElementCollector(doc)
                           .OfClass(typeof(Material))
                           .Cast<Material>()
                           .FirstOrDefault(m => m.Name.Equals("Concrete", StringComparison.OrdinalIgnoreCase)
                                            || m.Name.Equals("Concreto", StringComparison.OrdinalIgnoreCase));

            // This second pass matches any name containing "concret", so names like "Concreto
            // armado" are accepted when no exact match exists.
            if (mat == null)
            {
                mat = new FilteredElementCollector(doc)
                      .OfClass(typeof(Material))
                      .Cast<Material>()
                      .FirstOrDefault(m => m.Name.IndexOf("concret", StringComparison.OrdinalIgnoreCase) >= 0
                                       || m.Name.IndexOf("concreto", StringComparison.OrdinalIgnoreCase) >= 0);
            }

            if (mat != null) return mat.Id;

            // Crear uno si no existe
            string desiredName = "Concrete";

            // Evita duplicados del mismo nombre
            var existingNames = new HashSet<string>(
                new FilteredElementCollector(doc)
                    .OfClass(typeof(Material))
                    .Cast<Material>()
                    .Select(m => m.Name),
                StringComparer.OrdinalIgnoreCase
            );

            if (existingNames.Contains(desiredName))
                desiredName = "Concrete (auto)";

            // Usa solo el nombre (sin parámetros obsoletos)
            ElementId newMatId = Material.Create(doc, desiredName);

            return newMatId;
        }

        public static Level GetClosestLevel(Document doc, double z)
        {
            FilteredElementCollector lvlCol = new FilteredElementCollector(doc)
                .OfClass(typeof(Level));

            // Ties keep collector order, because OrderBy is stable. The result is null only when
            // there are no levels.
            return lvlCol.Cast<Level>()
                .OrderBy(level => Math.Abs(level.Elevation - z))
                .FirstOrDefault();
        }
    }
}
