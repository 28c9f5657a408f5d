/*
 * Tests the Wall and Solid models: each creates an element plus a type named from its dimensions,
 * and reuses an equal type when one exists. NewWall and NewSlab build fixed inputs on the Piso 1
 * and Piso 2 levels from RevitTest. TypeOf then reads back the type the created element uses.
 */
using Alvenex.Models;
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Alvenex.Tests
{
    // Muros y losas, con los tipos que crean o reutilizan.
    public class WallSolidTests : RevitTest
    {
        /// <summary>
        /// The default wall runs 20 along X from the origin, from Piso 1 to Piso 2, with width
        /// 0.656 and fc 25.
        /// </summary>
        private static Models.Wall NewWall(double width = 0.656, double rotation = 0)
        {
            return new Models.Wall
            {
                BaseFloor = "Piso 1", TopFloor = "Piso 2", StartPoint = new XYZ(0, 0, 0), EndPoint = new XYZ(20, 0, 0),
                PlanRotation = rotation, Fc = 25, Width = width, Height = 9.84
            };
        }

        /// <summary>
        /// Builds a 20 by 20 square at height 9.84, the elevation of Piso 2.
        /// </summary>
        private static Solid NewSlab(double thickness)
        {
            CurveLoop square = new CurveLoop();
            XYZ[] corners = { new XYZ(0, 0, 9.84), new XYZ(20, 0, 9.84), new XYZ(20, 20, 9.84), new XYZ(0, 20, 9.84) };
            for (int i = 0; i < 4; i++)
            {
                // (i + 1) % 4 closes the loop: for i = 3 it links the last corner back to
                // corners[0].
                square.Append(Line.CreateBound(corners[i], corners[(i + 1) % 4]));
            }
            return new Solid { BaseFloor = "Piso 2", Thickness = thickness, Outline = new List<CurveLoop> { square } };
        }

        /// <summary>
        /// The cast throws if the element's type is not a T.
        /// </summary>
        private T TypeOf<T>(Element element) where T : HostObjAttributes => (T)doc.GetElement(element.GetTypeId());

        [Fact]
        public void Wall_CreatesWallOfAConcreteTypeNamedByWidthAndFc()
        {
            Autodesk.Revit.DB.Wall wall = NewWall().Create(doc);

            WallType type = TypeOf<WallType>(wall);
            CompoundStructureLayer layer = type.GetCompoundStructure().GetLayers().Single();
            // The width 0.656 is in feet, and 0.656 × 0.3048 ≈ 0.2 m, so the name shows metres
            // while the layer keeps 0.656.
            Assert.Equal("Concrete wall e=0.2m fc=25", type.Name);
            Assert.Equal(0.656, layer.Width);
            Assert.Equal("Concrete", doc.GetElement(layer.MaterialId).Name);
            Assert.Equal(piso1.Id, wall.LevelId);
            Assert.True(CurveOf(wall).GetEndPoint(1).IsAlmostEqualTo(new XYZ(20, 0, 0)));
        }

        [Fact]
        public void Wall_ReusesItsTypeAndAnExistingConcreteMaterial()
        {
            // A material named "Concreto" already in the document is taken as the concrete
            // material, so no "Concrete" material is added.
            ElementId concreto = Material.Create(doc, "Concreto");

            WallType first = TypeOf<WallType>(NewWall().Create(doc));
            WallType second = TypeOf<WallType>(NewWall().Create(doc));

            Assert.Same(first, second);
            Assert.Equal(concreto, first.GetCompoundStructure().GetLayers().Single().MaterialId);
            Assert.Single(All<Material>());
            // Two wall types in all, so the second wall adds no type.
            Assert.Equal(2, All<WallType>().Count);
        }

        [Fact]
        public void Wall_OfWidthZero_IsRefused()
        {
            // Width 0 must throw before any wall is added.
            Assert.Throws<ArgumentOutOfRangeException>(() => NewWall(0).Create(doc));
            Assert.Empty(All<Autodesk.Revit.DB.Wall>());
        }

        [Fact]
        public void Wall_PlanRotation_TurnsItAboutItsStart()
        {
            // A 90 rotation about the start moves the end from (20, 0, 0) to (0, 20, 0), so the
            // rotation is in degrees and turns counterclockwise.
            Autodesk.Revit.DB.Wall wall = NewWall(rotation: 90).Create(doc);

            Assert.True(CurveOf(wall).GetEndPoint(0).IsAlmostEqualTo(new XYZ(0, 0, 0)));
            Assert.True(CurveOf(wall).GetEndPoint(1).IsAlmostEqualTo(new XYZ(0, 20, 0)));
        }

        [Fact]
        public void Solid_CreatesFloorOnItsLevelWithATypeOfItsThickness()
        {
            Floor floor = NewSlab(0.2).Create(doc);

            FloorType type = TypeOf<FloorType>(floor);
            Assert.Equal("Concrete solid e=0.2m", type.Name);
            // Thickness is given in metres and the layer width is in feet: 0.2 / 0.3048 ≈ 0.656,
            // compared to 9 decimals.
            Assert.Equal(0.2 / 0.3048, type.GetCompoundStructure().GetLayerWidth(0), 9);
            Assert.Equal(piso2.Id, floor.LevelId);
        }

        [Fact]
        public void Solid_ReusesAConcreteSolidTypeOfItsThickness_ElseDuplicatesOne()
        {
            FloorType first = TypeOf<FloorType>(NewSlab(0.2).Create(doc));
            FloorType same = TypeOf<FloorType>(NewSlab(0.2).Create(doc));
            FloorType thicker = TypeOf<FloorType>(NewSlab(0.25).Create(doc));

            Assert.Same(first, same);
            Assert.Equal("Concrete solid e=0.25m", thicker.Name);
            Assert.Equal(0.25 / 0.3048, thicker.GetCompoundStructure().GetLayerWidth(0), 9);
            Assert.Equal(0.2 / 0.3048, first.GetCompoundStructure().GetLayerWidth(0), 9);
            // Three floor types, with first and same counted once, and the 0.25 type added
            // alongside the 0.2 type.
            Assert.Equal(3, All<FloorType>().Count);
        }
    }
}
