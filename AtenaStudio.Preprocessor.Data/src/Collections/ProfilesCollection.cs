/*
 * Keeps all profiles in the base main list and mirrors rectangle and hollow rectangle profiles
 * into two typed observable sub-lists exposed by read-only properties. The add, remove, replace
 * and clear hooks keep those two sub-lists in step, choosing by runtime type; any other profile
 * kind touches neither sub-list and raises no error. Rectangle, hollow rectangle and circle
 * profiles are registered as serializable item types, so circle profiles live only in the main
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Profiles;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    [SerializeName("Profiles")]
    [ClassDisplayString("Profiles", ResourceType = typeof(Localization.Collections))]
    public sealed class ProfilesCollection : PreprocessorCollectionWithSubCollections<Profile>
    {
        /// <summary>
        /// Both sub-lists start empty, are filled only by the hooks and are returned as the same
        /// live instances by the properties.
        /// </summary>
        private ObservableCollection<RectangleProfile> _rectangleProfiles = new ObservableCollection<RectangleProfile>();
        private ObservableCollection<RectangleHollowProfile> _rectangleHollowProfiles = new ObservableCollection<RectangleHollowProfile>();

        public ProfilesCollection()
            : base(CollectionDataTypes.Profile)
        {
        }

        public ObservableCollection<RectangleProfile> RectangleProfiles
        {
            get { return _rectangleProfiles; }
        }

        public ObservableCollection<RectangleHollowProfile> RectangleHollowProfiles
        {
            get { return _rectangleHollowProfiles; }
        }

        /// <summary>
        /// Profiles of other kinds are kept only in the main list; unlike materials, no exception
        /// is thrown for them. RectangleHollowProfile derives from RectangleProfile, so it is
        /// tested first.
        /// </summary>
        protected override void OnMainColectionItemAdded(object item)
        {
            // The Id is read through IProjectEntity before any type test, so every added item must
            // implement that interface.
            int id = ((Preprocessor.Interfaces.IProjectEntity)item).Id;

            if (item is RectangleHollowProfile)
            {
                this.AddOrInsert<RectangleHollowProfile>(id, item, _rectangleHollowProfiles);
            }
            else if (item is RectangleProfile)
            {
                this.AddOrInsert<RectangleProfile>(id, item, _rectangleProfiles);
            }
        }

        protected override void OnMainColectionItemRemoved(object item)
        {
            // Same test order as the add hook; a profile of another kind, or one not found in its
            // sub-list, leaves both sub-lists unchanged.
            if (item is RectangleHollowProfile)
            {
                _rectangleHollowProfiles.Remove(item as RectangleHollowProfile);
            }
            else if (item is RectangleProfile)
            {
                _rectangleProfiles.Remove(item as RectangleProfile);
            }
        }

        /// <summary>
        /// When both items share a type, the generic Update does the in-place swap in that sub-list;
        /// otherwise the old item is removed from its sub-list and the new item is added to its own.
        /// </summary>
        protected override void OnMainColectionItemReplaced(object newItem, object oldItem)
        {
            // The comparison is on exact runtime types: replacing a rectangle with a hollow
            // rectangle takes this branch, removing it from _rectangleProfiles and adding the new
            // one to _rectangleHollowProfiles.
            if (oldItem.GetType() != newItem.GetType())
            {
                this.OnMainColectionItemRemoved(oldItem);
                this.OnMainColectionItemAdded(newItem);
            }
            else if (oldItem is RectangleHollowProfile)
            {
                // Two profiles of the same other kind, such as two circle profiles, match neither
                // this branch nor the next and change nothing.
                this.Update<RectangleHollowProfile>(newItem, oldItem, _rectangleHollowProfiles);
            }
            else if (oldItem is RectangleProfile)
            {
                this.Update<RectangleProfile>(newItem, oldItem, _rectangleProfiles);
            }
        }

        protected override void OnMainCollectionCleared()
        {
            _rectangleProfiles.Clear();
            _rectangleHollowProfiles.Clear();
        }

        protected override void AddAllSerializableItemTypes()
        {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.RectangleProfile));
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.RectangleHollowProfile));
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.CircleProfile));
            this.AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.CircleProfile));
        }
    }
}
