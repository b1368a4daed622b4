/*
 * Renumbers the IDs in each project collection to 1, 2, 3 and so on, then rebuilds links and
 * records an argument-less script. DoExecute with null asks for confirmation first. A Boolean,
 * which TryParseScript always returns, runs the same work silently through processScript. Each
 * collection is handled by setCollectionIds, which takes a snapshot, assigns new IDs through
 * setContinousIds and adds the entities back under their new keys. The undo/redo history is
 * cleared before any change, and the command derives from BaseCommand, not from UndoableCommand.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class ProjectEntityIdsRenumberCommand : BaseCommand, IScriptable
    {
        private static readonly ProjectEntityIdsRenumberCommand _instance;

        static ProjectEntityIdsRenumberCommand()
        {
            _instance = new ProjectEntityIdsRenumberCommand();
        }

        public static ProjectEntityIdsRenumberCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        private ProjectEntityIdsRenumberCommand()
        {
        }

        protected override void DoExecute(object parameter)
        {
            // Null runs the path with the confirmation dialog; a Boolean is treated as a script
            // replay, and its value is not used.
            if (parameter == null) // default
                alignProjectEntityIDs(false);
            else if (parameter is Boolean) // script
                this.processScript((Boolean)parameter);
            else
                throw new NotImplementedException();
        }       

        public String ToScript(Object parameter)
        {
            if (parameter == null)
            {
                // The script carries no arguments.
                String parameters = null;
                String script = ScriptManager.CreateScript(GetType().Name, parameters);
                
                return script;
            }
            
            throw new NotImplementedException();
        }

        public Boolean TryParseScript(Object[] args, out Object result)
        {           
            // Arguments are ignored and parsing never fails; the result true sends a replay to the
            // silent path in DoExecute.
            result = true;
            return true;
        }

        private void setContinousIds<T>(PreprocessorCollection<T> entities) where T : IProjectEntity, ISerializableObject,
            ICreateClone<T>
        {
            // Numbering restarts at 1 for each collection. Compound curves are numbered before
            // simple ones: two compound and three simple curves get 1 and 2, then 3, 4 and 5.
            int startId = 1;
            if (typeof(T).IsAssignableFrom(typeof(GmCurve)))
            {
                setContinousIds(ref startId, entities.OfType<GmCompoundCurve>().OfType<T>());
                setContinousIds(ref startId, entities.OfType<GmSimpleCurve>().OfType<T>());
            }
            else if (typeof(T).IsAssignableFrom(typeof(GmPoint)))
            {
                // Points on at least one compound curve come first, then the rest. A point with no
                // parent curves fails Any and passes All on an empty set, so it lands in the
                // second group.
                setContinousIds(ref startId, entities.OfType<GmPoint>().Where(p => p.ParentCurves.Any(c => c is GmCompoundCurve)).OfType<T>());
                setContinousIds(ref startId, entities.OfType<GmPoint>().Where(p => p.ParentCurves.All(c => !(c is GmCompoundCurve))).OfType<T>());
            }
            else
                setContinousIds(ref startId, entities);
        }

        private void setContinousIds<T>(ref Int32 newId, IEnumerable<T> entities) where T : IProjectEntity, ISerializableObject, ICreateClone<T>
        {
            foreach (T entity in entities)
            {
                // Each ID is written with IdLock set to EntityIdLock and reset to None right
                // after; IDs rise by one per entity in enumeration order.
                entity.IdLock = AccessLocks.EntityIdLock;
                entity.SetId(newId);
                entity.IdLock = AccessLocks.None;
                newId++;
            }
        }

        private void setCollectionIds<T>(PreprocessorCollection<T> collection) where T : IProjectEntity, ISerializableObject,
            ICreateClone<T>
        {
            // Create new continous indices
            T[] entities = collection.ToArray();
            // The array is taken before renumbering while the collection is still keyed by old
            // IDs; after Clear, the entities are added back from it under their new Id, and
            // UpdateNextId runs only once all of them are back.
            setContinousIds(collection);

            // Rewrite new indices into collection
            collection.Clear();
            foreach (T entity in entities)
                collection.Add(entity.Id, entity, false);

            collection.UpdateNextId();
        }

        private void alignProjectEntityIDs(Boolean silentMode = false)
        {
            // Confirmation dialog
            if (!silentMode &&
                MessageBoxStd.ShowBox(MessageType.Question, "Align entity IDs ",
                "All data entity IDs will be rewritten to increase continously starting by ID = 1." + '\n' +
                "Undo/redo history will be lost.\n\n" +
                " Do you want to confirm this operation?",
                System.Windows.MessageBoxButton.OKCancel
                ) != System.Windows.MessageBoxResult.OK)
                    return;

            // Clear undo/redo history
            UndoRedo.Instance.ClearAll();

            // Remap geometric model
            ActiveState.Deserializing = true;
            // Deserializing stays set across every collection and is reset only after the last
            // one.
            setCollectionIds(DataCenter.Instance.GlobalParameters);
            setCollectionIds(DataCenter.Instance.GmPoints);
            setCollectionIds(DataCenter.Instance.GmCurves);
            setCollectionIds(DataCenter.Instance.GmSurfaces);
            setCollectionIds(DataCenter.Instance.GmSolids);
            setCollectionIds(DataCenter.Instance.GmInterfaces2d);
            setCollectionIds(DataCenter.Instance.GmInterfaces3d);
            setCollectionIds(DataCenter.Instance.Materials);
            setCollectionIds(DataCenter.Instance.ElementTypes);
            setCollectionIds(DataCenter.Instance.FEMeshSizeParams);
            setCollectionIds(DataCenter.Instance.FEMeshTypeParams);
            setCollectionIds(DataCenter.Instance.FEMeshExtrusionParams);
            setCollectionIds(DataCenter.Instance.FEMeshAdvancedParams);
            setCollectionIds(DataCenter.Instance.AmLoadCases);
            setCollectionIds(DataCenter.Instance.AmConditions);
            setCollectionIds(DataCenter.Instance.AmMonitors);
            setCollectionIds(DataCenter.Instance.AmSelections);
            setCollectionIds(DataCenter.Instance.AmTasks);
            setCollectionIds(DataCenter.Instance.AmParameters);
            setCollectionIds(DataCenter.Instance.AmFunctions);
            ActiveState.Deserializing = false;

            // Update parameters on layers
            foreach (Layer layer in DataCenter.Instance.Layers)
                layer.LoadGeometryCollectionsFromDatabase(true);

            // Reassign all bindings
            DataCenter.Instance.UpdateAllLinkIds();

            // Relink all bindings
            DataCenter.Instance.LinkAll();

            // Add a command to command history
            String script = this.ToScript(null);
            // The script is recorded only after layers reload their geometry and all links are
            // reassigned and relinked; a silent replay records it again in the same way.
            ScriptManager.Instance.ScriptHistory.AddScript(script, true);
        }

        protected override void processScript<T>(T parameter)
        {
            // Script replays skip the confirmation dialog and go straight to the renumbering.
            alignProjectEntityIDs(true);
        }
    }
}
