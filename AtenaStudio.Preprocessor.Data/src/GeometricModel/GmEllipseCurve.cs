/*
 * Wraps an ellipse geometry object as a model curve that exposes its two semiaxes, writes them
 * with the ellipse plane to XML, and rebuilds the geometry after loading. Loading takes two steps:
 * DeserializeFromProject creates an empty curve through the private constructor and
 * DeserializeFrom parses the semiaxes and the plane into private fields. Link, called afterwards,
 * builds the ellipse geometry from those fields and the start and end points, but only while
 * ActiveState.Deserializing is set. Clones register themselves as parent curve of the shared end
 * points.
 */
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
	/// A class representing a geometric Ellipse curve.
	/// </summary>
	[SerializeName("Ellipse")]
	[ClassDisplayString("Ellipse curve")]
	public sealed class GmEllipseCurve : GmSimpleCurve
	{
		#region Private variables

		/// <summary>
		/// These fields hold parsed values only between DeserializeFrom and Link. They stay at 0
		/// and CcPlane.Unset unless every value parsed, which makes Link skip building geometry.
		/// </summary>
		private double _dSemiaxisX;
		private double _dSemiaxisY;
		private CcPlane _dPlane = CcPlane.Unset;
		#endregion

		private GmEllipseCurve()
		{

		}

		/// <summary>
		/// Constructor
		/// <param name="curve"></param>
		/// <param name="name"></param>
		/// <param name="stamp"></param>
		/// <param name="convertBrep"></param>
		/// </summary>
		public GmEllipseCurve(CcEllipseCurve curve, string name = null, CommandStamp stamp = null, bool convertBrep = false) : base(curve, name, stamp, convertBrep)
        {

        }

		/// <summary>
		/// Clone constructor.
		/// </summary>
		/// <param name="curve"></param>
		/// <param name="cloneType"></param>
		public GmEllipseCurve(GmEllipseCurve curve, CloneTypes cloneType) : base(curve, cloneType)
        {
			// Only WithLinks and WithoutLinks clones attach to the end points and refresh ids and
			// properties; any other clone type leaves this to the caller.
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
		/// The geometric structure of the ellipse curve.
		/// </summary>
		public CcEllipseCurve CcEllipseCurve
		{
			// Yields null when the geometry is missing or is not an ellipse, so both semiaxis
			// properties then return 0.
			get { return CcGeometry as CcEllipseCurve; }
		}

		/// <summary>
		/// The semiaxis x of the ellipse.
		/// </summary>
		public double SemiaxisX
        {
			get { return CcEllipseCurve == null ? 0 : CcEllipseCurve.SemiaxisX; }
        }

		/// <summary>
		/// The semiaxis y of the ellipse.
		/// </summary>
		public double SemiaxisY
		{
			get { return CcEllipseCurve == null ? 0 : CcEllipseCurve.SemiaxisY; }
		}

		#endregion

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

			// Values come from the live geometry, not the parsed fields, and are written
			// culture-invariant so DeserializeFrom can read them back.
			writer.WriteAttributeString("SemiaxisX", this.SemiaxisX.ToInvariantString());
			writer.WriteAttributeString("SemiaxisY", this.SemiaxisY.ToInvariantString());

			writer.WriteStartElement("Plane");
			// Plane comes from the base class; each vector is written as three comma-separated
			// numbers, which DeserializeFrom reads back as arrays indexed 0 to 2.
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
			// The base class reads the shared curve data before the ellipse-specific attributes.
			base.DeserializeFrom(element);

			// Any early return from here on leaves all three fields at their defaults.
			if (!SerializeHelper.TryLoadAttribProperty(element, "SemiaxisX", out double semiaxisX))
				return;

			if (!SerializeHelper.TryLoadAttribProperty(element, "SemiaxisY", out double semiaxisY))
				return;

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

			if (!plane.IsValid)
			{
				RegularMessages.ErrorInvalidObject("plane", plane.ToString());
				return;
			}

			// The three fields are assigned together, and only once the plane has passed IsValid,
			// so Link never sees a partial set.
			_dSemiaxisX = semiaxisX;
			_dSemiaxisY = semiaxisY;
			_dPlane = plane;
		}

		/// <summary>
		/// Deserializes XElement.
		/// </summary>
		/// <param name="element"></param>
		public static GmEllipseCurve DeserializeFromProject(XElement element)
		{
			// The geometry stays null until Link runs.
			var ellipseCurve = new GmEllipseCurve();
			ellipseCurve.DeserializeFrom(element);

			return ellipseCurve;
		}

		/// <summary>
		/// Creates a clone of the curve.
		/// </summary>
		public override GmCurve CreateClone(CloneTypes cloneType)
		{
			return new GmEllipseCurve(this, cloneType);
		}

		/// <summary>
		/// Links the curve to its parent objects after deserialization.
		/// </summary>
		public override void Link()
		{
			base.Link();

			// A semiaxis that is zero or negative, an unset plane or a missing end point skips
			// geometry creation entirely.
			bool linked =
				ActiveState.Deserializing &&
				_startPoint != null &&
				_endPoint != null &&
				_dSemiaxisX > 0 &&
				_dSemiaxisY > 0 &&
				_dPlane != CcPlane.Unset;

			if (linked)
			{
				CcMessageLog.Init(this.Id, CcCurveType.Ellipse, nameof(Link));
				var ellipse = new CcEllipse(_dPlane, _dSemiaxisX, _dSemiaxisY);
				CcGeometry = new CcEllipseCurve(ellipse, StartPoint.CcPoint, EndPoint.CcPoint, this.Id);
				
				DeserializePostLink();

				// CcMessageLog.Init starts a fresh log for this curve, so any geometry errors it
				// collects are reported together as one message.
				if (CcMessageLog.HasErrors)
					MessageLoggingCenter.Instance.ErrorMessage($"Failed creating geometry of the ellipse curve {Id}.", CcMessageLog.ErrorDetails());
			}

			// Runs on every Link call, whether or not geometry was built, and passes true only
			// while no RBO exists yet.
			UpdateProperties(RBO == null);
		}

		#endregion
	}
}
