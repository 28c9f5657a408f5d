/*
 * Runs ImportCommand.Import on a new Document and checks the elements left in it. One test uses
 * the example JSON model and one uses a temp file holding a zero-width wall. This class does not
 * derive from RevitTest, so no transaction is open and no levels exist before Import runs. The
 * failure test depends on that when it asserts that no level remains.
 */
using Alvenex.Commands;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Alvenex.Tests
{
    public class ImportCommandTests
    {
        private readonly Document doc = new Document();

        /// <summary>
        /// The assertions compare whole sequences, so they depend on the order in which the
        /// collector returns elements.
        /// </summary>
        private T[] All<T>() where T : Element => new FilteredElementCollector(doc).OfClass(typeof(T)).Cast<T>().ToArray();

        private string LevelName(Element element) => doc.GetElement(element.LevelId).Name;

        [Fact]
        public void Import_BuildsTheExampleModel()
        {
            // Climbs five directories from the test binary's base directory to reach
            // examples/model.json, so a change in output folder depth breaks the path.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "..", "examples", "model.json");
            string message = null;

            Assert.Equal(Result.Succeeded, new ImportCommand().Import(doc, path, ref message));

            Assert.Equal(new[] { "Piso 1", "Piso 2" }, All<Level>().Select(l => l.Name));
            Assert.Equal(new[] { "A", "B", "1", "2" }, All<Grid>().Select(g => g.Name));
            // Columns are told apart by having a top-level parameter, and every other family
            // instance is counted as a beam.
            FamilyInstance[] columns = All<FamilyInstance>().Where(f => f.get_Parameter(BuiltInParameter.FAMILY_TOP_LEVEL_PARAM) != null).ToArray();
            FamilyInstance[] beams = All<FamilyInstance>().Except(columns).ToArray();
            Assert.Equal(new[] { "Piso 1", "Piso 1", "Piso 1" }, columns.Select(LevelName));
            Assert.Equal(new[] { "Piso 2", "Piso 2" }, beams.Select(LevelName));
            Assert.Equal(new[] { "Piso 1", "Piso 1" }, All<Wall>().Select(LevelName));
            Assert.Equal(new[] { "Piso 2" }, All<Floor>().Select(LevelName));
            // Expected rebar hosts are two on the first column, two on the first beam and one on
            // the second beam.
            Assert.Equal(new[] { columns[0].Id, columns[0].Id, beams[0].Id, beams[0].Id, beams[1].Id },
                All<Autodesk.Revit.DB.Structure.Rebar>().Select(r => r.GetHostId()));
        }

        [Fact]
        public void Import_WallOfWidthZero_FailsAndLeavesNothing()
        {
            // GetTempFileName creates an empty file, which is then overwritten with the JSON.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, @"{ ""Pisos"": [ { ""Name"": ""Piso 1"", ""Elevation"": 0 } ],
                ""Walls"": [ { ""BaseFloor"": ""Piso 1"", ""TopFloor"": ""Piso 1"", ""StartPoint"": { ""X"": 0, ""Y"": 0, ""Z"": 0 },
                               ""EndPoint"": { ""X"": 10, ""Y"": 0, ""Z"": 0 }, ""Fc"": 25, ""Width"": 0, ""Height"": 9.84 } ] }");
            string message = null;

            Assert.Equal(Result.Failed, new ImportCommand().Import(doc, path, ref message));

            // StartsWith lets the message carry more detail after the validation text.
            Assert.StartsWith("Width must be > 0.", message);
            // The level from Pisos is expected to be gone as well, so a wall failure must undo the
            // whole import.
            Assert.Empty(All<Level>());
            Assert.Empty(All<Wall>());
        }
    }
}
