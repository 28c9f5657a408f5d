/*
 * Checks that Piso and Axis each create one element in the document prepared by RevitTest, reading
 * it back by id. It also checks that the ribbon icon resource loads as a Bitmap.
 */
using Alvenex.Models;
using Autodesk.Revit.DB;
using System.Drawing;
using Xunit;

namespace Alvenex.Tests
{
    public class ModelsTests : RevitTest
    {
        [Fact]
        public void Piso_CreatesNamedLevelAtItsElevation()
        {
            Level level = new Piso { Name = "Azotea", Elevation = 19.68 }.Create(doc);

            // Same, not Equal, so the returned level must be the very instance the document holds.
            Assert.Same(level, doc.GetElement(level.Id));
            Assert.Equal("Azotea", level.Name);
            // Exact equality, so the elevation is stored as given, with no unit conversion.
            Assert.Equal(19.68, level.Elevation);
        }

        [Fact]
        public void Axis_CreatesNamedGridOnItsLine()
        {
            Grid grid = new Axis { Name = "A", StartPoint = new XYZ(0, 0, 0), EndPoint = new XYZ(30, 0, 0) }.Create(doc);

            Assert.Same(grid, doc.GetElement(grid.Id));
            Assert.Equal("A", grid.Name);
            Assert.True(grid.Curve.GetEndPoint(1).IsAlmostEqualTo(new XYZ(30, 0, 0)));
        }

        [Fact]
        public void RibbonIcon_LoadsAsBitmap()
        {
            Assert.IsType<Bitmap>(SyteDor.Properties.Resources.alvenex_ico);
        }
    }
}
