using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvenex.Models
{
    /// <summary>
    /// Intermediate model for a slab built from outline loops. Create adds elements, so it must run
    /// inside an open transaction.
    /// </summary>
    internal class Solid
    {
        // Propiedad para el nombre del piso base.
        public string BaseFloor { get; set; }
        // Propiedad para el espesor del camino de losa.
        public double Thickness { get; set; }
        // Perímetro de la losa
        public IList<CurveLoop> Outline { get; set; }
        public FamilyInstance RvtBeam { get; set; }

        /// <summary>
        /// Función para crear una losa maciza en el modelo de Revit.
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public Floor Create(Document doc)
        {
            // Unlike Beam, a missing level throws here instead of returning null.
            Level baseLevel = GetLevelByName(doc, BaseFloor);
            if (baseLevel == null)
            {
                throw new Exception("No se encontraron los niveles especificados en el documento.");
            }

            // Crear el tipo de losa
            FloorType floorType = GetOrCreateFloorType(doc, Thickness);

            // Crear la losa
            Floor floor = Floor.Create(doc, Outline, floorType.Id, baseLevel.Id);


            return floor;
        }

        /// <summary>
        /// Método para obtener un nivel de Revit existente a partir de su nombre
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="levelName"></param>
        /// <returns></returns>
        private Level GetLevelByName(Document doc, string levelName)
        {
            // Obtener todos los niveles del documento
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(Level));

            // Iterar a través de los niveles y buscar el que tiene el nombre
            foreach (Level level in collector)
            {
                if (level.Name.Equals(levelName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return level;  // Retornar el nivel con el nombre correspondiente
                }
            }
            return null;
        }

        /// <summary>
        /// Método para crear un nuevo tipo de losa con un espesor específico
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="thicknessMeters"></param>
        /// <returns></returns>
        private FloorType GetOrCreateFloorType(Document doc, double thicknessMeters)
        {
            // Convertir el espesor de metros a pies (unidades internas de Revit)
            double feetPerMillimeter = UnitUtils.ConvertToInternalUnits(1.0, UnitTypeId.Millimeters);

            // Thickness is taken in meters; for example, 0.2 m ≈ 0.6562 ft.
            double thicknessF = UnitUtils.ConvertToInternalUnits(thicknessMeters, UnitTypeId.Meters);

            FloorType concreteFloorType = null;
            FloorType fallback = null;

            // 1. Recolectar todos los FloorType del documento
            var floorTypes = new FilteredElementCollector(doc)
                .OfClass(typeof(FloorType))
                .Cast<FloorType>();

            // 2. Buscar un tipo existente con exactamente ese espesor
            foreach (var ft in floorTypes)
            {
                // 2a) Obtener la estructura compuesta y comprobar línea nula o sin capas:
                CompoundStructure cs = ft.GetCompoundStructure();
                // Types without a compound structure or without layers cannot have their thickness
                // read or set, so they are skipped.
                if (cs == null || cs.LayerCount == 0)
                {
                    continue;
                }
                // The first single-layer type is kept as a base for when no concrete type exists.
                if (fallback == null && cs.LayerCount == 1) fallback = ft;

                // 2b) ¿Es de concreto?
                string fn = ft.Name.ToLower();
                // Types created below are named "Concrete solid e=…", which contains this text, so
                // later calls for the same thickness find and reuse them.
                if (!fn.Contains("concrete solid"))
                {
                    continue;
                }
                // 2c) ¿Coincide el espesor de la capa 0?
                double existingThickness = cs.GetLayerWidth(0);
                // The tolerance is 1 mm expressed in feet (≈0.00328). For example, a request for
                // 0.2 m accepts an existing 0.2004 m layer.
                if (Math.Abs(existingThickness - thicknessF) < feetPerMillimeter)
                {
                    return ft;
                }

                // 2d) Si no hay ninguno igual, nos quedamos con el primero de concreto como base
                if (concreteFloorType == null)
                    concreteFloorType = ft;
            }

            // Si no hay tipo de concreto, usar el primero de una sola capa
            if (concreteFloorType == null) concreteFloorType = fallback;

            // 3. Si no hay tipo base, no podemos continuar
            if (concreteFloorType == null) return null;

            // 4. Duplicar uno base y luego ajustar espesor
            string newName = $"Concrete solid e={thicknessMeters:0.###}m";
            // The name uses up to three decimals in the current culture's format; for example,
            // 0.25 gives "Concrete solid e=0.25m".
            var newFloorType = concreteFloorType.Duplicate(newName) as FloorType;
            CompoundStructure csFinal = newFloorType.GetCompoundStructure();
            // Only layer 0 is resized, which equals the total thickness only for a single-layer
            // base.
            csFinal.SetLayerWidth(0, thicknessF);
            newFloorType.SetCompoundStructure(csFinal);

            return newFloorType;
        }
    }
}
