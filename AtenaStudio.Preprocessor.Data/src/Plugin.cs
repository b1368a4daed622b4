namespace AtenaStudio.Preprocessor.Data
{
    using AtenaStudio.Common.Validation;
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.Common;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Templating;
    using AtenaStudio.Preprocessor.Extensions;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Scripting;
    using AtenaStudio.Preprocessor.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Represents a plugin of scripts. The plugins are now defined in python.
    /// </summary>
    [SerializeName("Plugin")]
    [ClassDisplayString("Plugin")]
    public class Plugin : ValidatedObject, IProjectEntity, ITemplated<Plugin>, IHasTemplateParameters<Plugin>, IHasTemplateSubGenerators<Plugin>, IHasDialogSize, ISerializableObject, ICreateClone<Plugin>, ILinked
    {
        #region Member Variables

        /// <summary>
        /// This stores the id of the project entity.
        /// </summary>
        protected int _id;

        /// <summary>
        /// This stores the name of the project entity.
        /// </summary>
        protected string _name;

        /// <summary>
        /// This stores the id that that is found in an older atrii file
        /// </summary>
        protected int _importedId;

        /// <summary>
        /// This gets a value representing whether or not this entity is properly defined in the project.
        /// </summary>
        protected bool _isComplete;

        /// <summary>
        /// This stores a value representing whether or not this entity has been deleted.
        /// </summary>
        protected bool _isDeleted;

        /// <summary>
        /// This stores a value representing whether or not this entity has been locked for editing.
        /// </summary>
        protected bool _isLocked;

        /// <summary>
        /// Stores a value representing if the entity is frozen or not.
        /// </summary>
        protected bool _isFrozen;

        /// <summary>
        /// The string for the tool tip to display.
        /// </summary>
        protected string _toolTip;

        /// <summary>
        /// This stores a value representing the current selection state of this data instance.
        /// </summary>
        protected bool _isSelected;

        /// <summary>
        /// The name of the plugin prototype in the system.
        /// </summary>
        protected string _prototype;

        /// <summary>
        /// Indicate whether if this object have been modified or not.
        /// </summary>
        protected bool _isModified;

        /// <summary>
        /// Gets or sets the python script controlling the apply functionality (equation).
        /// </summary>
        protected string _applyScript;

        /// <summary>
        /// Gets or sets the python script controlling what to do when the top-level on-change function is invoked (optional).
        /// </summary>
        protected string _onChangeScript;

        /// <summary>
        /// Gets or sets the python script controlling what to do when deserialized from the project (optional).
        /// <para/>
        /// E.g. modify object properties like isModified or modifiedTime.
        /// </summary>
        protected string _deserializeScript;

        /// <summary>
        /// Gets or sets the python script controlling what to do when serialized to the project (optional).
        /// </summary>
        protected string _serializeScript;
        #endregion
        #region Public Properties

        /// <summary>
        /// This gets a string representing the combination of the ID and Name properties.
        /// </summary>
        public string IdName
        {
            get { return string.Format("{0} - {1}", _id, _name); }
        }

        /// <summary>
        /// Gets and sets a value representing the current ID of this object for locking operations.
        /// </summary>
        /// <remarks>
        /// This is used to make sure no one is changing information and IDs after changes have been made in similar tables.
        /// </remarks>
        public int IdLock { get; set; }

        /// <summary>
        /// This gets a value representing the unique identifier for the entity in the system.
        /// </summary>
        /// <remarks>
        /// This is an integer value that is unique across all instances of the same type. Thus,
        /// an entity with a combination of the same Type with an integer that matches another ID
        /// should be the exact same entity.
        /// </remarks>
        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Gets or sets the name of this plugin object.
        /// </summary>
        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (SetProperty(ref _name, value))
                {
                    // IdName is built from the name, so bindings to it must be told when the name
                    // changes.
                    RaisePropertyChanged(() => IdName);
                }
            }
        }

        /// <summary>
        /// Gets or sets the id that this plugin was previously known by in a legacy atrii file
        /// </summary>
        public int ImportedId
        {
            get { return this._importedId; }
            set { this._importedId = value; }
        }

        /// <summary>
        /// This gets a value representing whether or not this entity is properly defined in the project.
        /// </summary>
        public virtual bool IsComplete
        {
            get => _isComplete;
            protected set => SetProperty(ref _isComplete, value);
        }

        /// <summary>
        /// This gets or sets a value representing whether or not this entity has been deleted.
        /// </summary>
        public bool IsDeleted
        {
            get => _isDeleted;
            protected set => SetProperty(ref _isDeleted, value);
        }

        /// <summary>
        /// This gets or sets a value representing whether or not this entity has been locked
        /// for any edit changes, including existence.
        /// </summary>
        public bool IsLocked
        {
            get => _isLocked;
            set => SetProperty(ref _isLocked, value);
        }

        /// <summary>
        /// Gets or sets a value representing if the entity is frozen or not.
        /// </summary>
        public bool IsFrozen
        {
            get => _isFrozen;
            set => SetProperty(ref _isFrozen, value);
        }

        /// <summary>
        /// Gets or sets the string of the tool tip.
        /// </summary>
        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value);
        }

        /// <summary>
        /// This gets a value representing whether or not this data instance is selected by the user.
        /// This controls what is highlighted in the project explorer.
        /// </summary>
        public virtual bool IsSelected
        {
            get => _isSelected;
            protected set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Gets a value indicating if this plugin contains valid settings.
        /// </summary>
        public virtual bool IsValid => ValidateAll();

        /// <summary>
        /// Gets this object as a project entity.
        /// </summary>
        public IProjectEntity AsIProjectEntity { get { return this; } }

        /// <summary>
        /// This will indicate whether to show this item in a project entity collection
        /// </summary>
        public virtual bool IsVisibleInCollection { get { return true; } }

        /// <inheritdocs/>
        public override bool HasWarnings
        {
            // Each read rebuilds the whole message list, so callers that also need the messages
            // should fetch them once.
            get { return Warnings.Count() > 0; }
        }

        /// <inheritdocs/>
        public override bool HasTrueErrors
        {
            get { return Errors.Count() > 0; }
        }

        /// <inheritdocs/>
        public override IEnumerable<string> Warnings
        {
            get { return getAllWarningsOrErrors(ErrorType.Warning); }
        }

        /// <inheritdocs/>
        public override IEnumerable<string> Errors
        {
            get { return getAllWarningsOrErrors(ErrorType.Error); }
        }

        /// <summary>
        /// Gets or sets the name of the plugin, equal to the python definition name.
        /// </summary>
        public string Prototype
        {
            get => _prototype;
            set => SetProperty(ref _prototype, value);
        }

        /// <summary>
        /// Gets or sets whether if this plugin has been modified.
        /// </summary>
        public bool IsModified
        {
            get => _isModified;
            set => SetProperty(ref _isModified, value);
        }

        #region Godlike properties

        /// <summary>
        /// Gets the dialog width defined and filled from python.
        /// </summary>
        public int? DialogWidth { get; private set; }

        /// <summary>
        /// Gets the dialog height defined and filled from python.
        /// </summary>
        public int? DialogHeight { get; private set; }

        /// <summary>
        /// Gets the sub-generators defined and filled from python.
        /// <para/>
        /// IMPORTANT: Sub-generators are NOT project entities!
        /// </summary>
        public Dictionary<string, TemplateGenerator<Plugin>> SubGenerators { get; private set; }

        /// <summary>
        /// Gets the parameters defined and filled from python.
        /// </summary>
        public Dictionary<string, TemplateParameter<Plugin>> Parameters { get; private set; }

        public Dictionary<string, string> SavedPythonObjects { get; private set; } = new Dictionary<string, string>();

        public Dictionary<string, RichVisibility> TabSections { get; private set; }

        /// <summary>
        /// Gets the python script controlling the apply functionality (equation).
        /// </summary>
        public string ApplyScript { get => this._applyScript; }

        /// <summary>
        /// Gets the python script controlling what to do when the top-level on-change function is invoked.
        /// </summary>
        public string OnChangeScript { get => this._onChangeScript; }

        /// <summary>
        /// Gets what to do when this object gets deserialized from the project.
        /// </summary>
        public string DeserializeScript { get => this._deserializeScript; }

        /// <summary>
        /// Gets what to do when this object gets serialized to the project.
        /// </summary>
        public string SerializeScript { get => this._serializeScript; }

        /// <summary>
        /// Gets the hint image for the plugin.
        /// </summary>
        public string Image { get; private set; }

        /// <summary>
        /// Gets the hint image of the plugin equation.
        /// </summary>
        public string Equation { get; private set; }

        /// <summary>
        /// Represents a value whether or not this template should be serialized to atrii.
        /// </summary>
        /// <remarks>
        /// The name of this variable is not modified to <see cref="IsSerializable"/> for legacy purposes.
        /// This is not entirely relevant to serialization, but it is easier to put here than as a tag at
        /// the top of every class that is serializable.
        /// </remarks>
        public bool IsMine { get; private set; }

        /// <summary>
        /// Gets or sets the format of the object saved through python export.
        /// </summary>
        public string SavedPythonObjectsFormat { get; set; }

        /// <summary>
        /// Gets whether or not this plugin is a specific lantabex plugin, i. e. AZD_System, OTN, OTH, user plugins etc.
        /// <para/>
        /// Output:
        /// <para/>
        /// 1) true if this plugin's name is "lantabex tss" (not case sensitive)
        /// <para/>
        /// 2) false otherwise
        /// </summary>
        public bool IsLantabexTSSPlugin => this.Name.ToLower() == "lantabex tss";

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new generic entity constructor that sets the name of the entity.
        /// </summary>
        /// <param name="name">Specifies the name of the entity.</param>
        /// <param name="isMine">Specifies a value whether or not this template should be serialized to atrii.</param>
        protected Plugin(string name, bool isMine)
        {
            _name = name;
            IsMine = isMine;

            SubGenerators = new Dictionary<string, TemplateGenerator<Plugin>>();
            Parameters = new Dictionary<string, TemplateParameter<Plugin>>();
            TabSections = new Dictionary<string, RichVisibility>();

            SetRules();
            this.SetLabels();
        }

        /// <summary>
        /// Clones the plugin passed in.
        /// </summary>
        /// <param name="plugin">The plugin to copy.</param>
        /// <param name="cloneType">What type of cloning should occur, i.e. what should be changed in the clone</param>
        protected Plugin(Plugin plugin, CloneTypes cloneType)
        {
            // IsDeleted, IsSelected, ImportedId, ToolTip and IdLock are not copied, so a clone
            // starts undeleted, unselected and with those values at their defaults.
            _id = plugin.Id;
            _name = plugin.Name;
            _isComplete = plugin.IsComplete;
            _isLocked = plugin.IsLocked;
            _isFrozen = plugin.IsFrozen;
            _prototype = plugin.Prototype;
            _isModified = plugin.IsModified;

            _onChangeScript = plugin.OnChangeScript;
            _applyScript = plugin.ApplyScript;
            _deserializeScript = plugin.DeserializeScript;
            _serializeScript = plugin.SerializeScript;
            IsMine = plugin.IsMine;

            this.Image = plugin.Image;
            this.Equation = plugin.Equation;

            this.DialogWidth = plugin.DialogWidth;
            this.DialogHeight = plugin.DialogHeight;

            this.SubGenerators = new Dictionary<string, TemplateGenerator<Plugin>>();
            foreach (var kvp in plugin.SubGenerators)
            {
                // Sub-generators and parameters are cloned with this instance as their owner, so
                // the clone never points at the source plugin's children.
                this.SubGenerators[kvp.Key] = kvp.Value.Clone(this);
            }

            this.Parameters = new Dictionary<string, TemplateParameter<Plugin>>();
            foreach (var kvp in plugin.Parameters)
            {
                this.Parameters[kvp.Key] = kvp.Value.Clone(kvp.Value.Name, this, null);
            }

            this.TabSections = new Dictionary<string, RichVisibility>();
            foreach (var kvp in plugin.TabSections)
            {
                // Each tab section visibility is a new RichVisibility, so hiding a section in the
                // clone leaves the source unchanged.
                this.TabSections[kvp.Key] = new RichVisibility(kvp.Value);
            }

            this.SavedPythonObjects = new Dictionary<string, string>();
            // A new dictionary is created, so adding or removing saved objects on the clone does
            // not affect the source.
            foreach (var kvp in plugin.SavedPythonObjects)
            {
                this.SavedPythonObjects[kvp.Key] = kvp.Value;
            }

            this.SavedPythonObjectsFormat = plugin.SavedPythonObjectsFormat;

            this.SetLabels();
            SetRules();
        }

        #endregion

        #region Serialization and Deserialization

        /// <summary>
        /// Sets the identifier for this project entity.
        /// </summary>
        /// <param name="newValue">Specifies the new id value.</param>
        /// <returns>True if the value was successfully set. False if it could not be set (i.e. failed locking).</returns>
        public bool SetId(int newValue)
        {
            // The id changes only when the caller has first set IdLock to the entity id lock
            // value. Otherwise it is left unchanged and false is returned.
            if (IdLock != AccessLocks.EntityIdLock)
                return false;
            _id = newValue;
            return true;
        }

        /// <summary>
        /// Sets whether or not this project entity has been deleted.
        /// </summary>
        /// <param name="deletionStatus">A state parameter representing the deletion state.</param>
        /// <returns>True if the value was set. False if it could not be set.</returns>
        public virtual bool SetDeleted(bool deletionStatus)
        {
            var oldValue = _isDeleted;
            IsDeleted = deletionStatus;
            // Returns whether the state actually changed, so deleting an entity that is already
            // deleted returns false.
            return oldValue != _isDeleted;
        }

        /// <inheritdoc cref="IProjectEntity.Delete"/>
        public virtual bool Delete() =>
            SetDeleted(true);

        /// <inheritdoc cref="IProjectEntity.Undelete"/>
        public virtual bool Undelete() =>
            SetDeleted(false);

        /// <summary>
        /// Sets whether or not this project entity locked.
        /// </summary>
        /// <param name="lockStatus">A state parameter representing the lock state.</param>
        /// <returns>True if the value was set. False if it could not be set.</returns>
        public virtual bool SetLocked(bool lockStatus)
        {
            var oldValue = _isLocked;
            IsLocked = lockStatus;
            return oldValue != _isLocked;
        }

        /// <inheritdoc cref="IProjectEntity.Lock"/>
        public virtual bool Lock() =>
            SetLocked(true);

        /// <inheritdoc cref="IProjectEntity.Unlock"/>
        public virtual bool Unlock() =>
            SetLocked(false);

        /// <summary>
        /// Sets whether or not this project entity is selected.
        /// </summary>
        /// <param name="selectionStatus">A state parameter representing the selection state.</param>
        /// <returns>True if the value was set. False if it could not be set.</returns>
        public virtual bool SetSelected(bool selectionStatus)
        {
            // Returning early here avoids a redundant change notification when the selection state
            // is unchanged.
            if (_isSelected == selectionStatus)
            {
                return false;
            }
            IsSelected = selectionStatus;
            return true;
        }

        /// <inheritdoc cref="IProjectEntity.Select"/>
        public virtual bool Select() =>
            SetSelected(true);

        /// <inheritdoc cref="IProjectEntity.Unselect"/>
        public virtual bool Unselect() =>
            SetSelected(false);

        /// <inheritdoc cref="ISerializableObject.Serialize(XmlWriter)"/>
        public virtual void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the runtime type, and
            // inherited attributes are included, so subclasses write their own tag.
            var attrib = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);

            writer.WriteStartElement(attrib.Name);
            AsIProjectEntity.Serialize(writer);
            writer.WriteAttributeString("Prototype", Prototype);
            writer.WriteAttributeString("IsModified", IsModified.ToString());
            // IsMine is written only when true. On load, a missing attribute means false.
            if (IsMine)
            {
                writer.WriteAttributeString("IsMine", IsMine.ToString());
            }

            // Sub-generators
            var genNames =
                (from p in Parameters.Select(p => p.Value).OfType<GeneratorTemplateParameter<Plugin>>()
                 select p.GeneratorName);
            // Sub-generators are written in the order their generator parameters appear in
            // Parameters, not in SubGenerators order. Sub-generators that no generator parameter
            // names are not written.
            if (genNames.Count() > 0)
            {
                writer.WriteStartElement("SubGenerators");
                foreach (string genName in genNames)
                {
                    string subGenKey = TemplatesManager.GetGenOrSubGenKey(Prototype, genName);
                    var subGen = SubGenerators[subGenKey];
                    writer.WriteStartElement("SubGenerator");
                    // Each sub-generator is looked up by the key built from the prototype and the
                    // generator parameter's GeneratorName. A generator parameter with no matching
                    // entry in SubGenerators makes the indexer throw KeyNotFoundException and
                    // stops the save partway through the element.
                    subGen.Serialize(writer);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }

            foreach (var parameter in Parameters.Values)
            {
                // Only serialize parameters we need at analysis
                if (parameter.IsVisibleInAnalysis && parameter.IsVisibleInSpace)
                {
                    parameter.Serialize(writer);
                }
            }

            // Serialize python objects
            if (this.SavedPythonObjects.Count > 0)
            {
                writer.WriteStartElement("PythonObjects");

                // Format is omitted when null, and loading then leaves SavedPythonObjectsFormat
                // unchanged.
                if (this.SavedPythonObjectsFormat != null)
                {
                    writer.WriteAttributeString("Format", this.SavedPythonObjectsFormat);
                }

                foreach (var kvp in this.SavedPythonObjects)
                {
                    writer.WriteStartElement("PythonObject");
                    writer.WriteAttributeString("Name", kvp.Key);
                    writer.WriteString(kvp.Value);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
        }

        /// <inheritdoc cref="IProjectEntity.DeserializeFrom(XElement)"/>
        public virtual void DeserializeFrom(XElement element)
        {
            AsIProjectEntity.DeserializeFrom(element);
        }

        /// <inheritdoc cref="ICreateFromProject{TClass}.DeserializeFromProject(XElement)"/>
        public static Plugin DeserializeFromProject(XElement element)
        {
            // The name has to exist
            var newPlugin = TemplatesManager.CreateFromTemplate<Plugin>(element.Attribute("Name").Value);

            if (newPlugin == null)
            {
                // There is no template under this name, so null is returned and nothing is read
                // from the element.
                return null;
            }

            // DeserializeFrom runs before IsModified is read, so the saved IsModified value
            // overrides whatever the base deserialization or the template set.
            newPlugin.DeserializeFrom(element);

            var attrib = element.Attribute("IsModified");
            if (attrib != null)
            {
                // The explicit bool conversion throws FormatException if the attribute text is not
                // a valid XML boolean.
                newPlugin.IsModified = (bool)attrib;
            }

            // Sub-generators
            var subGenElements = element.Element("SubGenerators");
            if (subGenElements != null)
            {
                foreach (var subGenElement in subGenElements.Elements("SubGenerator"))
                {
                    attrib = subGenElement.Attribute("Name");
                    if (attrib != null)
                    {
                        string genName = attrib.Value;
                        string subGenKey = TemplatesManager.GetGenOrSubGenKey(newPlugin.Prototype, genName);

                        // A sub-generator that fails to deserialize leaves the template's own
                        // sub-generator in place under that key.
                        var subGen = TemplateGenerator<Plugin>.DeserializeFromProject(subGenElement, newPlugin);
                        if (subGen != null)
                        {
                            newPlugin.SubGenerators[subGenKey] = subGen;
                        }
                    }
                }
            }

            // Python objects
            var pythonObjElements = element.Element("PythonObjects");
            if (pythonObjElements != null)
            {
                attrib = pythonObjElements.Attribute("Format");
                if (attrib != null)
                {
                    newPlugin.SavedPythonObjectsFormat = attrib.Value;
                }

                // Saved python objects from the file replace those on the template instance rather
                // than being merged with them.
                newPlugin.SavedPythonObjects.Clear();

                // Every child element is taken as a python object, whatever its tag name. A child
                // without a Name is reported and skipped. A repeated Name keeps the last value.
                foreach (var pythonObjElement in pythonObjElements.Elements())
                {
                    attrib = pythonObjElement.Attribute("Name");
                    if (attrib == null)
                    {
                        RegularMessages.ErrorNotFoundSerializeAttribName("Name", pythonObjElement.Name.LocalName);
                        continue;
                    }

                    string objName = attrib.Value;
                    newPlugin.SavedPythonObjects[objName] = pythonObjElement.Value;
                }
            }

            // The rest are parameters
            foreach (var parameterElement in element.Elements())
            {
                // Only these two container elements are skipped. Their children are not direct
                // children of the plugin element, so they never reach this loop.
                if (parameterElement.Name.LocalName == "SubGenerators" || parameterElement.Name.LocalName == "PythonObjects")
                {
                    continue;
                }

                attrib = parameterElement.Attribute("Name");
                // Elements without a Name attribute are skipped silently.
                if (attrib == null)
                {
                    continue;
                }

                TemplateParameter<Plugin> foundParam;
                if (newPlugin.Parameters.TryGetValue(attrib.Value, out foundParam))
                {
                    TemplateParameter<Plugin>.DeserializeAbstractFromProject(parameterElement, foundParam);
                }
                else
                {
                    // A saved parameter the template no longer defines is reported, and loading
                    // carries on with the remaining elements.
                    RegularMessages.ErrorNotFoundEntity("Plugin parameter", attrib.Value);
                }
            }

            return newPlugin;
        }

        /// <inheritdoc cref="ICreateFromTemplate{TClass}.DeserializeFromTemplate(XElement)"/>
        public static Plugin DeserializeFromTemplate(XElement element)
        {
            // Name is required here too. It also becomes the Prototype, which sub-generator keys
            // are later built from.
            var name = element.Attribute("Name").Value;

            string onChangeScript = null;
            var onChangeElement = element.Element("OnChangePython");
            if (onChangeElement != null)
            {
                // Scripts are normalized on load so that leading whitespace inherited from XML
                // indentation does not break python's indentation rules.
                onChangeScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(onChangeElement.Value);
            }

            string applyScript = null;
            var applyElement = element.Element("ApplyPython");
            if (applyElement != null)
            {
                applyScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(applyElement.Value);
            }

            string deserializeScript = null;
            var deserializeElement = element.Element("DeserializePython");
            if (deserializeElement != null)
            {
                deserializeScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(deserializeElement.Value);
            }

            string serializeScript = null;
            var serializeElement = element.Element("SerializePython");
            if (serializeElement != null)
            {
                serializeScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(serializeElement.Value);
            }

            var isMine = false;
            var attribute = element.Attribute("IsMine");
            // A missing or unparsable IsMine leaves the plugin as not mine.
            if (attribute != null 
                && ParserHelper.TryParse(attribute.Value, out bool isMinePlugin))
            {
                isMine = isMinePlugin;
            }

            string image = null;
            attribute = element.Attribute("Image");
            if (attribute != null)
            {
                // The directory path and the attribute value are joined by plain concatenation, so
                // the directory path must end with its separator. IsMine must already be parsed
                // because it selects the directory.
                image = TemplatesManager.GetPluginImageDirectoryPath(isMine) + attribute.Value;
            }

            string equation = null;
            attribute = element.Attribute("Equation");
            if (attribute != null)
            {
                equation = TemplatesManager.GetPluginImageDirectoryPath(isMine) + attribute.Value;
            }

            // The object initializer can set the protected script fields because it runs inside
            // the class itself.
            var newPlugin = new Plugin(name, isMine)
            {
                Prototype = name,

                _onChangeScript = onChangeScript,
                _applyScript = applyScript,
                _deserializeScript = deserializeScript,
                _serializeScript = serializeScript,

                Image = image,
                Equation = equation,
                IsModified = false
            };

            attribute = element.Attribute("DialogWidth");
            // A missing or unparsable dialog size leaves the value null rather than zero.
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int dialogWidth))
            {
                newPlugin.DialogWidth = dialogWidth;
            }

            attribute = element.Attribute("DialogHeight");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out int dialogheight))
            {
                newPlugin.DialogHeight = dialogheight;
            }

            foreach (var childElement in element.Elements())
            {
                // Script elements, including InputPython, are not parameters. Every other child
                // element is handed to the parameter factory.
                if (childElement.Name.LocalName == "OnChangePython"
                    || childElement.Name.LocalName == "InputPython"
                    || childElement.Name.LocalName == "ApplyPython"
                    || childElement.Name.LocalName == "DeserializePython"
                    || childElement.Name.LocalName == "SerializePython"
                    )
                {
                    continue;
                }

                TemplateParameter<Plugin> newParam = TemplateParameter<Plugin>.DeserializeAbstractFromTemplate(childElement, newPlugin);
                // A non-empty Key takes priority over Name as the dictionary key. A later
                // parameter with the same key replaces an earlier one.
                if (!string.IsNullOrEmpty(newParam.Key))
                {
                    newPlugin.Parameters[newParam.Key] = newParam;
                }
                else
                {
                    newPlugin.Parameters[newParam.Name] = newParam;
                }

                // For a group, only the tab sections of its inner parameters are registered, never
                // the group's own. The validation filters therefore skip the tab lookup for
                // groups.
                if (newParam is GroupTemplateParameter<Plugin> group)
                {
                    foreach (var innerParam in group.Parameters.Values)
                    {
                        // Repeated tab section names are simply reset to Visible.
                        newPlugin.TabSections[innerParam.TabSection] = new RichVisibility(innerParam.TabSection, Visibility.Visible, true);
                    }
                }
                else
                {
                    // Every non-group parameter's TabSection must be registered here. Otherwise
                    // the TabSections indexer in the validation filters throws
                    // KeyNotFoundException.
                    newPlugin.TabSections[newParam.TabSection] = new RichVisibility(newParam.TabSection, Visibility.Visible, true);
                }
            }

            return newPlugin;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Gets all warnings or errors from the object's sub-generators and parameters.
        /// </summary>
        /// <param name="errorType">1 | 0 - get warnings | errors</param>
        /// <returns>All warnings or errors from the object's sub-generators and parameters.</returns>
        private IEnumerable<string> getAllWarningsOrErrors(ErrorType errorType)
        {
            // Messages come in a fixed order: the base object's messages first, then plugin
            // parameters, then sub-generator parameters.
            var warningsOrErrors = new List<string>();

            if (errorType == ErrorType.Warning)
                warningsOrErrors.AddRange(base.Warnings);
            else
                warningsOrErrors.AddRange(base.Errors);

            var invalidParams = GetInvalidParameters(errorType);
            if (invalidParams.Count() > 0)
            {
                warningsOrErrors.AddRange(TemplateParameter<Plugin>.GetErrorResponse(invalidParams, ErrorType.Warning));
            }

            var dictInvalidSubGenParams = GetInvalidSubGeneratorParameters(errorType);
            if (dictInvalidSubGenParams.Count > 0)
            {
                foreach (var pair in dictInvalidSubGenParams)
                {
                    warningsOrErrors.AddRange(TemplateParameter<Plugin>.GetErrorResponse(pair.Value, ErrorType.Warning));
                }
            }

            return warningsOrErrors;
        }

        /// <summary>
        /// Gets all invalid sub-generator parameters.
        /// </summary>
        /// <param name="errorType">0 | 1 - getting errors | only standard validations</param>
        /// <returns>All invalid sub-generator parameters</returns>
        public Dictionary<TemplateGenerator<Plugin>, IEnumerable<TemplateParameter<Plugin>>> GetInvalidSubGeneratorParameters(ErrorType errorType)
        {
            var genInvalidParameters = new Dictionary<TemplateGenerator<Plugin>, IEnumerable<TemplateParameter<Plugin>>>();
            
            foreach (var subGenerator in this.SubGenerators.Values)
            {
                // Only parameters that are visible and sit in a visible tab section are checked,
                // so hidden values never produce messages.
                var visibleParams = subGenerator.Parameters.Values.Where(p => p.Visibility == Visibility.Visible &&
                        (p is GroupTemplateParameter<Plugin>
                        || subGenerator.TabSections[p.TabSection].Visibility == Visibility.Visible));

                // Warning selects parameters that pass full validation but fail the standard
                // checks. Error selects parameters that fail full validation.
                var invalidParams =
                    errorType == ErrorType.Warning? visibleParams.Where(p => !p.IsStandardValid && p.IsValid)
                    : visibleParams.Where(p => !p.IsValid);

                if (invalidParams.Count() > 0)
                {
                    genInvalidParameters[subGenerator] = invalidParams;
                }
            }

            return genInvalidParameters;
        }

        /// <summary>
        /// Gets all invalid parameters.
        /// </summary>
        /// <param name="errorType">0 | 1 - getting errors | only standard validations</param>
        /// <returns>All invalid parameters</returns>
        public IEnumerable<TemplateParameter<Plugin>> GetInvalidParameters(ErrorType errorType)
        {
            // A visible parameter inside a collapsed or hidden tab section is excluded from
            // validation.
            var visibleParameters = this.Parameters.Values.Where(p => p.Visibility == Visibility.Visible &&
                        (p is GroupTemplateParameter<Plugin>
                        || this.TabSections[p.TabSection].Visibility == Visibility.Visible));

            if (errorType == ErrorType.Warning)
                return visibleParameters.Where(p => !p.IsStandardValid && p.IsValid);

            return visibleParameters.Where(p => !p.IsValid);
        }

        /// <summary>
        /// Validates all values of this object.
        /// </summary>
        /// <returns>1: true => no faults were found or everything is valid</returns>
        public override bool ValidateAll()
        {
            // inform 'our' ActiveState that this object is currently in scope
            ActiveState.ValidatedObject = this;
            var validObject = base.ValidateAll();
            ActiveState.ValidatedObject = null;

            // since we don't use this validation for valdationRules, errors won't be populated this way...
            if (this.GetInvalidParameters(ErrorType.Error).Count() != 0)
                return false;

            return validObject;
        }

        /// <summary>
        /// Sets up the validation rules.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(IProjectEntityConstants.Rules);
        }
        #endregion

        /// <summary>
        /// Runs the group on-change functions one group at a time, then runs the plugin and
        /// sub-generator handlers as a single python script. Returns the script scope, or null when
        /// there is nothing to run.
        /// </summary>
        public object ExecuteAllOnChangeFunctions()
        {
            foreach (var group in this.Parameters.Values.OfType<GroupTemplateParameter<Plugin>>())
            {
                // ActiveState tells each group's functions which group is current. It is cleared
                // once all groups have run.
                ActiveState.GroupTemplateParameter = group;
                group.ExecuteAllOnChangeFunctions();
            }

            ActiveState.GroupTemplateParameter = null;

            // Definitions go first: the on-change script, then the apply script, then one call per
            // parameter handler. That way every called function is already defined when it runs.
            var sb = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(this.OnChangeScript))
            {
                sb.AppendLine(this.OnChangeScript);
            }

            if (!string.IsNullOrWhiteSpace(this.ApplyScript))
            {
                sb.AppendLine(this.ApplyScript);
            }

            var validOnChangeParams = this.Parameters.Values
                .Where(param => !(param is FunctionTemplateParameter<Plugin>) && !(param is GroupTemplateParameter<Plugin>) && !string.IsNullOrWhiteSpace(param.OnChangeFunction))
                .Select(param => param.OnChangeFunction);

            foreach (var function in validOnChangeParams)
            {
                // A parameter with OnChangeFunction "update" adds the line "update()". Function
                // and group parameters are left out here.
                sb.AppendLine(function + "()");
            }

            // Each sub-generator adds its own script followed by its parameter calls, in the same
            // layout as the plugin itself.
            foreach (var sg in this.SubGenerators.Values)
            {
                if (!string.IsNullOrWhiteSpace(sg.OnChangeScript))
                {
                    sb.AppendLine(sg.OnChangeScript);
                }

                var validSubGenOnChangeParams = sg.Parameters.Values
                    .Where(param => !(param is FunctionTemplateParameter<Plugin>) && !(param is GroupTemplateParameter<Plugin>) && !string.IsNullOrWhiteSpace(param.OnChangeFunction))
                    .Select(param => param.OnChangeFunction);

                foreach (var function in validSubGenOnChangeParams)
                {
                    sb.AppendLine(function + "()");
                }
            }

            var script = sb.ToString();
            if (!string.IsNullOrWhiteSpace(script))
            {
                // Scripts reach this plugin through ActiveState, so it must be set before Execute.
                ActiveState.TemplatedObject = this;
                ScriptingEngine.Instance.Execute(script, false, out object scriptScope);
                return scriptScope;
            }

            return null;
        }

        /// <summary>
        /// Performs the sub-generator "Generate" method.
        /// </summary>
        /// <param name="subGenerator">Specifies the sub-generator to be executed.</param>
        public void RunSubGenerator(TemplateGenerator<Plugin> subGenerator)
        {
            ActiveState.TemplatedObject = this;
            // The script scope is discarded. Results are expected to come back only through the
            // objects the script changes.
            ScriptingEngine.Instance.Execute(subGenerator.GenerateScript, false, out var scriptScope);
        }

        /// <summary>
        /// Creates a clone of this plugin.
        /// </summary>
        /// <returns>The cloned plugin.</returns>
        public Plugin CreateClone(CloneTypes cloneType) => new Plugin(this, cloneType);

        /// <summary>
        /// Calling Link on every entity-dependent parameter/column.
        /// </summary>
        public virtual void Link()
        {
            // Parameters that link themselves come first, then link columns inside grids, and then
            // all ids are refreshed in one pass.
            foreach (var param in Parameters.Values.OfType<ILinked>())
                param.Link();

            foreach (var grid in Parameters.Values.OfType<GridTemplateParameter<Plugin>>())
                foreach (var param in grid.Columns.OfType<LinkTemplateParameter<Plugin>>())
                    param.Link();

            UpdateLinkIds();
        }

        /// <summary>
        /// Calling UpdateLinkIds on every entity-dependent parameter/column.
        /// </summary>
        public virtual void UpdateLinkIds()
        {
            // This covers the same set of parameters and grid columns as Link, so the two methods
            // must be kept in step.
            foreach (var param in Parameters.Values.OfType<ILinked>())
                param.UpdateLinkIds();

            foreach (var grid in Parameters.Values.OfType<GridTemplateParameter<Plugin>>())
                foreach (var param in grid.Columns.OfType<LinkTemplateParameter<Plugin>>())
                    param.UpdateLinkIds();
        }
    }
}
