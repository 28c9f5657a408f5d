using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using System;
using System.Collections.Generic;

namespace Alvenex.Models
{
    // Modelo intermedio que contiene todas las propiedades para crear una 
    // barra de refuerzo en una viga/columna
    public class Rebar
    {
        private double diameter;
        private XYZ startPoint;
        private XYZ endPoint;
        private double startHook;
        private double endHook;
        private double startHookLength;
        private double endHookLength;
        private string comments;
        private Autodesk.Revit.DB.Structure.Rebar rvtRebar;

        // Propiedad para almacenar el diámetro.
        public double Diameter { get; set; }
        // Propiedad para almacenar el punto de inicio.
        public XYZ StartPoint { get; set; }
        // Propiedad para almacenar el punto de fin.
        public XYZ EndPoint { get; set; }
        // Propiedad para almacenar el ángulo del gancho al inicio.
        public double StartHook { get; set; }
        // Propiedad para almacenar el ángulo del gancho al final.
        public double EndHook { get; set; }
        // Propiedad para almacenar la longitud del gancho al inicio.
        public double StartHookLength { get; set; }
        // Propiedad para almacenar la longitud del gancho al final.
        public double EndHookLength { get; set; }
        // Propiedad para almacenar comentarios.
        public string Comments { get; set; }
        // Propiedad para almacenar el resultado de la creación del elemento.
        public Autodesk.Revit.DB.Structure.Rebar RvtRebar { get; set; }

        /// <summary>
        /// Método para crear una barra de refuerzo en el modelo de Revit.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="hostElement"></param>
        /// <returns></returns>
        public Autodesk.Revit.DB.Structure.Rebar Create(Document doc, Element hostElement)
        {
            // Verificar si hostElement es nulo
            if (hostElement == null)
            {
                // The host is checked first because its Location is read further down.
                throw new ArgumentNullException("hostElement", "El elemento anfitrión no puede ser nulo.");
            }

            // Obtener el tipo de barra de refuerzo adecuado
            RebarBarType rebarBarType = GetRebarBarType(doc);
            // The bar type is matched on BarModelDiameter within 0.0001 internal units (feet), so
            // Diameter must be in feet; for example, 12 mm ≈ 0.03937 ft. The first match wins.
            if (rebarBarType == null)
            {
                throw new Exception("No se encontró un tipo de barra de refuerzo adecuado.");
            }

            // Crear la curva de la barra de refuerzo
            Curve rebarCurve = Line.CreateBound(StartPoint, EndPoint);

            // Crear ganchos
            RebarHookType rebarHookStart = GetHookType(doc, StartHook);
            // Each lookup returns null when no hook type has that angle. CreateFromCurves accepts
            // a null hook type, meaning that end gets no hook.
            RebarHookType rebarHookEnd = GetHookType(doc, EndHook);

            // Una columna vertical se ubica en un punto: su eje es la vertical por ese punto
            Curve hostCurve = hostElement.Location is LocationPoint hostPoint ? Line.CreateBound(hostPoint.Point, hostPoint.Point + XYZ.BasisZ)
                : ((LocationCurve)hostElement.Location).Curve;

            UV hostPointProj = new UV(hostCurve.GetEndPoint(0).X,
                hostCurve.GetEndPoint(0).Y);
            UV rebarPointProj = new UV(this.StartPoint.X,
                this.StartPoint.Y);
            UV vectorPoints = hostPointProj - rebarPointProj;
            double compass = vectorPoints.AngleTo(new UV(0, 1));
            XYZ normalVector = (this.EndPoint - this.StartPoint).Normalize();
            Plane planeRebar = Plane.CreateByNormalAndOrigin(normalVector, this.StartPoint);

            // Normal del plano de la barra: perpendicular a la barra y a la dirección hacia el eje del anfitrión,
            // para que los ganchos giren hacia el anfitrión.
            XYZ norm = normalVector.CrossProduct(hostCurve.GetEndPoint(0) - this.StartPoint);
            // norm is the zero vector when the host's first end point lies on the bar's line, so
            // the bar must be offset from it. Both ends use Left relative to norm. The two true
            // flags let Revit reuse a matching shape or create a new one.
            RvtRebar = Autodesk.Revit.DB.Structure.Rebar.CreateFromCurves(doc, RebarStyle.Standard, rebarBarType, rebarHookStart, rebarHookEnd,
                hostElement, norm, new List<Curve> { rebarCurve }, RebarHookOrientation.Left, RebarHookOrientation.Left, true, true);

            return RvtRebar;
        }

        /// <summary>
        /// Método para obtener el tipo de barra de refuerzo adecuado
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private RebarBarType GetRebarBarType(Document doc)
        {
            // Obtener el tipo de barra de refuerzo adecuado
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(RebarBarType));
            foreach (Element elem in collector)
            {
                RebarBarType rebarBarType = (RebarBarType)elem;
                double diameter = rebarBarType.BarModelDiameter;
                if (Math.Abs(diameter - this.Diameter) < 0.0001)
                {
                    return rebarBarType;
                }
            }
            return null;
        }

        /// <summary>
        /// Método para obtener la forma de la barra de refuerzo
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private RebarShape GetRebarShape(Document doc)
        {
            // Obtener la forma de la barra de refuerzo adecuada
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(RebarShape));
            foreach (RebarShape rebarShape in collector)
            {
                if (rebarShape.Name.Equals("Straight", StringComparison.InvariantCultureIgnoreCase))
                {
                    return rebarShape;
                }
            }
            return null;
        }

        /// <summary>
        /// Método auxiliar para obtener el tipo de gancho
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="hookAngle"></param>
        /// <returns></returns>
        private RebarHookType GetHookType(Document doc, double hookAngle)
        {
            // Obtener el tipo de gancho adecuado
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            collector.OfClass(typeof(RebarHookType));
            foreach (Element elem in collector)
            {
                RebarHookType rebarHookType = (RebarHookType)elem;
                double hook = rebarHookType.HookAngle;

                // HookAngle is in radians while hookAngle is in degrees; for example, 90 → 1.5708
                // and 135 → 2.3562. The tolerance is 0.0001 rad, and the first match wins.
                if (Math.Abs(hook - hookAngle * (Math.PI / 180)) < 0.0001)
                {
                    return rebarHookType;
                }
            }
            return null;
        }
    }
}
