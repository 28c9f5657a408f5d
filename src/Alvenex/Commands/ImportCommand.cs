using Alvenex.Models;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms; // Para el diálogo que pide el archivo

namespace Alvenex.Commands
{
    /// <summary>
    /// Comando del botón "Import Model": lee un modelo de Alvenex (JSON)
    /// y lo construye en el documento activo de Revit.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class ImportCommand : IExternalCommand
    {
        /// <summary>
        /// Pide el archivo del modelo y lo importa en el documento activo.
        /// </summary>
        /// <param name="commandData">Datos de la sesión actual de Revit.</param>
        /// <param name="message">Mensaje de error que Revit muestra si el comando falla.</param>
        /// <param name="elements">Elementos señalados si el comando falla.</param>
        /// <returns>Devuelve Cancelled si no se elige un archivo; si no, el resultado de la importación.</returns>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Title = "Import alvenex Model", Filter = "Alvenex model (*.json)|*.json" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return Result.Cancelled;
                }

                Document doc = commandData.Application.ActiveUIDocument.Document;
                return Import(doc, dialog.FileName, ref message);
            }
        }

        /// <summary>
        /// Crea en una sola transacción los pisos, ejes, columnas, vigas, muros, losas y al final las barras del modelo.
        /// Si algo falla no se guarda nada.
        /// </summary>
        /// <param name="doc">Documento donde se construye el modelo.</param>
        /// <param name="path">Ruta del archivo JSON del modelo.</param>
        /// <param name="message">Mensaje de la excepción si la importación falla.</param>
        /// <returns>Devuelve Succeeded o Failed.</returns>
        public Result Import(Document doc, string path, ref string message)
        {
            try
            {
                Modelo modelo = JsonConvert.DeserializeObject<Modelo>(File.ReadAllText(path), new CurveLoopConverter());

                using (Transaction transaction = new Transaction(doc, "Import Alvenex Model"))
                {
                    transaction.Start();

                    // Los pisos primero: los demás buscan sus niveles por nombre.
                    foreach (Piso piso in modelo.Pisos) piso.Create(doc);
                    foreach (Axis axis in modelo.Axes) axis.Create(doc);
                    foreach (Column column in modelo.Columns) column.Create(doc);
                    foreach (Beam beam in modelo.Beams) beam.Create(doc);
                    foreach (Models.Wall wall in modelo.Walls) wall.Create(doc);
                    foreach (Models.Solid solid in modelo.Solids) solid.Create(doc);

                    // Las barras al final, cada una en su columna o viga (una viga sin piso se omite con sus barras).
                    foreach (Column column in modelo.Columns)
                    {
                        foreach (Models.Rebar rebar in column.Rebars) rebar.Create(doc, column.RvtColumn);
                    }
                    foreach (Beam beam in modelo.Beams)
                    {
                        if (beam.RvtBeam == null) continue;
                        foreach (Models.Rebar rebar in beam.Rebars) rebar.Create(doc, beam.RvtBeam);
                    }

                    transaction.Commit();
                }
                return Result.Succeeded;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return Result.Failed;
            }
        }

        // Contenido del archivo del modelo.
        private class Modelo
        {
            public List<Piso> Pisos { get; set; } = new List<Piso>();
            public List<Axis> Axes { get; set; } = new List<Axis>();
            public List<Column> Columns { get; set; } = new List<Column>();
            public List<Beam> Beams { get; set; } = new List<Beam>();
            public List<Models.Wall> Walls { get; set; } = new List<Models.Wall>();
            public List<Models.Solid> Solids { get; set; } = new List<Models.Solid>();
        }

        // Lee un lazo del contorno de una losa (lista de puntos) como CurveLoop, cerrado del último punto al primero.
        private class CurveLoopConverter : JsonConverter<CurveLoop>
        {
            public override CurveLoop ReadJson(JsonReader reader, Type objectType, CurveLoop existingValue, bool hasExistingValue, JsonSerializer serializer)
            {
                List<XYZ> points = serializer.Deserialize<List<XYZ>>(reader);
                CurveLoop loop = new CurveLoop();
                for (int i = 0; i < points.Count; i++)
                {
                    loop.Append(Line.CreateBound(points[i], points[(i + 1) % points.Count]));
                }
                return loop;
            }

            public override void WriteJson(JsonWriter writer, CurveLoop value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }
        }
    }
}
