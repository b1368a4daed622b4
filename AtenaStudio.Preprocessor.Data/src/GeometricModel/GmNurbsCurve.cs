using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
	/// <summary>
	/// A class representing a geometric Nurbs curve.
	/// </summary>
	[SerializeName("NurbsCurve")]
	[ClassDisplayString("Nurbs curve")]
	public sealed class GmNurbsCurve : GmSimpleCurve, IHasInteractiveParts
	{
		/// <summary>
		/// Fields prefixed _d hold values read by DeserializeFrom and are consumed only by Link,
		/// which rebuilds the geometry from them.
		/// </summary>
		private List<CcPoint3d> _dSamplePoints = null;
		private int _dDegree = 0;
		private double[] _dKnotsVector = null;
		private List<CcPoint3d> _dControlPoints = null;
		private List<double> _dWeights = null;

		/// <summary>
		/// Used only by DeserializeFromProject; the curve has no geometry or control points until
		/// Link runs.
		/// </summary>
		private GmNurbsCurve()
		{

		}

		/// <summary>
		/// Constructor
		/// <param name="nurbsCurve"></param>
		/// <param name="name"></param>
		/// <param name="stamp"></param>
		/// <param name="convertBrep"></param>
		/// </summary>
		public GmNurbsCurve(CcNurbsCurve nurbsCurve, string name = null, CommandStamp stamp = null, bool convertBrep = false) : base(nurbsCurve, name, stamp, convertBrep)
        {
			// Control points are built before UpdateProperties so that any property listeners
			// already see the current list.
			UpdateControlPoints();
			UpdateProperties();
			UpdateLinkIds();
		}

		/// <summary>
		/// Clone constructor.
		/// </summary>
		/// <param name="nurbsCurve"></param>
		/// <param name="cloneType"></param>
		public GmNurbsCurve(GmNurbsCurve nurbsCurve, CloneTypes cloneType) : base(nurbsCurve, cloneType)
        {
			// Rebuilt from the cloned geometry so the clone never shares GmControlPoint objects
			// with the source curve.
			UpdateControlPoints();

			// Project clones skip registering with the end points and refreshing properties; the
			// end points are expected to be wired up later.
			if (cloneType != CloneTypes.WithLinkIds)
			{
				StartPoint.AddParentCurve(this);
				EndPoint.AddParentCurve(this);

				UpdateProperties();
				UpdateLinkIds();
			}
		}

		#region Public properties

		/// <summary>
		/// The geometric structure of the nurbs curve.
		/// </summary>
		public CcNurbsCurve CcNurbsCurve
		{
			get { return CcCurve as CcNurbsCurve; }
		}

		/// <summary>
		/// All control points of the curve.
		/// </summary>
		public List<GmControlPoint> ControlPoints { get; private set; }

		/// <summary>
		/// All inner control points of the curve.
		/// </summary>
		public List<GmControlPoint> InnerControlPoints { get; private set; }

        /// <summary>
		/// Gets the interactive parts of the curve exposed to the interactor.
		/// </summary>
        public IEnumerable<IInteractivePart> InteractiveParts 
        { 
            get
            {
				// Null until UpdateControlPoints has found geometry with control points, for
				// example on a curve that is deserialized but not yet linked.
				if (this.InnerControlPoints == null)
					return null;

				return this.InnerControlPoints.OfType<IInteractivePart>();
			}
        }

		#endregion

		#region Public methods

		/// <summary>
		/// Reverses the direction of the geometric curve.
		/// </summary>
		public override bool Reverse(CommandStamp stamp = null)
		{
			bool reversed = base.Reverse(stamp);

			// The ordering of the control points follows the curve direction, so the lists are
			// rebuilt only when the direction actually flipped.
			if (reversed)
				UpdateControlPoints();

			return reversed;
		}

		/// <summary>
		/// Translates the geometric curve.
		/// </summary>
		/// <param name="parameters"></param>
		public override void Translate(TranslationParameters parameters)
		{
			// Each transform moves the underlying geometry, which makes the cached control point
			// wrappers stale; they are rebuilt afterwards.
			base.Translate(parameters);
			UpdateControlPoints();
		}

		/// <summary>
		/// Scales the geometric curve.
		/// </summary>
		/// <param name="parameters"></param>
		public override void Scale(ScalingParameters parameters)
		{
			base.Scale(parameters);
			UpdateControlPoints();
		}

		/// <summary>
		/// Rotates the geometric curve.
		/// </summary>
		/// <param name="parameters"></param>
		public override void Rotate(RotationParameters parameters)
		{
			base.Rotate(parameters);
			UpdateControlPoints();
		}

		/// <summary>
		/// Updates the curve control points list.
		/// </summary>
		public void UpdateControlPoints()
		{
			// Leaves both lists unchanged, possibly null, when there is no geometry; the methods
			// below that iterate ControlPoints assume it has been built.
			if (CcNurbsCurve == null || CcNurbsCurve.ControlPoints == null)
				return;

			var ccControlPoints = CcNurbsCurve.ControlPoints;
			if (ccControlPoints != null)
			{
				ControlPoints = new List<GmControlPoint>(ccControlPoints.Count);
				InnerControlPoints = new List<GmControlPoint>();

				// Ids are 1-based while the index i is 0-based, so the control point at index 2
				// gets id 3.
				int id = 1;
				for (int i = 0; i < CcNurbsCurve.ControlPointsCount; ++i)
				{
					var controlPoint = new GmControlPoint(ccControlPoints[i], id, i, 0);
					ControlPoints.Add(controlPoint);

					id++;

					// The first and last control points coincide with the curve end points and are
					// owned by them, so only the inner ones are exposed for interactive editing.
					if (i != 0 && i != CcNurbsCurve.ControlPointsCount - 1)
						InnerControlPoints.Add(controlPoint);
				}
			}
		}

		/// <summary>
		/// Unselect unfocus control points of the NURBS curve.
		/// </summary>
		public void UnselectUnfocusControlPoints()
        {
			foreach (var controlPoint in ControlPoints)
				controlPoint.UnselectUnfocus();
		}

		/// <summary>
		/// Unfocus control points of the NURBS curve.
		/// </summary>
		public void UnfocusControlPoints()
        {
			foreach (var controlPoint in ControlPoints)
				controlPoint.Unfocus();
		}

		/// <summary>
		/// Unselect control points of the NURBS curve.
		/// </summary>
		public void UnselectControlPoints()
		{
			foreach (var controlPoint in ControlPoints)
				controlPoint.Unselect();
		}

		/// <summary>
		/// Has selected control point.
		/// </summary>
		public bool HasSelectedControlPoint()
        {
			// Throws if ControlPoints was never built.
			return ControlPoints.FirstOrDefault(c => c.IsSelected) != null;
        }

		/// <summary>
		/// Has focused control point.
		/// </summary>
		public bool HasFocusedControlPoint()
        {
			return ControlPoints.FirstOrDefault(c => c.IsFocused) != null;
        }

		/// <summary>
		/// Creates a clone of the curve.
		/// </summary>
		public override GmCurve CreateClone(CloneTypes cloneType)
		{
			return new GmNurbsCurve(this, cloneType);
		}

		/// <summary>
		/// Serializes the class.
		/// </summary>
		/// <param name="writer"></param>
		public override void Serialize(XmlWriter writer)
		{
			// A segment of a compound curve is written by its parent, and only while segments are
			// being serialized, so it is not saved twice.
			if (ParentCompoundCurve != null && !ActiveState.SerializingSegmentCurvesOrPoints)
				return;

			var customAttr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
			writer.WriteStartElement(customAttr.Name);

			base.Serialize(writer);

			writer.WriteAttributeString("Degree", CcNurbsCurve.Degree.ToString());

			// Sample points, when present, take priority; a curve is stored either by its
			// interpolation points or by its knots and control points, never both.
			if (CcNurbsCurve.SamplePoints != null && CcNurbsCurve.SamplePoints.Count > 0)
            {
				writer.WriteStartElement("SamplePoints");
				foreach (var point in CcNurbsCurve.SamplePoints)
				{
					writer.WriteStartElement("SamplePoint");
					// Invariant formatting keeps the file readable regardless of the machine's
					// culture, e.g. "1.5, 0, 2".
					writer.WriteAttributeString("XYZ", string.Format("{0}, {1}, {2}",
						point.X.ToInvariantString(),
						point.Y.ToInvariantString(),
						point.Z.ToInvariantString()));

					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}
            else
            {
				writer.WriteStartElement("Knots");
				writer.WriteAttributeString("Values", CcNurbsCurve.Knots.ToArray().ToStringSeparatedByComma());
				writer.WriteEndElement();

				writer.WriteStartElement("ControlPoints");
				foreach (var controlPoint in CcNurbsCurve.ControlPoints)
				{
					writer.WriteStartElement("ControlPoint");
					writer.WriteAttributeString("X", controlPoint.Location.X.ToInvariantString());
					writer.WriteAttributeString("Y", controlPoint.Location.Y.ToInvariantString());
					writer.WriteAttributeString("Z", controlPoint.Location.Z.ToInvariantString());

					writer.WriteAttributeString("Weight", controlPoint.Weight.ToInvariantString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes from XElement.
		/// </summary>
		/// <param name="element"></param>
		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			// Without a degree nothing else is read, so Link later finds no sample points and no
			// control point data.
			if (!SerializeHelper.TryLoadAttribProperty(element, "Degree", out int degree))
				return;

			_dDegree = degree;

			var samplePointsEle = element.Element("SamplePoints");
			CcPoint3d samplePoint = default(CcPoint3d);
			if (samplePointsEle != null)
			{
				_dSamplePoints = new List<CcPoint3d>();

				foreach (var pointEle in samplePointsEle.Elements("SamplePoint"))
				{
					var attr = pointEle.Attribute("XYZ");

					// Points whose coordinates fail to parse are silently dropped, which shortens
					// the list instead of aborting the load.
					if (attr != null && ParserHelper.TryParseCoordinates(attr.Value, out samplePoint))
						_dSamplePoints.Add(samplePoint);
				}
			}
            else
            {
				var controlPointsEle = element.Element("ControlPoints");
				if (controlPointsEle == null)
				{
					RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "ControlPoints");
					return;
				}

				_dControlPoints = new List<CcPoint3d>();
				_dWeights = new List<double>();

				// A control point missing any of X, Y, Z or Weight is skipped, so the point and
				// weight lists always stay the same length.
				foreach (var controlPointEle in controlPointsEle.Elements("ControlPoint"))
				{
					if (SerializeHelper.TryLoadAttribProperty(controlPointEle, "X", out double x) &&
						SerializeHelper.TryLoadAttribProperty(controlPointEle, "Y", out double y) &&
						SerializeHelper.TryLoadAttribProperty(controlPointEle, "Z", out double z) &&
						SerializeHelper.TryLoadAttribProperty(controlPointEle, "Weight", out double w))
					{
						_dControlPoints.Add(new CcPoint3d(x, y, z));
						_dWeights.Add(w);
					}
				}

				var knotsEle = element.Element("Knots");
				if (knotsEle == null)
				{
					RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "Knots");
					return;
				}

				// When the knots cannot be parsed the knot vector stays null while the control
				// points are already loaded.
				if (!SerializeHelper.TryLoadArrayAttribProperty(knotsEle, "Values", out double[] knots))
					return;

				_dKnotsVector = knots;
			}
		}

		/// <summary>
		/// Deserializes XElement.
		/// </summary>
		/// <param name="element"></param>
		public static GmNurbsCurve DeserializeFromProject(XElement element)
		{
			var nurbsCurve = new GmNurbsCurve();
			nurbsCurve.DeserializeFrom(element);

			return nurbsCurve;
		}

		/// <summary>
		/// Updates the temporary object ids defined in the curve serialization with the actual ids.
		/// </summary>
		public override void UpdateLinkIds()
		{
			base.UpdateLinkIds();
		}

		/// <summary>
		/// Links the curve to its parent objects after deserialization.
		/// </summary>
		public override void Link()
		{
			base.Link();

			// Geometry is rebuilt only when the base class allows a deserialization link;
			// otherwise only the properties are refreshed.
			if (CanDeserializeLink())
			{
				CcMessageLog.Init(this.Id, CcCurveType.NurbsCurve, nameof(Link));
				if (_dSamplePoints != null)
                {
					// The curve is interpolated through the sample points and pinned to the actual
					// end point objects, so moved end points are respected.
					var ccCurve = CcNurbsCurve.CreateThroughPoints(_dDegree, _dSamplePoints, _startPoint.CcPoint, _endPoint.CcPoint, this.Id);
					// A curve whose mesh falls outside the allowed space is discarded and the
					// object is left without geometry.
					if (ccCurve != null && GmObjectConstants.IsMeshInSpace(ccCurve.CurveMesh))
						CcGeometry = ccCurve;
					else
						CcGeometry = null;
				}
				else
                {
					var ccCurve = CcNurbsCurve.Create(_dDegree, _dControlPoints, _dKnotsVector, _dWeights, StartPoint.CcPoint, EndPoint.CcPoint);
					if (ccCurve != null && GmObjectConstants.IsMeshInSpace(ccCurve.CurveMesh))
                    {
						CcGeometry = ccCurve;
						// Unlike the interpolation path, this constructor is not given the id, so
						// the id is assigned here.
						CcGeometry.Id = this.Id;
					}
					else
						CcGeometry = null;
				}

				if (CcMessageLog.HasErrors)
					MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the NURBS curve {Id}.", CcMessageLog.ErrorDetails());

				// Must follow the geometry rebuild because the control points are read from the
				// new CcNurbsCurve.
				UpdateControlPoints();

				DeserializePostLink();
			}

			// A render object is created only if none exists yet.
			UpdateProperties(RBO == null);
		}

		#endregion
	}
}
