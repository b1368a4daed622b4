/*
 * Keeps element types in the base class's main collection and mirrors each change into thirty
 * observable sub-collections that group the same objects by category and by kind. The add, remove,
 * replace and clear overrides each test the item's runtime type in a fixed order. They touch the
 * matching category collection first, then at most one kind collection beneath it. The getter-only
 * properties return these same collection instances, so anything holding one sees every mirrored
 * change through its collection notifications. Changes flow only from the main collection into the
 * sub-collections; nothing here copies edits made directly on a sub-collection back.
 * AddAllSerializableItemTypes rebuilds the list of types the collection may serialize from the
 * current project's space and analysis types.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    ///<summary>
    ///요소 종류 컬렉션 (category)
    ///</summary>
    [SerializeName("ElementTypes")]
    [ClassDisplayString("ElementTypes", ResourceType = typeof(Localization.Collections))]
    public sealed class ElementTypesCollection : PreprocessorCollectionWithSubCollections<ElementType>
    {
        /// <summary>
        /// Category collections: an item of one of these four types lands in exactly one of them,
        /// in addition to the main collection. Shown code never reassigns these fields, so
        /// references handed out by the properties stay valid for the object's lifetime.
        /// </summary>
        private ObservableCollection<BEType> _beTypes = new ObservableCollection<BEType>();
        private ObservableCollection<REType> _reTypes = new ObservableCollection<REType>();
        private ObservableCollection<SpringType> _springTypes = new ObservableCollection<SpringType>();
        private ObservableCollection<InterfaceType> _interfaceTypes = new ObservableCollection<InterfaceType>();

        /// <summary>
        /// Fifteen BE kind collections; each holds a subset of the items in _beTypes, filled only
        /// through the BEType branch of the add handler.
        /// </summary>
        private ObservableCollection<BEBeamType> _beBeamTypes = new ObservableCollection<BEBeamType>();
        private ObservableCollection<BEChimneyType> _beChimneyTypes = new ObservableCollection<BEChimneyType>();
        private ObservableCollection<BEColumnType> _beColumnTypes = new ObservableCollection<BEColumnType>();
        private ObservableCollection<BECoveringType> _beCoveringTypes = new ObservableCollection<BECoveringType>();
        private ObservableCollection<BECurtainWallType> _beCurtainWallTypes = new ObservableCollection<BECurtainWallType>();
        private ObservableCollection<BEFootingType> _beFootingTypes = new ObservableCollection<BEFootingType>();
        private ObservableCollection<BEMemberType> _beMemberTypes = new ObservableCollection<BEMemberType>();
        private ObservableCollection<BEPileType> _bePileTypes = new ObservableCollection<BEPileType>();
        private ObservableCollection<BEPlateType> _bePlateTypes = new ObservableCollection<BEPlateType>();
        private ObservableCollection<BEProxyType> _beProxyTypes = new ObservableCollection<BEProxyType>();
        private ObservableCollection<BERailingType> _beRailingTypes = new ObservableCollection<BERailingType>();
        private ObservableCollection<BERampFlightType> _beRampFlightTypes = new ObservableCollection<BERampFlightType>();
        private ObservableCollection<BESlabType> _beSlabTypes = new ObservableCollection<BESlabType>();
        private ObservableCollection<BEStairFlightType> _beStarFlightTypes = new ObservableCollection<BEStairFlightType>();
        private ObservableCollection<BEWallType> _beWallTypes = new ObservableCollection<BEWallType>();

        /// <summary>
        /// Six RE kind collections, each a subset of _reTypes.
        /// </summary>
        private ObservableCollection<REBarType> _reBarTypes = new ObservableCollection<REBarType>();
        private ObservableCollection<RETendonType> _reTendonTypes = new ObservableCollection<RETendonType>();
        private ObservableCollection<REMeshType> _reMeshTypes = new ObservableCollection<REMeshType>();
        private ObservableCollection<RECircumferentialBarType> _reCircumferentialBarTypes = new ObservableCollection<RECircumferentialBarType>();
        private ObservableCollection<RECircumferentialMembraneType> _reCircumferentialMembraneTypes = new ObservableCollection<RECircumferentialMembraneType>();
        private ObservableCollection<RERadialMembraneType> _reRadialMembraneTypes = new ObservableCollection<RERadialMembraneType>();

        /// <summary>
        /// Three spring kind collections, each a subset of _springTypes.
        /// </summary>
        private ObservableCollection<SpringPointType> _springPointTypes = new ObservableCollection<SpringPointType>();
        private ObservableCollection<SpringCurveType> _springCurveTypes = new ObservableCollection<SpringCurveType>();
        private ObservableCollection<SpringSurfaceType> _springSurfaceTypes = new ObservableCollection<SpringSurfaceType>();

        /// <summary>
        /// Two interface kind collections, each a subset of _interfaceTypes.
        /// </summary>
        private ObservableCollection<Interface2DType> _interface2DTypes = new ObservableCollection<Interface2DType>();
        private ObservableCollection<Interface3DType> _interface3DTypes = new ObservableCollection<Interface3DType>();

        ///<summary>
        ///생성자
        ///</summary>
        public ElementTypesCollection() : base(CollectionDataTypes.ElementType) { }

        ///<summary>
        ///BE유형 컬렉션
        ///</summary>
        public ObservableCollection<BEType> BETypes { get { return _beTypes; } }
        ///<summary>
        ///RE유형 컬렉션
        ///</summary>
        public ObservableCollection<REType> RETypes { get { return _reTypes; } }
        ///<summary>
        ///SpringBE유형 컬렉션
        ///</summary>
        public ObservableCollection<SpringType> SpringTypes { get { return _springTypes; } }
        ///<summary>
        ///Interface유형 컬렉션
        ///</summary>
        public ObservableCollection<InterfaceType> InterfaceTypes { get { return _interfaceTypes; } }

        ///<summary>
        ///Beam유형 컬렉션
        ///</summary>
        public ObservableCollection<BEBeamType> BEBeamTypes { get { return _beBeamTypes; } }
        ///<summary>
        ///Chimney유형 컬렉션
        ///</summary>
        public ObservableCollection<BEChimneyType> BEChimneyTypes { get { return _beChimneyTypes; } }
        ///<summary>
        ///Column유형 컬렉션
        ///</summary>
        public ObservableCollection<BEColumnType> BEColumnTypes { get { return _beColumnTypes; } }
        ///<summary>
        ///Covering유형 컬렉션
        ///</summary>
        public ObservableCollection<BECoveringType> BECoveringTypes { get { return _beCoveringTypes; } }
        ///<summary>
        ///CurtainWall유형 컬렉션
        ///</summary>
        public ObservableCollection<BECurtainWallType> BECurtainWallTypes { get { return _beCurtainWallTypes; } }
        ///<summary>
        ///Footing유형 컬렉션
        ///</summary>
        public ObservableCollection<BEFootingType> BEFootingTypes { get { return _beFootingTypes; } }
        ///<summary>
        ///Member유형 컬렉션
        ///</summary>
        public ObservableCollection<BEMemberType> BEMemberTypes { get { return _beMemberTypes; } }
        ///<summary>
        ///Pile유형 컬렉션
        ///</summary>
        public ObservableCollection<BEPileType> BEPileTypes { get { return _bePileTypes; } }
        ///<summary>
        ///Plate유형 컬렉션
        ///</summary>
        public ObservableCollection<BEPlateType> BEPlateTypes { get { return _bePlateTypes; } }
        ///<summary>
        ///Proxy유형 컬렉션
        ///</summary>
        public ObservableCollection<BEProxyType> BEProxyTypes { get { return _beProxyTypes; } }
        ///<summary>
        ///Railing유형 컬렉션
        ///</summary>
        public ObservableCollection<BERailingType> BERailingTypes { get { return _beRailingTypes; } }
        ///<summary>
        ///RampFlight유형 컬렉션
        ///</summary>
        public ObservableCollection<BERampFlightType> BERampFlightTypes { get { return _beRampFlightTypes; } }
        ///<summary>
        ///Slab유형 컬렉션
        ///</summary>
        public ObservableCollection<BESlabType> BESlabTypes { get { return _beSlabTypes; } }
        ///<summary>
        ///StairFlight유형 컬렉션
        ///</summary>
        public ObservableCollection<BEStairFlightType> BEStairFlightTypes { get { return _beStarFlightTypes; } }
        ///<summary>
        ///Wall유형 컬렉션
        ///</summary>
        public ObservableCollection<BEWallType> BEWallTypes { get { return _beWallTypes; } }
        

        ///<summary>
        ///Bar유형 컬렉션
        ///</summary>
        public ObservableCollection<REBarType> REBarTypes { get { return _reBarTypes; } }
        ///<summary>
        ///Tendon유형 컬렉션
        ///</summary>
        public ObservableCollection<RETendonType> RETendonTypes { get { return _reTendonTypes; } }
        ///<summary>
        ///Mesh유형 컬렉션
        ///</summary>
        public ObservableCollection<REMeshType> REMeshTypes { get { return _reMeshTypes; } }
        ///<summary>
        ///CircumferentialBar유형 컬렉션
        ///</summary>
        public ObservableCollection<RECircumferentialBarType> RECircumferentialBarTypes { get { return _reCircumferentialBarTypes; } }
        ///<summary>
        ///CircumferentialMembrane유형 컬렉션
        ///</summary>
        public ObservableCollection<RECircumferentialMembraneType> RECircumferentialMembraneTypes { get { return _reCircumferentialMembraneTypes; } }
        ///<summary>
        ///RadialMembrane유형 컬렉션
        ///</summary>
        public ObservableCollection<RERadialMembraneType> RERadialMembraneTypes { get { return _reRadialMembraneTypes; } }

        ///<summary>
        ///Spring점유형 컬렉션
        ///</summary>
        public ObservableCollection<SpringPointType> SpringPointTypes { get { return _springPointTypes; } }
        ///<summary>
        ///Spring선유형 컬렉션
        ///</summary>
        public ObservableCollection<SpringCurveType> SpringCurveTypes { get { return _springCurveTypes; } }
        ///<summary>
        ///Spring면유형 컬렉션
        ///</summary>
        public ObservableCollection<SpringSurfaceType> SpringSurfaceTypes { get { return _springSurfaceTypes; } }
        ///<summary>
        ///Interface2D유형 컬렉션
        ///</summary>
        public ObservableCollection<Interface2DType> Interface2DTypes { get { return _interface2DTypes; } }
        ///<summary>
        ///Interface3D유형 컬렉션
        ///</summary>
        public ObservableCollection<Interface3DType> Interface3DTypes { get { return _interface3DTypes; } }

        #region override
        /// <summary>
        /// Routes a newly added item into its category collection and, if its runtime type matches
        /// a listed kind, into that kind's collection too. Example: a BESlabType with Id 7 passes
        /// the BEType test, goes into _beTypes with Id 7, fails the Beam through RampFlight tests,
        /// matches BESlabType and goes into _beSlabTypes. It ends up in two sub-collections and in
        /// none of the RE, spring or interface ones.
        /// </summary>
        protected override void OnMainColectionItemAdded(object item)
        {
            // This is a hard cast, so an item that does not implement IProjectEntity throws
            // InvalidCastException here before any sub-collection is touched. A null item throws
            // NullReferenceException on the next line.
            IProjectEntity newItemEntity = (IProjectEntity)item;

            // The same Id is passed to every AddOrInsert call for this item, so the category and
            // kind collections receive identical arguments.
            int id = newItemEntity.Id;
            // The category tests are mutually exclusive through else-if, so an object that matched
            // more than one category type would only be routed to the first one tested: BE, then
            // RE, then spring, then interface. An item matching none of the four is left only in
            // the main collection.
            if (item is BEType)
            {
                // The category insert runs before and regardless of the kind test. A BEType
                // subclass not listed below still appears in BETypes, but in no kind collection.
                base.AddOrInsert(id, item, _beTypes);
                // Kind tests also stop at the first match, so their order matters if one listed
                // kind ever derives from another. The remove and replace handlers test in this
                // same order, which keeps an item's add, removal and replacement aimed at the same
                // kind collection.
                if (item is BEBeamType)
                {
                    base.AddOrInsert(id, item, _beBeamTypes);
                }
                else if (item is BEChimneyType)
                {
                    base.AddOrInsert(id, item, _beChimneyTypes);
                }
                else if (item is BEColumnType)
                {
                    base.AddOrInsert(id, item, _beColumnTypes);
                }
                else if (item is BECoveringType)
                {
                    base.AddOrInsert(id, item, _beCoveringTypes);
                }
                else if (item is BECurtainWallType)
                {
                    base.AddOrInsert(id, item, _beCurtainWallTypes);
                }
                else if (item is BEFootingType)
                {
                    base.AddOrInsert(id, item, _beFootingTypes);
                }
                else if (item is BEMemberType)
                {
                    base.AddOrInsert(id, item, _beMemberTypes);
                }
                else if (item is BEPileType)
                {
                    base.AddOrInsert(id, item, _bePileTypes);
                }
                else if (item is BEPlateType)
                {
                    base.AddOrInsert(id, item, _bePlateTypes);
                }
                else if (item is BEProxyType)
                {
                    base.AddOrInsert(id, item, _beProxyTypes);
                }
                else if (item is BERailingType)
                {
                    base.AddOrInsert(id, item, _beRailingTypes);
                }
                else if (item is BERampFlightType)
                {
                    base.AddOrInsert(id, item, _beRampFlightTypes);
                }
                else if (item is BESlabType)
                {
                    base.AddOrInsert(id, item, _beSlabTypes);
                }
                else if (item is BEStairFlightType)
                {
                    base.AddOrInsert(id, item, _beStarFlightTypes);
                }
                else if (item is BEWallType)
                {
                    base.AddOrInsert(id, item, _beWallTypes);
                }
            }
            else if (item is REType)
            {
                // RE branch: same two-level pattern as BE, with the category insert first and then
                // at most one of six kind collections.
                base.AddOrInsert(id, item, _reTypes);
                if (item is REBarType)
                {
                    base.AddOrInsert(id, item, _reBarTypes);
                }
                else if (item is RETendonType)
                {
                    base.AddOrInsert(id, item, _reTendonTypes);
                }
                else if (item is REMeshType)
                {
                    base.AddOrInsert(id, item, _reMeshTypes);
                }
                else if (item is RECircumferentialBarType)
                {
                    base.AddOrInsert(id, item, _reCircumferentialBarTypes);
                }
                else if (item is RECircumferentialMembraneType)
                {
                    base.AddOrInsert(id, item, _reCircumferentialMembraneTypes);
                }
                else if (item is RERadialMembraneType)
                {
                    base.AddOrInsert(id, item, _reRadialMembraneTypes);
                }
            }
            else if (item is SpringType)
            {
                // Spring branch: category insert, then point, curve or surface.
                base.AddOrInsert(id, item, _springTypes);
                if (item is SpringPointType)
                {
                    base.AddOrInsert(id, item, _springPointTypes);
                }
                else if (item is SpringCurveType)
                {
                    base.AddOrInsert(id, item, _springCurveTypes);
                }
                else if (item is SpringSurfaceType)
                {
                    base.AddOrInsert(id, item, _springSurfaceTypes);
                }
            }
            else if (item is InterfaceType)
            {
                // Interface branch: category insert, then the 2D or 3D collection.
                base.AddOrInsert(id, item, _interfaceTypes);
                if (item is Interface2DType)
                {
                    base.AddOrInsert(id, item, _interface2DTypes);
                }
                else if (item is Interface3DType)
                {
                    base.AddOrInsert(id, item, _interface3DTypes);
                }
            }
        }
        /// <summary>
        /// Undoes the routing of the add handler by testing the same types in the same order.
        /// ObservableCollection.Remove returns false and changes nothing when the item is absent,
        /// so removing an item that was never routed is harmless. Unlike the add handler, no
        /// IProjectEntity cast is made here.
        /// </summary>
        protected override void OnMainColectionItemRemoved(object item)
        {
            // The removal decision depends only on the removed object's runtime type, so it finds
            // the same category and kind collections the add handler chose for it.
            if (item is BEType)
            {
                // The `as` cast cannot yield null here because the enclosing `is` test already
                // succeeded; the same holds for each Remove call below.
                _beTypes.Remove(item as BEType);
                // Only the kind collection matching the first successful test is touched,
                // mirroring the single kind insert made on add.
                if (item is BEBeamType)
                {
                    _beBeamTypes.Remove(item as BEBeamType);
                }
                else if (item is BEChimneyType)
                {
                    _beChimneyTypes.Remove(item as BEChimneyType);
                }
                else if (item is BEColumnType)
                {
                    _beColumnTypes.Remove(item as BEColumnType);
                }
                else if (item is BECoveringType)
                {
                    _beCoveringTypes.Remove(item as BECoveringType);
                }
                else if (item is BECurtainWallType)
                {
                    _beCurtainWallTypes.Remove(item as BECurtainWallType);
                }
                else if (item is BEFootingType)
                {
                    _beFootingTypes.Remove(item as BEFootingType);
                }
                else if (item is BEMemberType)
                {
                    _beMemberTypes.Remove(item as BEMemberType);
                }
                else if (item is BEPileType)
                {
                    _bePileTypes.Remove(item as BEPileType);
                }
                else if (item is BEPlateType)
                {
                    _bePlateTypes.Remove(item as BEPlateType);
                }
                else if (item is BEProxyType)
                {
                    _beProxyTypes.Remove(item as BEProxyType);
                }
                else if (item is BERailingType)
                {
                    _beRailingTypes.Remove(item as BERailingType);
                }
                else if (item is BERampFlightType)
                {
                    _beRampFlightTypes.Remove(item as BERampFlightType);
                }
                else if (item is BESlabType)
                {
                    _beSlabTypes.Remove(item as BESlabType);
                }
                else if (item is BEStairFlightType)
                {
                    _beStarFlightTypes.Remove(item as BEStairFlightType);
                }
                else if (item is BEWallType)
                {
                    _beWallTypes.Remove(item as BEWallType);
                }
            }
            else if (item is REType)
            {
                _reTypes.Remove(item as REType);
                if (item is REBarType)
                {
                    _reBarTypes.Remove(item as REBarType);
                }
                else if (item is RETendonType)
                {
                    _reTendonTypes.Remove(item as RETendonType);
                }
                else if (item is REMeshType)
                {
                    _reMeshTypes.Remove(item as REMeshType);
                }
                else if (item is RECircumferentialBarType)
                {
                    _reCircumferentialBarTypes.Remove(item as RECircumferentialBarType);
                }
                else if (item is RECircumferentialMembraneType)
                {
                    _reCircumferentialMembraneTypes.Remove(item as RECircumferentialMembraneType);
                }
                else if (item is RERadialMembraneType)
                {
                    _reRadialMembraneTypes.Remove(item as RERadialMembraneType);
                }
            }
            else if (item is SpringType)
            {
                _springTypes.Remove(item as SpringType);
                if (item is SpringPointType)
                {
                    _springPointTypes.Remove(item as SpringPointType);
                }
                else if (item is SpringCurveType)
                {
                    _springCurveTypes.Remove(item as SpringCurveType);
                }
                else if (item is SpringSurfaceType)
                {
                    _springSurfaceTypes.Remove(item as SpringSurfaceType);
                }
            }
            else if (item is InterfaceType)
            {
                _interfaceTypes.Remove(item as InterfaceType);
                if (item is Interface2DType)
                {
                    _interface2DTypes.Remove(item as Interface2DType);
                }
                else if (item is Interface3DType)
                {
                    _interface3DTypes.Remove(item as Interface3DType);
                }
            }
        }

        /// <summary>
        /// Swaps oldItem for newItem in place inside the category and kind collections chosen by
        /// oldItem's type. Writing through the indexer keeps the item's position and makes
        /// ObservableCollection raise a Replace notification, rather than the separate Remove and
        /// Add a remove-then-insert sequence would raise. Example: an old SpringCurveType at index
        /// 2 of _springTypes and index 0 of _springCurveTypes gives j = 2 and i = 0, and newItem is
        /// written into both slots.
        /// </summary>
        protected override void OnMainColectionItemReplaced(object newItem, object oldItem)
        {
            // -1 is the "not found" value returned by IndexOf. j holds the position in the
            // category collection and i the position in the kind collection; each is reassigned
            // before it is read in every branch.
            int i = -1, j = -1;
            // Branch selection uses oldItem, not newItem, because that is the object actually
            // present in the sub-collections.
            if (oldItem is BEType)
            {
                // If oldItem is not in the category collection, IndexOf gives -1 and the guard
                // below skips the write, leaving the collection unchanged.
                j = _beTypes.IndexOf(oldItem as BEType);
                // The guard keeps the indexer from being called with -1, which would throw
                // ArgumentOutOfRangeException.
                if (j >= 0) { _beTypes[j] = newItem as BEType; }

                // The kind lookup follows the same find-then-write pattern as the category step,
                // each with its own index, since the item's position usually differs between the
                // two collections.
                if (oldItem is BEBeamType)
                {
                    i = _beBeamTypes.IndexOf(oldItem as BEBeamType);
                    if (i >= 0) { _beBeamTypes[i] = newItem as BEBeamType; }
                }
                else if (oldItem is BEChimneyType)
                {
                    i = _beChimneyTypes.IndexOf(oldItem as BEChimneyType);
                    if (i >= 0) { _beChimneyTypes[i] = newItem as BEChimneyType; }
                }
                else if (oldItem is BEColumnType)
                {
                    i = _beColumnTypes.IndexOf(oldItem as BEColumnType);
                    if (i >= 0) { _beColumnTypes[i] = newItem as BEColumnType; }
                }
                else if (oldItem is BECoveringType)
                {
                    i = _beCoveringTypes.IndexOf(oldItem as BECoveringType);
                    if (i >= 0) { _beCoveringTypes[i] = newItem as BECoveringType; }
                }
                else if (oldItem is BECurtainWallType)
                {
                    i = _beCurtainWallTypes.IndexOf(oldItem as BECurtainWallType);
                    if (i >= 0) { _beCurtainWallTypes[i] = newItem as BECurtainWallType; }
                }
                else if (oldItem is BEFootingType)
                {
                    i = _beFootingTypes.IndexOf(oldItem as BEFootingType);
                    if (i >= 0) { _beFootingTypes[i] = newItem as BEFootingType; }
                }
                else if (oldItem is BEMemberType)
                {
                    i = _beMemberTypes.IndexOf(oldItem as BEMemberType);
                    if (i >= 0) { _beMemberTypes[i] = newItem as BEMemberType; }
                }
                else if (oldItem is BEPileType)
                {
                    i = _bePileTypes.IndexOf(oldItem as BEPileType);
                    if (i >= 0) { _bePileTypes[i] = newItem as BEPileType; }
                }
                else if (oldItem is BEPlateType)
                {
                    i = _bePlateTypes.IndexOf(oldItem as BEPlateType);
                    if (i >= 0) { _bePlateTypes[i] = newItem as BEPlateType; }
                }
                else if (oldItem is BEProxyType)
                {
                    i = _beProxyTypes.IndexOf(oldItem as BEProxyType);
                    if (i >= 0) { _beProxyTypes[i] = newItem as BEProxyType; }
                }
                else if (oldItem is BERailingType)
                {
                    i = _beRailingTypes.IndexOf(oldItem as BERailingType);
                    if (i >= 0) { _beRailingTypes[i] = newItem as BERailingType; }
                }
                else if (oldItem is BERampFlightType)
                {
                    i = _beRampFlightTypes.IndexOf(oldItem as BERampFlightType);
                    if (i >= 0) { _beRampFlightTypes[i] = newItem as BERampFlightType; }
                }
                else if (oldItem is BESlabType)
                {
                    i = _beSlabTypes.IndexOf(oldItem as BESlabType);
                    if (i >= 0) { _beSlabTypes[i] = newItem as BESlabType; }
                }
                else if (oldItem is BEStairFlightType)
                {
                    i = _beStarFlightTypes.IndexOf(oldItem as BEStairFlightType);
                    if (i >= 0) { _beStarFlightTypes[i] = newItem as BEStairFlightType; }
                }
                else if (oldItem is BEWallType)
                {
                    i = _beWallTypes.IndexOf(oldItem as BEWallType);
                    if (i >= 0) { _beWallTypes[i] = newItem as BEWallType; }
                }
            }
            else if (oldItem is REType)
            {
                // RE branch: the category slot is replaced first, then at most one RE kind slot,
                // each guarded against -1.
                j = _reTypes.IndexOf(oldItem as REType);
                if (j >= 0) { _reTypes[j] = newItem as REType; }
                if (oldItem is REBarType)
                {
                    i = _reBarTypes.IndexOf(oldItem as REBarType);
                    if (i >= 0) { _reBarTypes[i] = newItem as REBarType; }
                }
                else if (oldItem is RETendonType)
                {
                    i = _reTendonTypes.IndexOf(oldItem as RETendonType);
                    if (i >= 0) { _reTendonTypes[i] = newItem as RETendonType; }
                }
                else if (oldItem is REMeshType)
                {
                    i = _reMeshTypes.IndexOf(oldItem as REMeshType);
                    if (i >= 0) { _reMeshTypes[i] = newItem as REMeshType; }
                }
                else if (oldItem is RECircumferentialBarType)
                {
                    i = _reCircumferentialBarTypes.IndexOf(oldItem as RECircumferentialBarType);
                    if (i >= 0) { _reCircumferentialBarTypes[i] = newItem as RECircumferentialBarType; }
                }
                else if (oldItem is RECircumferentialMembraneType)
                {
                    i = _reCircumferentialMembraneTypes.IndexOf(oldItem as RECircumferentialMembraneType);
                    if (i >= 0) { _reCircumferentialMembraneTypes[i] = newItem as RECircumferentialMembraneType; }
                }
                else if (oldItem is RERadialMembraneType)
                {
                    i = _reRadialMembraneTypes.IndexOf(oldItem as RERadialMembraneType);
                    if (i >= 0) { _reRadialMembraneTypes[i] = newItem as RERadialMembraneType; }
                }
            }
            else if (oldItem is SpringType)
            {
                // Spring branch: the same guarded in-place replacement, applied first to
                // _springTypes and then to the point, curve or surface collection.
                j = _springTypes.IndexOf(oldItem as SpringType);
                if (j >= 0) { _springTypes[j] = newItem as SpringType; }
                if (oldItem is SpringPointType)
                {
                    i = _springPointTypes.IndexOf(oldItem as SpringPointType);
                    if (i >= 0) { _springPointTypes[i] = newItem as SpringPointType; }
                }
                else if (oldItem is SpringCurveType)
                {
                    i = _springCurveTypes.IndexOf(oldItem as SpringCurveType);
                    if (i >= 0) { _springCurveTypes[i] = newItem as SpringCurveType; }
                }
                else if (oldItem is SpringSurfaceType)
                {
                    i = _springSurfaceTypes.IndexOf(oldItem as SpringSurfaceType);
                    if (i >= 0) { _springSurfaceTypes[i] = newItem as SpringSurfaceType; }
                }
            }
            else if (oldItem is InterfaceType)
            {
                // Interface branch: the same guarded in-place replacement, applied first to
                // _interfaceTypes and then to the 2D or 3D collection.
                j = _interfaceTypes.IndexOf(oldItem as InterfaceType);
                if (j >= 0) { _interfaceTypes[j] = newItem as InterfaceType; }
                if (oldItem is Interface2DType)
                {
                    i = _interface2DTypes.IndexOf(oldItem as Interface2DType);
                    if (i >= 0) { _interface2DTypes[i] = newItem as Interface2DType; }
                }
                else if (oldItem is Interface3DType)
                {
                    i = _interface3DTypes.IndexOf(oldItem as Interface3DType);
                    if (i >= 0) { _interface3DTypes[i] = newItem as Interface3DType; }
                }
            }
        }

        /// <summary>
        /// Empties all thirty sub-collections: four category collections and twenty-six kind
        /// collections. Every field declared above is cleared, so no item can survive a clear of
        /// the main collection in any grouped view. Each Clear raises its own Reset notification on
        /// that collection.
        /// </summary>
        protected override void OnMainCollectionCleared()
        {
            // BE category and its fifteen kind collections.
            _beTypes.Clear();
            _beBeamTypes.Clear();
            _beChimneyTypes.Clear();
            _beColumnTypes.Clear();
            _beCoveringTypes.Clear();
            _beCurtainWallTypes.Clear();
            _beFootingTypes.Clear();
            _beMemberTypes.Clear();
            _bePileTypes.Clear();
            _bePlateTypes.Clear();
            _beProxyTypes.Clear();
            _beRailingTypes.Clear();
            _beRampFlightTypes.Clear();
            _beSlabTypes.Clear();
            _beStarFlightTypes.Clear();
            _beWallTypes.Clear();

            // RE category and its six kind collections.
            _reTypes.Clear();
            _reBarTypes.Clear();
            _reTendonTypes.Clear();
            _reMeshTypes.Clear();
            _reCircumferentialBarTypes.Clear();
            _reCircumferentialMembraneTypes.Clear();
            _reRadialMembraneTypes.Clear();

            // Spring category and its three kind collections.
            _springTypes.Clear(); 
            _springPointTypes.Clear();
            _springCurveTypes.Clear();
            _springSurfaceTypes.Clear();

            // Interface category and its two kind collections.
            _interfaceTypes.Clear();
            _interface2DTypes.Clear();
            _interface3DTypes.Clear();
        }
        /// <summary>
        /// Rebuilds SerializableItemTypes from the current project settings, so the result depends
        /// on PreProject.Instance at the moment of the call. Calling it again after the project's
        /// space or analysis type changes produces a fresh list for the new settings.
        /// </summary>
        protected override void AddAllSerializableItemTypes()
        {
            // Clearing first means repeated calls replace the list instead of appending the same
            // types again.
            this.SerializableItemTypes.Clear();
            // BE types available for the project's space type, converted through
            // EntityDataTypesMap before being added.
            this.AddSerializableItemTypes(
                EntityDataTypesMap.Convert(
                    BETypeConstants.GetAvailableBETypes(PreProject.Instance.SpaceType)));
            // RE availability is the only group here that also depends on the project's analysis
            // type, not just its space type.
            this.AddSerializableItemTypes(
                EntityDataTypesMap.Convert(
                    RETypeConstants.GetAvailableREType(PreProject.Instance.AnalysisType, PreProject.Instance.SpaceType)));
            // Interface types are added third, after RE and before spring, an order that differs
            // from the one the add and remove handlers test in.
            this.AddSerializableItemTypes(
                EntityDataTypesMap.Convert(
                    InterfaceTypeConstants.GetAvailableInterfaceTypes(PreProject.Instance.SpaceType)));
            // Spring types available for the space type are added last; this completes the four
            // groups the add handler routes.
            this.AddSerializableItemTypes(
                EntityDataTypesMap.Convert(
                    SpringTypeConstants.GetAvailableSpringTypes(PreProject.Instance.SpaceType)));
        }
        #endregion
    }
}
