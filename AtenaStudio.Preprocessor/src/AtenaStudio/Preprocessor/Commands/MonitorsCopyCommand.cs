/*
 * Copies monitors, either from a list of selected entities or from a replayed script that gives
 * source and target names. Each copy is logged as a script line and stored in the monitor
 * collection under a command stamp. DoExecute clones each monitor without links and names it from
 * AmMonitor.RootName plus the names already in use. It records the copy with ToScript and adds it
 * to DataCenter's monitors. Undo and Redo pass a stamp and the monitor collection to the base
 * helpers. TryParseScript checks a two-argument script and builds the name tuple for replay.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class MonitorsCopyCommand : UndoableCommand, IScriptable
    {
        /// <summary>
        /// The one shared instance; the private constructor forces callers through Instance.
        /// </summary>
        private static readonly MonitorsCopyCommand _instance;

        static MonitorsCopyCommand()
        {
            _instance = new MonitorsCopyCommand();
        }

        private MonitorsCopyCommand() : base("Monitor(s) copied")
        { }

        public static MonitorsCopyCommand Instance
        {
            get
            { return _instance; }
        }

        /// <param name="parameter">List of <see cref="IProjectEntity"/>.</param>
        protected override void DoExecute(object parameter)
        {
            // Interactive use passes a list of entities and replay passes the Tuple built by
            // TryParseScript; any other parameter type throws NotSupportedException.
            if (parameter is List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                foreach (IProjectEntity entity in parameter as List<IProjectEntity>)
                {
                    AmMonitor monitor = DataCenter.Instance.AmMonitors[entity.Id];
                    // Free names are based on the fixed root name, not on the monitor's type. Each
                    // pass sees the monitors added by earlier passes, so copies in one batch are
                    // checked against one another.
                    string newName = NamesHelper.GetSuitableName(AmMonitor.RootName, DataCenter.Instance.AmMonitors.Select(m => m.Name));
                    AmMonitor clone = monitor.CreateClone(Base.CloneTypes.WithoutLinks);
                    clone.Name = newName;
                    clone.ValidateAllAndUpdateHasProperties();

                    // Recording the resolved new name keeps a replay from picking a different
                    // name.
                    string script = ToScript(new Tuple<string, string>(monitor.Name, clone.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // The clone is added with this command's Stamp, the same kind of stamp that
                    // Undo and Redo forward to their link helpers.
                    DataCenter.Instance.AmMonitors.Add(clone, true, this.Stamp);
                }

                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Raised once for the whole list rather than once per monitor.
                SendUndoAdded(_instance);
            }
            else if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> t = parameter as Tuple<string, string>;
                string monitorName = t.Item1;
                string newMonitorName = t.Item2;

                // Looked up by name; TryParseScript has already rejected unknown source names, so
                // the clone call assumes a match.
                var monitor = DataCenter.Instance.AmMonitors.FirstOrDefault(m => m.Name == monitorName);
                AmMonitor clone = monitor.CreateClone(Base.CloneTypes.WithoutLinks);
                clone.Name = newMonitorName;

                string script = ToScript(new Tuple<string, string>(monitor.Name, clone.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                // Undo registration depends on whether a script-execution stamp is currently set;
                // that stamp is passed along.
                DataCenter.Instance.AmMonitors.Add(clone, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);
            }
            else
                throw new NotSupportedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            UndoAndLink(stamp, DataCenter.Instance.AmMonitors);
        }

        public override void Redo(CommandStamp stamp)
        {
            RedoAndLink(stamp, DataCenter.Instance.AmMonitors);
        }

        /// <summary>
        /// Produces one script call named after this class, with arguments labelled "name" and
        /// "newName" in that order. Any parameter that is not a string pair throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<string, string>)
            {
                Tuple<string, string> t = parameter as Tuple<string, string>;

                string name = ConvertHelper.ToStringSeparatedByComma(
                    new object[]
                    {
                        t.Item1,
                        t.Item2
                    },
                    new string[]
                    {
                        "name",
                        "newName"
                    });
                return ScriptManager.CreateScript(base.GetType().Name, name);
            }
            else
                throw new NotSupportedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Any argument count other than two fails quietly with result null.
            if (args.Length == 2)
            {
                string name = args[0].ToString();
                // An unknown source name shows a message box and fails.
                if (!FindHelper.TryFindEntity(name, DataCenter.Instance.AmMonitors, out AmMonitor sourceMonitor, MessageDisplayType.Box))
                    return false;

                string newName;
                // If the second argument is missing, a name is generated the same way as in
                // interactive copy.
                if (args[1] != null)
                {
                    newName = args[1].ToString();
                    AmMonitor checkingMonitor = DataCenter.Instance.AmMonitors.FirstOrDefault(m => m.Name == newName);
                    if (checkingMonitor != null)
                    {
                        // A target name that is already taken is reported with the existing
                        // monitor's Id, and parsing fails.
                        RegularMessages.ErrorNameAlreadyExists(newName, checkingMonitor.Id, MessageDisplayType.Box);
                        return false;
                    }
                }
                else
                    newName = NamesHelper.GetSuitableName(AmMonitor.RootName, DataCenter.Instance.AmMonitors.Select(m => m.Name));

                result = new Tuple<string, string>(name, newName);
                return true;
            }
            return false;
        }
    }
}
