/*
 * Base for the test classes. xUnit creates a new instance for each test, so every test gets its
 * own Document, its own started transaction and the two levels. Dispose ends the transaction after
 * the test.
 */
using Alvenex.Models;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Alvenex.Tests
{
    // Documento nuevo del stand-in de Revit con una transacción abierta y los pisos "Piso 1" (0) y "Piso 2" (9.84).
    public abstract class RevitTest : IDisposable
    {
        protected readonly Document doc = new Document();
        protected readonly Level piso1;
        protected readonly Level piso2;
        private readonly Transaction transaction;

        protected RevitTest()
        {
            // The transaction is started before the levels are made, so they and every element a
            // test creates fall inside it.
            transaction = new Transaction(doc, "Test");
            transaction.Start();
            piso1 = new Piso { Name = "Piso 1", Elevation = 0 }.Create(doc);
            piso2 = new Piso { Name = "Piso 2", Elevation = 9.84 }.Create(doc);
        }

        public void Dispose() => transaction.Dispose();

        protected List<T> All<T>() where T : Element => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToList();

        /// <summary>
        /// Only valid for curve-located elements such as walls and grids; a point-located element
        /// makes the cast throw InvalidCastException.
        /// </summary>
        protected static Curve CurveOf(Element element) => ((LocationCurve)element.Location).Curve;
    }
}
