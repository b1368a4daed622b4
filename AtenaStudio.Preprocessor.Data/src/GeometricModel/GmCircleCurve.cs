using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
	/// <summary>
	/// A class representing a geometric Circle curve.
	/// </summary>
	[SerializeName("Circle")]
	[ClassDisplayString("Circle curve")]
	public sealed class GmCircleCurve : GmSimpleCurve
	{
		#region Private variables

		/// <summary>
		/// Stores the loaded radius and plane until Link builds the circle; an Unset plane marks
		/// that loading failed.
		/// </summary>
		private double _dRadius;
		private CcPlane _dPlane = CcPlane.Unset;

		#endregion

		private GmCircleCurve()
		{

		}

		/// <summary>
		/// Constructor
		/// <param name="circle"></param>
		/// <param name="name"></param>
		/// <param name="stamp"></param>
		/// <param name="convertBrep"></param>
		/// </summary>
		public GmCircleCurve(CcCircleCurve circle, string name = null, CommandStamp stamp = null, bool convertBrep = false) : base(circle, name, stamp, convertBrep)
        {

		}

		/// <summary>
		/// Clone constructor.
		/// </summary>
		/// <param name="curve"></param>
		/// <param name="cloneType"></param>
		public GmCircleCurve(GmCircleCurve curve, CloneTypes cloneType) : base(curve, cloneType)
        {
			// Only WithLinks and WithoutLinks clones register with the end points and refresh; other clone
			// types leave this to the caller.
			if (cloneType == CloneTypes.WithLinks || cloneType == CloneTypes.WithoutLinks)
			{
				StartPoint.AddParentCurve(this);
				EndPoint.AddParentCurve(this);

				UpdateLinkIds();
				UpdateProperties();
			}
		}

        #region Public properties

		/// <summary>
		/// The geometric structure of the circle curve.
		/// </summary>
		public CcCircleCurve CcCircleCurve
        {
            get { return CcGeometry as CcCircleCurve; }
        }

        /// <summary>
        /// The radius of the circle.
        /// </summary>
        public double Radius
        {
            // Returns 0 when there is no geometry, which Serialize then writes and which makes
            // Link skip the curve on reload.
            get { return CcCircleCurve == null ? 0 : CcCircleCurve.Radius; }
        }

        /// <summary>
        /// The center of the circle.
        /// </summary>
        public CcPoint3d Center
        {
            get { return CcCircleCurve == null ? CcPoint3d.Unset : CcCircleCurve.Plane.Origin; }
        }

		#endregion

		/// <summary>
		/// Updates the properties of the curve.
		/// </summary>
		/// <param name="createRBO"></param>
		protected override void UpdateProperties(bool createRBO = true)
        {
			// Raised before the base update so listeners see the radius and center of the current
			// geometry.
			RaisePropertyChanged(nameof(Radius), true);
			RaisePropertyChanged(nameof(Center), true);

			base.UpdateProperties(createRBO);
		}

		#region Public methods

		/// <summary>
		/// Serializes the class.
		/// </summary>
		/// <param name="writer"></param>
		public override void Serialize(XmlWriter writer)
		{
			var customAttr = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
			writer.WriteStartElement(customAttr.Name);

			base.Serialize(writer);

			writer.WriteAttributeString("Radius", this.Radius.ToInvariantString());

			writer.WriteStartElement("Plane");
			// The plane stores only origin and two axes; the normal follows from them when the
			// plane is rebuilt.
			writer.WriteAttributeString("Origin", 
				new double[] { this.Plane.Origin.X, this.Plane.Origin.Y, this.Plane.Origin.Z }.ToStringSeparatedByComma());
			writer.WriteAttributeString("XAxis",
				new double[] { this.Plane.XAxis.X, this.Plane.XAxis.Y, this.Plane.XAxis.Z }.ToStringSeparatedByComma());
			writer.WriteAttributeString("YAxis",
				new double[] { this.Plane.YAxis.X, this.Plane.YAxis.Y, this.Plane.YAxis.Z }.ToStringSeparatedByComma());
			writer.WriteEndElement();

			writer.WriteEndElement();
		}

		/// <summary>
		/// Deserializes from XElement.
		/// </summary>
		/// <param name="element"></param>
		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			if (!SerializeHelper.TryLoadAttribProperty(element, "Radius", out double radius))
				return;

			// Overwritten again below; if the plane cannot be read, the radius stays set while the
			// plane stays Unset, and Link still skips the curve.
			_dRadius = radius;

			var planeEle = element.Element("Plane");
			if (planeEle == null)
			{
				RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "Plane");
				return;
			}

			if (!SerializeHelper.TryLoadArrayAttribProperty(planeEle, "Origin", out double[] origin, true, 3))
				return;

			if (!SerializeHelper.TryLoadArrayAttribProperty(planeEle, "XAxis", out double[] xAxis, true, 3))
				return;

			if (!SerializeHelper.TryLoadArrayAttribProperty(planeEle, "YAxis", out double[] yAxis, true, 3))
				return;

			var planeOrigin = new CcPoint3d(origin[0], origin[1], origin[2]);
			var planeXAxis = new CcVector3d(xAxis[0], xAxis[1], xAxis[2]);
			var planeYAxis = new CcVector3d(yAxis[0], yAxis[1], yAxis[2]);

			var plane = new CcPlane(planeOrigin, planeXAxis, planeYAxis);

			// For example, parallel or zero-length axes give an invalid plane, which is reported
			// and leaves the curve unlinked.
			if (!plane.IsValid)
			{
				RegularMessages.ErrorInvalidObject("plane", plane.ToString());
				return;
			}

			_dRadius = radius;
			_dPlane = plane;
		}

		/// <summary>
		/// Deserializes XElement.
		/// </summary>
		/// <param name="element"></param>
		public static GmCircleCurve DeserializeFromProject(XElement element)
		{
			var circleCurve = new GmCircleCurve();
			circleCurve.DeserializeFrom(element);

			return circleCurve;
		}

		/// <summary>
		/// Creates a clone of the curve.
		/// </summary>
		public override GmCurve CreateClone(CloneTypes cloneType)
		{
			return new GmCircleCurve(this, cloneType);
		}

		/// <summary>
		/// Links the curve to its parent objects after deserialization.
		/// </summary>
		public override void Link()
		{
			base.Link();

			// All conditions must hold; a zero or negative radius or a missing end point leaves
			// the geometry unbuilt without any error message.
			bool linked =
				ActiveState.Deserializing &&
				_startPoint != null &&
				_endPoint != null &&
				_dRadius > 0 &&
				_dPlane != CcPlane.Unset;

			if (linked)
			{
				CcMessageLog.Init(this.Id, CcCurveType.Circle, nameof(Link));
				// The arc runs between the existing end points on the stored circle, so the end
				// points decide which part of the circle is used.
				var ccCurve = new CcCircleCurve(new CcCircle(_dPlane, _dRadius), StartPoint.CcPoint, EndPoint.CcPoint, this.Id);
				if (ccCurve != null && GmObjectConstants.IsMeshInSpace(ccCurve.CurveMesh))
                {
					CcGeometry = ccCurve;
					// Post-link steps run only on success here, unlike the ellipse, which always
					// runs them.
					DeserializePostLink();
                }
				else
					CcGeometry = null;

				if (CcMessageLog.HasErrors)
					MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the circle curve {Id}.", CcMessageLog.ErrorDetails());
			}

			UpdateProperties(RBO == null);
		}

		#endregion
	}
}
