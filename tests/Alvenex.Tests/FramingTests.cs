/*
 * Uses xUnit to check how the model's Column, Beam and Rebar objects become family instances and
 * bars in the test document doc, whose levels piso1 and piso2 come from the RevitTest base class.
 * The builders NewColumn, NewBeam and NewBar set fixed geometry, section and strength values, and
 * each test changes only the value it needs. The assertions then read the result back through the
 * Revit API: family name, level, location, parameters, host and hook types.
 */
using Alvenex.Models;
using Autodesk.Revit.DB;
using System;
using System.Linq;
using Xunit;

namespace Alvenex.Tests
{
    // Columnas, vigas y sus barras de refuerzo.
    public class FramingTests : RevitTest
    {
        /// <summary>
        /// Builds a vertical column at (x, 0), from z 0 to 9.84, running from 'Piso 1' to 'Piso 2'.
        /// The x argument keeps several columns apart in one document.
        /// </summary>
        private static Column NewColumn(string shape, double x = 0, string baseFloor = "Piso 1", string topFloor = "Piso 2")
        {
            return new Column
            {
                BaseFloor = baseFloor, TopFloor = topFloor, StartPoint = new XYZ(x, 0, 0), EndPoint = new XYZ(x, 0, 9.84),
                Fc = 25, SectionShape = shape, SectionB = 1.3, SectionH = 1.6
            };
        }

        private static Beam NewBeam(string baseFloor = "Piso 2")
        {
            return new Beam { BaseFloor = baseFloor, StartPoint = new XYZ(0, 0, 9.84), EndPoint = new XYZ(20, 0, 9.84), Fc = 28, SectionB = 0.984, SectionH = 1.64 };
        }

        /// <summary>
        /// Builds a horizontal bar from x 0.2 to 19.8 at z 8.4 with a hook at its start only.
        /// EndHook 0 is read as no hook, as the first Rebar test asserts.
        /// </summary>
        private static Models.Rebar NewBar(double diameter)
        {
            return new Models.Rebar { Diameter = diameter, StartPoint = new XYZ(0.2, 0, 8.4), EndPoint = new XYZ(19.8, 0, 8.4), StartHook = 90, EndHook = 0 };
        }

        [Fact]
        public void Column_CreatesRectangularColumnBetweenItsLevels()
        {
            FamilyInstance column = NewColumn("Rectangular").Create(doc);

            Assert.Equal("Column rectangular - Free dimensions", column.Symbol.FamilyName);
            Assert.Equal(piso1.Id, column.LevelId);
            Assert.Equal(piso2.Id, column.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId());
            // The stub places a column whose axis has no X or Y change at a LocationPoint on its
            // base end, so this cast holds only for a vertical column.
            Assert.True(((LocationPoint)column.Location).Point.IsAlmostEqualTo(new XYZ(0, 0, 0)));
            // The section sizes and fc come back exactly as given, with no unit conversion.
            Assert.Equal(1.3, column.LookupParameter("b").AsDouble());
            Assert.Equal(1.6, column.LookupParameter("h").AsDouble());
            Assert.Equal(25, column.LookupParameter("fc").AsDouble());
        }

        [Fact]
        public void Column_TakesLevelsByName_ElseTheClosestToItsEnds()
        {
            // byName ends at z 3 but still takes 'PISO 2' by name, so names match regardless of
            // case. byHeight names two unknown floors, and from z 7 up it is expected on piso2 at
            // both ends.
            Column byName = NewColumn("Rectangular", topFloor: "PISO 2");
            byName.EndPoint = new XYZ(0, 0, 3);
            Column byHeight = NewColumn("Rectangular", baseFloor: "Sótano", topFloor: "Techo");
            byHeight.StartPoint = new XYZ(0, 0, 7);

            Assert.Equal(piso2.Id, byName.Create(doc).get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId());
            FamilyInstance closest = byHeight.Create(doc);
            Assert.Equal(piso2.Id, closest.LevelId);
            Assert.Equal(piso2.Id, closest.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM).AsElementId());
        }

        [Fact]
        public void Column_PicksItsFamilyBySectionShape_LoadedOnce()
        {
            FamilyInstance first = NewColumn("Rectangular").Create(doc);
            FamilyInstance second = NewColumn("rectangular", 20).Create(doc);
            FamilyInstance round = NewColumn("Circle", 40).Create(doc);
            FamilyInstance shapeL = NewColumn("L", 60).Create(doc);

            // 'Rectangular' and 'rectangular' share one symbol, so shape matching ignores case and
            // a loaded family is reused. That is why four columns need only three families.
            Assert.Same(first.Symbol, second.Symbol);
            Assert.Equal("Column round", round.Symbol.FamilyName);
            Assert.Equal(1.3, round.LookupParameter("b").AsDouble());
            Assert.Equal("Colum L shaped", shapeL.Symbol.FamilyName);
            Assert.Equal(25, shapeL.LookupParameter("fc").AsDouble());
            Assert.Equal(3, All<Family>().Count);
        }

        [Fact]
        public void Beam_CreatesRectangularBeamOnItsFloor()
        {
            FamilyInstance beam = NewBeam().Create(doc);

            Assert.Equal("Beam rectangular - Free dimensions", beam.Symbol.FamilyName);
            Assert.Equal(piso2.Id, beam.LevelId);
            Assert.True(CurveOf(beam).GetEndPoint(1).IsAlmostEqualTo(new XYZ(20, 0, 9.84)));
            Assert.Equal(0.984, beam.LookupParameter("b").AsDouble());
            Assert.Equal(1.64, beam.LookupParameter("h").AsDouble());
            Assert.Equal(28, beam.LookupParameter("fc").AsDouble());
        }

        [Fact]
        public void Beam_OnUnknownFloor_IsNotCreated()
        {
            // A beam whose floor is not found returns null and adds nothing. This is why Import
            // skips such a beam along with its bars.
            Assert.Null(NewBeam("Piso 9").Create(doc));
            Assert.Empty(All<FamilyInstance>());
        }

        [Fact]
        public void Rebar_CreatesBarInItsBeamOrColumnWithItsTypeAndHooks()
        {
            FamilyInstance column = NewColumn("Rectangular").Create(doc);
            Models.Rebar columnBar = new Models.Rebar { Diameter = 16 / 304.8, StartPoint = new XYZ(0.5, 0.5, 0.15), EndPoint = new XYZ(0.5, 0.5, 9.7) };
            Assert.Equal(column.Id, columnBar.Create(doc, column).GetHostId());

            FamilyInstance beam = NewBeam().Create(doc);

            Autodesk.Revit.DB.Structure.Rebar bar = NewBar(12 / 304.8).Create(doc, beam);

            Assert.Same(bar, doc.GetElement(bar.Id));
            Assert.Equal(beam.Id, bar.GetHostId());
            // 12 / 304.8 ft is 12 mm, so the bar takes the template's '12 mm' type, and the 90
            // start hook maps to the hook type of π/2 radians.
            Assert.Equal("12 mm", doc.GetElement(bar.GetTypeId()).Name);
            Assert.Equal(Math.PI / 2, ((Autodesk.Revit.DB.Structure.RebarHookType)doc.GetElement(bar.GetHookTypeId(0))).HookAngle, 6);
            Assert.Equal(ElementId.InvalidElementId, bar.GetHookTypeId(1));
        }

        [Fact]
        public void Rebar_WithoutBarTypeOrHost_Throws()
        {
            FamilyInstance beam = NewBeam().Create(doc);

            // A 0.5 ft diameter matches no bar type and must throw exactly Exception, because
            // Assert.Throws rejects subclasses. The null host needs exactly ArgumentNullException,
            // which the stub's CreateFromCurves never throws (it throws ArgumentException), so the
            // test passes only if that exception is raised before that call. Neither case may
            // leave a bar behind.
            Assert.Throws<Exception>(() => NewBar(0.5).Create(doc, beam));
            Assert.Throws<ArgumentNullException>(() => NewBar(12 / 304.8).Create(doc, null));
            Assert.Empty(All<Autodesk.Revit.DB.Structure.Rebar>());
        }
    }
}
