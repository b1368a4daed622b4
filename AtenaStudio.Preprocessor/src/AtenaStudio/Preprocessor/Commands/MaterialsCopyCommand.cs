/*
 * Duplicates materials as one undoable command and keeps a script line for each copy. An
 * interactive call passes a list of entities. Each material in it is cloned without links, given a
 * generated name and added under the command's stamp, and all of their script lines go into one
 * history batch. A script call passes a (source name, new name) pair that TryParseScript builds
 * from the script arguments, and ToScript turns the same pair back into a script line, so a
 * recorded copy replays with the same names. Undo and Redo hand the stamp to the materials
 * collection.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Command to Copy Materials
    /// </summary>
    public sealed class MaterialsCopyCommand : UndoableCommand, IScriptable
    {
        #region Singleton
        /// <summary>
        /// Created once by the static constructor and handed to SendUndoAdded after an interactive
        /// copy.
        /// </summary>
        private static readonly MaterialsCopyCommand _instance;

        static MaterialsCopyCommand()
        {
            _instance = new MaterialsCopyCommand();
        }

        public static MaterialsCopyCommand Instance
        {
            get { return _instance; }
        }
        #endregion


        #region CTOR
        private MaterialsCopyCommand()
            : base("Material(s) copied")
        {
        }
        #endregion

        protected override void DoExecute(object parameter)
        {

            // Two parameter shapes are accepted, a list of entities or a name pair; any other type
            // throws NotImplementedException.
            if (parameter is List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach (IProjectEntity entity in (parameter as List<IProjectEntity>))
                {
                    Material mat = DataCenter.Instance.Materials[entity.Id];
                    // The existing names are read again on each pass, so clones added earlier in
                    // the same batch are among them.
                    string newSuitableName = NamesHelper.GetSuitableName(mat.Type.ToString(), DataCenter.Instance.Materials.Select(m => m.Name));
                    Material cloneObj = mat.CreateClone(CloneTypes.WithoutLinks);
                    cloneObj.Name = newSuitableName;
                    // The line records the clone's final name, so replaying it reuses that name
                    // instead of generating a new one.
                    string msgScript = ToScript(new Tuple<string, string>(mat.Name, cloneObj.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(msgScript);
                    // The true flag and this command's Stamp record the add for undo, and Undo and
                    // Redo later pass that stamp back to the collection.
                    DataCenter.Instance.Materials.Add(cloneObj, true, Stamp);
                }
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Registers one undo step for the whole list, after the history batch is closed.
                SendUndoAdded(_instance);
                return;
            }
            else if (parameter is Tuple<string, string>)
            {
                // This code is run when scripting
                Tuple<string, string> args = parameter as Tuple<string, string>;
                string materialName = args.Item1;
                string newMaterialName = args.Item2;
                // The source is found by exact name match.
                Material mat = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == materialName);
                Material cloneObj = mat.CreateClone(CloneTypes.WithoutLinks);
                cloneObj.Name = newMaterialName;
                string msgScript = ToScript(new Tuple<string, string>(mat.Name, cloneObj.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(msgScript);
                // An undo hook is recorded only when a script execute command supplied a stamp, so
                // the clone joins that script's undo step.
                DataCenter.Instance.Materials.Add(cloneObj, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
                return;
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            DataCenter.Instance.Materials.UndoCommand(stamp);
        }

        public override void Redo(CommandStamp stamp)
        {
            DataCenter.Instance.Materials.RedoCommand(stamp);
        }


        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> args = (parameter as Tuple<string, string>);
                // Each value is paired with its label, name then newName, and TryParseScript reads
                // them back by position in the same order.
                string parameterString = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { args.Item1, args.Item2},
                    new[] { "name", "newName" });
                return ScriptManager.CreateScript(this.GetType().Name, parameterString);
            }
            else
            {
                throw new NotImplementedException();
            }

        }

        /// <summary>
        /// Exactly two arguments are accepted, the source name and the new name; any other count
        /// returns false with result null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 2)
            {

                string newMaterialName;

                string materialName = args[0].ToString();
                Material material;

                // Try to find the specified material
                var foundMaterial = FindHelper.TryFindEntity(materialName, DataCenter.Instance.Materials, out material);
                if (!foundMaterial)
                {
                    return false;
                }

                // If the new material name was specified
                if (args[1] != null)
                {
                    newMaterialName = args[1].ToString();

                    // Check if there is a material with the same name
                    var foundMaterialWithSameName = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == newMaterialName);
                    // A clash is reported with the existing material's Id and parsing stops, so a
                    // script cannot add a second material with a taken name.
                    if (foundMaterialWithSameName != null)
                    {
                        RegularMessages.ErrorNameAlreadyExists(newMaterialName, foundMaterialWithSameName.Id);
                        return false;
                    }
                }
                // Generate a new material name if it was not specified
                else
                {
                    // The name is based on the material's runtime class name, whereas the
                    // interactive branch of DoExecute bases it on mat.Type.
                    newMaterialName = NamesHelper.GetSuitableName(material.GetType().Name, DataCenter.Instance.Materials.Select(m => m.Name));
                }

                // The source name is kept as given, and DoExecute looks it up again by exact name.
                result = new Tuple<string, string>(materialName, newMaterialName);
                return true;
            }


            return false;
        }
    }
}
