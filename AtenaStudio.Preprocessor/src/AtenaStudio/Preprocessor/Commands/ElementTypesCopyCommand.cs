/*
 * Copies element types as an undoable, scriptable command that callers reach through one shared
 * instance. A list of project entities from the UI is cloned one by one under a generated unique
 * name. Each clone is written to the script history as a name/newName pair and added under the
 * command's stamp, and the whole list becomes one undo step. Replaying a script goes through
 * TryParseScript, which checks both names and yields a name tuple, and then through the tuple
 * branch of DoExecute. Undo and Redo hand the stamp back to the element type collection and then
 * relink it.
 */
namespace AtenaStudio.Preprocessor.Commands
{
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.Scripting;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Interfaces;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;
    using System;
    using System.Linq;

    public sealed class ElementTypesCopyCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// Sole instance, built once by the static constructor; the private constructor keeps every
        /// caller on Instance.
        /// </summary>
        private static readonly ElementTypesCopyCommand _instance;

        static ElementTypesCopyCommand()
        {
            _instance = new ElementTypesCopyCommand();
        }

        private ElementTypesCopyCommand() : base("Element type(s) copied") { }

        public static ElementTypesCopyCommand Instance => _instance;

        protected override void DoExecute(object parameter)
        {
            // Interactive path: each entity in the list is copied, and its Id selects the element
            // type to clone.
            if(parameter is System.Collections.Generic.List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach(var p in parameter as System.Collections.Generic.List<IProjectEntity>)
                {
                    var el = DataCenter.Instance.ElementTypes[p.Id];

                    object elMainType = null;
                    System.Collections.Generic.IEnumerable<string> source = null;
                    // The category picks both the label the new name is built from and the set of
                    // names it must not clash with. BE and RE types use their own subtype enum as
                    // the label, while springs and interfaces use a fixed word.
                    switch(el.ElementMainType)
                    {
                        case ElementMainType.BEType:
                            elMainType = (el as BEType).BEMainType;
                            source = DataCenter.Instance.ElementTypes.BETypes.Select(n => n.Name);
                            break;
                        case ElementMainType.REType:
                            elMainType = (el as REType).REMainType;
                            source = DataCenter.Instance.ElementTypes.RETypes.Select(n => n.Name);
                            break;
                        case ElementMainType.SpringType:
                            elMainType = "Spring";
                            source = DataCenter.Instance.ElementTypes.SpringTypes.Select(n => n.Name);
                            break;
                        case ElementMainType.InterfaceType:
                            elMainType = "Interface";
                            source = DataCenter.Instance.ElementTypes.InterfaceTypes.Select(n => n.Name);
                            break;
                    }

                    // Enum labels go through the UI converter to get display text, and string
                    // labels are used as they are. The new name therefore comes from the category
                    // label, not from the copied type's name, and uniqueness is checked only
                    // within that category.
                    string newName = NamesHelper.GetSuitableName(
                        elMainType is string ? elMainType.ToString() : UserInterface.EnumToStringConverter.ConvertValue(elMainType),
                        source);

                    // The clone carries no links; Undo and Redo call Link on the collection after
                    // each change.
                    ElementType newEl = el.CreateClone(CloneTypes.WithoutLinks);
                    newEl.Name = newName;
                    newEl.ValidateAllAndUpdateHasProperties();
                    // The script records the original name and the chosen name, so a replay
                    // creates a clone with exactly that name instead of generating a new one.
                    string script = this.ToScript(new Tuple<string, string>(el.Name, newEl.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    DataCenter.Instance.ElementTypes.Add(newEl, true, Stamp);
                }

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Announced once after the loop, so the whole list undoes as a single step.
                base.SendUndoAdded(Instance);
            }
            else if(parameter is Tuple<string, string>)
            {
                // Script replay path: both names were already settled by TryParseScript.
                Tuple<string, string> tuple = parameter as Tuple<string, string>;
                string elTypeName = tuple.Item1;
                string newElTypeName = tuple.Item2;

                var elType = DataCenter.Instance.ElementTypes.FirstOrDefault(m => m.Name == elTypeName);
                Data.ElementTypes.ElementType newEl = elType.CreateClone(CloneTypes.WithoutLinks);
                newEl.Name = newElTypeName;
                string script = this.ToScript(new Tuple<string, string>(elType.Name, newEl.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                // The add is recorded for undo only while a script execution stamp is active, and
                // then under that stamp rather than this command's own.
                DataCenter.Instance.ElementTypes.Add(newEl,
                    ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public override void Undo(CommandStamp stamp)
        {
            DataCenter.Instance.ElementTypes.UndoCommand(stamp);
            DataCenter.Instance.ElementTypes.Link();
        }

        public override void Redo(CommandStamp stamp)
        {
            DataCenter.Instance.ElementTypes.RedoCommand(stamp);
            DataCenter.Instance.ElementTypes.Link();
        }

        public string ToScript(object parameter)
        {
            if(parameter is Tuple<string, string>)
            {
                Tuple<string, string> tuple = parameter as Tuple<string, string>;
                // Produces two arguments named name and newName, in the order TryParseScript reads
                // them. The class name labels the script so that it maps back to this command.
                string script = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { tuple.Item1, tuple.Item2 },
                    new string[] { "name", "newName" });
                return ScriptManager.CreateScript(this.GetType().Name, script);
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;

            // Any other argument count is rejected without a message.
            if(args.Length == 2)
            {
                string elTypeName = args[0].ToString();
                Data.ElementTypes.ElementType elType;
                if(!FindHelper.TryFindEntity(elTypeName, DataCenter.Instance.ElementTypes, out elType))
                {
                    return false;
                }

                string newElTypeName;
                // A given new name must not exist among any element types; a clash reports an
                // error with the Id of the existing type.
                if(args[1] != null)
                {
                    newElTypeName = args[1].ToString();
                    var foundElType = DataCenter.Instance.ElementTypes.FirstOrDefault(m => m.Name == newElTypeName);
                    if(foundElType != null)
                    {
                        RegularMessages.ErrorNameAlreadyExists(newElTypeName, foundElType.Id);
                        return false;
                    }
                }
                else
                {
                    // With no new name given, one is generated from the runtime class name of the
                    // source type and checked against all element types. The interactive path
                    // differs: it uses the category label and only that category's names.
                    newElTypeName = NamesHelper.GetSuitableName(elType.GetType().Name,
                        DataCenter.Instance.ElementTypes.Select(e => e.Name));
                }

                result = new Tuple<string, string>(elTypeName, newElTypeName);
                return true;
            }

            return false;
        }
    }
}
