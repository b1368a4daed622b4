/*
 * Renames a material as an undoable, scriptable command. DoExecute takes the material and its new
 * name and refuses a name already used by another material. It then saves the material under the
 * script execution stamp when one is active, sets the name and records a script line holding the
 * old and new names. Undo and Redo pass the stamp to the materials store. TryParseScript turns a
 * script's two arguments back into the Tuple that DoExecute expects.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MaterialNameSetCommand : UndoableCommand, IScriptable
    {
        private static readonly MaterialNameSetCommand _instance;

        static MaterialNameSetCommand()
        {
            MaterialNameSetCommand._instance = new MaterialNameSetCommand();
        }

        public static MaterialNameSetCommand Instance
        { get { return _instance; } }

        private MaterialNameSetCommand() : base(string.Empty)
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<Material, string>)
            {
                var param = parameter as Tuple<Data.Materials.Material, string>;

                var item = param.Item1;
                var oldName = item.Name;

                var newName = param.Item2;

                IProjectEntity identicalEntity;
                if (DataCenter.Instance.Materials.ExistsSameNameAs(newName, out identicalEntity, item.Id))
                {
                    // On a name clash the error shows the conflicting entity's id, and the command
                    // returns before anything is saved, renamed or scripted.
                    RegularMessages.ErrorNameAlreadyExists(newName, identicalEntity.Id, (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                    return;
                }

                // The save comes before the name change, so what is stored under the stamp still
                // carries the old name.
                if (ActiveState.StampOfScriptExecuteCommand != null)
                {
                    //  never for execution
                    DataCenter.Instance.Materials.Save(item, ActiveState.StampOfScriptExecuteCommand, true);
                }

                item.Name = newName;

                #region Script

                // The script stores the old name rather than the material object, because
                // TryParseScript finds the material by that name when the script is replayed.
                var script = this.ToScript(new Tuple<string, string>(oldName, newName));

                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                #endregion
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

        #region IScriptable

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string>)
            {
                var param = parameter as Tuple<string, string>;

                var paramAsString = ConvertHelper.ToStringSeparatedByComma
                    (
                        new object[] { param.Item1, param.Item2 },
                        new[] { "name", "newName" }
                    );
                return ScriptManager.CreateScript(this.GetType().Name, paramAsString);
            }

            // Any parameter other than a pair of strings throws.
            throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any other argument count returns false and leaves result null. A material name that
            // is not found also returns false, after the lookup reports it in the message log and
            // a box.
            if (args.Length == 2)
            {
                var materialName = args[0].ToString();
                var newName = args[1].ToString();

                Material material;
                if (!FindHelper.TryFindEntity<Material>(materialName, DataCenter.Instance.Materials, out material, (MessageDisplayType.MLCenter | MessageDisplayType.Box))) return false;
                result = new Tuple<Material, string>(material, newName);

                return true;
            }

            return false;
        }

        #endregion
    }
}
