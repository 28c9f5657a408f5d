// Stand-in de la API de Revit (RevitAPI.dll): no es Revit. Geometría vectorial y conversión de unidades.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    // Punto o vector en 3D.
    public class XYZ
    {
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public static XYZ BasisZ { get; } = new XYZ(0, 0, 1);

        public static XYZ operator +(XYZ a, XYZ b) => new XYZ(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static XYZ operator -(XYZ a, XYZ b) => new XYZ(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static XYZ operator *(XYZ a, double k) => new XYZ(a.X * k, a.Y * k, a.Z * k);

        public double GetLength() => Math.Sqrt(DotProduct(this));
        public XYZ Normalize() => this * (1 / GetLength());
        public double DotProduct(XYZ other) => X * other.X + Y * other.Y + Z * other.Z;
        public XYZ CrossProduct(XYZ other) => new XYZ(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        public bool IsAlmostEqualTo(XYZ other) => (this - other).GetLength() < 1e-9;
        public override string ToString() => FormattableString.Invariant($"({X:0.###}, {Y:0.###}, {Z:0.###})");
    }

    // Punto o vector en 2D.
    public class UV
    {
        public UV(double u, double v)
        {
            U = u;
            V = v;
        }

        public double U { get; }
        public double V { get; }

        public static UV operator -(UV a, UV b) => new UV(a.U - b.U, a.V - b.V);
        public double AngleTo(UV other) => Math.Acos((U * other.U + V * other.V) / Math.Sqrt((U * U + V * V) * (other.U * other.U + other.V * other.V)));
    }

    public abstract class Curve
    {
        internal XYZ[] ends;
        public XYZ GetEndPoint(int index) => ends[index];
    }

    public class Line : Curve
    {
        /// <summary>
        /// Revit rejects lines shorter than the application's ShortCurveTolerance. This stub
        /// rejects only ends within 1e-9 of each other, so it accepts shorter lines that Revit
        /// refuses.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            // Como Revit, una línea de largo cero no se crea
            if (endpoint1.IsAlmostEqualTo(endpoint2))
                throw new ArgumentException("Curve length is too small.");
            return new Line { ends = new[] { endpoint1, endpoint2 } };
        }
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        private readonly List<Curve> curves = new List<Curve>();

        /// <summary>
        /// Revit's Append throws when the curve does not start where the previous one ends. This
        /// stub appends any curve, so a broken loop shows only when IsOpen is called, as
        /// Floor.Create does.
        /// </summary>
        public void Append(Curve curve) => curves.Add(curve);

        // Abierto si alguna curva no termina donde empieza la siguiente (la última con la primera)
        public bool IsOpen() => curves.Count == 0 || curves.Where((c, i) => !c.GetEndPoint(1).IsAlmostEqualTo(curves[(i + 1) % curves.Count].GetEndPoint(0))).Any();

        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class Plane
    {
        public XYZ Normal { get; private set; }
        public XYZ Origin { get; private set; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin) => new Plane { Normal = normal, Origin = origin };
    }

    // Unidad: cuántos pies (unidad interna) vale una unidad.
    public class ForgeTypeId
    {
        internal readonly double feetPerUnit;
        internal ForgeTypeId(double feetPerUnit) { this.feetPerUnit = feetPerUnit; }
    }

    public static class UnitTypeId
    {
        public static ForgeTypeId Feet { get; } = new ForgeTypeId(1);
        public static ForgeTypeId Meters { get; } = new ForgeTypeId(1 / 0.3048);
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId(1 / 304.8);
    }

    public static class UnitUtils
    {
        public static double ConvertToInternalUnits(double value, ForgeTypeId unitTypeId) => value * unitTypeId.feetPerUnit;
        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId) => value * currentUnitTypeId.feetPerUnit / desiredUnitTypeId.feetPerUnit;
    }

    public static class ElementTransformUtils
    {
        // Gira el punto o los extremos de la curva de ubicación del elemento alrededor del eje (fórmula de Rodrigues)
        public static void RotateElement(Document document, ElementId elementId, Line axis, double angle)
        {
            // Revit also turns the element itself. This stub only moves its point or its curve
            // ends.
            document.CheckTransaction();
            Location location = document.GetElement(elementId).Location;
            XYZ origin = axis.GetEndPoint(0);
            XYZ k = (axis.GetEndPoint(1) - origin).Normalize();
            Func<XYZ, XYZ> rotate = p =>
            {
                XYZ v = p - origin;
                return origin + v * Math.Cos(angle) + k.CrossProduct(v) * Math.Sin(angle) + k * (k.DotProduct(v) * (1 - Math.Cos(angle)));
            };
            if (location is LocationPoint point)
                point.Point = rotate(point.Point);
            else if (location is LocationCurve line)
                line.Curve = Line.CreateBound(rotate(line.Curve.GetEndPoint(0)), rotate(line.Curve.GetEndPoint(1)));
        }
    }
}
