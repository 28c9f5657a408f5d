// Stand-in de la API de Revit (RevitAPI.dll): no es Revit. Tipos de barra y gancho, y barras de refuerzo en su anfitrión.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Structure
{
    public enum StructuralType { Beam = 1, Column = 3 }

    public enum RebarStyle { Standard = 0 }

    public enum RebarHookOrientation { Left = 1 }

    public class RebarBarType : ElementType
    {
        public double BarModelDiameter { get; set; }
    }

    public class RebarHookType : ElementType
    {
        public double HookAngle { get; set; }
    }

    public class RebarShape : ElementType { }

    public class Rebar : Element
    {
        private ElementId hostId;
        private ElementId[] hookTypeIds;

        // Barra en el anfitrión con ese tipo, esos ganchos (null: ninguno) y esas curvas, en el plano normal a norm
        public static Rebar CreateFromCurves(Document doc, RebarStyle style, RebarBarType barType, RebarHookType startHook, RebarHookType endHook, Element host, XYZ norm,
            IList<Curve> curves, RebarHookOrientation startHookOrient, RebarHookOrientation endHookOrient, bool useExistingShapeIfPossible, bool createNewShape)
        {
            if (host == null)
                throw new ArgumentException("The host is null.", nameof(host));
            if (curves.Any(c => !(Math.Abs(norm.Normalize().DotProduct((c.GetEndPoint(1) - c.GetEndPoint(0)).Normalize())) < 1e-9)))
                throw new ArgumentException("The norm is not perpendicular to the curves.", nameof(norm));
            return doc.Add(new Rebar
            {
                Name = barType.Name,
                typeId = barType.Id,
                hostId = host.Id,
                hookTypeIds = new[] { startHook?.Id ?? ElementId.InvalidElementId, endHook?.Id ?? ElementId.InvalidElementId },
                Location = new LocationCurve { Curve = curves[0] }
            });
        }

        public ElementId GetHostId() => hostId;
        public ElementId GetHookTypeId(int end) => hookTypeIds[end];
    }
}
