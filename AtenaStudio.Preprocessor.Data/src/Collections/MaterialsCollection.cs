/*
 * Keeps every material in the main list inherited from the base collection and mirrors each one
 * into one of nine typed observable sub-lists, one per material kind, which callers read through
 * the read-only properties. The overridden add, remove, replace and clear hooks keep the sub-lists
 * in step with the main list, choosing the sub-list by testing the item's runtime type. An item of
 * a kind outside the nine makes the add, remove and replace hooks throw NotImplementedException.
 * The item types offered for serialization depend on the current project's analysis type when they
 * are built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections.ObjectModel;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Collections
{
    [SerializeName("Materials")]
    [ClassDisplayString("Materials", ResourceType = typeof(Localization.Collections))]
    public sealed class MaterialsCollection : PreprocessorCollectionWithSubCollections<Materials.Material>
    {
        /// <summary>
        /// Sub-lists start empty and are filled only through the hooks below; the shown code never
        /// reassigns these fields, so the instances handed out by the properties stay the same for
        /// the collection's lifetime.
        /// </summary>
        private ObservableCollection<ConcreteMaterial> _concretes = new ObservableCollection<ConcreteMaterial>();
        private ObservableCollection<ElasticMaterial> _elastics = new ObservableCollection<ElasticMaterial>();
        private ObservableCollection<InterfaceMaterial> _interfaces = new ObservableCollection<InterfaceMaterial>();
        private ObservableCollection<ReinforcementMaterial> _reinforcements = new ObservableCollection<ReinforcementMaterial>();
        private ObservableCollection<SoilRockMaterial> _soilRocks = new ObservableCollection<SoilRockMaterial>();
        private ObservableCollection<SpringMaterial> _springs = new ObservableCollection<SpringMaterial>();
        private ObservableCollection<SteelMaterial> _steels = new ObservableCollection<SteelMaterial>();
        private ObservableCollection<CreepMaterial> _creeps = new ObservableCollection<CreepMaterial>();
        private ObservableCollection<TransportMaterial> _transports = new ObservableCollection<TransportMaterial>();
             /// <summary>
             /// Passes the material collection data type to the base collection; the sub-list
             /// fields are already initialized before the base constructor runs.
             /// </summary>
             public MaterialsCollection()
            : base(CollectionDataTypes.Material)
        {
        }

        /// <summary>
        /// Returns the live sub-list, not a copy, so bindings to it receive the
        /// ObservableCollection change notifications raised as the hooks edit it.
        /// </summary>
        public ObservableCollection<ConcreteMaterial> Concretes
        {
            get { return _concretes; }
        }

        public ObservableCollection<ElasticMaterial> Elastics
        {
            get { return _elastics; }
        }

        public ObservableCollection<InterfaceMaterial> Interfaces
        {
            get { return _interfaces; }
        }

        public ObservableCollection<ReinforcementMaterial> Reinforcements
        {
            get { return _reinforcements; }
        }

        public ObservableCollection<SoilRockMaterial> SoilRocks
        {
            get { return _soilRocks; }
        }

        public ObservableCollection<SpringMaterial> Springs
        {
            get { return _springs; }
        }

        public ObservableCollection<SteelMaterial> Steels
        {
            get { return _steels; }
        }

        public ObservableCollection<CreepMaterial> Creeps
        {
            get { return _creeps; }
        }

        public ObservableCollection<TransportMaterial> Transports
        {
            get { return _transports; }
        }

        /// <summary>
        /// The Id is read through IProjectEntity before any type test, so an item that does not
        /// implement that interface fails with an InvalidCastException even if it is a known
        /// material kind. The chain stops at the first matching test, so the test order decides the
        /// sub-list for any type that would match more than one test.
        /// </summary>
        protected override void OnMainColectionItemAdded(object item)
        {
            int id = ((Preprocessor.Interfaces.IProjectEntity)item).Id;

            if (item is ConcreteMaterial)
            {
                this.AddOrInsert<ConcreteMaterial>(id, item, _concretes);
            }
            else if (item is ElasticMaterial)
            {
                this.AddOrInsert<ElasticMaterial>(id, item, _elastics);
            }
            else if (item is InterfaceMaterial)
            {
                this.AddOrInsert<InterfaceMaterial>(id, item, _interfaces);
            }
            else if (item is ReinforcementMaterial)
            {
                this.AddOrInsert<ReinforcementMaterial>(id, item, _reinforcements);
            }
            else if (item is SoilRockMaterial)
            {
                this.AddOrInsert<SoilRockMaterial>(id, item, _soilRocks);
            }
            else if (item is SpringMaterial)
            {
                this.AddOrInsert<SpringMaterial>(id, item, _springs);
            }
            else if (item is SteelMaterial)
            {
                this.AddOrInsert<SteelMaterial>(id, item, _steels);
            }
            else if (item is CreepMaterial)
            {
                this.AddOrInsert<CreepMaterial>(id, item, _creeps);
            }
            else if (item is TransportMaterial)
            {
                this.AddOrInsert<TransportMaterial>(id, item, _transports);
            }
            else
            {
                // Reached for any material kind without a sub-list here; a new kind needs a field,
                // a property and a branch in each of the add, remove and replace hooks, plus a
                // line in the clear hook.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// ObservableCollection.Remove returns false and leaves the list as it is when the item is
        /// not there, so removing an item missing from its sub-list is silent; only an unknown kind
        /// throws.
        /// </summary>
        protected override void OnMainColectionItemRemoved(object item)
        {
            if (item is ConcreteMaterial)
            {
                _concretes.Remove(item as ConcreteMaterial);
            }
            else if (item is ElasticMaterial)
            {
                _elastics.Remove(item as ElasticMaterial);
            }
            else if (item is InterfaceMaterial)
            {
                _interfaces.Remove(item as InterfaceMaterial);
            }
            else if (item is SoilRockMaterial)
            {
                _soilRocks.Remove(item as SoilRockMaterial);
            }
            else if (item is SpringMaterial)
            {
                _springs.Remove(item as SpringMaterial);
            }
            else if (item is SteelMaterial)
            {
                _steels.Remove(item as SteelMaterial);
            }
            else if (item is ReinforcementMaterial)
            {
                _reinforcements.Remove(item as ReinforcementMaterial);
            }
            else if (item is CreepMaterial)
            {
                _creeps.Remove(item as CreepMaterial);
            }
            else if (item is TransportMaterial)
            {
                _transports.Remove(item as TransportMaterial);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        protected override void OnMainColectionItemReplaced(object newItem, object oldItem)
        {
            // Picks the sub-list by the old item's type and writes the new item into the old one's
            // slot, keeping its position; an index of -1 means the old item was not in that
            // sub-list, and then nothing changes. Example: an old steel material at index 2 of
            // _steels puts the new item at index 2.
            int index = -1;

            if (oldItem is ConcreteMaterial)
            {
                index = _concretes.IndexOf(oldItem as ConcreteMaterial);
                if (index >= 0)
                {
                    _concretes[index] = newItem as ConcreteMaterial;
                }
            }
            else if (oldItem is ElasticMaterial)
            {
                index = _elastics.IndexOf(oldItem as ElasticMaterial);
                if (index >= 0)
                {
                    _elastics[index] = newItem as ElasticMaterial;
                }
            }
            else if (oldItem is InterfaceMaterial)
            {
                index = _interfaces.IndexOf(oldItem as InterfaceMaterial);
                if (index >= 0)
                {
                    _interfaces[index] = newItem as InterfaceMaterial;
                }
            }
            else if (oldItem is ReinforcementMaterial)
            {
                index = _reinforcements.IndexOf(oldItem as ReinforcementMaterial);
                if (index >= 0)
                {
                    _reinforcements[index] = newItem as ReinforcementMaterial;
                }
            }
            else if (oldItem is SoilRockMaterial)
            {
                index = _soilRocks.IndexOf(oldItem as SoilRockMaterial);
                if (index >= 0)
                {
                    _soilRocks[index] = newItem as SoilRockMaterial;
                }
            }
            else if (oldItem is SpringMaterial)
            {
                index = _springs.IndexOf(oldItem as SpringMaterial);
                if (index >= 0)
                {
                    _springs[index] = newItem as SpringMaterial;
                }
            }
            else if (oldItem is SteelMaterial)
            {
                index = _steels.IndexOf(oldItem as SteelMaterial);
                if (index >= 0)
                {
                    _steels[index] = newItem as SteelMaterial;
                }
            }
            else if (oldItem is TransportMaterial)
            {
                index = _transports.IndexOf(oldItem as TransportMaterial);
                if (index >= 0)
                {
                    _transports[index] = newItem as TransportMaterial;
                }
            }
            else if (oldItem is CreepMaterial)
            {
                index = _creeps.IndexOf(oldItem as CreepMaterial);
                if (index >= 0)
                {
                    _creeps[index] = newItem as CreepMaterial;
                }
            }
            else
            {
                // Thrown when the old item is of a kind with no sub-list; the new item's type is
                // not consulted in choosing the branch.
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Empties all nine sub-lists in one step.
        /// </summary>
        protected override void OnMainCollectionCleared()
        {
            _concretes.Clear();
            _elastics.Clear();
            _interfaces.Clear();
            _reinforcements.Clear();
            _soilRocks.Clear();
            _springs.Clear();
            _steels.Clear();
            _creeps.Clear();
            _transports.Clear();
        }

        /// <summary>
        /// Clears first and then adds the material types available for the current
        /// PreProject.Instance.AnalysisType, so the registered types reflect only the analysis type
        /// in force at this call.
        /// </summary>
        protected override void AddAllSerializableItemTypes()
        {
            this.SerializableItemTypes.Clear();
            this.AddSerializableItemTypes(EntityDataTypesMap.Convert(MaterialConstants.GetAvailableMaterialTypes(PreProject.Instance.AnalysisType)));
        }
    }
}
