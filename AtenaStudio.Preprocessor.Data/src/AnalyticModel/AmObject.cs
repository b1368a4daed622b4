namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    using System;
    using AtenaStudio.Localization;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Data.Common;
    using AtenaStudio.Preprocessor.Extensions;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Analytical model base object. 
    /// </summary>
    public abstract class AmObject : ValidatedObject, IProjectEntity
    {
        protected string _description;
        protected int _id;
        protected string _name;
        protected int _importedId;
        protected bool _isComplete;
        protected bool _isDeleted;
        protected bool _isLocked;
        protected bool _isFrozen;
        protected string _toolTip;
        protected bool _isSelected;
        protected bool _automaticName = true;

        /// <summary>
        /// Overrides of SetDefault, SetRules and SetLabels run before the derived constructor body,
        /// so they must not depend on fields that constructor assigns.
        /// </summary>
        protected AmObject(bool setDefaultValues = true)
        {
            //Constructor will call overriden(virtual) methods. Don't forget to use base when overriding.
            if (setDefaultValues)
                SetDefault();
            SetRules();
            SetLabels();

            // The name is taken after SetDefault, SetRules and SetLabels so GetAutomaticName can
            // read the defaults. When setDefaultValues is false, those fields still hold their
            // type defaults at this point.
            _name = GetAutomaticName();
        }

        /// <summary>
        /// The copy keeps the source Id and ImportedId. Deleted, frozen, selected and tooltip state
        /// are not copied and start as false or null.
        /// </summary>
        protected AmObject(AmObject amObject, CloneTypes cloneType) : base(amObject)
        {
            _description = amObject._description;
            _automaticName = amObject._automaticName;
            _id = amObject.Id;
            _importedId = amObject.ImportedId;
            _name = amObject.Name;
            _isComplete = amObject.IsComplete;
            _isLocked = amObject.IsLocked;

            // Rules and labels are rebuilt for the copy instead of being copied from the source.
            SetRules();
            SetLabels();
        }

        /// <summary>
        /// Automatic name state.
        /// </summary>
        public bool AutomaticName
        {
            get { return _automaticName; }
            set { SetProperty(ref _automaticName, value); }
        }

        /// <summary>
        /// Get Item representation for ui.
        /// </summary>
        public string IdName
        {
            get { return $"{_id} - {_name}"; }
        }

        /// <summary>
        /// Description for an object
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        /// <summary>
        /// Lock value for what value can change <see cref="Id"/> property.
        /// </summary>
        public int IdLock { get; set; }

        /// <summary>
        /// Unique ID.
        /// </summary>
        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Name of a object.
        /// </summary>
        public virtual string Name 
        {
            get { return _name; }
            set 
            { 
                // IdName is built from the name, so it is notified only when SetProperty reports
                // that the name changed.
                if (SetProperty(ref _name, value))
                    RaisePropertyChanged(() => IdName);
            }
        }

        /// <inheritdoc/>
        public int ImportedId 
        { 
            get { return _importedId; } 
            set { _importedId = value; } 
        }

        /// <summary>
        /// True if all required properties are filled in, otherwise false.
        /// </summary>
        public virtual bool IsComplete 
        { 
            get { return _isComplete; }
            protected set { SetProperty(ref _isComplete, value); }
        }

        /// <summary>
        /// True if object is deleted in the current configuration, otherwise false.
        /// </summary>
        public bool IsDeleted 
        {
            get { return _isDeleted; }
            protected set { SetProperty(ref _isDeleted, value); }
        }

        #region UI

        /// <summary>
        /// True if object is locked in the current configuration, otherwise false.
        /// </summary>
        public bool IsLocked 
        {
            get { return _isLocked; }
            set { SetProperty(ref _isLocked, value); }
        }

        /// <summary>
        /// True if object is frozen in the current configuration, otherwise false.
        /// </summary>
        public bool IsFrozen 
        {
            get { return _isFrozen; }
            set { SetProperty(ref _isFrozen, value); }
        }

        /// <summary>
        /// Temp variable for storing calculated object tooltips.
        /// </summary>
        public string ToolTip 
        {
            get { return _toolTip; }
            set { SetProperty(ref _toolTip, value); }
        }

        /// <summary>
        /// True if object is selected in the current configuration, otherwise false.
        /// </summary>
        public virtual bool IsSelected
        {
            get { return _isSelected; }
            protected set { SetProperty(ref _isSelected, value); }
        }
        #endregion

        /// <inheritdoc/>
        public virtual bool IsValid 
        {
            // Every read runs the full validation again, so reading this in a loop costs one
            // ValidateAll per access.
            get { return ValidateAll(); }
        }

        /// <summary>
        /// Return <see langword="this"/> instance as <see cref="IProjectEntity"/>.
        /// </summary>
        public IProjectEntity AsIProjectEntity
        {
            get { return this; }
        }

        /// <summary>
        /// Is visible in collection
        /// </summary>
        public virtual bool IsVisibleInCollection 
        { 
            get { return true; } 
        }

        #region Methods
        #region Abstract
        /// <summary>
        /// Set default property values for a created object.
        /// </summary>
        protected abstract void SetDefault();

        /// <summary>
        /// Get automatic name for the name.
        /// </summary>
        public abstract string GetAutomaticName();
        #endregion

        #region Override methods
        /// <inheritdoc/>
        protected override void SetLabels()
        {
            base.SetLabels();

            _propertyLabels["Name"] = General.Name;
            _propertyLabels["AutomaticName"] = General.AutomaticName;
            _propertyLabels["Description"] = General.DescriptionOpt;
        }

        /// <inheritdoc/>
        public override bool Validate(string propertyName, object propertyValue = null)
        {
            // ActiveState.ValidatedObject points at this object only while base validation runs
            // and is reset to null afterwards. If base.Validate throws, the reset line is skipped
            // and the reference stays set.
            ActiveState.ValidatedObject = this;
            bool result = base.Validate(propertyName, propertyValue);
            ActiveState.ValidatedObject = null;

            return result;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Set Id property value only if <see cref="IdLock"/> property value is same as <see cref="Collections.AccessLocks.EntityIdLock"/>.
        /// </summary>
        public bool SetId(int newValue)
        {
            // Only a caller holding the same lock value as AccessLocks.EntityIdLock may change the
            // id. Any other IdLock value leaves the id as it was and returns false.
            if (IdLock != AccessLocks.EntityIdLock)
                return false;

            // The field is written directly, so no change notification is raised for Id or IdName.
            _id = newValue;
            return true;
        }

        /// <summary>
        /// Set <see cref="IsDeleted"/> to a specific value.
        /// </summary>
        public virtual bool SetDeleted(bool deletionStatus)
        {
            // The old value is captured first so the result reports a real change. For example,
            // deleting an object that is already deleted returns false.
            var currentValue = _isDeleted;
            IsDeleted = deletionStatus;

            return currentValue != _isDeleted;
        }

        /// <summary>
        /// Set <see cref="IsDeleted"/> to <see langword="true"/>.
        /// </summary>
        public virtual bool Delete()
        {
            return SetDeleted(true);
        }

        /// <summary>
        /// Set <see cref="IsDeleted"/> to <see langword="false"/>.
        /// </summary>
        public virtual bool Undelete()
        {
            return SetDeleted(false);
        }

        /// <summary>
        /// Set <see cref="IsLocked"/> to a specific value.
        /// </summary>
        public virtual bool SetLocked(bool lockStatus)
        {
            // Same pattern as SetDeleted: returns true only when the lock state actually changed.
            var currentValue = _isLocked;
            IsLocked = lockStatus;

            return currentValue != _isLocked;
        }

        /// <summary>
        /// Set <see cref="IsLocked"/> to <see langword="true"/>.
        /// </summary>
        public virtual bool Lock()
        {
            return SetLocked(true);
        }

        /// <summary>
        /// Set <see cref="IsLocked"/> to <see langword="false"/>.
        /// </summary>
        public virtual bool Unlock()
        {
            return SetLocked(false);
        }

        /// <summary>
        /// Set <see cref="IsSelected"/> to a specific value.
        /// </summary>
        public virtual bool SetSelected(bool selectionStatus)
        {
            // Same pattern as SetDeleted: returns true only when the selection state actually
            // changed.
            var currentValue = _isSelected;
            IsSelected = selectionStatus;

            return currentValue != _isSelected;
        }

        /// <summary>
        /// Set <see cref="IsSelected"/> to <see langword="true"/>.
        /// </summary>
        public virtual bool Select()
        {
            return SetSelected(true);
        }

        /// <summary>
        /// Set <see cref="IsSelected"/> to <see langword="false"/>.
        /// </summary>
        public virtual bool Unselect()
        {
            return SetSelected(false);
        }
        #endregion
        #endregion

        #region Serialization and rules
        /// <summary>
        /// Serializes this <see cref="IProjectEntity"/> to <see cref="XmlWriter"/>.
        /// </summary>
        /// <remarks>
        /// Extension for <see cref="DataSet"/> serialization.
        /// </remarks>
        public virtual void Serialize(XmlWriter writer)
        {
            // The cast sends the call to the IProjectEntity implementation, which is resolved
            // separately from this virtual method, for the attributes common to all entities. This
            // class then adds its own attributes on the same element.
            AsIProjectEntity.Serialize(writer);

            // Empty or whitespace-only descriptions are not written. On load, a missing attribute
            // leaves Description at its current value.
            if (!string.IsNullOrWhiteSpace(Description))
                writer.WriteAttributeString("Description", Description.ToString());

            // This is written as a Boolean string such as "True" and read back by
            // ParserHelper.TryParse in DeserializeFrom.
            writer.WriteAttributeString("AutomaticName", AutomaticName.ToString());
        }

        /// <summary>
        /// Deserialize this <see cref="IProjectEntity"/>.
        /// </summary>
        /// <remarks>
        /// Extension for <see cref="DataSet"/> deserialization.
        /// </remarks>
        public virtual void DeserializeFrom(XElement element)
        {
            // Base entity attributes are read first, mirroring the write order in Serialize.
            AsIProjectEntity.DeserializeFrom(element);

            var attValue = element.Attribute("Description");

            if (attValue != null)
                Description = attValue.Value;

            attValue = element.Attribute("AutomaticName");

            // A missing attribute or one that cannot be parsed keeps the current AutomaticName,
            // which defaults to true.
            if (attValue != null && ParserHelper.TryParse(attValue.Value, out bool automaticName))
                AutomaticName = automaticName;
        }

        /// <inheritdoc/>
        protected override void SetRules()
        {
            base.SetRules();

            // Entity rules are appended before AmObject rules, after any rules added by the base
            // class.
            _rules.Append(IProjectEntityConstants.Rules);
            _rules.Append(AmObjectConstants.Rules);
        }

        #endregion
    }
}
