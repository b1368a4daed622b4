namespace AtenaStudio.Preprocessor.Data.Collections
{
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.GlobalParameters;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using AtenaStudio.Preprocessor.Data.Common;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Commands;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Interfaces;
    
    using AtenaStudio.Localization;

    /// <summary>
    /// Preprocessor Global parameters custom collection.
    /// </summary>
    [SerializeName("GlobalParameters")]
    [ClassDisplayString("GlobalParameters", ResourceType = typeof(Collections))]
    public sealed class GlobalParametersCollection : PreprocessorCollection<GlobalParameter>, IGlobalParametricCollection
    {
        /// <summary>
        /// Dictionary with all active parameters as string key.
        /// </summary>
        private Dictionary<string, GlobalParameter> _parameters = new Dictionary<string, GlobalParameter>();

        /// <summary>
        /// The name index starts empty and is filled only by the Add overloads that succeed, so
        /// items that reach the base collection by other paths are not in it.
        /// </summary>
        public GlobalParametersCollection() : base(CollectionDataTypes.GlobalParameter)
        {
        }

        /// <summary>
        /// Get all items with string as Key.
        /// </summary>
        public IReadOnlyDictionary<string, GlobalParameter> Parameters => _parameters;

        /// <summary>
        /// Checks if a parameter with a given name already exists.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ExistsParameterName(string name)
        {
            return _parameters.ContainsKey(name);
        }

        /// <summary>
        /// Sets all global parameters as not visited during expression evaluation.
        /// </summary>
        internal void SetAllAsNotVisited()
        {
            foreach (var item in this)
            {
                item.WasVisited = false;
            }
        }

        /// <summary>
        /// Adds a global parameter.
        /// </summary>
        /// <param name="instance">Global parameter instance.</param>
        /// <param name="enableUndo">Enables undo operation.</param>
        /// <returns>Id of the new parameter.</returns>
        public override int Add(GlobalParameter instance, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            int id = 0;

            // Names must be unique; a duplicate is reported and rejected before the base
            // collection is touched, so neither the list nor the index changes.
            if (_parameters.ContainsKey(instance.Name))
            {
                MessageCenter.Instance.ErrorMessage(string.Format("Parameter \"{0}\" already exists and has value {1}{2}.", 
                    instance.Name, instance.ExpressionObject, instance.Unit != null ? " " + instance.Unit : ""));
                // Returns 0 on a duplicate name, which callers read as a failed add.
                return id;
            }

            id = base.Add(instance, enableUndo, commandStamp);
            if (id > 0)
            {
                // The index is updated only when the base add reports a positive id, so a failed
                // add leaves no stale name behind.
                _parameters[instance.Name] = instance;
            }
            
            return id;
        }

        /// <summary>
        /// Adds a global parameter with a specific Id.
        /// </summary>
        /// <param name="id">Parameter Id.</param>
        /// <param name="instance">Global parameter instance.</param>
        /// <param name="enableUndo">Enables undo operation.</param>
        /// <returns>Id of the new parameter.</returns>
        public override int Add(int id, GlobalParameter instance, bool enableUndo = false, CommandStamp commandStamp = null)
        {
            // Same duplicate check as the other overload.
            if (_parameters.ContainsKey(instance.Name))
            {
                MessageCenter.Instance.ErrorMessage(string.Format("Parameter \"{0}\" already exists and has value {1}{2}.", 
                    instance.Name, instance.ExpressionObject, instance.Unit != null ? " " + instance.Unit : ""));
                // Unlike the other overload, a duplicate returns the requested id rather than 0,
                // so callers cannot tell rejection from success by the result alone.
                return id;
            }

            id = base.Add(id, instance, enableUndo, commandStamp);
            if (id > 0)
            {
                _parameters[instance.Name] = instance;
            }

            return id;
        }

        /// <summary>
        /// Removes a global parameter.
        /// </summary>
        /// <param name="id">Global parameter Id.</param>
        /// <param name="enableUndo">Enables undo operation.</param>
        /// <returns>True if the item is successfully removed; otherwise, false.</returns>
        public override bool Remove(int id, bool enableUndo = true, CommandStamp commandStamp = null)
        {
            // The item is read before removal because its name is needed to drop it from the index
            // afterwards.
            var item = this[id];
            var res = base.Remove(id, enableUndo, commandStamp);
            if (res)
            {
                _parameters.Remove(item.Name);
            }
            return res;
        }

        /// <summary>
        /// Removes all items from the global parameters collection.
        /// </summary>
        public override void Clear()
        {
            // Both the name index and the base items are emptied so the two stay in step.
            _parameters.Clear();
            base.Clear();
        }

        /// <summary>
        /// Updates a global parameter in the collection and if it has name changed as well.
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        public override bool Update(GlobalParameter instance)
        {
            // The stored item is read before the base update so its old name can be removed; this
            // is what makes a rename work.
            var item = this[instance.Id];
            var res = base.Update(instance);
            if (res)
            {
                // Removing the old name first and then setting the new one also handles an
                // unchanged name, which is simply re-added.
                _parameters.Remove(item.Name);
                _parameters[instance.Name] = instance;
            }
            return res;
        }

        /// <summary>
        /// Adds all the supported serializable items types (instances, basic types has no constructor).
        /// </summary>
        protected override void AddAllSerializableItemTypes()
        {
            SerializableItemTypes.Clear();
            AddSerializableItemType(EntityDataTypesMap.Convert(EntityDataTypes.GlobalParameter));
        }

        /// <summary>
        /// Updates all parameters with expression results.
        /// </summary>
        public void UpdateExpressionResults()
        {
            foreach (var item in this)
            {
                item.UpdateExpressionResults();
            }
        }
    }
}
