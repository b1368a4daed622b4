/*
 * Adds a new material to the project as an undoable, scriptable command. DoExecute first rejects a
 * material whose name is already used by another project entity. It then records the creation
 * script in the script history and runs the on-change functions of the main and sub generators.
 * Last, it adds the material to the material store, passing the running script's stamp when one is
 * active. TryParseScript rebuilds a material from a three-argument script line, and ToScript
 * writes those same three values back, so the two must stay in step.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialNewCommand : UndoableCommand, IScriptable
    {
        #region Fields

        /// <summary>
        /// Single shared instance, built by the static constructor; the private constructor keeps
        /// other code from creating more.
        /// </summary>
        private static readonly MaterialNewCommand _instance;

        #endregion

        #region Constructors

        static MaterialNewCommand()
        {
            _instance = new MaterialNewCommand();
        }

        #endregion

        #region Properties

        public static MaterialNewCommand Instance { get { return _instance; } }

        #endregion

        #region Constructors

        private MaterialNewCommand() : base(string.Empty) { }

        #endregion

        #region Methods

        protected override void DoExecute(object parameter)
        {
            if (parameter is Material)
            {
                var material = parameter as Material;

                IProjectEntity sameNamedEntity;
                // The material's own Id is passed so the check does not match the material itself;
                // any other entity with that name reports its Id and stops the command before any
                // script or data change.
                if (DataCenter.Instance.Materials.ExistsSameNameAs(material.Name, out sameNamedEntity, material.Id))
                {
                    RegularMessages.ErrorNameAlreadyExists(material.Name, sameNamedEntity.Id);
                    return;
                }

                // Prepare script and script history before modifying data //
                ActiveState.TemplatedObject = material;
                string script = ToScript(material);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                // Modify data //
                material.Generator.ExecuteOnChangeFunctions();
                foreach (TemplateGenerator<Material> subgenerator in material.SubGenerators.Values)
                    subgenerator.ExecuteOnChangeFunctions();
                // The flag is true only inside a script run, and the stamp passed is then that
                // run's stamp; outside a run the flag is false and the stamp is null.
                DataCenter.Instance.Materials.Add(material, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);

                // Registers the undo entry with the singleton as the command to call back.
                SendUndoAdded(_instance);
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and Redo pass the same three stores to UndoAndLink and RedoAndLink, so keep the
            // two lists equal when either changes.
            UndoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.Materials, DataCenter.Instance.AmTasks, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            if (parameter is Material)
            {
                var material = parameter as Material;
                // The order name, prototype, generator must match the positions TryParseScript
                // reads back as args[0], args[1] and args[2].
                string paramString = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { material.Name, material.Prototype, material.Generator.Name },
                    new string[] { "name", "prototype", "generator" },
                    null);
                return ScriptManager.CreateScript(GetType().Name, paramString);
            }
            else throw new System.NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            // Any argument count other than three fails with a null result.
            if (args.Length == 3)
            {
                string name = args[0].ToString();
                string prototype = args[1].ToString();
                string generator = args[2].ToString();
                // Templates are loaded before creation; when CreateFromTemplate returns null, the
                // default colour is skipped and the method returns false.
                TemplatesManager.LoadMaterialTemplates();
                Material material = TemplatesManager.CreateFromTemplate<Material>(name, prototype, generator);
                if (material != null) material.SetDefaultColor();
                result = material;
                return result != null;
            }
            else
            {
                result = null;
                return false;
            }
        }

        #endregion
    }
}
