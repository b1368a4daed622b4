/*
 * Applies a generator to the material held as the templated object and records the step so it can
 * be undone and replayed. The regenerated object keeps the stored material's Id, name, color and
 * element-type links. Before the generator runs, a stored material (positive Id) is saved under a
 * command stamp, so Undo and Redo can work on it together with the linked element types. After a
 * successful run, the new templated object takes over the old Id, the element types are pointed at
 * it, and storage is updated. Scripts carry name, prototype and generator, and parsing adds a true
 * flag that marks the run as script-driven.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialGeneratorSetCommand : UndoableCommand, IScriptable
    {
        #region Static Fields and Constants - - - - - - - - - - - - - - -    

        private static readonly MaterialGeneratorSetCommand _instance;

        #endregion Static Fields and Constants - - - - - - - - - - - - - -

        #region Constructors and Destructors - - - - - - - - - - - - - - -

        private MaterialGeneratorSetCommand()
            : base(string.Empty)
        { }

        static MaterialGeneratorSetCommand()
        {
            _instance = new MaterialGeneratorSetCommand();
        }

        #endregion Constructors and Destructors - - - - - - - - - - - - - - -    

        #region Properties and Indexers - - - - - - - - - - - - - - - -

        public static MaterialGeneratorSetCommand Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion Properties and Indexers - - - - - - - - - - - - - - -

        #region Methods - - - - - - - - - - - - - - - - - - - - - - - - -

        protected override void DoExecute(object parameter)
        {
            // TryParseScript produces a four-item tuple whose true flag marks a script run. The
            // flag is dropped here so that the rest of the method and ToScript see the same
            // three-item shape as a direct call.
            bool isScript = false;
            if (parameter is Tuple<string, string, string, bool>)
            {
                isScript = true;
                Tuple<string, string, string, bool> pr = parameter as Tuple<string, string, string, bool>;
                parameter = new Tuple<string, string, string>(pr.Item1, pr.Item2, pr.Item3);
            }
            if (parameter is Tuple<string, string, string>)
            {
                Material mat = ActiveState.TemplatedObject as Material;
                // Only a material already in storage (Id above zero) is saved, and this happens
                // before the generator replaces the templated object. A script run uses the stamp
                // of the running script command when one is set, and otherwise uses this command's
                // own Stamp.
                if (mat != null && mat.Id > 0)
                {
                    if (isScript && ActiveState.StampOfScriptExecuteCommand != null)
                        DataCenter.Instance.Materials.Save(mat, ActiveState.StampOfScriptExecuteCommand);
                    else
                        DataCenter.Instance.Materials.Save(mat, Stamp);
                }
                TemplateGeneratorSetCommand<Material>.Instance.Execute(parameter);

                if (TemplateGeneratorSetCommand<Material>.Instance.ExecuteSuccess == true)
                {
                    var pr = parameter as Tuple<string, string, string>;

                    // With no templated material, the name in the first item is looked up instead;
                    // if nothing is found, the step ends without updating storage or recording a
                    // script.
                    if (mat == null)
                        if (!FindHelper.TryFindEntity(pr.Item1, DataCenter.Instance.Materials, out mat, isScript ? MessageDisplayType.MLCenter : MessageDisplayType.MLCenter))
                            return;
                    Material curMat = ActiveState.TemplatedObject as Material;
                    // The generator's result takes the name and color of mat, which still refers
                    // to the object read before the run.
                    curMat.Name = mat.Name;
                    curMat.Color = mat.Color;
                    if (mat.Id > 0)
                    {
                        // ToArray takes a snapshot, so the loop is unaffected if SetMaterial
                        // changes mat.ElementTypes; each element type is moved to the new object
                        // under this command's Stamp.
                        foreach (ElementType et in mat.ElementTypes.ToArray())
                            et.SetMaterial(curMat, Stamp);

                        // The Id is set while IdLock is EntityIdLock, and the lock goes back to
                        // None before Update is given the new object carrying the old Id.
                        curMat.IdLock = AccessLocks.EntityIdLock;
                        curMat.SetId(mat.Id);
                        curMat.IdLock = AccessLocks.None;
                        DataCenter.Instance.Materials.Update(curMat);
                    }
                    ActiveState.TemplatedObject = curMat;

                    // The script is built from the three-item tuple. For name A, prototype B and
                    // generator C, it lists them under name, prototype and generator, and parsing
                    // that script yields ("A", "B", "C", true).
                    var script = ToScript(parameter);
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                }
            }
            else
                throw new NotImplementedException();
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string, string>)
            {
                var pr = parameter as Tuple<string, string, string>;
                string args = ConvertHelper.ToStringSeparatedByComma(new object[] { pr.Item1, pr.Item2, pr.Item3 },
                    new string[] { "name", "prototype", "generator" });
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            // Any count other than three yields null and false.
            if (args.Length == 3)
            {
                string name = args[0].ToString();
                string prototype = args[1].ToString();
                string generator = args[2].ToString();
                result = new Tuple<string, string, string, bool>(name, prototype, generator, true);
                return true;
            }
            result = null;
            return false;
        } 

        /// <summary>
        /// Both the material and element-type stores are passed, because a run changes the material
        /// and also the element types' links to it.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.ElementTypes);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.ElementTypes);
        }

        #endregion Methods - - - - - - - - - - - - - - - - - - - - - - - -
    }
}
