// Stand-in de la API de Revit (RevitAPI.dll): no es Revit. Elementos, tipos y parámetros que guarda el Document.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Revit's ElementId compares by IntegerValue in Equals and ==. This stub overrides neither, so
    /// two ids with the same value are equal only when they are the same object; GetElement works
    /// around this by comparing IntegerValue.
    /// </summary>
    public class ElementId
    {
        public ElementId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public static ElementId InvalidElementId { get; } = new ElementId(-1);
        public override string ToString() => IntegerValue.ToString();
    }

    public enum BuiltInCategory { INVALID, OST_StructuralColumns, OST_StructuralFraming }

    public enum BuiltInParameter { INVALID, FAMILY_TOP_LEVEL_PARAM, STRUCTURAL_CONCRETE_STRENGTH, DOOR_FIRE_RATING }

    public enum StorageType { None, Integer, Double, String, ElementId }

    public class Definition
    {
        internal Definition(string name) { Name = name; }
        public string Name { get; }
    }

    // Parámetro que guarda un valor de su StorageType.
    public class Parameter
    {
        internal readonly BuiltInParameter builtIn;
        private object value;

        internal Parameter(string name, StorageType storageType, BuiltInParameter builtIn = BuiltInParameter.INVALID)
        {
            Definition = new Definition(name);
            StorageType = storageType;
            this.builtIn = builtIn;
        }

        public Definition Definition { get; }
        public StorageType StorageType { get; }

        public bool Set(double value) => Store(StorageType.Double, value);
        public bool Set(string value) => Store(StorageType.String, value);
        public bool Set(ElementId value) => Store(StorageType.ElementId, value);
        public double AsDouble() => value as double? ?? 0;
        public string AsString() => value as string;
        public ElementId AsElementId() => value as ElementId ?? ElementId.InvalidElementId;
        /// <summary>
        /// Revit formats AsValueString in the document's display units. This stub prints the raw
        /// stored value, so a length shows in feet with no unit.
        /// </summary>
        public string AsValueString() => Convert.ToString(value, CultureInfo.InvariantCulture);

        private bool Store(StorageType storageType, object newValue)
        {
            if (storageType != StorageType) return false;
            value = newValue;
            return true;
        }
    }

    public class ParameterSet : List<Parameter> { }

    public class Location { }

    public class LocationCurve : Location
    {
        public Curve Curve { get; set; }
    }

    public class LocationPoint : Location
    {
        public XYZ Point { get; set; }
    }

    public class Element
    {
        internal BuiltInCategory category;
        internal ElementId typeId = ElementId.InvalidElementId;

        public ElementId Id { get; internal set; }
        public Document Document { get; internal set; }
        public string Name { get; set; }
        public ElementId LevelId { get; internal set; } = ElementId.InvalidElementId;
        public Location Location { get; internal set; }
        public ParameterSet Parameters { get; } = new ParameterSet();

        public ElementId GetTypeId() => typeId;
        public Parameter get_Parameter(BuiltInParameter parameterId) => Parameters.FirstOrDefault(p => p.builtIn == parameterId);
        public Parameter LookupParameter(string name) => Parameters.FirstOrDefault(p => p.Definition.Name == name);
    }

    public class ElementType : Element
    {
        public string FamilyName { get; internal set; }

        // Copia el tipo (y su estructura compuesta) con otro nombre
        public ElementType Duplicate(string name)
        {
            if (new FilteredElementCollector(Document).OfClass(GetType()).Any(e => e.Name == name))
                throw new ArgumentException("The name " + name + " is already in use.", nameof(name));
            // MemberwiseClone copies references, so the duplicate shares its ParameterSet with the
            // original and a value set on one appears on both. A Revit duplicate has its own
            // parameters.
            ElementType copy = (ElementType)MemberwiseClone();
            copy.Name = name;
            return Document.Add(copy);
        }
    }

    public class Level : Element
    {
        public double Elevation { get; private set; }
        public static Level Create(Document document, double elevation) => document.Add(new Level { Elevation = elevation });
    }

    public class Grid : Element
    {
        public Curve Curve { get; private set; }
        public static Grid Create(Document document, Line line) => document.Add(new Grid { Curve = line });
    }

    public class Material : Element
    {
        public static ElementId Create(Document document, string name) => document.Add(new Material { Name = name }).Id;
    }

    public class Family : Element
    {
        internal ElementId symbolId;
        public ISet<ElementId> GetFamilySymbolIds() => new HashSet<ElementId> { symbolId };
    }

    public class FamilySymbol : ElementType
    {
        internal IList<string> parameterNames;
        public bool IsActive { get; private set; }
        public void Activate() => IsActive = true;
    }

    public class FamilyInstance : Element
    {
        public FamilySymbol Symbol { get; internal set; }
    }

    public enum MaterialFunctionAssignment { Structure = 1 }

    public class CompoundStructureLayer
    {
        public CompoundStructureLayer(double width, MaterialFunctionAssignment function, ElementId materialId)
        {
            Width = width;
            Function = function;
            MaterialId = materialId;
        }

        public double Width { get; }
        public MaterialFunctionAssignment Function { get; }
        public ElementId MaterialId { get; }
    }

    public class CompoundStructure
    {
        private List<CompoundStructureLayer> layers;

        public int LayerCount => layers.Count;
        public int StructuralMaterialIndex { get; set; }

        public static CompoundStructure CreateSimpleCompoundStructure(IList<CompoundStructureLayer> layers) => new CompoundStructure { layers = new List<CompoundStructureLayer>(layers) };
        public IList<CompoundStructureLayer> GetLayers() => new List<CompoundStructureLayer>(layers);
        public void SetLayers(IList<CompoundStructureLayer> layers) => this.layers = new List<CompoundStructureLayer>(layers);
        public double GetLayerWidth(int layerIdx) => layers[layerIdx].Width;
        public void SetLayerWidth(int layerIdx, double width) => layers[layerIdx] = new CompoundStructureLayer(width, layers[layerIdx].Function, layers[layerIdx].MaterialId);
        internal CompoundStructure Copy() => new CompoundStructure { layers = new List<CompoundStructureLayer>(layers), StructuralMaterialIndex = StructuralMaterialIndex };
    }

    // Tipo de muro o losa: su estructura compuesta se lee y se escribe por copia.
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure structure;
        public CompoundStructure GetCompoundStructure() => structure?.Copy();
        public void SetCompoundStructure(CompoundStructure structure) => this.structure = structure.Copy();
    }

    public enum WallKind { Basic = 0 }

    public class WallType : HostObjAttributes
    {
        public WallKind Kind { get; internal set; }
    }

    public class FloorType : HostObjAttributes { }

    public class HostObject : Element { }

    public class Wall : HostObject
    {
        public static Wall Create(Document document, Curve curve, ElementId wallTypeId, ElementId levelId, double height, double offset, bool flip, bool structural)
        {
            // Revit builds the wall with the given height, offset, flip and structural flag. This
            // stub ignores all four and keeps only the type, level and curve.
            return document.Add(new Wall { Name = document.GetElement(wallTypeId).Name, typeId = wallTypeId, LevelId = levelId, Location = new LocationCurve { Curve = curve } });
        }
    }

    public class Floor : HostObject
    {
        public static Floor Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId)
        {
            if (profile.Count == 0 || profile.Any(loop => loop.IsOpen()))
                throw new ArgumentException("The input curve loops cannot compose a valid boundary.", nameof(profile));
            return document.Add(new Floor { Name = document.GetElement(floorTypeId).Name, typeId = floorTypeId, LevelId = levelId });
        }
    }
}
