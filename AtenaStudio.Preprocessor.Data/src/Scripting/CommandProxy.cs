/*
 * Exposes preprocessor commands to scripts as dynamic members: reading a member picks a command by
 * name, and calling it runs that command and wraps the entities it created. TryGetMember resolves
 * the name through CommandMap and stores the command's singleton in the command field. TryInvoke
 * then uses that field, so each member access must come right before its call. While the command
 * runs, DataCenter collects added items into its batch, and the previous setting is restored
 * afterwards.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System.Dynamic;
using System.Linq;
using System.Reflection;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class CommandProxy : DynamicObject
    {
        /// <summary>
        /// Command chosen by the latest member access; null when the name was unknown or did not
        /// resolve to a BaseCommand.
        /// </summary>
        private BaseCommand command;

        public CommandProxy()
        {
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Returning the proxy itself lets the following call reach TryInvoke on this same
            // object.
            result = this;
            command = null;

            var memberName = binder.Name;

            if (!CommandMap.Dictionary.TryGetValue(memberName, out var commandTypeObject))
            {
                return false;
            }

            var commandName = commandTypeObject.CommandName;
            // The command class is found by name in the AtenaStudio.Preprocessor.Common assembly and must
            // expose a public static Instance property. Otherwise type or GetProperty yields null
            // and this line throws.
            var type = System.Type.GetType("AtenaStudio.Preprocessor.Commands." + commandName + ", AtenaStudio.Preprocessor.Common");
            var instance = type.GetProperty("Instance", BindingFlags.Static | BindingFlags.Public).GetValue(null, null);

            command = instance as BaseCommand;

            return command != null;
        }

        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            result = null;

            if (command == null)
            {
                return false;
            }

            if (command is IScriptable scriptableCommand)
            {
                // Kept so the DataCenter setting can be restored on both the success path and the
                // failure path.
                var saveAddedItemsToList = ActiveState.DataCenter_SaveAddedItemsToList;

                ActiveState.DataCenter_SaveAddedItemsToList = true;
                DataCenter.Instance.BatchOfAddedItems.Clear();
                // Preset to true so the command can clear it to report failure; then the call
                // still succeeds but the result stays null and the command is not added to
                // ExecutedCommands.
                ActiveState.ResultOfScriptExecution = true;
                scriptableCommand.ScriptExecute(args);

                if (ActiveState.ResultOfScriptExecution)
                {
                    if (DataCenter.Instance.BatchOfAddedItems.Count == 1)
                    {
                        result = new ScriptResult(DataCenter.Instance.BatchOfAddedItems.First());
                    }
                    else if (DataCenter.Instance.BatchOfAddedItems.Count > 1)
                    {
                        DataCenter.Instance.BatchOfAddedItems.Reverse();   //Sorting collection by ascending order of creating entities
                        result = new ScriptResult(DataCenter.Instance.BatchOfAddedItems);
                    }

                    ActiveState.DataCenter_SaveAddedItemsToList = saveAddedItemsToList;
                    ScriptManager.Instance.ExecutedCommands.Add(command);

                    return true;
                }

                ActiveState.DataCenter_SaveAddedItemsToList = saveAddedItemsToList;

                return true;
            }

            return false;
        }
    }
}
