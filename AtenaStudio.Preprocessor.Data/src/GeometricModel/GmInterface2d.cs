/*
 * Wraps a 2D interface geometry (CcInterface2d) that joins two simple curves, and keeps references
 * to those curves and a SurfaceRBO for rendering. The constructors find both curves in
 * DataCenter.Instance.GmCurves by the ids stored in the geometry, can link each curve back to this
 * interface, and build the RBO from the geometry's surface data. During cloning and
 * deserialization the curves travel only as link ids, and Link() turns those ids back into curve
 * objects. Each transform either builds a throwaway mesh for dynamic preview, or saves state under
 * the command stamp and then changes the real geometry. Serialize and DeserializeFrom exchange the
 * curves as "id-orientation" pairs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Extensions;
using CALMENO.GeometryLibrary;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.GeometricModel
{
	[SerializeName("Interface2d")]
	[ClassDisplayString("Interface 2d")]
	public sealed class GmInterface2d : GmObject, ISerializableObject, ILinked, ICreateClone<GmInterface2d>
	{
		#region Properties

		/// <summary>
		/// These static events are shared by every instance; each setter below raises its event
		/// with the changed instance as sender and null as the event args.
		/// </summary>
		public static event EventHandler IsSelectedChanged;

		public static event EventHandler IsVisibleChanged;

		public static event EventHandler IsHighlightedChanged;

		public static event EventHandler IsShownLabelChanged;

		public static event EventHandler IsFocusedChanged;

		/// <summary>
		/// Curve ids held while the curve objects are not yet resolved (after cloning with link ids
		/// or after deserialization); 0 means no curve, and Link() resolves them against GmCurves.
		/// </summary>
		private int _firstCurveLinkId;
		private int _secondCurveLinkId;

		/// <summary>
		/// Both orientation flags start as true and are set only by DeserializeFrom; Serialize
		/// writes them as "1" or "0".
		/// </summary>
		public bool FirstCurveOrientation { get; private set; } = true;

		public bool SecondCurveOrientation { get; private set; } = true;

		/// <summary>
		/// Used only by DeserializeFromProject: geometry and curves stay unset until
		/// DeserializeFrom fills the link ids and Link() resolves them.
		/// </summary>
		private GmInterface2d()
			: base(null)
		{
		}

		public GmInterface2d(CcInterface2d interface2d, string name = null, bool linkCurvesToInterface = true, CommandStamp stamp = null, bool convertBrep = false)
			: base(name)
		{
			CcGeometry = interface2d;

			// When convertBrep is set, both curve breps are converted, and any curve whose
			// geometry id is negative is wrapped in a new GmSimpleCurve and added to GmCurves
			// before the lookups below.
			if (convertBrep)
			{
				BrepConverter.Convert(interface2d.FirstGeometry.Brep as CcCurveBrep, stamp);
				BrepConverter.Convert(interface2d.SecondGeometry.Brep as CcCurveBrep, stamp);

				if (interface2d.FirstGeometry.Id < 0)
				{
					DataCenter.Instance.GmCurves.Add(GmSimpleCurve.Create(interface2d.FirstGeometry as CcSimpleCurve, null, stamp, false), true, stamp);
				}
				if (interface2d.SecondGeometry.Id < 0)
				{
					DataCenter.Instance.GmCurves.Add(GmSimpleCurve.Create(interface2d.SecondGeometry as CcSimpleCurve, null, stamp, false), true, stamp);
				}
			}

			GmCurve curve;
			// A failed lookup leaves FirstCurve (or SecondCurve) unset; the linking step below
			// then calls SetParentInterface on whatever the properties hold.
			if (FindHelper.TryFindEntity(interface2d.FirstGeometry.Id, DataCenter.Instance.GmCurves, out curve))
			{
				FirstCurve = curve as GmSimpleCurve;
			}
			GmCurve curve1;
			if (FindHelper.TryFindEntity(interface2d.SecondGeometry.Id, DataCenter.Instance.GmCurves, out curve1))
			{
				SecondCurve = curve1 as GmSimpleCurve;
			}

			if (linkCurvesToInterface)
			{
				FirstCurve.SetParentInterface(this, false, stamp);
				SecondCurve.SetParentInterface(this, false, stamp);
			}
			// The RBO is built only when the base reports the object as valid, so an invalid
			// interface starts with RBO null.
			if (IsValid)
			{
				CreateRBO();
			}
		}

		public GmInterface2d(GmInterface2d interface2d, CloneTypes cloneType)
			: base(interface2d, cloneType)
		{
			// The clone gets its own duplicate of the interface geometry and its own copy of the
			// RBO, so later changes to the source do not touch them.
			CcGeometry = interface2d.CcInterface2d.DuplicateInterface();
			RBO = interface2d.RBO != null
					  ? new SurfaceRBO(interface2d.RBO)
					  : null;
			switch (cloneType)
			{
				// Stores ids only (0 for a missing curve); the clone has no curve objects until
				// Link() runs.
				case CloneTypes.WithLinkIds:
					{
						_firstCurveLinkId = interface2d.FirstCurve != null
												? interface2d.FirstCurve.Id
												: 0;
						_secondCurveLinkId = interface2d.SecondCurve != null
												 ? interface2d.SecondCurve.Id
												 : 0;
					}

					break;
				// The clone shares the source's curve objects, and its link ids are refreshed to
				// match them.
				case CloneTypes.WithLinks:
					{
						FirstCurve = interface2d.FirstCurve;
						SecondCurve = interface2d.SecondCurve;
						UpdateLinkIds();
					}

					break;
				// The curves are cloned too, so the new interface refers to separate curve copies,
				// and its link ids take the ids of those copies.
				case CloneTypes.WithoutLinks:
					{
						FirstCurve = interface2d.FirstCurve.CreateClone(CloneTypes.WithoutLinks) as GmSimpleCurve;
						SecondCurve = interface2d.SecondCurve.CreateClone(CloneTypes.WithoutLinks) as GmSimpleCurve;
						UpdateLinkIds();
					}

					break;
			}
		}

		public override GmObjectType GmObjectType
		{
			get { return GmObjectType.Interface2d; }
		}

		public GmSimpleCurve FirstCurve { get; private set; }

		public GmSimpleCurve SecondCurve { get; private set; }

		public CcInterface2d CcInterface2d
		{
			get { return CcGeometry as CcInterface2d; }
		}

		public CcSurfaceMesh Mesh
		{
			get { return CcInterface2d == null ? null : CcInterface2d.SurfaceMesh; }
		}

		public override bool IsSelected
		{
			get { return _isSelected; }
			protected set
			{
				// SetProperty returns true only when the value actually changed, so the static
				// event is not raised for repeated assignments of the same value; the other flag
				// properties below follow the same pattern.
				if (SetProperty(ref _isSelected, value))
				{
					if (IsSelectedChanged != null)
					{
						IsSelectedChanged(this, null);
					}
				}
			}
		}

		public override bool IsVisible
		{
			get
			{
				return _isVisible;
			}
			set
			{
				if (SetProperty(ref _isVisible, value))
				{
					if (IsVisibleChanged != null)
					{
						IsVisibleChanged(this, null);
					}
				}
			}
		}

		public override bool IsFocused
		{
			get { return _isFocused; }
			protected set
			{
				if (SetProperty(ref _isFocused, value))
				{
					if (IsFocusedChanged != null)
					{
						IsFocusedChanged(this, null);
					}
				}
			}
		}

		public override bool IsHighlighted
		{
			get { return _isHighlighted; }
			protected set
			{
				if (SetProperty(ref _isHighlighted, value))
				{
					if (IsHighlightedChanged != null)
					{
						IsHighlightedChanged(this, null);
					}
				}
			}
		}

		public override bool IsShownLabel
		{
			get { return _isShownLabel; }
			set
			{
				if (SetProperty(ref _isShownLabel, value))
				{
					if (IsShownLabelChanged != null)
					{
						IsShownLabelChanged(this, null);
					}
				}
			}
		}

		public SurfaceRBO RBO
		{
			get; private set;
		}

		public SurfaceBOData RBOData
		{
			// Read live from the geometry on every access, and null when there is no
			// CcInterface2d.
			get { return CcInterface2d == null ? null : CcInterface2d.SurfaceBOData; }
		}

		/// <summary>
		/// DBOData and DynamicMesh hold preview data set only by the dynamic branches of Translate,
		/// Scale and Rotate; committed transforms leave them as they are.
		/// </summary>
		public SurfaceBOData DBOData { get; private set; }

		public CcSurfaceMesh DynamicMesh { get; private set; }

		#endregion Properties

		#region Methods

		/// <summary>
		/// Notifies listeners about both curves and, unless told otherwise, rebuilds the RBO;
		/// committed transforms pass false.
		/// </summary>
		protected override void UpdateProperties(bool createRBO = true)
		{
			RaisePropertyChanged(() => FirstCurve);
			RaisePropertyChanged(() => SecondCurve);
			if (createRBO)
			{
				CreateRBO();
			}
		}

		/// <summary>
		/// Records the layer, this interface and both curves under the same stamp, so all four are
		/// captured together before a change.
		/// </summary>
		public override void SaveToDataCenter(CommandStamp stamp)
		{
			DataCenter.Instance.Layers.Save(Layer, stamp);
			DataCenter.Instance.GmInterfaces2d.Save(this, stamp);
			FirstCurve.SaveToDataCenter(stamp);
			SecondCurve.SaveToDataCenter(stamp);
		}

		public override IEnumerable<GmObject> GetHighestGeometryParents()
		{
			// Returns null rather than an empty sequence, so callers must check for null before
			// enumerating.
			return null;
		}

		public override IEnumerable<RBO> GetAllRBOs()
		{
            // Yields the RBO even when it is null, so the sequence always has exactly one item.
            yield return RBO;
        }

		public override void GetLowerGeometry(ref GeometryGroup group)
		{
			// Adds each curve and then, recursively, that curve's own lower geometry to the group.
			group.Curves.Add(FirstCurve);
			FirstCurve.GetLowerGeometry(ref group);
			group.Curves.Add(SecondCurve);
			SecondCurve.GetLowerGeometry(ref group);
		}

		public override void GetHigherGeometry(ref GeometryGroup group)
		{
		}

		public override void CreateRBO(bool updateBOData = false)
		{
			// Skipped while importing or deserializing; in that case Link() calls UpdateProperties
			// later, and that builds the RBO once the geometry exists.
			if (ActiveState.Importing || ActiveState.Deserializing)
			{
				return;
			}
			if (RBOData != null)
			{
				// An existing RBO refills its buffers from the new data instead of being replaced;
				// when the geometry has no data, the RBO is cleared.
				if (RBO != null)
				{
					RBO.CreateBuffersFromBOData(RBOData);
				}
				else
				{
					RBO = new SurfaceRBO(RBOData);
				}
			}
			else
			{
				RBO = null;
			}
		}

		#endregion Methods

		/// <summary>
		/// Exchanges the two curve geometries inside CcInterface2d and then reloads the links, so a
		/// FirstCurve of A and a SecondCurve of B become B and A. The orientation flags stay
		/// unchanged.
		/// </summary>
		public void SwapCurves(CommandStamp stamp = null)
		{
			if (stamp != null)
			{
				DataCenter.Instance.GmInterfaces2d.Save(this, stamp);
			}
			var curve1 = FirstCurve.CcSimpleCurve;
			var curve2 = SecondCurve.CcSimpleCurve;
			CcInterface2d.ReplaceFirstGeometry(curve2);
			CcInterface2d.ReplaceSecondGeometry(curve1);
			LoadLinksFromCcGeometry();
		}

		public void SetFirstCurve(GmCurve curve, bool crossLink, CommandStamp stamp = null)
		{
			// Saves only when a stamp is given and the interface is already stored (positive Id).
			if ((stamp != null) && (Id > 0))
			{
				DataCenter.Instance.GmInterfaces2d.Save(this, stamp);
			}

			// Acts only when crossLink is set and a first curve already exists; otherwise the call
			// does nothing beyond the optional save.
			if (crossLink && (FirstCurve != null))
			{
				CcInterface2d.ReplaceFirstGeometry(curve.CcCurve);
				(curve as GmSimpleCurve).SetParentInterface(this, false, stamp);
				LoadLinksFromCcGeometry();
			}
		}

		public void SetSecondCurve(GmCurve curve, bool crossLink, CommandStamp stamp = null)
		{
			if ((stamp != null) && (Id > 0))
			{
				DataCenter.Instance.GmInterfaces2d.Save(this, stamp);
			}

			if (crossLink && (SecondCurve != null))
			{
				CcInterface2d.ReplaceSecondGeometry(curve.CcCurve);
				(curve as GmSimpleCurve).SetParentInterface(this, false, stamp);
				LoadLinksFromCcGeometry();
			}
		}

		/// <summary>
		/// Re-derives both curve properties from the ids inside the geometry, so the geometry is
		/// treated as the source of truth.
		/// </summary>
		public override void LoadLinksFromCcGeometry(CommandStamp stamp = null, bool needToUpdateLinkIds = true)
		{
			if (stamp != null)
			{
				DataCenter.Instance.GmInterfaces2d.Save(this, stamp);
			}

			GmCurve curve;
			if (FindHelper.TryFindEntity(CcInterface2d.FirstGeometry.Id, DataCenter.Instance.GmCurves, out curve))
			{
				FirstCurve = curve as GmSimpleCurve;
			}
			else
			{
				// On a failed lookup this breaks into an attached debugger and keeps the previous
				// curve.
				Debugger.Break();
			}
			GmCurve curve1;
			if (FindHelper.TryFindEntity(CcInterface2d.SecondGeometry.Id, DataCenter.Instance.GmCurves, out curve1))
			{
				SecondCurve = curve1 as GmSimpleCurve;
			}
			else
			{
				Debugger.Break();
			}
			if (needToUpdateLinkIds)
			{
				UpdateLinkIds();
			}

			RaisePropertyChanged(() => FirstCurve);
			RaisePropertyChanged(() => SecondCurve);
		}

		public override void LoadChildrenLinksFromCcGeometry(CommandStamp stamp = null)
		{
			// Each curve re-derives its own links from its geometry; this interface's own links
			// are not reloaded here.
			FirstCurve.LoadLinksFromCcGeometry();
			SecondCurve.LoadLinksFromCcGeometry();
		}

		public override void Translate(TranslationParameters parameters)
		{
			// Dynamic preview: the stored geometry is left alone. A triangle mesh is built, moved
			// by both deltas, and kept as DynamicMesh/DBOData; if no mesh can be built, both stay
			// null.
			if (parameters.IsDynamic)
			{
				DBOData = null;
				DynamicMesh = null;
				CcSurfaceMesh mesh = CcInterface2d.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles);
				if (mesh != null)
				{
					mesh.Translate(parameters.PositionDelta, parameters.TranslationDelta);
					DynamicMesh = mesh;
					DBOData = mesh.CreateBOData() as SurfaceBOData;
				}
			}
			else
			{
				if (!CanTranslate(parameters))
				{
					return;
				}

				SaveToDataCenter(parameters.Stamp);
				// Committed move: state is saved first, the geometry moves by the sum of both
				// deltas, and then the four curve end points re-read their positions from the
				// moved geometry.
				CcInterface2d.Translate(parameters.PositionDelta + parameters.TranslationDelta);
				var points = new[] {FirstCurve.StartPoint, FirstCurve.EndPoint, SecondCurve.StartPoint, SecondCurve.EndPoint};
				foreach (var point in points)
				{
					point.RefreshLocationFromCcPoint(parameters.Stamp);
				}
				// The RBO is not rebuilt here; only the curve properties are raised, and the data
				// center is flagged to recompute its bounding box.
				UpdateProperties(false);
				DataCenter.Instance.NeedToUpdateBoundingBox = true;
			}
		}

		public override void Scale(ScalingParameters parameters)
		{
			// Scale follows the same two paths as Translate: a scaled preview mesh, or a saved and
			// committed scale of the geometry followed by refreshed end points.
			if (parameters.IsDynamic)
			{
				DBOData = null;
				DynamicMesh = null;
				CcSurfaceMesh mesh = CcInterface2d.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles);
				if (mesh != null)
				{
					mesh.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
					DynamicMesh = mesh;
					DBOData = mesh.CreateBOData() as SurfaceBOData;
				}
			}
			else
			{
				if (!CanScale(parameters))
				{
					return;
				}

				SaveToDataCenter(parameters.Stamp);
				CcInterface2d.Scale(parameters.ScaleCenter, parameters.ScaleFactor);
				var points = new[] {FirstCurve.StartPoint, FirstCurve.EndPoint, SecondCurve.StartPoint, SecondCurve.EndPoint};
				foreach (var point in points)
				{
					point.RefreshLocationFromCcPoint(parameters.Stamp);
				}
				UpdateProperties(false);
				DataCenter.Instance.NeedToUpdateBoundingBox = true;
			}
		}

		public override void Rotate(RotationParameters parameters)
		{
			// Rotate follows the same pattern, using the arc's angle, axis direction and center
			// for both the preview mesh and the committed geometry.
			if (parameters.IsDynamic)
			{
				DBOData = null;
				DynamicMesh = null;
				CcSurfaceMesh mesh = CcInterface2d.CreateSurfaceMesh(CcSurfaceMeshLevel.Triangles);
				if (mesh != null)
				{
					mesh.Rotate(parameters.Arc.Angle, parameters.Arc.Axis.Direction, parameters.Arc.Center);
					DynamicMesh = mesh;
					DBOData = mesh.CreateBOData() as SurfaceBOData;
				}
			}
			else
			{
				if (!CanRotate(parameters))
				{
					return;
				}

				SaveToDataCenter(parameters.Stamp);
				CcInterface2d.Rotate(parameters.Arc.Angle, parameters.Arc.Axis.Direction, parameters.Arc.Center);
				var points = new[] {FirstCurve.StartPoint, FirstCurve.EndPoint, SecondCurve.StartPoint, SecondCurve.EndPoint};
				foreach (var point in points)
				{
					point.RefreshLocationFromCcPoint(parameters.Stamp);
				}
				UpdateProperties(false);
				DataCenter.Instance.NeedToUpdateBoundingBox = true;
			}
		}

		public override void Link()
		{
			base.Link();

			GmCurve curve1;
			// An id of 0, or one not found in GmCurves, sets the curve to null.
			if (FindHelper.TryFindEntity(_firstCurveLinkId, DataCenter.Instance.GmCurves, out curve1))
			{
				FirstCurve = curve1 as GmSimpleCurve;
			}
			else
			{
				FirstCurve = null;
			}
			GmCurve curve;
			if (FindHelper.TryFindEntity(_secondCurveLinkId, DataCenter.Instance.GmCurves, out curve))
			{
				SecondCurve = curve as GmSimpleCurve;
			}
			else
			{
				SecondCurve = null;
			}
			// On deserialization the geometry is rebuilt from the two resolved curves, given this
			// object's Id, and linked back to both curves. CcMessageLog.Init scopes the log, so
			// any errors from creating the geometry are reported with this interface's id.
			if (ActiveState.Deserializing && (FirstCurve != null) && (SecondCurve != null))
			{
				CcMessageLog.Init(Id, CcInterfaceType.Interface2d, "Link");
				CcGeometry = CcInterface2d.Create(FirstCurve.CcCurve as CcSimpleCurve, SecondCurve.CcCurve as CcSimpleCurve);
				if (CcGeometry != null)
				{
					CcGeometry.Id = Id;
					FirstCurve?.SetParentInterface(this, false, null);
					SecondCurve?.SetParentInterface(this, false, null);
				}
				if (CcMessageLog.HasErrors)
				{
					MessageLoggingCenter.Instance.ErrorMessage(string.Format("Failed creating geometry of the interface 2D {0}.", Id), CcMessageLog.ErrorDetails());
				}
			}

			// During undo/redo the existing geometry gets back its id and layer and is pointed at
			// the restored curves' geometries.
			if (ActiveState.UndoRedoInProcess && CcGeometry != null)
			{
				CcGeometry.Id = Id;
				SetLayerToCcGeometry();
				CcInterface2d.ReplaceFirstGeometry(FirstCurve.CcSimpleCurve);
				CcInterface2d.ReplaceSecondGeometry(SecondCurve.CcSimpleCurve);
			}

			// The RBO is rebuilt only if none exists yet.
			UpdateProperties(RBO == null);
		}

		public override void UpdateLinkIds()
		{
			_firstCurveLinkId = FirstCurve != null
									? FirstCurve.Id
									: 0;
			_secondCurveLinkId = SecondCurve != null
									 ? SecondCurve.Id
									 : 0;
			base.UpdateLinkIds();
		}

		/// <summary>
		/// The element name comes from the SerializeName attribute. For example, curve 12 with
		/// orientation true and curve 15 with false are written as "12-1" and "15-0" in the
		/// comma-separated "Curves" attribute.
		/// </summary>
		public override void Serialize(XmlWriter writer)
		{
			var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
			writer.WriteStartElement(attribute.Name);

			base.Serialize(writer);

			var values = new List<string>();

			values.Add(string.Format("{0}-{1}", FirstCurve.Id, FirstCurveOrientation ? "1" : "0"));
			values.Add(string.Format("{0}-{1}", SecondCurve.Id, SecondCurveOrientation ? "1" : "0"));
			writer.WriteAttributeString("Curves", ConvertHelper.ToStringSeparatedByComma(values.ToArray()));

			SuffixSerialization(writer);

			writer.WriteEndElement();
		}

		public static GmInterface2d DeserializeFromProject(XElement element)
		{
			var interface2D = new GmInterface2d();
			interface2D.DeserializeFrom(element);
			return interface2D;
		}

		public override void DeserializeFrom(XElement element)
		{
			base.DeserializeFrom(element);

			string[] valuesArray;
			var attribute = element.Attribute("Curves");
			// A missing or unparsable "Curves" attribute, or a count other than two, leaves both
			// link ids at 0 and the orientations at true.
			if ((attribute == null) || !ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out valuesArray))
			{
				return;
			}
			if (valuesArray.Count() != 2)
			{
				return;
			}

			for (int i = 0; i < 2; i++)
			{
				// Each entry is split at '-'; an entry that does not give exactly two integers is
				// skipped. Any nonzero orientation counts as true, so "12-1" gives id 12 and true.
				var array = valuesArray[i].Split(new[] {'-'}, StringSplitOptions.RemoveEmptyEntries);
				int id;
				int orientation;
				if (array.Length == 2 && ParserHelper.TryParse(array[0], out id) && ParserHelper.TryParse(array[1], out orientation))
				{
					var isCorrectOrientation = orientation != 0;
					if (i == 0)
					{
						_firstCurveLinkId = id;
						FirstCurveOrientation = isCorrectOrientation;
					}
					else
					{
						_secondCurveLinkId = id;
						SecondCurveOrientation = isCorrectOrientation;
					}
				}
			}
		}

		public GmInterface2d CreateClone(CloneTypes cloneType)
		{
			return new GmInterface2d(this, cloneType);
		}

		public override string T3dString(bool useParams)
		{
			StringBuilder str = new StringBuilder();
			// The element group is this product plus one. For example, interface 7 with curves 12
			// and 15 writes "interface 7 type curve 12 15" followed by that group.
			int geomId = ElementGeometryId * ElementType.GroupIdMultiplier;
			str.AppendFormat("interface {0} type curve {1} {2}", Id, FirstCurve.Id, SecondCurve.Id);
			str.AppendFormat(" elemgroup {0}", geomId + 1);
			return str.ToString();
		}

		public override string T3dSelectionName(bool isNode, bool isReinf)
		{
			// An interface has no selection name, so an empty string is returned whatever the
			// flags.
			return string.Empty;
		}
	}
}
