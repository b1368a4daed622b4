using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using CALMENO.GeometryLibrary;
using System;

namespace AtenaStudio.Preprocessor.Data.Profiles
{
    /// <summary>
    /// Base class for all kinds of profiles.
    /// </summary>
    [ClassDisplayString("Profile")]
    public abstract partial class Profile : ObservableObject, IProjectEntity, ISerializableObject, ICreateClone<Profile>
    {
        #region Static Properties & Events
        /// <summary>
        /// Static, so a single handler sees selection changes of every profile instance; it is
        /// raised only when the value actually changes.
        /// </summary>
        public static event EventHandler IsSelectedChanged;
        #endregion
        #region Fields
        /// <summary>
        /// Unique profile identification number.
        /// </summary>
        protected int _id;
        protected string _name;
        protected int _importedId;
        protected bool _isDeleted;
        protected bool _isLocked;
        private bool _isFrozen;
        private string _toolTip;
        protected bool _isSelected;
        /// <summary>
        /// Profiles start complete and valid; derived classes may clear these flags.
        /// </summary>
        protected bool _isComplete = true;
        protected bool _isUsed;
        protected bool _isValid = true;
        #endregion
        #region Constructors
        protected Profile(CcProfile profileDef, CcProfileResultingType resultingType, string name)
        {
            _name = name;
            ProfileDef = profileDef;
            ResultingType = resultingType;
        }
        /// <summary>
        /// The copy takes id, name, completeness and lock state, but not the deleted, selected,
        /// used or frozen flags, the geometry definition or the resulting type; cloneType is
        /// ignored.
        /// </summary>
        protected Profile(Profile profile, CloneTypes cloneType)
        {
            _id = profile.Id;
            _name = profile.Name;
            _isComplete = profile.IsComplete;
            _isLocked = profile.IsLocked;
        }
        #endregion
        #region Properties
        public CcProfile ProfileDef { get; protected set; }

        public CcProfileType ProfileType
        {
            // Throws if ProfileDef is null, which only the clone constructor can leave it as.
            get { return ProfileDef.ProfileType; }
        }

        public CcProfileResultingType ResultingType { get; protected set; }
        #endregion
        #region Methods
       
        /// <summary>
        /// Gets the command string of the profile.
        /// </summary>
        /// <returns>Command string of the profile.</returns>
        public virtual string CmdString()
        {
            return string.Format("Profile {0}", Id);
        }
        #endregion
        #region Implementations: IProjectEntity

        /// <summary>
        /// Get or sets the Id lock information for the profile.
        /// </summary>
        public int IdLock { get; set; }

        /// <summary>
        /// Gets the unique identification number of the profile.
        /// </summary>
        public int Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Gets or sets the name of the profile.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value, nameof(Name)); }
        }

        public int ImportedId
        {
            get => _importedId;
            set => _importedId = value;
        }

        /// <summary>
        /// Gets the state whether the profile is complete.
        /// </summary>
        public virtual bool IsComplete
        {
            get { return _isComplete; }
            protected set { SetProperty(ref _isComplete, value, nameof(IsComplete)); }
        }

        /// <summary>
        /// Gets the state whether profile has been marked as deleted.
        /// </summary>
        public bool IsDeleted
        {
            get { return _isDeleted; }
            protected set { SetProperty(ref _isDeleted, value, nameof(IsDeleted)); }
        }

        /// <summary>
        /// Gets the lock status of the profile.
        /// </summary>
        public bool IsLocked
        {
            get { return _isLocked; }
            protected set { SetProperty(ref _isLocked, value, nameof(IsLocked)); }
        }
        /// <summary>
        /// Gets the frozen status of the profile.
        /// </summary>
        public bool IsFrozen
        {
            get => _isFrozen;
            set => SetProperty(ref _isFrozen, value, nameof(IsFrozen));
        }

        public string ToolTip
        {
            get => _toolTip;
            set => SetProperty(ref _toolTip, value, nameof(ToolTip));
        }

        /// <summary>
        /// Gets the selection status of the profile.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SetProperty returns true only on a real change, so reselecting an already
                // selected profile raises nothing.
                if (SetProperty(ref _isSelected, value, nameof(IsSelected)))
                {
                    IsSelectedChanged?.Invoke(this, null);
                }
            }
        }

        /// <summary>
        /// Gets the state whether the profile is used.
        /// </summary>
        public virtual bool IsUsed
        {
            get { return _isUsed; }
            protected set { SetProperty(ref _isUsed, value, nameof(IsUsed)); }
        }

        public virtual bool IsValid
        {
            get { return _isValid; }
            protected set { SetProperty(ref _isValid, value, nameof(IsValid)); }
        }
        public IProjectEntity AsIProjectEntity
        {
            get { return this; }
        }

        public virtual bool IsVisibleInCollection
        {
            get { return true; }
        }

        /// <summary>
        /// Sets the Id of the profile.
        /// </summary>
        /// <param name="newValue">New Id value.</param>
        /// <returns>True if Id is successfully set or false otherwise.</returns>
        public bool SetId(int newValue)
        {
            // The id changes only when the caller has first set IdLock to the shared entity lock
            // value; otherwise the call is a no-op returning false.
            if (IdLock != AccessLocks.EntityIdLock)
            {
                return false;
            }
            _id = newValue;
            return true;
        }
        /// <summary>
        /// Marks or unmarks the profile as deleted.
        /// </summary>
        /// <param name="deletionStatus">True if the profile is being marked as deleted and false if the profile is being unmarked as deleted.</param>
        /// <returns>True if the deletion status was successfully changed or false otherwise.</returns>
        public virtual bool SetDeleted(bool deletionStatus)
        {
            // The old value is kept so the result reports a real change; setting the same status
            // returns false and raises no notification.
            var oldValue = _isDeleted;
            IsDeleted = deletionStatus;
            return oldValue != _isDeleted;
        }

        /// <summary>
        /// Marks the profile as deleted.
        /// </summary>
        /// <returns>True if the deletion status was successfully changed or false otherwise.</returns>
        public virtual bool Delete()
        {
            return SetDeleted(true);
        }

        /// <summary>
        /// Marks the profile as not deleted.
        /// </summary>
        /// <returns>True if the deletion status was successfully changed or false otherwise.</returns>
        public virtual bool Undelete()
        {
            return SetDeleted(false);
        }

        /// <summary>
        /// Locks or unlocks the profile.
        /// </summary>
        /// <param name="lockStatus">True if the profile is being locked and false if the profile is being unlocked.</param>
        /// <returns>True if the lock status was successfully changed or false otherwise.</returns>
        public virtual bool SetLocked(bool lockStatus)
        {
            // Returns false when the lock state was already the requested one.
            var oldValue = _isLocked;
            IsLocked = lockStatus;
            return oldValue != _isLocked;
        }

        /// <summary>
        /// Locks the profile.
        /// </summary>
        /// <returns>True if the lock status was successfully changed or false otherwise.</returns>
        public virtual bool Lock()
        {
            return SetLocked(true);
        }

        /// <summary>
        /// Unlocks the profile.
        /// </summary>
        /// <returns>True if the lock status was successfully changed or false otherwise.</returns>
        public virtual bool Unlock()
        {
            return SetLocked(false);
        }

        /// <summary>
        /// Selects or unselects the profile.
        /// </summary>
        /// <param name="selectionStatus">True if the profile is being selected and false if the profile is being unselected.</param>
        /// <returns>True if the selection status was successfully changed or false otherwise.</returns>
        public virtual bool SetSelected(bool selectionStatus)
        {
            // Going through IsSelected keeps the static IsSelectedChanged event in step with this
            // call.
            var oldValue = _isSelected;
            IsSelected = selectionStatus;
            return oldValue != _isSelected;
        }

        /// <summary>
        /// Selects the profile.
        /// </summary>
        /// <returns>True if the selection status was successfully changed or false otherwise.</returns>
        public virtual bool Select()
        {
            return SetSelected(true);
        }

        /// <summary>
        /// Unselects the profile.
        /// </summary>
        /// <returns>True if the selection status was successfully changed or false otherwise.</returns>
        public virtual bool Unselect()
        {
            return SetSelected(false);
        }
       
        #endregion
        public void Link()
        {
        }
    }
}
