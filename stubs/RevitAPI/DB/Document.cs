// Stand-in de la API de Revit (RevitAPI.dll): no es Revit. El documento guarda sus elementos en memoria
// y empieza como una plantilla estructural; las transacciones, colectores y la carga de familias trabajan sobre ellos.
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private int lastId;
        internal Transaction transaction;

        public Document()
        {
            Create = new Creation.Document(this);

            // Plantilla estructural: tipos de muro y losa, barras de 8 a 25 mm y ganchos de 90, 135 y 180 grados
            Insert(new WallType { Name = "Generic - 200mm", Kind = WallKind.Basic }).SetCompoundStructure(SingleLayer(200));
            Insert(new FloorType { Name = "Generic 300mm" }).SetCompoundStructure(SingleLayer(300));
            foreach (int mm in new[] { 8, 10, 12, 16, 20, 25 })
            {
                Insert(new RebarBarType { Name = mm + " mm", BarModelDiameter = mm / 304.8 });
            }
            foreach (int degrees in new[] { 90, 135, 180 })
            {
                Insert(new RebarHookType { Name = "Standard - " + degrees + " deg.", HookAngle = degrees * Math.PI / 180 });
            }
        }

        public Creation.Document Create { get; }
        internal List<Element> Elements => elements;

        public Element GetElement(ElementId id) => elements.FirstOrDefault(e => e.Id.IntegerValue == id.IntegerValue);

        // Nada que recalcular en memoria
        public void Regenerate() { }

        // Carga una familia de un .rfa de texto: categoría en la primera línea, un parámetro numérico por línea
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            string name = Path.GetFileNameWithoutExtension(filename);
            if (!File.Exists(filename) || elements.OfType<Family>().Any(f => f.Name == name))
                return false;

            string[] lines = File.ReadAllLines(filename).Where(l => l.Trim().Length > 0).ToArray();
            BuiltInCategory category = (BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), lines[0].Trim());
            FamilySymbol symbol = Add(new FamilySymbol { Name = name, FamilyName = name, category = category, parameterNames = lines.Skip(1).Select(l => l.Trim()).ToList() });
            family = Add(new Family { Name = name, category = category, symbolId = symbol.Id });
            return true;
        }

        /// <summary>
        /// Revit reports a change outside a transaction with its own
        /// ModificationOutsideTransactionException. This stub throws
        /// System.InvalidOperationException instead, so code that catches the Revit type would miss
        /// it here.
        /// </summary>
        internal void CheckTransaction()
        {
            if (transaction == null)
                throw new InvalidOperationException("Attempt to modify the model outside of transaction.");
        }

        internal T Add<T>(T element) where T : Element
        {
            CheckTransaction();
            return Insert(element);
        }

        private T Insert<T>(T element) where T : Element
        {
            element.Id = new ElementId(++lastId);
            element.Document = this;
            elements.Add(element);
            return element;
        }

        private static CompoundStructure SingleLayer(double millimeters)
        {
            return CompoundStructure.CreateSimpleCompoundStructure(new[] { new CompoundStructureLayer(millimeters / 304.8, MaterialFunctionAssignment.Structure, ElementId.InvalidElementId) });
        }
    }

    public enum TransactionStatus { Started = 1, Committed = 3 }

    // Lo creado en una transacción que se desecha sin Commit se quita del documento.
    public class Transaction : IDisposable
    {
        private readonly Document document;
        private int start;

        public Transaction(Document document, string name) { this.document = document; }

        public TransactionStatus Start()
        {
            if (document.transaction != null)
                throw new InvalidOperationException("Another transaction is already started.");
            document.transaction = this;
            start = document.Elements.Count;
            return TransactionStatus.Started;
        }

        /// <summary>
        /// Revit throws when a transaction that was not started is committed. This Commit checks
        /// nothing, always returns Committed, and clears the document's transaction even if another
        /// one holds it.
        /// </summary>
        public TransactionStatus Commit()
        {
            document.transaction = null;
            return TransactionStatus.Committed;
        }

        public void Dispose()
        {
            if (document.transaction != this) return;
            // Rollback here only removes elements added since Start. Changes to elements that
            // already existed (parameter values, rotations, compound structures) remain, whereas
            // Revit undoes every change made in the transaction.
            document.Elements.RemoveRange(start, document.Elements.Count - start);
            document.transaction = null;
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        /// <summary>
        /// Revit throws when a collector with no filter is iterated. This one yields every element,
        /// and it works on a copy taken when it is constructed.
        /// </summary>
        public FilteredElementCollector(Document document) { elements = document.Elements.ToList(); }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            elements = elements.Where(e => e.category == category);
            return this;
        }

        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ElementSet { }
}

namespace Autodesk.Revit.Creation
{
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Structure;

    public class Document
    {
        private readonly DB.Document document;

        internal Document(DB.Document document) { this.document = document; }

        // Instancia de la familia en la curva (una columna vertical, en su punto de base): sus parámetros, y el nivel superior si es columna
        public FamilyInstance NewFamilyInstance(Curve curve, FamilySymbol symbol, Level level, StructuralType structuralType)
        {
            if (!symbol.IsActive)
                throw new ArgumentException("The symbol is not active.", nameof(symbol));
            FamilyInstance instance = new FamilyInstance { Name = symbol.Name, Symbol = symbol, typeId = symbol.Id, category = symbol.category, LevelId = level.Id, Location = new LocationCurve { Curve = curve } };
            XYZ direction = curve.GetEndPoint(1) - curve.GetEndPoint(0);
            if (structuralType == StructuralType.Column && Math.Abs(direction.X) < 1e-9 && Math.Abs(direction.Y) < 1e-9)
                instance.Location = new LocationPoint { Point = curve.GetEndPoint(0) };
            foreach (string name in symbol.parameterNames)
            {
                instance.Parameters.Add(new Parameter(name, StorageType.Double));
            }
            if (structuralType == StructuralType.Column)
            {
                instance.Parameters.Add(new Parameter("Top Level", StorageType.ElementId, BuiltInParameter.FAMILY_TOP_LEVEL_PARAM));
            }
            return document.Add(instance);
        }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { Mode = mode; }
        public TransactionMode Mode { get; }
    }
}
