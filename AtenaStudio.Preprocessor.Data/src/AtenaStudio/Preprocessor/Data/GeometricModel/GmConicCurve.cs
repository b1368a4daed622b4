/*
 * Wraps spiral, circular-arc and elliptic-arc curves from the geometry library, plus a macro
 * curve, as model curves that save themselves to XML and rebuild their geometry later. Saving
 * writes the shape values and a Plane child element holding an origin and two axes. Loading has
 * two phases. DeserializeFrom parses and checks those values into private fields. Link then
 * combines the fields with the resolved start and end points to build the Cc geometry. Clone
 * constructors register the clone with its endpoints. The read-only properties read the attached
 * geometry and fall back to 0 or Unset when none is attached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
  [SerializeName("Spiral")]
  [ClassDisplayString(
    "Spiral curve")]
  public sealed class GmSpiralCurve : GmSimpleCurve
  {
    #region Fields

    /// <summary>
    /// The _d* fields are staging values filled by DeserializeFrom and used only by Link to rebuild
    /// the geometry; the public properties read the live geometry instead.
    /// </summary>
    private double                   _dRadius;
    private double                   _dPitch;
    private double                   _dTurnCount;
    /// <summary>
    /// Starts as Unset so Link's guard can tell whether a valid plane was loaded.
    /// </summary>
    private CcPlane                  _dPlane = CcPlane.Unset;

    #endregion

    #region Constructors & destructors

    /// <summary>
    /// Used only by DeserializeFromProject, which fills the instance through DeserializeFrom.
    /// </summary>
    private GmSpiralCurve() : base()
    {
    }

    public GmSpiralCurve(CcSpiralCurve spiral, string name = null, CommandStamp stamp = null, bool convertBrep = false) :
      base(spiral, name, stamp, convertBrep)
    {
    }

    public GmSpiralCurve(GmSpiralCurve curve, CloneTypes cloneType) : base(curve, cloneType)
    {
      // Only WithLinks and WithoutLinks clones register themselves as a parent curve of their
      // start and end points, then refresh link ids and raise property notifications; other clone
      // types skip all of this.
      if (cloneType == CloneTypes.WithLinks || cloneType == CloneTypes.WithoutLinks)
      {
        StartPoint.AddParentCurve(this);
        EndPoint.AddParentCurve(this);
        UpdateLinkIds();
        UpdateProperties();
      }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Null when no geometry is attached or the attached geometry is not a spiral, which is why
    /// every property below checks for null.
    /// </summary>
    public CcSpiralCurve CcSpiralCurve => CcGeometry as CcSpiralCurve;

    public double Radius => CcSpiralCurve == null ? 0d : CcSpiralCurve.Radius;

    public double Pitch => CcSpiralCurve == null ? 0d : CcSpiralCurve.Pitch;

    public double TurnCount => CcSpiralCurve == null ? 0d : CcSpiralCurve.TurnCount;

    public CcPoint3d Center => CcSpiralCurve == null ? CcPoint3d.Unset : CcSpiralCurve.Plane.Origin;

    #endregion

    #region Methods

    /// <inheritdoc />
    protected override void UpdateProperties(bool createRBO = true)
    {
      // The derived properties are notified before the base update, so listeners see the new
      // values of the current geometry.
      RaisePropertyChanged(nameof(Radius), true);
      RaisePropertyChanged(nameof(Pitch), true);
      RaisePropertyChanged(nameof(TurnCount), true);
      RaisePropertyChanged(nameof(Center), true);
      base.UpdateProperties(createRBO);
    }

    /// <inheritdoc />
    public override void Serialize(XmlWriter writer)
    {
      // The element name comes from the SerializeName attribute of the runtime type, so this
      // writes a "Spiral" element.
      var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
      writer.WriteStartElement(attr.Name);

      base.Serialize(writer);

      // The values come from the live geometry, so a spiral without geometry is saved with 0 for
      // each of them. They must be written before the Plane child, because an XmlWriter can no
      // longer add attributes to an element once its child content has started.
      writer.WriteAttributeString("Radius",    Radius.ToInvariantString());
      writer.WriteAttributeString("Pitch",     Pitch.ToInvariantString());
      writer.WriteAttributeString("TurnCount", TurnCount.ToInvariantString());

      // The plane is stored as origin, XAxis and YAxis, each as a comma-separated triple;
      // DeserializeFrom reads the same three attribute names back.
      writer.WriteStartElement("Plane");
      writer.WriteAttributeString("Origin",
        new[] {Plane.Origin.X, Plane.Origin.Y, Plane.Origin.Z}.ToStringSeparatedByComma());
      writer.WriteAttributeString("XAxis",
        new[] {Plane.XAxis.X, Plane.XAxis.Y, Plane.XAxis.Z}.ToStringSeparatedByComma());
      writer.WriteAttributeString("YAxis",
        new[] {Plane.YAxis.X, Plane.YAxis.Y, Plane.YAxis.Z}.ToStringSeparatedByComma());
      writer.WriteEndElement();

      writer.WriteEndElement();
    }

    /// <inheritdoc />
    public override void DeserializeFrom(XElement element)
    {
      base.DeserializeFrom(element);

      // Each value is stored as soon as it loads, so a missing Pitch leaves only the radius set.
      // Link requires all values to be positive and a plane to be set, so a partial load never
      // produces geometry.
      if (!SerializeHelper.TryLoadAttribProperty(element, "Radius", out double radius)) return;

      _dRadius = radius;

      if (!SerializeHelper.TryLoadAttribProperty(element, "Pitch", out double pitch)) return;

      _dPitch = pitch;

      if (!SerializeHelper.TryLoadAttribProperty(element, "TurnCount", out double turnCount)) return;

      _dTurnCount = turnCount;

      // A missing Plane element is reported and stops loading; _dPlane stays Unset, which blocks
      // Link.
      var planeElement = element.Element("Plane");
      if (planeElement == null)
      {
        RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "Plane");
        return;
      }

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "Origin", out double[] origin, true, 3)) return;

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "XAxis", out double[] xAxis, true, 3)) return;

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "YAxis", out double[] yAxis, true, 3)) return;

      // The code below indexes exactly three components from each array, matching the triples
      // written by Serialize.
      var p  = new CcPoint3d(origin[0], origin[1], origin[2]);
      var vX = new CcVector3d(xAxis[0], xAxis[1], xAxis[2]);
      var vY = new CcVector3d(yAxis[0], yAxis[1], yAxis[2]);

      var plane = new CcPlane(p, vX, vY);
      // An invalid plane is reported and discarded. The scalar fields loaded earlier remain set,
      // but the Unset plane still fails Link's guard.
      if (!plane.IsValid)
      {
        RegularMessages.ErrorInvalidObject("plane", plane.ToString());
        return;
      }

      _dRadius   = radius;
      _dPitch    = pitch;
      _dTurnCount = turnCount;
      _dPlane    = plane;
    }

    public static GmSpiralCurve DeserializeFromProject(XElement element)
    {
      // The curve is returned even when loading stopped early; its fields then keep their
      // defaults, and Link builds no geometry for it.
      GmSpiralCurve curve = new GmSpiralCurve();
      curve.DeserializeFrom(element);

      return curve;
    }

    /// <inheritdoc />
    public override GmCurve CreateClone(CloneTypes cloneType) => new GmSpiralCurve(this, cloneType);

    /// <inheritdoc />
    public override void Link()
    {
      base.Link();

      // Geometry is rebuilt only during deserialization, when both endpoint fields exist, radius,
      // pitch and turn count are all above zero, and a plane was loaded. For example, a saved
      // TurnCount of 0 fails the guard, so only UpdateProperties runs.
      if (ActiveState.Deserializing && _startPoint != null && _endPoint != null &&
          _dRadius > 0 && _dPlane != CcPlane.Unset && _dPitch > 0 && _dTurnCount > 0)
      {
        // Init ties any library errors raised while building to this curve's id, type and method,
        // so HasErrors below refers to this build.
        CcMessageLog.Init(Id, CcCurveType.Spiral, nameof(Link));

        var spiral   = new CcSpiral(_dPlane, _dRadius, _dPitch, _dTurnCount);
        var spiralCurve = new CcSpiralCurve(spiral, StartPoint.CcPoint, EndPoint.CcPoint, Id);
        // The new curve is accepted only when its mesh passes IsMeshInSpace. Otherwise CcGeometry
        // is cleared, and the properties fall back to 0 and Unset.
        if (spiralCurve != null && GmObjectConstants.IsMeshInSpace(spiralCurve.CurveMesh))
        {
          CcGeometry = spiralCurve;
          DeserializePostLink();
        }
        else
          CcGeometry = null;

        // Errors are reported even when the geometry was accepted, because the log can hold errors
        // from the build either way.
        if (CcMessageLog.HasErrors)
        {
          MessageLoggingCenter.Instance.ErrorMessage(
            $"Failed creating geometry of the spiral curve {Id}.", CcMessageLog.ErrorDetails());
        }
      }

      // Passes true only when no RBO exists yet, so a second Link call does not ask for another
      // one.
      UpdateProperties(RBO == null);
    }

    #endregion
  }
  
  [SerializeName("CircularArc")]
  [ClassDisplayString("Circular arc")]
  public sealed class GmCircularArcCurve : GmSimpleCurve
  {
    #region Fields

    private double                       _dRadius;
    /// <summary>
    /// Unset until a valid domain loads; Link tests for Unset to decide whether to build.
    /// </summary>
    private CcInterval                 _dDomain = CcInterval.Unset;
    private CcPlane                  _dPlane = CcPlane.Unset;

    #endregion

    #region Constructors

    private GmCircularArcCurve()
    {

    }

    public GmCircularArcCurve(CcCircularArcCurve curve, string name = null, CommandStamp stamp = null, bool convertBrep = false) : base(curve, name, stamp, convertBrep)
    {
    }

    public GmCircularArcCurve(GmCircularArcCurve curve, CloneTypes cloneType) : base(curve, cloneType)
    {
      if (cloneType == CloneTypes.WithLinks || cloneType == CloneTypes.WithoutLinks)
      {
        StartPoint.AddParentCurve(this);
        EndPoint.AddParentCurve(this);
        UpdateLinkIds();
        UpdateProperties();
      }
    }

    #endregion

    #region Properties

    public CcCircularArcCurve CcCircularArcCurve => CcGeometry as CcCircularArcCurve;

    /// <summary>
    /// Returns 0 without geometry; that 0 is what Serialize writes for an arc with no geometry.
    /// </summary>
    public double Radius => CcCircularArcCurve == null ? 0d : CcCircularArcCurve.Radius;

    public CcInterval Domain => CcCircularArcCurve == null ? CcInterval.Unset : CcCircularArcCurve.Domain;

    #endregion

    #region Methods

    /// <inheritdoc />
    public override void Serialize(XmlWriter writer)
    {
      // An arc that belongs to a compound curve is written only while
      // ActiveState.SerializingSegmentCurvesOrPoints is set; in other passes nothing is written
      // for it.
      if (ParentCompoundCurve != null && !ActiveState.SerializingSegmentCurvesOrPoints) return;

      var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
      writer.WriteStartElement(attr.Name);

      base.Serialize(writer);

      writer.WriteAttributeString("Radius", Radius.ToInvariantString());
      // The domain is saved as "T0,T1", the same two-value list DeserializeFrom reads back.
      writer.WriteAttributeString("Domain", new[] {Domain.T0, Domain.T1}.ToStringSeparatedByComma());

      writer.WriteStartElement("Plane");
      writer.WriteAttributeString("Origin",
        new[] {Plane.Origin.X, Plane.Origin.Y, Plane.Origin.Z}.ToStringSeparatedByComma());
      writer.WriteAttributeString("XAxis",
        new[] {Plane.XAxis.X, Plane.XAxis.Y, Plane.XAxis.Z}.ToStringSeparatedByComma());
      writer.WriteAttributeString("YAxis",
        new[] {Plane.YAxis.X, Plane.YAxis.Y, Plane.YAxis.Z}.ToStringSeparatedByComma());
      writer.WriteEndElement();

      writer.WriteEndElement();
    }

    public static GmCircularArcCurve DeserializeFromProject(XElement element)
    {
      GmCircularArcCurve curve = new GmCircularArcCurve();
      curve.DeserializeFrom(element);

      return curve;
    }

    /// <inheritdoc />
    public override void DeserializeFrom(XElement element)
    {
      base.DeserializeFrom(element);

      // Fields are assigned only at the end, after the domain and the plane both pass validation,
      // so any failure leaves all three at their defaults.
      if (!SerializeHelper.TryLoadAttribProperty(element, "Radius", out double radius)) return;

      if (!SerializeHelper.TryLoadArrayAttribProperty(element, "Domain", out double[] domArray, true, 2)) return;

      // The two loaded values become the interval in stored order. An interval that fails IsValid
      // is reported and loading stops.
      var domain = new CcInterval(domArray[0], domArray[1]);
      if(!domain.IsValid)
      {
        RegularMessages.ErrorInvalidObject("domain", domain.ToString());
        return;
      }

      var planeElement = element.Element("Plane");
      if (planeElement == null)
      {
        RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "Plane");
        return;
      }

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "Origin", out double[] origin, true, 3)) return;

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "XAxis", out double[] xAxis, true, 3)) return;

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "YAxis", out double[] yAxis, true, 3)) return;

      var p  = new CcPoint3d(origin[0], origin[1], origin[2]);
      var vX = new CcVector3d(xAxis[0], xAxis[1], xAxis[2]);
      var vY = new CcVector3d(yAxis[0], yAxis[1], yAxis[2]);

      var plane = new CcPlane(p, vX, vY);
      if (!plane.IsValid)
      {
        RegularMessages.ErrorInvalidObject("plane", plane.ToString());
        return;
      }

      _dRadius = radius;
      _dPlane = plane;
      _dDomain = domain;
    }

    /// <inheritdoc />
    public override GmCurve CreateClone(CloneTypes cloneType) => new GmCircularArcCurve(this, cloneType);

    /// <inheritdoc />
    public override void Link()
    {
      base.Link();

      // Unlike the spiral, radius is not in the guard. Any loaded radius, including zero, passes,
      // as long as a plane and a domain were loaded.
      if (CanDeserializeLink() && _dPlane != CcPlane.Unset && _dDomain != CcInterval.Unset)
      {
        CcMessageLog.Init(Id, CcCurveType.CircularArc, nameof(Link));

        // A radius that CcMath.IsZero treats as zero builds the arc from the start point location
        // and the domain instead of the plane. For example, a saved Radius of 0 yields an arc
        // anchored at the start point.
        CcCircularArc arc = CcMath.IsZero(_dRadius) ? new CcCircularArc(_startPoint.Location, _dDomain) : 
          new CcCircularArc(_dPlane, _dRadius, _dDomain);
        var arcCurve = new CcCircularArcCurve(arc, StartPoint.CcPoint, EndPoint.CcPoint, Id);
        // The same mesh check as the spiral applies: a failing mesh leaves CcGeometry null.
        if (arcCurve != null && GmObjectConstants.IsMeshInSpace(arcCurve.CurveMesh))
        {
          CcGeometry = arcCurve;
          DeserializePostLink();
        }
        else
          CcGeometry = null;

        if (CcMessageLog.HasErrors)
        {
          MessageLoggingCenter.Instance.ErrorMessage(
            $"Failed creating geometry of the circular arc curve {Id}.", CcMessageLog.ErrorDetails());
        }
      }

      // Runs whether or not the guard passed, so property notifications are raised even when no
      // geometry was built.
      UpdateProperties(RBO == null);
    }
    #endregion
  }

  [SerializeName("EllipticArc")]
  [ClassDisplayString("Elliptic arc")]
  public sealed class GmEllipticArcCurve : GmSimpleCurve
  {
    #region Fields

    /// <summary>
    /// Staging values for Link; both must be above zero for geometry to be built.
    /// </summary>
    private double                       _dSemiaxisX;
    private double                       _dSemiaxisY;
    private CcInterval                 _dDomain = CcInterval.Unset;
    private CcPlane                  _dPlane = CcPlane.Unset;

    #endregion

    #region Constructors

    private GmEllipticArcCurve()
    {

    }

    public GmEllipticArcCurve(CcEllipticArcCurve curve, string name = null, CommandStamp stamp = null, bool convertBrep = false) : base(curve, name, stamp, convertBrep)
    {
    }

    public GmEllipticArcCurve(GmEllipticArcCurve curve, CloneTypes type) : base(curve, type)
    {
      if (type == CloneTypes.WithLinks || type == CloneTypes.WithoutLinks)
      {
        StartPoint.AddParentCurve(this);
        EndPoint.AddParentCurve(this);
        UpdateLinkIds();
        UpdateProperties();
      }
    }

    #endregion

    #region Properties

    public CcEllipticArcCurve CcEllipticArcCurve => CcGeometry as CcEllipticArcCurve;

    /// <summary>
    /// Falls back to 0 when no elliptic geometry is attached, and that 0 is what Serialize then
    /// writes.
    /// </summary>
    public double SemiaxisX => CcEllipticArcCurve == null ? 0d : CcEllipticArcCurve.SemiaxisX;

    public double SemiaxisY => CcEllipticArcCurve == null ? 0d : CcEllipticArcCurve.SemiaxisY;

    public CcInterval Domain => CcEllipticArcCurve == null ? CcInterval.Unset : CcEllipticArcCurve.Domain;

    #endregion
    
    #region Methods
    
    /// <inheritdoc />
    public override void Serialize(XmlWriter writer)
    {
      // As with the circular arc, segments of a compound curve are written only during the segment
      // serialization pass.
      if (ParentCompoundCurve != null && !ActiveState.SerializingSegmentCurvesOrPoints) return;

      var attr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
      writer.WriteStartElement(attr.Name);

      base.Serialize(writer);

      writer.WriteAttributeString("SemiaxisX", SemiaxisX.ToInvariantString());
      writer.WriteAttributeString("SemiaxisY", SemiaxisY.ToInvariantString());
      writer.WriteAttributeString("Domain", new[] {Domain.T0, Domain.T1}.ToStringSeparatedByComma());

      writer.WriteStartElement("Plane");
      writer.WriteAttributeString("Origin",
        new[] {Plane.Origin.X, Plane.Origin.Y, Plane.Origin.Z}.ToStringSeparatedByComma());
      writer.WriteAttributeString("XAxis",
        new[] {Plane.XAxis.X, Plane.XAxis.Y, Plane.XAxis.Z}.ToStringSeparatedByComma());
      writer.WriteAttributeString("YAxis",
        new[] {Plane.YAxis.X, Plane.YAxis.Y, Plane.YAxis.Z}.ToStringSeparatedByComma());
      writer.WriteEndElement();

      writer.WriteEndElement();
    }

    /// <inheritdoc />
    public override void DeserializeFrom(XElement element)
    {
      base.DeserializeFrom(element);

      // Both semi-axes are loaded before the domain and the plane. Nothing is stored until every
      // check passes, so a failed load leaves the Link guard false.
      if (!SerializeHelper.TryLoadAttribProperty(element, "SemiaxisX", out double semiaxisX)) return;

      if (!SerializeHelper.TryLoadAttribProperty(element, "SemiaxisY", out double semiaxisY)) return;

      if (!SerializeHelper.TryLoadArrayAttribProperty(element, "Domain", out double[] domArray, true, 2)) return;

      var domain = new CcInterval(domArray[0], domArray[1]);
      if (!domain.IsValid)
      {
        RegularMessages.ErrorInvalidObject("domain", domain.ToString());
        return;
      }

      var planeElement = element.Element("Plane");
      if (planeElement == null)
      {
        RegularMessages.ErrorNotFoundSerializeElementName(element.Name.LocalName, "Plane");
        return;
      }

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "Origin", out double[] origin, true, 3)) return;

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "XAxis", out double[] xAxis, true, 3)) return;

      if (!SerializeHelper.TryLoadArrayAttribProperty(planeElement, "YAxis", out double[] yAxis, true, 3)) return;

      var p  = new CcPoint3d(origin[0], origin[1], origin[2]);
      var vX = new CcVector3d(xAxis[0], xAxis[1], xAxis[2]);
      var vY = new CcVector3d(yAxis[0], yAxis[1], yAxis[2]);

      var plane = new CcPlane(p, vX, vY);
      if (!plane.IsValid)
      {
        RegularMessages.ErrorInvalidObject("plane", plane.ToString());
        return;
      }

      _dSemiaxisX = semiaxisX;
      _dSemiaxisY = semiaxisY;
      _dPlane = plane;
      _dDomain = domain;
    }

    public static GmEllipticArcCurve DeserializeFromProject(XElement element)
    {
      GmEllipticArcCurve curve = new GmEllipticArcCurve();
      curve.DeserializeFrom(element);

      return curve;
    }

    /// <inheritdoc />
    public override GmCurve CreateClone(CloneTypes cloneType) => new GmEllipticArcCurve(this, cloneType);

    /// <inheritdoc />
    public override void Link()
    {
      base.Link();

      // Requires CanDeserializeLink, both semi-axes above zero, and a loaded plane and domain. For
      // example, SemiaxisY 0 skips the rebuild.
      if (CanDeserializeLink() && _dSemiaxisX > 0 && _dSemiaxisY > 0 && _dPlane != CcPlane.Unset && _dDomain != CcInterval.Unset)
      {
        CcMessageLog.Init(Id, CcCurveType.EllipticArc, nameof(Link));

        // Once the guard passes, the new curve is attached without a mesh check and post-link
        // processing always runs.
        CcEllipticArc arc = new CcEllipticArc(_dPlane, _dSemiaxisX, _dSemiaxisY, _dDomain);
        CcGeometry = new CcEllipticArcCurve(arc, StartPoint.CcPoint, EndPoint.CcPoint, Id);
        DeserializePostLink();

        if (CcMessageLog.HasErrors)
        {
          MessageLoggingCenter.Instance.ErrorMessage(
            $"Failed creating geometry of the eliptic arc curve {Id}.", CcMessageLog.ErrorDetails());
        }
      }

      // Like the other curves, this asks for an RBO only when none exists.
      UpdateProperties(RBO == null);
    }
    #endregion
  }
    /// <summary>
    /// Defines a macro element curve.
    /// Used in simplified creation of poly lines
    /// </summary>
    public sealed class GmMacroElementCurve : GmSimpleCurve
    {
        /// <summary>
        /// Creates a macro element
        /// </summary>
        /// <param name="startPoint">The initial point of the macro</param>
        /// <param name="endPoint">The end point of the macro</param>
        /// <param name="internalCurves">The components of the macro</param>
        /// <returns>A valid macro curve object in case of success, null otherwise</returns>
        public static GmMacroElementCurve Create(GmPoint startPoint, GmPoint endPoint, IEnumerable<GmSimpleCurve> internalCurves)
        {
            // Each internal curve is mapped to its library curve, and the library decides whether
            // the macro can be formed; a null result is passed on as null.
            var macro = CcMacroElementCurve.Create(startPoint.CcPoint, endPoint.CcPoint, internalCurves.Select(c => c.CcSimpleCurve));
            if (macro == null)
                return null;

            // Keeps a list copy of the model curves next to the library macro. internalCurves is
            // enumerated twice, once by the Select above and once by ToList.
            return new GmMacroElementCurve(macro)
            {
                InternalCurves = internalCurves.ToList()
            };
        }

        /// <summary>
        /// Initializes a new instance of GmMacroElementCurve
        /// </summary>
        public GmMacroElementCurve() : base() { }

        /// <summary>
        /// Initializes a new instance of GmMacroElementCurve with CcMacroElementCurve
        /// </summary>
        /// <param name="curve">The geometry of macro</param>
        /// <param name="name">The name of macro</param>
        /// <param name="stamp">The stamp of macro</param>
        /// <param name="convertBrep">The flag indicating if the breps converting is requested</param>
        public GmMacroElementCurve(CcMacroElementCurve curve, string name = null, CommandStamp stamp = null, bool convertBrep = false) :
          base(curve, name, stamp, convertBrep)
        {
        }

        /// <summary>
        /// Initializes a new instance of GmMacroElementCurve with properties of the given macro (clone)
        /// </summary>
        /// <param name="curve">The macro to clone from</param>
        /// <param name="cloneType">The clone type for cloning</param>
        public GmMacroElementCurve(GmMacroElementCurve curve, CloneTypes cloneType) : base(curve, cloneType)
        {
        }

        /// <summary>
        /// Delegates to the clone constructor, which calls only the base clone and adds no endpoint
        /// registration of its own.
        /// </summary>
        public override GmCurve CreateClone(CloneTypes cloneType)
        {
            return new GmMacroElementCurve(this, cloneType);
        }

        /// <summary>
        /// Gets the cc macro element curve
        /// </summary>
        public CcMacroElementCurve CcMacroElementCurve => CcGeometry as CcMacroElementCurve;

        /// <summary>
        /// Gets the components of the element
        /// </summary>
        public List<GmSimpleCurve> InternalCurves
        {
            // Assigned only by Create; instances made through a constructor have it null, so
            // callers should check before use.
            get;
            private set;
        }
    }
}
