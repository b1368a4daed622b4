/*
 * Models a construction process that is tied either to one macro element solid or to a list of
 * geometry objects. It carries velocity, time between layers, interface thickness and a set of
 * common printing properties. Each link is held twice, as object references and as ids. The
 * mutating methods call Save with a command stamp, change the references, optionally set the
 * back-link on the other object, raise change notifications and then refresh the ids. Serialize
 * writes the ids as attributes, DeserializeFrom reads them back into the id fields, and Link later
 * resolves them against the DataCenter collections. The two InpString methods emit text command
 * blocks for selections and for construct-time updates.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Class for construction process.
    /// </summary>
    [SerializeName("AmConstructionProcess"), ClassDisplayString("Construction definition")]
    public class AmConstructionProcess : AmObject, ISerializableObject, ILinked, ICreateClone<AmConstructionProcess>
    {
        #region Variables

        /// <summary>
        /// Held in default units. DeserializeFrom converts the stored value from VelocityUnit into
        /// default units, and Serialize converts it back to user units.
        /// </summary>
        private double _velocity;
        /// <summary>
        /// Held in default units. It is converted on read and write with TimeBetweenLayersUnit, and
        /// on output with the "TIME" inp conversion.
        /// </summary>
        private double _timebetweenlayers;
        /// <summary>
        /// Writing this through its property also switches CommonProperties.TrajectoryDefinition,
        /// so assign it before any CommonProperties that should keep their own trajectory
        /// definition.
        /// </summary>
        private bool _assignableToMacroElement;
        /// <summary>
        /// Assigned only in SetMacroElement, the WithLinks copy constructor and Link. Whether it is
        /// null decides whether output uses macro element groups or geometry groups.
        /// </summary>
        private GmMacroElementSolid _macroElement;
        /// <summary>
        /// Used only when the macro element has an interface type. It is then written to the
        /// project and emitted as ifc_thick in InpString.
        /// </summary>
        private double _interfaceThickness;
        private bool _overwriteMacroElementProperties;

        /// <summary>
        /// Id of the linked macro element, where 0 means none. UpdateLinkIds, the WithLinkIds clone
        /// and DeserializeFrom fill it, and Link reads it.
        /// </summary>
        private int _macroElementSolidLinkId;
        /// <summary>
        /// Pairs of geometry object type and id, in list order. UpdateLinkIds and the clone store
        /// null when there is no geometry, while DeserializeFrom always stores an array, which may
        /// be empty. Link accepts either form.
        /// </summary>
        private Tuple<GmObjectType, int>[] _geometryLinkIds;

        #endregion

        #region Events

        /// <summary>
        /// Occurs when selection changed.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        #endregion

        /// <summary>
        /// Backing list for Geometry and for the type-filtered views. Those views are recomputed
        /// from this list on every read, so none of them caches a result.
        /// </summary>
        private List<GmObject> _geometry = new List<GmObject>();

        #region Properties

        /// <summary>
        /// Velocity.
        /// </summary>
        public double Velocity
        {
            get => _velocity;
            set => SetProperty(ref _velocity, value);
        }

        /// <summary>
        /// Velocity unit.
        /// </summary>
        public string VelocityUnit { get; set; }

        /// <summary>
        /// Time between layers.
        /// </summary>
        public double TimeBetweenLayers
        {
            get => _timebetweenlayers;
            set => SetProperty(ref _timebetweenlayers, value);
        }

        /// <summary>
        /// Time between layers unit.
        /// </summary>
        public string TimeBetweenLayersUnit { get; set; }

        /// <summary>
        /// Internal connections.
        /// </summary>
        public AmInternalConnections InternalConnections { get; private set; }

        /// <summary>
        /// Whether this construction process can be assigned to a macro element.
        /// </summary>
        public bool AssignableToMacroElement
        {
            get => _assignableToMacroElement;
            set
            {
                // The trajectory definition is switched only when the value actually changes:
                // false selects CSV and true selects GCode. Assigning the current value again
                // leaves CommonProperties untouched.
                if (SetProperty(ref _assignableToMacroElement, value))
                {
                    // This setter may run before CommonProperties is assigned. The copy
                    // constructor, for example, sets this property before it copies the
                    // properties.
                    if (CommonProperties != null)
                    {
                        if (!value)
                            CommonProperties.TrajectoryDefinition = TrajectoryDefinition.CSV;
                        else
                        {
                            CommonProperties.TrajectoryDefinition = TrajectoryDefinition.GCode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Macro element.
        /// </summary>
        public GmMacroElementSolid MacroElement => _macroElement;

        /// <summary>
        /// Geometry entities.
        /// </summary>
        public IEnumerable<GmObject> Geometry => _geometry;

        /// <summary>
        /// Geometry points.
        /// </summary>
        public IEnumerable<GmObject> Points => _geometry.OfType<GmPoint>();

        /// <summary>
        /// Geometry curves.
        /// </summary>
        public IEnumerable<GmObject> Curves => _geometry.OfType<GmCurve>();

        /// <summary>
        /// Geometry surfaces.
        /// </summary>
        public IEnumerable<GmObject> Surfaces => _geometry.OfType<GmSurface>();

        /// <summary>
        /// Geometry solids.
        /// </summary>
        public IEnumerable<GmObject> Solids => _geometry.OfType<GmSolid>();

        /// <summary>
        /// Geometry interfaces 2d.
        /// </summary>
        public IEnumerable<GmObject> Interfaces2d => _geometry.OfType<GmInterface2d>();

        /// <summary>
        /// Geometry interfaces 3d.
        /// </summary>
        public IEnumerable<GmObject> Interfaces3d => _geometry.OfType<GmInterface3d>();

        /// <summary>
        /// Interface thickness. Only for interface macro elements.
        /// </summary>
        public double InterfaceThickness
        {
            get => _interfaceThickness;
            set => SetProperty(ref _interfaceThickness, value);
        }

        /// <summary>
        /// Interface thickness unit.
        /// </summary>
        public string InterfaceThicknessUnit { get; set; }

        /// <summary>
        /// Common properties.
        /// </summary>
        public MacroElementCommonProperties CommonProperties { get; set; }

        /// <summary>
        /// Whether the macro element common properties need to be overwritten.
        /// </summary>
        public bool OverwriteMacroElementProperties
        {
            get => _overwriteMacroElementProperties;
            set
            {
                // Only a real change has any effect, and this setter raises no property change
                // notification of its own.
                if (_overwriteMacroElementProperties != value)
                {
                    _overwriteMacroElementProperties = value;

                    // Switching overwrite off while a macro element is linked discards the local
                    // properties and takes a fresh copy of the macro element's printer settings.
                    // Switching it on keeps the current properties, which from then on act as the
                    // local ones.
                    if (!_overwriteMacroElementProperties)
                    {
                        if (MacroElement != null)
                        {
                            CommonProperties = new MacroElementCommonProperties(MacroElement.Printer3dSettings.CommonProperties);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Faster way to check if object selected.
        /// </summary>
        public override bool IsSelected
        {
            get => _isSelected;
            protected set
            {
                // IsSelectedChanged is static, so every instance raises the same event with itself
                // as the sender and null arguments. Handlers must use the sender to tell instances
                // apart.
                if (SetProperty(ref _isSelected, value))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }


        /// <summary>
        /// Whether this construction process is used in an interval construction definition.
        /// </summary>
        public bool IsUsed
        {
            // A linked macro element or any geometry counts as use at once. Otherwise every
            // construction definition of every interval of every task in the DataCenter is checked
            // for this process as its base.
            get
            {
                if (MacroElement != null)
                    return true;

                else if (Geometry.Count() > 0)
                    return true;

                else
                {
                    foreach (var task in DataCenter.Instance.AmTasks)
                    {
                        foreach (var interval in task.Intervals)
                        {
                            foreach (var prt in interval.ConstructionDefinitions)
                            {
                                if (prt.BaseConstructionProcess == this)
                                    return true;
                            }
                        }
                    }
                    return false;
                }
            }
        }


        /// <summary>
        /// Construction definitions using this construction process.
        /// </summary>
        public IEnumerable<AmIntervalConstructionDefinition> ConstructionDefinitions
        {
            // Lazy iterator. Each enumeration walks the DataCenter tasks again, so results reflect
            // the current state rather than the state at the time of the first call.
            get
            {
                foreach (var task in DataCenter.Instance.AmTasks)
                {
                    foreach (var interval in task.Intervals)
                    {
                        foreach (var prt in interval.ConstructionDefinitions)
                        {
                            if (prt.BaseConstructionProcess == this)
                                yield return prt;
                        }
                    }
                }
                yield break;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of construction process entity.
        /// </summary>
        public AmConstructionProcess(string name = null) : base(false)
        {
            // With no name given, a generated name is used that avoids the names of the other
            // registered construction processes.
            Name = name ?? GetAutomaticName();
            InternalConnections = new AmInternalConnections();
            CommonProperties = new MacroElementCommonProperties();

            // SetDefault runs after InternalConnections and CommonProperties exist, so defaults
            // are applied to a fully built object.
            SetDefault();
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        public AmConstructionProcess(AmConstructionProcess process, CloneTypes cloneType) : base(process, cloneType)
        {
            AssignableToMacroElement = process.AssignableToMacroElement;
            InterfaceThickness = process.InterfaceThickness;
            InterfaceThicknessUnit = process.InterfaceThicknessUnit;
            Velocity = process.Velocity;
            VelocityUnit = process.VelocityUnit;
            TimeBetweenLayers = process.TimeBetweenLayers;
            TimeBetweenLayersUnit = process.TimeBetweenLayersUnit;
            // MacroElement is still null at this point, so switching overwrite off cannot copy
            // macro element properties here.
            OverwriteMacroElementProperties = process.OverwriteMacroElementProperties;
            // New InternalConnections and CommonProperties objects are built for the clone, so
            // edits to the clone's objects do not go through the source's objects.
            InternalConnections = new AmInternalConnections(process.InternalConnections, cloneType);
            CommonProperties = new MacroElementCommonProperties(process.CommonProperties);

            // Clone types other than these two leave the clone with no macro element, an empty
            // geometry list and no link ids.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                    // Shares the same macro element and geometry objects, but ToList gives the
                    // clone its own list. Link ids are not filled in this branch.
                    _macroElement = process.MacroElement;
                    _geometry = process.Geometry.ToList();

                    break;

                case CloneTypes.WithLinkIds:
                    // A WithLinkIds clone keeps only ids. It holds no macro element or geometry until
                    // Link resolves them.
                    _macroElementSolidLinkId = (process.MacroElement != null) ? process.MacroElement.Id : 0;
                    // For example, a point with id 5 and a solid with id 12 give [(Point, 5),
                    // (Solid, 12)]. With no geometry, the field stays null.
                    _geometryLinkIds = (process.Geometry.Count() > 0) ? process.Geometry.Select(s => new Tuple<GmObjectType, int>(s.GmObjectType, s.Id)).ToArray() : null;

                    break;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a name from the localized construction process label that differs from the names
        /// of all other processes. Leaving this instance out lets it keep or regain its own name.
        /// </summary>
        public override string GetAutomaticName()
        {
            return NamesHelper.GetSuitableName(Localization.Analysis.ConstructionProcess, DataCenter.Instance.AmConstructionProcesses.Where(cp => cp != this).Select(cp => cp.Name));
        }

        /// <summary>
        /// Sets default values for properties.
        /// </summary>
        protected override void SetDefault()
        {
            // Applies the value table in AmConstructionProcessConstants.DefaultValues to this
            // instance's properties.
            AtenaStudio.Common.PropertiesExtensions.SetDefaultValues(this, AmConstructionProcessConstants.DefaultValues);
        }

        /// <summary>
        /// Sets the macro element.
        /// </summary>
        /// <param name="macroElement">Macro element.</param>
        /// <param name="removePreviousLink">Whether the link must be removed from the the previous macro element.</param>
        /// <param name="addNewLink">Whether the link must be added to the new macro element.</param>
        /// <param name="stamp">Command stamp.</param>
        public void SetMacroElement(GmMacroElementSolid macroElement, bool removePreviousLink, bool addNewLink, CommandStamp stamp)
        {
            // Save is called before any field changes, and only for an object that has a positive
            // Id and a stamp. Unsaved objects and calls without a stamp skip it.
            if (Id > 0 && stamp != null)
                DataCenter.Instance.AmConstructionProcesses.Save(this, stamp);

            // The old macro element is told to drop this process while _macroElement still refers
            // to it, before the reference is overwritten.
            if (removePreviousLink && _macroElement != null)
                _macroElement.SetConstructionProcess(null, false, false, stamp);

            _macroElement = macroElement;

            // A null macro element keeps the current CommonProperties. A new macro element
            // replaces them with a copy only when overwrite is off.
            if (_macroElement != null && !OverwriteMacroElementProperties)
            {
                CommonProperties = new MacroElementCommonProperties(_macroElement.Printer3dSettings.CommonProperties);
            }

            // The new macro element is linked back with removePreviousLink true and addNewLink
            // false.
            if (addNewLink && _macroElement != null)
                _macroElement.SetConstructionProcess(this, true, false, stamp);

            RaisePropertyChanged(() => MacroElement);
            // Refreshes the ids so that _macroElementSolidLinkId matches the new macro element, or
            // becomes 0 when it was cleared.
            UpdateLinkIds();

        }


        /// <summary>
        /// Update all geometry properties.
        /// </summary>
        private void updateGeometryProperties()
        {
            // Every view over _geometry is notified, because each one is computed on read and any
            // of them may have changed.
            RaisePropertyChanged(() => MacroElement);
            RaisePropertyChanged(() => Geometry);
            RaisePropertyChanged(() => Points);
            RaisePropertyChanged(() => Curves);
            RaisePropertyChanged(() => Surfaces);
            RaisePropertyChanged(() => Solids);
            RaisePropertyChanged(() => Interfaces2d);
            RaisePropertyChanged(() => Interfaces3d);
        }

        /// <summary>
        /// Adds the geometry to construction process.
        /// </summary>
        /// <param name="geometry">Geometry.</param>
        /// <param name="crossLink">Whether to create link geometry to this AmConstructionProcess.</param>
        /// <param name="stamp">Command stamp.</param>
        public void AddGeometry(GmObject geometry, bool crossLink, CommandStamp stamp)
        {
            // Duplicates are not filtered out. Adding the same object twice lists it twice, and
            // its id then appears twice in Serialize and in the link ids.
            if (Id > 0 && stamp != null)
                DataCenter.Instance.AmConstructionProcesses.Save(this, stamp);

            _geometry.Add(geometry);

            // The geometry is pointed back at this process with both of its link flags false.
            if (crossLink)
                geometry.SetConstructionProcess(this, false, false, stamp);

            updateGeometryProperties();
            UpdateLinkIds();
        }

        /// <summary>
        /// Adds the geometry to construction process.
        /// </summary>
        /// <param name="geometry">Geometry.</param>
        /// <param name="crossLink">Whether to create link geometry to this AmConstructionProcess.</param>
        /// <param name="stamp">Command stamp.</param>
        public void AddGeometry(IEnumerable<GmObject> geometry, bool crossLink, CommandStamp stamp)
        {
            if (Id > 0 && stamp != null)
                DataCenter.Instance.AmConstructionProcesses.Save(this, stamp);

            // The sequence is enumerated again below for cross-linking, so a lazy query passed in
            // is evaluated twice.
            _geometry.AddRange(geometry);

            if (crossLink)
                foreach (GmObject geom in geometry)
                    geom.SetConstructionProcess(this, false, false, stamp);

            updateGeometryProperties();
            UpdateLinkIds();
        }

        /// <summary>
        /// Removes the geometry from construction process.
        /// </summary>
        /// <param name="geometry">Geometry.</param>
        /// <param name="crossLink">Whether to remove link geometry to this AmConstructionProcess.</param>
        /// <param name="stamp">Command stamp.</param>
        public void RemoveGeometry(GmObject geometry, bool crossLink, CommandStamp stamp)
        {
            if (Id > 0 && stamp != null)
                DataCenter.Instance.AmConstructionProcesses.Save(this, stamp);

            // List.Remove drops only the first occurrence and does nothing when the object is
            // absent. With crossLink, the geometry's process is cleared either way.
            _geometry.Remove(geometry);

            if (crossLink)
                geometry.SetConstructionProcess(null, false, false, stamp);

            updateGeometryProperties();
            UpdateLinkIds();
        }

        /// <summary>
        /// Removes all geometry.
        /// </summary>
        /// <param name="crossLink">Whether to remove link geometry to this AmConstructionProcess.</param>
        /// <param name="stamp">Command stamp.</param>
        public void RemoveAllGeometry(bool crossLink, CommandStamp stamp)
        {
            if (Id > 0 && stamp != null)
                DataCenter.Instance.AmConstructionProcesses.Save(this, stamp);

            // The back-links are cleared before Clear, because afterwards the list is empty and
            // there would be nothing left to walk.
            if (crossLink)
                foreach (var geom in _geometry)
                    geom.SetConstructionProcess(null, false, false, stamp);

            _geometry.Clear();
            updateGeometryProperties();
            UpdateLinkIds();
        }

        /// <summary>
        /// Writes the data object.
        /// </summary>
        /// <param name="writer">Xml writer.</param>
        public override void Serialize(XmlWriter writer)
        {
            // The XML element name comes from the SerializeName attribute, looked up on the
            // runtime type including inherited attributes.
            SerializeNameAttribute serializeNameAttr = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);

            writer.WriteStartElement(serializeNameAttr.Name);
            AsIProjectEntity.Serialize(writer);
            writer.WriteAttributeString("AssignableToMacroElement", AssignableToMacroElement.ToString());
            // Numbers are written in user units with invariant formatting. The unit attribute
            // follows its value here, but DeserializeFrom reads the unit first because it needs
            // the unit to convert the value.
            writer.WriteAttributeString("Velocity", UnitsConverter.ConvertToUserUnits(VelocityUnit, Velocity).ToInvariantString());
            writer.WriteAttributeString("VelocityUnit", VelocityUnit);
            writer.WriteAttributeString("TimeBetweenLayers", UnitsConverter.ConvertToUserUnits(TimeBetweenLayersUnit, TimeBetweenLayers).ToInvariantString());
            writer.WriteAttributeString("TimeBetweenLayersUnit", TimeBetweenLayersUnit);
            // Interface thickness is written only for a macro element with an interface type. The
            // reader accepts it whenever it is present.
            if (MacroElement != null && MacroElement.InterfaceType != null)
            {
                writer.WriteAttributeString("InterfaceThickness", UnitsConverter.ConvertToUserUnits(InterfaceThicknessUnit, InterfaceThickness).ToInvariantString());
                writer.WriteAttributeString("InterfaceThicknessUnit", InterfaceThicknessUnit);
            }
            writer.WriteAttributeString("OverwriteMacroElementProperties", OverwriteMacroElementProperties.ToString());

            // write geometry as attributes for future links
            if (Points.Count() > 0)
                writer.WriteAttributeString("Points", Points.Select(p => p.Id).ToArray().ToStringSeparatedByComma());
            if (Curves.Count() > 0)
                writer.WriteAttributeString("Curves", Curves.Select(p => p.Id).ToArray().ToStringSeparatedByComma());
            if (Surfaces.Count() > 0)
                writer.WriteAttributeString("Surfaces", Surfaces.Select(p => p.Id).ToArray().ToStringSeparatedByComma());
            if (Solids.Count() > 0)
                writer.WriteAttributeString("Solids", Solids.Select(p => p.Id).ToArray().ToStringSeparatedByComma());
            if (Interfaces2d.Count() > 0)
                writer.WriteAttributeString("Interfaces2d", Interfaces2d.Select(p => p.Id).ToArray().ToStringSeparatedByComma());
            if (Interfaces3d.Count() > 0)
                writer.WriteAttributeString("Interfaces3d", Interfaces3d.Select(p => p.Id).ToArray().ToStringSeparatedByComma());

            // Only the macro element id is stored. Link resolves it after all geometry has been
            // loaded.
            if (MacroElement != null)
                writer.WriteAttributeString("MacroElement", MacroElement.Id.ToString());

            // Common properties are written only when they are held locally, that is, when
            // overwrite is on or the process is not assignable. Otherwise Link copies them from
            // the macro element.
            if (OverwriteMacroElementProperties || !AssignableToMacroElement)
                CommonProperties.Serialize(writer);
            // Internal connections are always written as a child element, and DeserializeFrom
            // reads them in place.
            InternalConnections.Serialize(writer);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads data object.
        /// </summary>
        /// <param name="element">Xml element.</param>
        public override void DeserializeFrom(XElement element)
        {
            // Base entity data is read first. The Name attribute below is the only one whose
            // absence is an error.
            AsIProjectEntity.DeserializeFrom(element);

            var attr = element.Attribute("Name");
            // A missing Name throws ArgumentException. Any other missing or unparsable attribute
            // leaves the current value, such as a constructor default, in place.
            if (attr == null)
                throw new ArgumentException("Construction process attribute \"Name\" was not found.");
            Name = attr.Value;

            // Setting AssignableToMacroElement here switches the trajectory definition. A
            // CommonProperties child read later can set it again.
            attr = element.Attribute("AssignableToMacroElement");
            if (attr != null
                && ParserHelper.TryParse(attr.Value, out bool assignableToMacroElement))
                AssignableToMacroElement = assignableToMacroElement;

            attr = element.Attribute("VelocityUnit");
            if (attr != null)
                VelocityUnit = attr.Value;

            // Converted with the VelocityUnit just read. If that attribute was absent, the unit
            // already on the object is used.
            attr = element.Attribute("Velocity");
            if (attr != null
                && ParserHelper.TryParse(attr.Value, out double velocity))
                Velocity = UnitsConverter.ConvertToDefaultUnits(VelocityUnit, velocity);

            attr = element.Attribute("TimeBetweenLayersUnit");
            if (attr != null)
                TimeBetweenLayersUnit = attr.Value;

            attr = element.Attribute("TimeBetweenLayers");
            if (attr != null
                && ParserHelper.TryParse(attr.Value, out double timebetweenlayers))
                TimeBetweenLayers = UnitsConverter.ConvertToDefaultUnits(TimeBetweenLayersUnit, timebetweenlayers);

            attr = element.Attribute("InterfaceThicknessUnit");
            if (attr != null)
                InterfaceThicknessUnit = attr.Value;

            attr = element.Attribute("InterfaceThickness");
            if (attr != null
                && ParserHelper.TryParse(attr.Value, out double interfaceThickness))
                InterfaceThickness = UnitsConverter.ConvertToDefaultUnits(InterfaceThicknessUnit, interfaceThickness);

            // On a freshly built object the macro element is still null, so this cannot copy any
            // macro element properties.
            attr = element.Attribute("OverwriteMacroElementProperties");
            if (attr != null
                    && ParserHelper.TryParse(attr.Value, out bool overwriteMacroElementProperties))
                OverwriteMacroElementProperties = overwriteMacroElementProperties;

            // use link attributes to find elements

            attr = element.Attribute("MacroElement");
            // Only the id is kept here. The macro element reference stays unchanged until Link
            // runs.
            if (attr != null
                && ParserHelper.TryParse(attr.Value, out int mEId))
                _macroElementSolidLinkId = mEId;

            // Ids are collected per type in the order Points, Curves, Surfaces, Solids,
            // Interfaces2d and Interfaces3d. An attribute that fails to parse contributes nothing.
            List<Tuple<GmObjectType, int>> geometryLinkIds = new List<Tuple<GmObjectType, int>>();
            attr = element.Attribute("Points");
            if (attr != null
                && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out int[] pointIds))
                geometryLinkIds.AddRange(pointIds.Select(i => new Tuple<GmObjectType, int>(GmObjectType.Point, i)));
            attr = element.Attribute("Curves");
            if (attr != null
                && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out int[] curveIds))
                geometryLinkIds.AddRange(curveIds.Select(i => new Tuple<GmObjectType, int>(GmObjectType.Curve, i)));
            attr = element.Attribute("Surfaces");
            if (attr != null
                && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out int[] surfaceIds))
                geometryLinkIds.AddRange(surfaceIds.Select(i => new Tuple<GmObjectType, int>(GmObjectType.Surface, i)));
            attr = element.Attribute("Solids");
            if (attr != null
                && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out int[] solidIds))
                geometryLinkIds.AddRange(solidIds.Select(i => new Tuple<GmObjectType, int>(GmObjectType.Solid, i)));
            attr = element.Attribute("Interfaces2d");
            if (attr != null
                && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out int[] interface2dIds))
                geometryLinkIds.AddRange(interface2dIds.Select(i => new Tuple<GmObjectType, int>(GmObjectType.Interface2d, i)));
            attr = element.Attribute("Interfaces3d");
            if (attr != null
                && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out int[] interface3dIds))
                geometryLinkIds.AddRange(interface3dIds.Select(i => new Tuple<GmObjectType, int>(GmObjectType.Interface3d, i)));

            // Stored even when empty. Link treats an empty array the same way as null.
            _geometryLinkIds = geometryLinkIds.ToArray();

            var serializeName = AttributeHelper.GetSerializeName(typeof(MacroElementCommonProperties));
            var cpEl = element.Element(serializeName);
            // Properties are read into the existing CommonProperties object, not a new one. When
            // the child is absent, the values from AssignableToMacroElement and the defaults
            // remain.
            if (cpEl != null)
                CommonProperties.DeserializeFrom(cpEl);

            // internal connections
            var serializeName2 = AttributeHelper.GetSerializeName(typeof(AmInternalConnections));
            var internalConnections = element.Element(serializeName2);
            if (internalConnections != null)
                InternalConnections.DeserializeFrom(internalConnections);
        }

        /// <summary>
        /// Reads construction process from the Xml element.
        /// </summary>
        /// <param name="element">Xml element.</param>
        /// <returns>Construction process extracted from the Xml element.</returns>
        public static AmConstructionProcess DeserializeFromProject(XElement element)
        {
            // Starts from a default-named, default-valued instance and overwrites it from the XML.
            // Link must run afterwards to turn the stored ids into references.
            var constructionProcess = new AmConstructionProcess();
            constructionProcess.DeserializeFrom(element);

            return constructionProcess;
        }

        /// <summary>
        /// Sets rules.
        /// </summary>
        protected override void SetRules()
        {
            // Base rules come first, and this class's rules are appended after them.
            base.SetRules();
            _rules.Append(AmConstructionProcessConstants.Rules);
        }

        #endregion

        #region ICreateClone implementation

        /// <summary>
        /// Creates a copy of construction process.
        /// </summary>
        /// <param name="cloneType">Type of creating a copy.</param>
        /// <returns>Copy of construction process.</returns>
        public AmConstructionProcess CreateClone(CloneTypes cloneType)
        {
            // Delegates to the copy constructor, so the links are copied by reference or by id
            // according to cloneType.
            return new AmConstructionProcess(this, cloneType);
        }

        #endregion ICreateClone implementation

        #region ILinked implementation

        /// <summary>
        /// Links child/parent/other objects.
        /// </summary>
        public void Link()
        {
            // Id 0 skips the lookup. The id is searched among GmSolids and cast to the macro
            // element type. If it is not found, _macroElement keeps its current value.
            if (_macroElementSolidLinkId != 0 && FindHelper.TryFindEntity(_macroElementSolidLinkId,
                 DataCenter.Instance.GmSolids, out GmSolid macroElement))
            {
                _macroElement = macroElement as GmMacroElementSolid;

                // When overwrite is off, common properties are replaced with a copy of the macro
                // element's properties. When it is on, only the trajectory path is taken from the
                // macro element, so locally stored properties are kept.
                if (!OverwriteMacroElementProperties)
                    CommonProperties = new MacroElementCommonProperties(_macroElement.Printer3dSettings.CommonProperties);
                else
                    CommonProperties.TrajectoryPath = _macroElement.Printer3dSettings.CommonProperties.TrajectoryPath;
            }

            // Geometry is always rebuilt from the ids, so repeated Link calls do not duplicate
            // entries. Ids that match no entity are silently dropped, and no back-links are set
            // here.
            _geometry.Clear();
            if (_geometryLinkIds != null)
            {
                foreach (var g in _geometryLinkIds)
                {
                    // Each id is looked up in the DataCenter collection for its type. A type not
                    // listed here is skipped.
                    switch (g.Item1)
                    {
                        case GmObjectType.Point:
                            {
                                if (FindHelper.TryFindEntity(g.Item2, DataCenter.Instance.GmPoints, out GmPoint pnt))
                                    _geometry.Add(pnt);
                            }
                            break;
                        case GmObjectType.Curve:
                            if (FindHelper.TryFindEntity(g.Item2, DataCenter.Instance.GmCurves, out GmCurve crv))
                                _geometry.Add(crv);
                            break;
                        case GmObjectType.Surface:
                            if (FindHelper.TryFindEntity(g.Item2, DataCenter.Instance.GmSurfaces, out GmSurface srf))
                                _geometry.Add(srf);
                            break;
                        case GmObjectType.Solid:
                            if (FindHelper.TryFindEntity(g.Item2, DataCenter.Instance.GmSolids, out GmSolid sld))
                                _geometry.Add(sld);
                            break;
                        case GmObjectType.Interface2d:
                            if (FindHelper.TryFindEntity(g.Item2, DataCenter.Instance.GmInterfaces2d, out GmInterface2d if2d))
                                _geometry.Add(if2d);
                            break;
                        case GmObjectType.Interface3d:
                            if (FindHelper.TryFindEntity(g.Item2, DataCenter.Instance.GmInterfaces3d, out GmInterface3d if3d))
                                _geometry.Add(if3d);
                            break;
                    }

                }
            }

            // The views are notified once, after the whole list has been rebuilt.
            updateGeometryProperties();
        }

        /// <summary>
        /// Updates link ids used for cloning.
        /// </summary>
        public void UpdateLinkIds()
        {
            // The ids are refreshed after every link change so that a WithLinkIds clone or a later
            // Link call sees the current state. Empty geometry is stored as null, not as an empty
            // array.
            _macroElementSolidLinkId = (MacroElement != null) ? MacroElement.Id : 0;
            // For example, geometry holding a curve with id 8 yields [(Curve, 8)], and a cleared
            // list yields null.
            _geometryLinkIds = (Geometry.Count() > 0) ? Geometry.Select(s => new Tuple<GmObjectType, int>(s.GmObjectType, s.Id)).ToArray() : null;
        }

        #endregion ILinked implementation

        #region SetSelection00.inp

        /// <summary>
        /// Retuns inp string for selection of all geometry.
        /// </summary>
        /// <returns></returns>
        public string InpString_GroupsSelectionName()
        {
            // A macro element supplies its own printed groups name. Otherwise the name is built
            // from this process's Name, so Name "CP1" gives "PRINTED_GROUPS_GEOMETRY_CP1".
            return (MacroElement == null) ? $"PRINTED_GROUPS_GEOMETRY_{Name}" : MacroElement.PrintedGroupdsIdsName;
        }

        /// <summary>
        /// Retuns inp string for selection of the printed groups.
        /// </summary>
        /// <param name="reinforcementCurvesMJoints">Associated macro element id (MJoints group) to every reinforcement curve id.</param>
        /// <param name="reinforcementPointsMJoints">Associated macro element id (MJoints group) to every reinforcement point id.</param>
        /// <returns></returns>
        public string InpString_PrintedGroupsSelection(Dictionary<int, int> reinforcementCurvesMJoints,
            Dictionary<int, int> reinforcementPointsMJoints)
        {
            // The dictionaries are read only for reinforcement geometry, and only when no macro
            // element is linked.
            StringBuilder sb = new StringBuilder();
            string selname = InpString_GroupsSelectionName();

            if (MacroElement != null)
            {
                // Writes one LIST line. With group 4 and interface group 5 it gives LIST 4 5 ;.
                // Without an interface type it gives LIST 4 ;.
                sb.FormatAppendLine("SELECTION \"{0}\" LIST {1} {2};", selname, MacroElement.MacroElementGroupId, (MacroElement.InterfaceType != null) ? MacroElement.InterfaceMacroElementGroupId.ToString() + " " : string.Empty);
            }
            else
            {
                // Without a macro element, a SELECTION header is followed by one SOFT INSERT line
                // per qualifying geometry object.
                sb.FormatAppendLine("SELECTION \"{0}\"", selname);

                // Non-reinforcement geometry that has an element type. Geometry with no element
                // type appears nowhere in this selection.
                var normals = Geometry.Where(g => g.ElementType != null && !(g.ElementType is REType));
                foreach (var geom in normals)
                {
                    string geomn = geom.T3dSelectionName();
                    // Each entry is the object's T3d selection name with the _&G suffix.
                    sb.FormatAppendLine("   SOFT INSERT \"{0}_&G\"", geomn);
                }

                // We cannot group the reinforcements by macroelement as we need the reinforcement fibers be continuous

                var reinforcementCurves = Geometry.Where(g => g is GmSimpleCurve
                    && g.ElementType != null && g.ElementType is REType);

                foreach (var geom in reinforcementCurves)
                {
                    // A reinforcement curve with no joints group logs an error and is left out,
                    // and building the string continues.
                    if (!reinforcementCurvesMJoints.ContainsKey(geom.Id))
                        MessageLoggingCenter.Instance.ErrorMessage($"Not found a macro element Id for the reinforcement curve {geom.Id}");
                    else
                    {
                        int mjoints = reinforcementCurvesMJoints[geom.Id];
                        // The curve is inserted through its macro element joints group. Curves
                        // that share one group each write their own identical line.
                        sb.FormatAppendLine("   SOFT INSERT \"$E$ME{0}_&G\"", mjoints);
                    }
                }

                // Only points are taken here, and only GmSimpleCurve objects among curves above.
                // Other reinforcement geometry gets no entry.
                var reinforcementPoints = Geometry.Where(g => g is GmPoint
                    && g.ElementType != null && g.ElementType is REType);

                foreach (var geom in reinforcementPoints)
                {
                    // Same rule as for curves: a missing entry is logged and skipped.
                    if (!reinforcementPointsMJoints.ContainsKey(geom.Id))
                        MessageLoggingCenter.Instance.ErrorMessage($"Not found a macro element Id for the reinforcement point {geom.Id}");
                    else
                    {
                        int mjoints = reinforcementPointsMJoints[geom.Id];
                        sb.FormatAppendLine("   SOFT INSERT \"$E$ME{0}_&G\"", mjoints);
                    }
                }
            }

            return sb.ToString();
        }
        #endregion SetSelection00.inp


        /// <summary>
        /// Gets the name used in SELECTION command and also used for elements of element type CC3DTruss which have .TrussID with this value. E.g. 'ElementsSelection_CP_{Construction Process ID}' 
        /// </summary>
        /// <returns></returns>
        public string GetGeneralGeometryElementsSelection()
        {
            // Depends only on Id, so Id 12 gives "ElementsSelection_CP_12". InpString uses this
            // name to activate the element groups of the geometry.
            return "ElementsSelection_CP_" + Id.ToString();
        }

        #region TrackSelection[XX].inp

        /// <summary>
        /// Retuns inp string for the construction process.
        /// </summary>
        /// <returns></returns>
        public string InpString(double startTime, string trackSelectionName)
        {
            // The output has three parts in this order: an optional interface preparation, the
            // construct-time update, and an optional interface transform back. Activation lines
            // then follow.
            StringBuilder sb = new StringBuilder();

            bool isInterfaceMacroElement = false;

            if (MacroElement != null)
            {
                // An interface type on the macro element switches on both coordinate transforms
                // around the update block.
                isInterfaceMacroElement = MacroElement.InterfaceType != null;

                if (isInterfaceMacroElement)
                {
                    // These EVALUATE variables are defined only here. The transform after the
                    // update reuses them, so both parts must stay in the same output.
                    sb.FormatAppendLine("EVALUATE =print_thick={0}", CommonProperties.LayerThickness);
                    // When simplification is unavailable, -1 is written, which flips the sign of
                    // the print_thick term. With print_thick 0.01, the first equation then adds
                    // 0.005 instead of subtracting it.
                    sb.FormatAppendLine("EVALUATE =simplify_vert={0}", (CommonProperties.CanSimplifyVerticalDirection) ? CommonProperties.SimplifyVerticalDirection : -1);
                    sb.FormatAppendLine("EVALUATE =ifc_thick={0}", InterfaceThickness);
                    sb.AppendLine();

                    // The property name is derived from the macro element id and selects all of
                    // its interface nodes.
                    string propNodeIds1 = GmMacroElementSolid.GetInterfaceElementPropName_AllNodes(MacroElement.Id);
                    sb.FormatAppendLine("TRANSFORM_COORDS NODE_IDS \"{0}\"", propNodeIds1);
                    sb.FormatAppendLine("   EQUATION_X \"x\"");
                    sb.FormatAppendLine("   EQUATION_Y \"y\"");
                    // The interface node layer is lowered by half a print layer (scaled by
                    // simplify_vert) and half the interface thickness before the construct-time
                    // update; the transform after it raises it by half a print layer and lowers it
                    // by half the interface thickness again. For example, print_thick 0.01,
                    // simplify_vert 1 and ifc_thick 0.002 shift z by -0.006 here and leave a net
                    // shift of -0.002 after both. The two equations must stay paired.
                    sb.FormatAppendLine("   EQUATION_Z \"z-print_thick/simplify_vert/2.-ifc_thick/2.\"");
                    sb.FormatAppendLine("   EXECUTE");
                    sb.FormatAppendLine("   ;");
                }
            }

            sb.AppendLine();
            // Block that assigns element construction times along the track selection passed in by
            // the caller.
            sb.AppendLine("UPDATE_ELEMENT_CONSTRUCT_TIME");

            // AllLayers selects TRACK_MNODES_ALL. Every other trajectory type selects
            // TRACK_MNODES.
            string tckSelection = (CommonProperties.TrajectoryType == TrajectoryType.AllLayers) ? "TRACK_MNODES_ALL" : "TRACK_MNODES";

            sb.FormatAppendLine("   {0} \"{1}\"", tckSelection, trackSelectionName);
            // Shared common parameters are written here with the flag false, which the trailing
            // note links to leaving out des sets.
            GmMacroElementSolid.WriteIsoMacroElementCommonParameters(sb, CommonProperties, false); // no des sets
            sb.FormatAppendLine("   GROUPS \"{0}\"", InpString_GroupsSelectionName());
            // Velocity is written as stored, while time between layers goes through the "TIME" inp
            // conversion. startTime is passed through unchanged.
            sb.FormatAppendLine("   VELOCITY {0}", Velocity);
            sb.FormatAppendLine("   START_TIME {0}", startTime);
            sb.FormatAppendLine("   TIME_BETWEEN_LAYERS {0}", UnitsConverter.ConvertToInp("TIME", TimeBetweenLayers));

            // Track optimization and reverse printing are emitted only for FirstLayerOnly
            // trajectories.
            if (CommonProperties.TrajectoryType == TrajectoryType.FirstLayerOnly)
            {
                if (CommonProperties.OptimizeTrack)
                {
                    string tracktType = string.Empty;
                    // Levels 1 to 5 map to USE_1_OPT through USE_5_OPT. Any other value throws
                    // NotImplementedException and stops generation of the whole string.
                    switch (CommonProperties.OptimizeTrackType)
                    {
                        case OptimizeTrackType.Level1:
                            tracktType = "USE_1_OPT";
                            break;
                        case OptimizeTrackType.Level2:
                            tracktType = "USE_2_OPT";
                            break;
                        case OptimizeTrackType.Level3:
                            tracktType = "USE_3_OPT";
                            break;
                        case OptimizeTrackType.Level4:
                            tracktType = "USE_4_OPT";
                            break;
                        case OptimizeTrackType.Level5:
                            tracktType = "USE_5_OPT";
                            break;

                        default:
                            throw new NotImplementedException();
                    }

                    sb.FormatAppendLine("   {0} OPTIMIZE_TRACK", tracktType);
                }

                if (CommonProperties.AllowReversePrinting)
                    sb.FormatAppendLine("   ALLOW_REVERSE_PRINTING");
            }

            // Closes the construct-time block.
            sb.AppendLine("   EXECUTE");
            sb.AppendLine("   ;");
            sb.AppendLine();

            // The transform back must come after the update block, because it undoes the
            // print-layer part of the shift applied before it.
            if (isInterfaceMacroElement)
            {
                string propNodeIds1 = GmMacroElementSolid.GetInterfaceElementPropName_AllNodes(MacroElement.Id);
                sb.FormatAppendLine("TRANSFORM_COORDS NODE_IDS \"{0}\"", propNodeIds1);
                sb.FormatAppendLine("   EQUATION_X \"x\"");
                sb.FormatAppendLine("   EQUATION_Y \"y\"");
                // This reverses the print-layer part of the earlier shift. The ifc_thick/2 term is
                // subtracted in both equations, so the nodes end up one interface thickness
                // below their starting height.
                sb.FormatAppendLine("   EQUATION_Z \"z+print_thick/simplify_vert/2.-ifc_thick/2.\"");
                sb.FormatAppendLine("   EXECUTE");
                sb.FormatAppendLine("   ;");
                sb.AppendLine();
            }

            // A linked macro element delegates to its internal connections. Otherwise
            // construct-time activation lines are written for the geometry's element types.
            if (MacroElement != null)
            {
                sb.Append(InternalConnections.InpString(MacroElement));
            }
            else
            {
                // The set keeps each element type once, even when several geometry objects share
                // it, so its groups are not emitted repeatedly.
                var elTypes = new HashSet<ElementType>();
                foreach (var geom in _geometry)
                    if (geom.ElementType != null)
                        elTypes.Add(geom.ElementType);
                foreach (var elType in elTypes)
                {
                    // A reinforcement type has one group per geometry entity, and other types use
                    // T3dNumGroups. A count of 0 writes nothing.
                    int ngroups = elType is REType ? elType.GeometryEntities.Count() : elType.T3dNumGroups;

                    for (int g = 1; g <= ngroups; g++)
                    {

                        // Groups are numbered from BaseInpGroupId + 1. A base of 100 with 3 groups
                        // gives groups 101, 102 and 103, each on its own line with the same
                        // selection name.
                        int grpId = elType.BaseInpGroupId + g;
                        sb.FormatAppendLine("SELECTION \"{0}\" CONSTRUCT_TIME_DEPENDENT_ACTIVE GROUP {1}", GetGeneralGeometryElementsSelection(), grpId);
                    }
                }
            }

            return sb.ToString();
        }

        #endregion TrackSelection[XX].inp
    }
}
