/*
 * Models a named node and element selection that is tied to geometric objects and written out as
 * command text. Geometry is attached through AddGeometrySubject and the remove methods, and these
 * keep integer id arrays in step through UpdateLinkIds. After deserialization, or after a
 * WithLinkIds clone, only those ids exist, so Link must run against the DataCenter collections to
 * rebuild the object lists. Serialize and DeserializeFrom round-trip the type, geometry ids,
 * distance and element type ids. InpString walks the assigned geometry and writes one node block
 * and one element block per object, using GetSolidPoints and GetPlanePoints to choose macro nodes.
 * Display state changes are reported through static events that are shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Graphics.ColorScale;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System.Text;
using System.Diagnostics;
using EventArgs = System.EventArgs;
using System.Windows.Media;
using AtenaStudio;
using AtenaStudio.Common;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
	[SerializeName("AmSelection")]
	[ClassDisplayString("Selection")]
	public sealed class AmSelection : AmObject, ISerializableObject, ILinked, IDrawable, ICreateClone<AmSelection>
	{
        // Define Delegate Instances
        public static event System.EventHandler IsSelectedChanged;
        /// <summary>
        /// These events are static, so one handler hears changes from every selection. The sender
        /// is the selection that changed, and the event args passed here are null.
        /// </summary>
        public static event System.EventHandler IsVisibleChanged;
        public static event System.EventHandler IsShownLabelChanged;
        public static event System.EventHandler ColorChanged;

        // Define Private Instance Fields
        private bool _savedIsVisible;
        /// <summary>
        /// Together with _savedIsVisible, these fields hold the snapshot that SaveDrawableState
        /// writes and RestoreDrawableState reads back; they carry no meaning until a save has
        /// happened.
        /// </summary>
        private bool _savedIsFrozen;
        private bool _savedIsFocused;
        private bool _savedIsHighlighted;
        private bool _savedIsShownLabel;
		private AmSelectionType _selectionType;
		private List<GmObject> _assignedGeometry;
        private double _distance;
        private bool _activateUserDefined;
        private string _distanceUnit;
        private bool _onlyInsideLineSegment;
        private bool _isFocused;
        private bool _isHiglighted;
        private bool _isShownLabel;
        /// <summary>
        /// A new selection starts dark magenta and visible.
        /// </summary>
        private Color _color = Colors.DarkMagenta;
        private bool _isVisible = true;

        // Define Private Auxiliary Fields
        private int[] _geometryLinkIds;
		/// <summary>
		/// These id arrays, with _geometryLinkIds, mirror AssignedGeometry and SelectedElementTypes
		/// so they can be serialized and later resolved by Link; null means there are no ids.
		/// </summary>
		private int[] _selectedElementTypesLinkIds;

		#region Constructors

		/// <summary>
		/// SelectionType is assigned before the name because GetAutomaticName builds the name from
		/// the type.
		/// </summary>
		public AmSelection(AmSelectionType selectionType) : base(true)
		{
			SelectionType = selectionType;
			_name = GetAutomaticName();
			_assignedGeometry = new List<GmObject>();
			// Outside deserialization, import and scripting, a new selection inherits label
			// display from the last existing selection. If there is no selection yet, the label
			// stays hidden.
			if (!ActiveState.Deserializing && !ActiveState.Importing && !ActiveState.Scripting)
			{
				AmSelection lastSelection = DataCenter.Instance.AmSelections.LastOrDefault();
				if (lastSelection!= null && lastSelection.IsShownLabel)
				{
					IsShownLabel = true;
                }
            }
            // By default the element types are every BEType in the data center; Link later
            // replaces this list when ids are resolved.
            SelectedElementTypes = new ObservableCollection<ElementType>(DataCenter.Instance.ElementTypes.Where(e => e is BEType));
            UpdateLinkIds();
        }

        /// <summary>
        /// Copies the display and distance settings, then lets cloneType decide how links are
        /// carried: WithLinks reuses the same geometry objects, WithLinkIds keeps only ids, and
        /// WithoutLinks drops the geometry.
        /// </summary>
        public AmSelection(AmSelection selection, CloneTypes cloneType) : base(selection, cloneType)
        {
            // Assign properties
            SelectionType = selection.SelectionType;
            _isVisible = selection.IsVisible;
            _isFrozen = selection.IsFrozen;
            _isShownLabel = selection.IsShownLabel;
            _isHiglighted = selection.IsHighlighted;

            // Create empty collections that will be filled in switch statement
            _assignedGeometry = new List<GmObject>();
            _distance = selection.Distance;
            _distanceUnit = selection.DistanceUnit;
            OnlyInsideLineSegment = selection.OnlyInsideLineSegment;
            SelectedElementTypes = new ObservableCollection<ElementType>(selection.SelectedElementTypes);

            _activateUserDefined = selection.ActivateUserDefined;

            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                    // ToList gives the clone its own list, so adding to or removing from it leaves
                    // the source's list untouched, although both lists hold the same GmObject
                    // instances.
                    _assignedGeometry = selection.AssignedGeometry.ToList();
                    SelectedElementTypes = new ObservableCollection<ElementType>(selection.SelectedElementTypes);
                    UpdateLinkIds();
                    break;
                // WithLinkIds keeps ids only and leaves AssignedGeometry empty until Link resolves the
                // ids against the current data. An empty source gives null ids, which is the value
                // Link treats as "nothing to link".
                case CloneTypes.WithLinkIds:
                    _geometryLinkIds = selection.AssignedGeometry.Count > 0 ? selection.AssignedGeometry.Select(g => g.Id).ToArray() : null;
                    _selectedElementTypesLinkIds = selection.SelectedElementTypes.Count > 0 ? selection.SelectedElementTypes.Select(g => g.Id).ToArray() : null;
                    break;
                // With WithoutLinks the geometry list is still empty, so UpdateLinkIds sets the
                // geometry ids to null. Only the element type ids survive.
                case CloneTypes.WithoutLinks:
                    UpdateLinkIds();
                    break;
            }
        }

        #endregion

        #region Properties

        // Define Public Properties
        public AmSelectionType SelectionType
        {
            get => _selectionType;
            set
            {
                // DistanceText depends on the type, so it is re-raised only when the type actually
                // changes.
                if (SetProperty(ref _selectionType, value))
                {
                    this.RaisePropertyChanged(() => DistanceText);
                }
            }
        }

        public string DistanceText
        {
            get
            {
                // Only the three distance types produce text. The stored distance is converted
                // into DistanceUnit for display, and DistanceFromLine with OnlyInsideLineSegment
                // set appends " (Inside)". Every other type gives an empty string, not null.
                if (SelectionType == AmSelectionType.DistanceFromLine 
                    || SelectionType == AmSelectionType.DistanceFromPlane
                    || SelectionType == AmSelectionType.DistanceFromPoint)
                {
                    return $"{UnitsConverter.ConvertToUserUnits(DistanceUnit, Distance, null)} {DistanceUnit}" + (OnlyInsideLineSegment && SelectionType == AmSelectionType.DistanceFromLine ? " (Inside)" : string.Empty);
                }
                return string.Empty;
            }
        }

        public GraphicsSymbolType SymbolType
        {
            get
            {
                return GraphicsSymbolType.Sphere;
            }
        }

        public GraphicsSymbol GraphicsSymbol
        {
            get
            {
                return GraphicsSymbolsManager.Instance.GetSymbol(SymbolType);
            }
        }

        public AmSelectionSubject SelectionSubject
        {
            get
            {
                // Maps each type to the kind of geometry it accepts, and Link uses this to pick
                // the DataCenter collection to search. NearestNode and DistanceFromPoint both take
                // points, and Quad and PlanarSurface both search surfaces. Any unmapped type
                // throws.
                switch (SelectionType)
                {
                    case AmSelectionType.NearestNode:
                    case AmSelectionType.DistanceFromPoint:
                        return AmSelectionSubject.Point;
                    case AmSelectionType.InsideQuad:
                        return AmSelectionSubject.Quad;
                    case AmSelectionType.InsideBox:
                        return AmSelectionSubject.Hexahedron;
                    case AmSelectionType.DistanceFromLine:
                        return AmSelectionSubject.Line;
                    case AmSelectionType.DistanceFromPlane:
                        return AmSelectionSubject.PlanarSurface;
                    default: throw new NotImplementedException();
                }
            }
        }

        public bool HasAssignedGeometry
        {
            get
            {
                return _assignedGeometry.Count > 0;
            }
        }

        public List<GmObject> AssignedGeometry
        {
            get { return _assignedGeometry; }
        }

        public string AssignedGeometryText
        {
            get
            {
                // An empty list gives null rather than an empty string. Ids are sorted before they
                // are joined, so objects with ids 7 and 3 give "(2): " followed by 3, then 7.
                if (_assignedGeometry.Count <= 0)
                {
                    return null;
                }
                return $"({_assignedGeometry.Count}): {ConvertHelper.ToStringSeparatedByComma(_assignedGeometry.Select(g => g.Id).OrderBy(id => id).ToArray())}";
            }
        }

        public double Distance
        {
            // The value is held in default length units: DeserializeFrom converts into them, while
            // Serialize and DistanceText convert back to DistanceUnit.
            get { return _distance; }
            set
            {
                if (SetProperty(ref _distance, value))
                {
                    this.RaisePropertyChanged(() => DistanceText);
                }
            }
        }

        /// <summary>
        /// This auto property raises no change notification; Link and the constructors replace the
        /// whole collection instead of editing it.
        /// </summary>
        public ObservableCollection<ElementType> SelectedElementTypes { get; set; }

        public bool ActivateUserDefined
        {
            get { return _activateUserDefined; }
            set
            {
                SetProperty(ref _activateUserDefined, value);
            }
        }

        public string DistanceUnit
        {
            get { return _distanceUnit; }
            set
            {
                // A new unit changes how DistanceText renders the same stored distance, so
                // DistanceText is raised whenever the unit differs.
                if (_distanceUnit != value)
                {
                    _distanceUnit = value; 
                    this.RaisePropertyChanged(() => DistanceText);
                }
            }
        }

        public string DefaultLengthUnit
        {
            get
            {
                return UnitsConverter.GetDefaultUnitsFor("LENGTH");
            }
        }

        public double DistanceInpUnits
        {
            get
            {
                // Converts the stored distance from the default length unit into the project's
                // base unit system; InpString writes this value into the distance criteria.
                return UnitsConverter.Convert("LENGTH", DefaultLengthUnit, Distance, PreProject.Instance.UnitsBaseSystem);
            }
        }

        public bool OnlyInsideLineSegment
        {
            get { return _onlyInsideLineSegment; }
            set
            {
                if (_onlyInsideLineSegment != value)
                {
                    _onlyInsideLineSegment = value;
                    this.RaisePropertyChanged(() => DistanceText);
                }
            } 
        }

        public Color Color
        {
            get
            {
                return _color;
            }
            set
            {
                if (SetProperty(ref _color, value))
                {
                    // The static ColorChanged event fires only when SetProperty reports a real
                    // change.
                    ColorChanged?.Invoke(this, null);
                }
            }
        }

        public ObservableCollection<ColorItem> StandardColors
        {
            get
            {
                return ColorScale.StandardColors;
            }
        }

        public override bool IsSelected
        {
            get { return _isSelected; }
            protected set
            {
                // Selecting or deselecting sets the highlight flag on each assigned geometry
                // object. The static event fires before the geometry is updated.
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                    foreach (var geometry in AssignedGeometry)
                    {
                        geometry.SetHighlighted(value);
                    }
                }
            }
        }
        
        public override bool IsValid
        {
            get
            {
                // An empty geometry list makes All return true, so validity then depends on the
                // base class alone.
                return base.IsValid && AssignedGeometry.All(g => g.IsValid);
            }
        }

        public bool IsUsed
        {
            get
            {
                return AssignedGeometry != null && AssignedGeometry.Count > 0;
            }
        }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (SetProperty(ref _isVisible, value))
                {
                    IsVisibleChanged?.Invoke(this, null);
                }
            }
        }

        public bool IsFocused
        {
            get { return _isFocused; }
            private set
            {
                // Focus writes the same geometry highlight flag as IsSelected does, so whichever
                // of the two changed last decides the geometry's highlight.
                if (SetProperty(ref _isFocused, value))
                {
                    foreach (var geometry in AssignedGeometry)
                    {
                        geometry.SetHighlighted(value);
                    }
                }
            }
        }

        public bool IsHighlighted
        {
            get { return _isHiglighted; }
            set
            {
                // This flag affects only this object: it neither touches the geometry nor raises a
                // static event.
                SetProperty(ref _isHiglighted, value);
            }
        }

        public IDrawable AsIDrawable
        {
            get { return this; }
        }

        public bool IsShownLabel
        {
            get
            {
                return _isShownLabel;
            }
            set
            {
                if (SetProperty(ref _isShownLabel, value))
                {
                    IsShownLabelChanged?.Invoke(this, null);
                }
            }
        }

        public bool IsLayerVisible
        {
            get
            {
                // Selections belong to no layer here, so they always count as layer-visible.
                return true;
            }
        }

        #endregion

        public override string GetAutomaticName()
        {
            // This instance is left out of the existing names so it never clashes with its own
            // name. The base name comes from the type's GetName value.
            return NamesHelper.GetSuitableName(SelectionType.GetName(), DataCenter.Instance.AmSelections.Where(c => c != this).Select(s => s.Name));
        }

        protected override void SetDefault()
        {
            this.SetDefaultValues(AmSelectionConstants.DefaultValues);
        }

        #region DrawArea functions

        public void AddGeometrySubject(GmObject geometry, bool crossLink, CommandStamp stamp = null)
        {
            // With a stamp, the selection is saved under it before anything changes, so the
            // command holds the prior state.
            if (stamp != null)
            {
                DataCenter.Instance.AmSelections.Save(this, stamp, true);
            }
            // There is no duplicate check, so adding the same object twice lists it twice and
            // writes two blocks in InpString.
            _assignedGeometry.Add(geometry);
            // When crossLink is set, the geometry is pointed back at this selection, so both sides
            // reference each other.
            if (crossLink)
            {
                geometry.SetSelection(this, true, false, stamp);
            }
            UpdateLinkIds();
            this.RaisePropertyChanged(() => AssignedGeometryText);
        }

        public void RemoveGeometrySubject(GmObject geometry, bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.AmSelections.Save(this, stamp, true);
            }
            // List.Remove drops only the first match and does nothing if the object is absent;
            // with crossLink set, the geometry's selection is still set to null in that case.
            _assignedGeometry.Remove(geometry);
            if (crossLink)
            {
                geometry.SetSelection(null, true, false, stamp);
            }
            UpdateLinkIds();
            this.RaisePropertyChanged(() => AssignedGeometryText);
        }

        public void RemoveAllGeometrySubjects(bool crossLink, CommandStamp stamp = null)
        {
            if (stamp != null)
            {
                DataCenter.Instance.AmSelections.Save(this, stamp, true);
            }
            if (crossLink)
            {
                // The loop runs over a copy, so the list can change during SetSelection without
                // breaking the enumeration.
                foreach (var geometry in _assignedGeometry.ToArray())
                {
                    geometry.SetSelection(null, true, false, stamp);
                }
            }
            _assignedGeometry.Clear();
            UpdateLinkIds();
            this.RaisePropertyChanged(() => AssignedGeometryText);
        }

        #region IDrawable

        /// <summary>
        /// Pairs with RestoreDrawableState. The restore goes through the property setters, so
        /// change events and geometry highlighting fire for every value that differs from the
        /// current one.
        /// </summary>
        public void SaveDrawableState()
        {
            _savedIsVisible = IsVisible;
            _savedIsFrozen = IsFrozen;
            _savedIsFocused = IsFocused;
            _savedIsHighlighted = IsHighlighted;
            _savedIsShownLabel = IsShownLabel;
        }

        public void RestoreDrawableState()
        {
            IsVisible = _savedIsVisible;
            IsFrozen = _savedIsFrozen;
            IsFocused = _savedIsFocused;
            IsHighlighted = _savedIsHighlighted;
            IsShownLabel = _savedIsShownLabel;
        }

        /// <summary>
        /// Builds a name from the selection name, literal dollar signs, N for nodes or E for
        /// elements, a letter for the geometry kind, and the object id. For a selection named Sel
        /// and point 12 as nodes, the result is "Sel $N$P12". Points and planar surfaces both use
        /// the letter P.
        /// </summary>
        public string GetSelectionName(GmObject gmObject, bool isNode = true)
        {
            string pointOrElem = isNode ? "N" : "E";
            string type;
            if (gmObject is GmPoint)
            {
                type = "P";
            }
            else if (gmObject is GmCurve)
            {
                type = "C";
            }
            else if (gmObject is GmSolid)
            {
                type = "R";
            }
            else if ((gmObject as GmSurface).IsPlanar)
            {
                type = "P";
            }
            else
            {
                type = "S";
            }
            return $"{Name} ${pointOrElem}${type}{gmObject.Id}";
        }

        #region IFreezable

        /// <summary>
        /// Each Set method compares the field before and after going through the property setter,
        /// and returns true only when the value actually changed.
        /// </summary>
        public bool SetFrozen(bool freezingStatus)
        {
            bool previous = _isFrozen;
            IsFrozen = freezingStatus;
            return (previous != _isFrozen);
        }

        public bool Freeze()
        {
            return SetFrozen(true);
        }

        public bool Unfreeze()
        {
            return SetFrozen(false);
        }

        #endregion

        #region IVisible

        public bool SetVisible(bool visibilityStatus)
        {
            bool previous = _isVisible;
            IsVisible = visibilityStatus;
            return (previous != _isVisible);
        }

        public bool Show()
        {
            return SetVisible(true);
        }

        public bool Hide()
        {
            return SetVisible(false);
        }

        #endregion

        #region IDrawable

        /// <summary>
        /// SetFocused also changes geometry highlighting through IsFocused, whereas SetHighlighted
        /// changes only this object's own flag.
        /// </summary>
        public bool SetFocused(bool focusStatus)
        {
            bool previous = _isFocused;
            IsFocused = focusStatus;
            return (previous != _isFocused);
        }

        public bool Focus()
        {
            return SetFocused(true);
        }

        public bool Unfocus()
        {
            return SetFocused(false);
        }

        public bool Highlight()
        {
            return SetHighlighted(true);
        }

        public bool Unhighlight()
        {
            return SetHighlighted(false);
        }

        public bool SetHighlighted(bool highlightStatus)
        {
            bool previous = _isHiglighted;
            IsHighlighted = highlightStatus;
            return (previous != _isHiglighted);
        }

        public bool ShowLabel()
        {
            return SetShownLabel(true);
        }

        public bool HideLabel()
        {
            return SetShownLabel(false);
        }

        public bool SetShownLabel(bool showLabelStatus)
        {
            bool previous = _isShownLabel;
            IsShownLabel = showLabelStatus;
            return (previous != _isShownLabel);
        }

        #endregion

        #endregion

        #endregion

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute att = AtenaStudio.Preprocessor.Helpers.AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());

            // The element name comes from the class's SerializeName attribute, and the base class
            // writes its attributes before the selection's own attributes.
            writer.WriteStartElement(att.Name);

            base.Serialize(writer);

            writer.WriteAttributeString("SelectionType", SelectionType.ToString());
            // The attribute is written only when geometry is assigned, with ids in ascending
            // order; when it is missing, the reader keeps no geometry ids.
            if (_assignedGeometry.Count > 0)
            {
                writer.WriteAttributeString("GeometryIds", ConvertHelper.ToStringSeparatedByComma(_assignedGeometry.Select(g => g.Id).OrderBy(id => id).ToArray()));
            }

            if (SelectionType == AmSelectionType.DistanceFromLine 
                || SelectionType == AmSelectionType.DistanceFromPlane
                || SelectionType == AmSelectionType.DistanceFromPoint)
            {
                // The distance is written in DistanceUnit, not in the internal default unit, using
                // invariant formatting; DeserializeFrom converts it back.
                writer.WriteAttributeString("Distance", UnitsConverter.ConvertToUserUnits(DistanceUnit, Distance, null).ToInvariantString());
                writer.WriteAttributeString("DistanceUnit", DistanceUnit);
            }
            if (SelectionType == AmSelectionType.DistanceFromLine)
            {
                writer.WriteAttributeString("OnlyInside", OnlyInsideLineSegment.ToString());
            }
            // NearestNode selections write no element type list.
            if (SelectionType != AmSelectionType.NearestNode)
            {
                writer.WriteStartElement("SelectedElementTypes");
                writer.WriteAttributeString("Value", ConvertHelper.ToStringSeparatedByComma(SelectedElementTypes.Select(elType => elType.Id).ToArray()));
                writer.WriteEndElement();
            }

            writer.WriteEndElement();
		}
        
		public static AmSelection DeserializeFromProject(XElement element)
        {          
            AmSelectionType selectionType;
            // Returns null, after the helper has reported the error, when the type attribute is
            // missing or cannot be parsed. The selection that is returned holds only ids until
            // Link runs.
            if (!TryDeserializeConstructorParameters(element, out selectionType)) {
                return null;
            }

            AmSelection entity = new AmSelection(selectionType);
            entity.DeserializeFrom(element);

            return entity;
        }

        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);

            // SelectionType
            XAttribute attribute = element.Attribute("SelectionType");
            AmSelectionType intAmSelectionType;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out intAmSelectionType))
            {
                SelectionType = intAmSelectionType;
            }

            // _assignedGeometry
            attribute = element.Attribute("GeometryIds");
            int[] geometryIds;
            if (attribute != null && ParserHelper.TryParseArraySeparatedByComma(attribute.Value, out geometryIds))
            {
                // Only ids are kept here; AssignedGeometry stays empty, as the constructor left
                // it, until Link resolves these ids.
                _geometryLinkIds = geometryIds;
            }

            // DistanceUnit must be read before Distance because the conversion into default units
            // uses it; reading them in the other order would convert with the previous unit.
            attribute = element.Attribute("DistanceUnit");
            if (attribute != null)
            {
                DistanceUnit = attribute.Value;
            }
            attribute = element.Attribute("Distance");
            double distance;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out distance))
            {
                Distance = UnitsConverter.ConvertToDefaultUnits(DistanceUnit, distance);
            }
            attribute = element.Attribute("OnlyInside");
            bool onlyInsideLine;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out onlyInsideLine))
            {
                OnlyInsideLineSegment = onlyInsideLine;
            }

            // Element type ids are stored for Link to resolve, and the constructor's default list
            // stays in place until then.
            SerializeHelper.TryLoadArrayAttribProperty(element, "SelectedElementTypes", "Value", out _selectedElementTypesLinkIds);
        }

        public static bool TryDeserializeConstructorParameters(XElement element, out AmSelectionType selectionType)
        {
            // Whenever false is returned, the out value is left at NearestNode.
            selectionType = AmSelectionType.NearestNode;

            // SelectionType
            XAttribute attribute = element.Attribute("SelectionType");
            AmSelectionType intAmSelectionType;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out intAmSelectionType))
            {
                selectionType = intAmSelectionType;
                return true;
            }
            else
            {
                RegularMessages.ErrorNotFoundSerializeAttribName("SelectionType", element.Name.LocalName, MessageDisplayType.Box);
                return false;
            }
        }
        /// <summary>
        /// Rebuilds AssignedGeometry and SelectedElementTypes from the stored ids.
        /// ActiveState.Selection points at this instance only while the geometry lookups run, and
        /// it is cleared at the end.
        /// </summary>
        public void Link()
        {
            _assignedGeometry = new List<GmObject>();
            // With no geometry ids, SelectionSubject is never evaluated, so a type it does not map
            // cannot throw here.
            if (_geometryLinkIds != null && _geometryLinkIds.Length > 0) {
                ActiveState.Selection = this;
                switch (SelectionSubject)
                {
                    case AmSelectionSubject.Point:
                        List<GmPoint> points;
                        if (FindHelper.TryFindEntities(_geometryLinkIds, DataCenter.Instance.GmPoints, out points))
                        {
                            // Only objects passing GeometryAssignPredicate are kept, so an id
                            // found in the data can still be dropped. A failed lookup leaves the
                            // list empty.
                            _assignedGeometry = points.Where(p => AmSelectionConstants.GeometryAssignPredicate(p)).OfType<GmObject>().ToList();
                        }
                        break;
                    case AmSelectionSubject.Line:
                        List<GmCurve> curves;
                        if (FindHelper.TryFindEntities(_geometryLinkIds, DataCenter.Instance.GmCurves, out curves))
                        {
                            _assignedGeometry = curves.Where(c => AmSelectionConstants.GeometryAssignPredicate(c)).OfType<GmObject>().ToList();
                        }
                        break;
                    case AmSelectionSubject.Quad:
                    case AmSelectionSubject.PlanarSurface:
                        List<GmSurface> surfaces;
                        if (FindHelper.TryFindEntities(_geometryLinkIds, DataCenter.Instance.GmSurfaces, out surfaces))
                        {
                            _assignedGeometry = surfaces.Where(s => AmSelectionConstants.GeometryAssignPredicate(s)).OfType<GmObject>().ToList();
                        }
                        break;
                    case AmSelectionSubject.Hexahedron:
                        List<GmSolid> solids;
                        if (FindHelper.TryFindEntities(_geometryLinkIds, DataCenter.Instance.GmSolids, out solids))
                        {
                            _assignedGeometry = solids.Where(s => AmSelectionConstants.GeometryAssignPredicate(s)).OfType<GmObject>().ToList();
                        }
                        break;
                }
            }

            List<ElementType> elems;
            // Null ids or a failed lookup both give an empty element type list, not the
            // constructor's default of every BEType.
            if (_selectedElementTypesLinkIds != null && FindHelper.TryFindEntities(_selectedElementTypesLinkIds, DataCenter.Instance.ElementTypes, out elems))
            {
                SelectedElementTypes = new ObservableCollection<ElementType>(elems);
            }
            else
            {
                SelectedElementTypes = new ObservableCollection<ElementType>();
            }
            ActiveState.Selection = null;
            this.RaisePropertyChanged(() => AssignedGeometry);
            this.RaisePropertyChanged(() => AssignedGeometryText);
        }

        public void UpdateLinkIds()
        {
            // Empty collections map to null, which is the value Link treats as nothing to resolve.
            _geometryLinkIds = AssignedGeometry.Count > 0 ? AssignedGeometry.Select(g => g.Id).ToArray() : null;
            _selectedElementTypesLinkIds = SelectedElementTypes.Count > 0 ? SelectedElementTypes.Select(e => e.Id).ToArray() : null;
        }

        /// <summary>
        /// Returns the eight corners of a hexahedral solid in a fixed order: the four vertices of
        /// its first face, then four from the opposite face, starting with the vertex joined to the
        /// first one. A solid that is not hexahedral gives null, and so does a topology where no
        /// opposite face or joining edge is found.
        /// </summary>
        public IEnumerable<GmPoint> GetSolidPoints(GmSolid solid)
        {
            if (!solid.CcSolid.IsHexa)
            {
                return null;
            }
            GmSurface firstFace = solid.OuterBoundary.Faces[0];
            bool firstFaceProperOrientation = solid.OuterBoundary.FacesOrientations[0];
            List<GmPoint> firstFaceVertices = firstFace.OuterBoundary.Vertices;
            
            GmSurface oppositeFace = null; 
            bool oppositeFaceProperOrientation = false;
            // The opposite face is the first face after face 0 that shares no vertex with it.
            for (int i = 1; i < solid.OuterBoundary.Faces.Count; i++)
            {
                GmSurface face = solid.OuterBoundary.Faces[i];
                bool faceHasVerticeInCommonWithFirstFace = false;
                foreach (GmPoint gmPoint in face.OuterBoundary.Vertices)
                {
                    if (firstFaceVertices.Contains(gmPoint))
                    {
                        faceHasVerticeInCommonWithFirstFace = true;
                        break;
                    }
                }
                if (!faceHasVerticeInCommonWithFirstFace)
                {
                    oppositeFace = face;
                    oppositeFaceProperOrientation = solid.OuterBoundary.FacesOrientations[i];
                    break;
                }
            }
            if (oppositeFace == null)
            {
                Debugger.Break();
                return null;
            }

            List<GmPoint> points = new List<GmPoint>();

            // When face 0 is reversed, vertex 0 stays first and the remaining vertices are listed
            // backwards, so vertices 0, 1, 2, 3 become 0, 3, 2, 1.
            if (firstFaceProperOrientation)
            {
                points.AddRange(firstFaceVertices);
            }
            else
            {
                points.Add(firstFaceVertices[0]);
                for (int i = firstFaceVertices.Count - 1; i > 0; i--)
                {
                    points.Add(firstFaceVertices[i]);
                }
            }

            GmPoint gmPointA = firstFaceVertices[0];
            GmPoint gmPointB = null;
            int lineWidth = 0;
            // Looks for the opposite-face vertex that shares a parent curve with vertex 0;
            // lineWidth ends as that vertex's index within the opposite face.
            foreach (var vertice in oppositeFace.OuterBoundary.Vertices)
            {
                if (gmPointA.ParentCurves.Intersect(vertice.ParentCurves).Count() > 0)
                {
                    gmPointB = vertice;
                    break;
                }
                lineWidth++;
            }
            if (gmPointB == null)
            {
                Debugger.Break();
                return null;
            }

            points.Add(gmPointB);
            int index = lineWidth;
            // Takes three more vertices around the opposite face and wraps within indices 0 to 3,
            // so the face is assumed to have four vertices. Starting from index 2, a properly
            // oriented face is walked backwards to 1, 0, 3; otherwise it is walked forwards to 3,
            // 0, 1.
            for (int i = 0; i < 3; i++)
            {
                if (!oppositeFaceProperOrientation)
                {
                    index++;
                    if (index == 4)
                    {
                        index = 0;
                    }
                }
                else
                {
                    index--;
                    if (index == -1)
                    {
                        index = 3;
                    }
                }
                points.Add(oppositeFace.OuterBoundary.Vertices[index]);
            }

            return points;
        }

        public List<GmPoint> GetGmPoints()
        {
            // Collects macro points for each assigned object: a point itself, the two ends of a
            // straight line, a quad's first four vertices, a plane's three chosen points, or a
            // solid's eight corners. Curves that are not GmLineCurve, and surfaces under other
            // selection types, add nothing.
            List<GmPoint> points = new List<GmPoint>();
            foreach (var gmObject in AssignedGeometry)
            {
                if (gmObject is GmPoint)
                {
                    points.Add(gmObject as GmPoint);
                }
                else if (gmObject is GmLineCurve)
                {
                    GmLineCurve line = gmObject as GmLineCurve;
                    points.Add(line.StartPoint);
                    points.Add(line.EndPoint);
                }
                else if (gmObject is GmSurface)
                {
                    GmSurface surface = gmObject as GmSurface;
                    if (SelectionType == AmSelectionType.InsideQuad)
                    {
                        points.Add(surface.OuterBoundary.Vertices[0]);
                        points.Add(surface.OuterBoundary.Vertices[1]);
                        points.Add(surface.OuterBoundary.Vertices[2]);
                        points.Add(surface.OuterBoundary.Vertices[3]);
                    }
                    else if(SelectionType == AmSelectionType.DistanceFromPlane)
                    {
                        points.AddRange(GetPlanePoints(surface.OuterBoundary.Vertices));
                    }
                }
                else if (gmObject is GmSolid)
                {
                    GmSolid solid = gmObject as GmSolid;
                    IEnumerable<GmPoint> solidPoints = GetSolidPoints(solid);
                    points.AddRange(solidPoints);
                }
            }
            return points;
        }

        public string InpString()
        {
            // ss collects node selection text and sse collects element selection text. The result
            // is all the node text followed by all the element text, with one block in each per
            // assigned object.
            StringBuilder ss = new StringBuilder();
            StringBuilder sse = new StringBuilder();
            foreach (var obj in AssignedGeometry)
            {
                ss.FormatAppendLine("SELECTION \"{0}\"", GetSelectionName(obj));
                ss.Append("   GENERATE NODES");
                string IdUnionE = GetSelectionName(obj, false);
                sse.FormatAppendLine("SELECTION \"{0}_&M\"", IdUnionE);

                // When the selected count equals the total count, a single range covering all
                // groups is written. Otherwise each selected type's range goes on its own line,
                // indented to line up under the first, and the last range is followed by two
                // spaces before the criterion.
                if (DataCenter.Instance.ElementTypes.Count() == SelectedElementTypes.Count())
                {
                    sse.FormatAppend("   GENERATE ELEMENTS {0}", ElementType.GetElementGroupIdRange());
                }
                else
                {
                    sse.FormatAppend("   GENERATE ELEMENTS ");
                    foreach (var elem in SelectedElementTypes)
                    {
                        sse.FormatAppendLine("{0}", ElementType.GetElementGroupIdRange(elem));
                        if (elem != SelectedElementTypes.Last())
                        {
                            sse.FormatAppend("                     ");
                        }
                        else
                        {
                            sse.FormatAppend("  ");
                        }                                
                    }
                }
               
                switch (SelectionType)
                {
                    // The same criterion text goes to both builders; for this type, it is the
                    // assigned point's id as the nearest macro node.
                    case AmSelectionType.NearestNode:
                        { 
                            string msg = " NEAREST MACRO NODE {0}";
                            ss.FormatAppend(msg, obj.Id);
                            sse.FormatAppend(msg, obj.Id);
                            break;
                        }
                        

                    // Select all the plane elements of the model (shells and memberanes) within a box defined by 4 macro nodes. Quadrilater
                    case AmSelectionType.InsideQuad:
                        {
                            // All outer boundary vertex ids are written in their stored order.
                            List<GmPoint> points = (obj as GmSurface).OuterBoundary.Vertices;
                            string msg = " WITHIN BOX MACRO NODES";
                            ss.Append(msg);
                            sse.Append(msg);
                            foreach (var point in points)
                            {
                                ss.FormatAppend(" {0}", point.Id);
                                sse.FormatAppend(" {0}", point.Id);
                            }
                        }
                        break;

                    case AmSelectionType.InsideBox:
                        {
                            GmSolid solid = obj as GmSolid;
                            // The corner ids follow the order from GetSolidPoints: the first face,
                            // then the opposite face.
                            IEnumerable<GmPoint> points = GetSolidPoints(solid);
                            string msg = " WITHIN BOX MACRO NODES";
                            ss.Append(msg);
                            sse.Append(msg);
                            foreach (var point in points)
                            {
                                ss.FormatAppend(" {0}", point.Id);
                                sse.FormatAppend(" {0}", point.Id); 
                            }
                        }
                        break;

                    //Select all elements (beam, rigid and contact) inside a specified spherical region
                    case AmSelectionType.DistanceFromPoint:
                        {
                            string msg = " DISTANCE {0} FROM POINT MACRO NODES {1}";
                            // The distance is written in base system units through
                            // DistanceInpUnits, followed by the point's id.
                            ss.FormatAppend(msg, DistanceInpUnits, obj.Id);
                            sse.FormatAppend(msg, DistanceInpUnits, obj.Id);
                        }
                        break;

                    // Select all elements inside a cylindrical edge volume (beams, rigids and contacts)
                    case AmSelectionType.DistanceFromLine:
                        {
                            GmLineCurve line = obj as GmLineCurve;
                            string msg = " DISTANCE {0} FROM LINE MACRO NODES {1} {2}{3}";
                            // The line is given by its start and end point ids, and INSIDE is
                            // added only when OnlyInsideLineSegment is set.
                            ss.FormatAppend(msg, DistanceInpUnits, line.StartPoint.Id, line.EndPoint.Id, OnlyInsideLineSegment ? " INSIDE" : "");
                            sse.FormatAppend(msg, DistanceInpUnits, line.StartPoint.Id, line.EndPoint.Id, OnlyInsideLineSegment ? " INSIDE" : "");
                        }
                        break;

                    //Select all elements inside a cylindrical plane volume (beams, rigids and contacts)
                    case AmSelectionType.DistanceFromPlane:
                        {
                            GmSurface surface = obj as GmSurface;
                            string msg = " DISTANCE {0} FROM PLANE MACRO NODES {1} {2} {3}";
                            // The plane is given by the three boundary vertices that span the
                            // triangle with the largest perimeter.
                            GmPoint[] points = GetPlanePoints(surface.OuterBoundary.Vertices);
                            ss.FormatAppend(msg, DistanceInpUnits, points[0].Id, points[1].Id, points[2].Id);
                            sse.FormatAppend(msg, DistanceInpUnits, points[0].Id, points[1].Id, points[2].Id);
                        }
                        break;

                    default:

                        break;
                }
                
                ss.AppendLine();
                ss.AppendLine($"   Execute");
                ss.AppendLine();

                sse.AppendLine(); 
                sse.AppendLine($"   Execute");
                sse.AppendLine();
                // After Execute, a SEPARATE line names the _&M selection and two targets: the _&G
                // name and the plain element selection name.
                sse.FormatAppendLine("SELECTION \"{0}_&M\" SEPARATE \"{0}_&G\" \"{0}\"", GetSelectionName(obj, false));
                sse.AppendLine();
            }
            return ss.ToString() + sse.ToString();
        }
        /// <summary>
        /// Tries every triple of points and keeps the one with the largest perimeter; a later
        /// triple replaces the current one only when strictly larger. For the corners of a unit
        /// square, every triple measures 1 + 1 + √2 ≈ 3.414, so the first triple (0, 1, 2) is kept.
        /// With fewer than three points, or with all points coinciding, the array stays all null.
        /// </summary>
        private GmPoint[] GetPlanePoints(List<GmPoint> gmPoints)
        {
            double maxPerimeter = 0;
            GmPoint[] points = new GmPoint[3];
            for (int a = 0; a < gmPoints.Count - 2; a++)
            {
                for (int b = a + 1; b < gmPoints.Count - 1; b++)
                {
                    for (int c = b + 1; c < gmPoints.Count; c++)
                    {
                        double l1 = PointDistance(gmPoints[a], gmPoints[b]);
                        double l2 = PointDistance(gmPoints[b], gmPoints[c]);
                        double l3 = PointDistance(gmPoints[c], gmPoints[a]);
                        double perimeter = l1 + l2 + l3;
                        if (perimeter > maxPerimeter)
                        {
                            maxPerimeter = perimeter;
                            points[0] = gmPoints[a];
                            points[1] = gmPoints[b];
                            points[2] = gmPoints[c];
                        }
                    }
                }
            }
            return points;
        }
        /// <summary>
        /// Straight-line Euclidean distance between the two points' locations.
        /// </summary>
        private double PointDistance(GmPoint a, GmPoint b)
        {
            double dX = a.CcPoint.Location.X - b.CcPoint.Location.X;
            double dY = a.CcPoint.Location.Y - b.CcPoint.Location.Y;
            double dZ = a.CcPoint.Location.Z - b.CcPoint.Location.Z;
            return Math.Sqrt(dX * dX + dY * dY + dZ * dZ);
        }

            #region ICreateClone

        /// <summary>
        /// Delegates to the copy constructor, so cloneType decides how geometry and element type
        /// links are carried over.
        /// </summary>
        public AmSelection CreateClone(CloneTypes cloneType)
        {
            return new AmSelection(this, cloneType);
        }
        #endregion
    }
}
