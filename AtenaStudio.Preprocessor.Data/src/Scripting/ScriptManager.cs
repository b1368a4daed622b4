/*
 * Runs Python scripts for the preprocessor through one shared ScriptingEngine and keeps the
 * ScriptHistory that records them. Initialize must run first: it checks that the four start-up
 * scripts exist, binds the proxy objects under fixed variable names, routes script output into the
 * history's PythonOutput, then runs the start-up scripts. ExecuteScript runs user text and reports
 * success through its return value and Settings.ActiveState. Serialize and DeserializeFrom save
 * and restore the history lines as element text, and the redo lines are cleared whenever UndoRedo
 * clears its own redo records.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using System;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using Python.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptManager
    {
        #region Instance

        /// <summary>
        /// Created eagerly with the class; the private constructor makes the history and subscribes
        /// to UndoRedo, so the singleton owns one history.
        /// </summary>
        private static readonly ScriptManager _instance = new ScriptManager();

        public static ScriptManager Instance
        {
            get
            {
                return _instance;
            }
        }
        #endregion

        #region Constants

        /// <summary>
        /// Python variable names under which Initialize binds the public proxies.
        /// </summary>
        public static readonly string MaterialVariableName = "materialProxy";
        public static readonly string PluginVariableName = "pluginProxy";
        public static readonly string GroupParameterVariableName = "groupProxy";
        public static readonly string ElTypeVariableName = "elTypeProxy";
        public static readonly string AmConditionVariableName = "amConditionProxy";
        public static readonly string AmIntervalVariableName = "amIntervalProxy";
        public static readonly string AmTaskVariableName = "amTaskProxy";
        
        
        public static readonly string AllItemsKeyword = "all";

        #endregion

        #region Fields

        /// <summary>
        /// Names for the proxies that Initialize binds but does not keep in properties.
        /// </summary>
        private readonly string commandVariableName = "commandProxy";
        private readonly string projectVariableName = "projectProxy";
        private readonly string globalParametersName = "parametersProxy";

        /// <summary>
        /// Start-up scripts under the roaming scripts folder; Initialize checks all four before
        /// binding anything and runs them in this order.
        /// </summary>
        private readonly string pythonCommandMethodsPath = AppFoldersHelper.PreprocessorScriptsRoamingFolder + @"CommandMap.py";
        private readonly string pythonMaterialToInpPath = AppFoldersHelper.PreprocessorScriptsRoamingFolder + @"MaterialToInp.py";
        private readonly string pythonMaterialGlobalsPath = AppFoldersHelper.PreprocessorScriptsRoamingFolder + @"MaterialGlobals.py";
        private readonly string pythonHelpMathPath = AppFoldersHelper.PreprocessorScriptsRoamingFolder + @"HelpMath.py";
        private ScriptHistory scriptHistory;
        private ScriptingEngine scriptingEngine = ScriptingEngine.Instance;

        /// <summary>
        /// Cleared at the start of every ExecuteScript call; the ExecutedCommands property hands
        /// out this same list.
        /// </summary>
        private List<BaseCommand> _executedCommands = new List<BaseCommand>();

        #endregion

        #region Events

        /// <summary>
        /// Raised after each non-blank script has run, whether it succeeded or failed.
        /// </summary>
        public event Action ScriptWasExecuted;

        #endregion

        #region Constructor

        private ScriptManager()
        {
            this.scriptHistory = new ScriptHistory();
            UndoRedo.Instance.RedoClearAll += Instance_RedoClearAll;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the script history.
        /// </summary>
        public ScriptHistory ScriptHistory
        {
            get
            {
                return this.scriptHistory;
            }
        }

        /// <summary>
        /// The last executed commands.
        /// </summary>
        public List<BaseCommand> ExecutedCommands
        {
            get
            {
                return this._executedCommands;
            }
        }

        /// <summary>
        /// Gets the plugin proxy.
        /// </summary>
        /// <value>The plugin proxy.</value>
        public PluginProxy PluginProxy { get; private set; }

        public GroupParameterProxy GroupParameterProxy { get; private set; }
        /// <summary>
        /// Gets the material proxy.
        /// </summary>
        /// <value>The material proxy.</value>
        public MaterialProxy MaterialProxy { get; private set; }

        public ElementTypeProxy ElementTypeProxy { get; private set; }
        public AmConditionProxy AmConditionProxy { get; private set; }
        public AmIntervalProxy AmIntervalProxy { get; private set; }
        public AmTaskProxy AmTaskProxy { get; private set; }
        #endregion

        #region Methods

        /// <summary>
        /// All four files are checked before any variable is bound; on the first missing one a
        /// fatal message is shown and the method returns, so no proxy is created and every proxy
        /// property stays null.
        /// </summary>
        public void Initialize()
        { 
            if (!File.Exists(this.pythonCommandMethodsPath))
            {
                MessageBoxExt.Show(MessageType.FatalError, "Python file was not found.", $"Python file:\n\"{this.pythonCommandMethodsPath}\nwas not found.");
                return;
            }
            if (!File.Exists(this.pythonMaterialToInpPath))
            {
                MessageBoxExt.Show(MessageType.FatalError, "Python file was not found.", $"Python file:\n\"{this.pythonMaterialToInpPath}\nwas not found.");
                return;
            }
            if (!File.Exists(this.pythonMaterialGlobalsPath))
            {
                MessageBoxExt.Show(MessageType.FatalError, "Python file was not found.", $"Python file:\n\"{this.pythonMaterialGlobalsPath}\nwas not found.");
                return;
            }
            if (!File.Exists(this.pythonHelpMathPath))
            {
                MessageBoxExt.Show(MessageType.FatalError, "Python file was not found.", $"Python file:\n\"{this.pythonHelpMathPath}\nwas not found.");
                return;
            }

            // Preparing of variables and type for python language.
            this.MaterialProxy = new MaterialProxy();
            // Each proxy is bound before the start-up scripts run, so all are already defined when
            // those files execute.
            this.scriptingEngine.SetVariable(ScriptManager.MaterialVariableName, this.MaterialProxy);

            this.PluginProxy = new PluginProxy();
            this.scriptingEngine.SetVariable(ScriptManager.PluginVariableName, this.PluginProxy);

            this.GroupParameterProxy = new GroupParameterProxy();
            this.scriptingEngine.SetVariable(ScriptManager.GroupParameterVariableName, this.GroupParameterProxy);

            this.ElementTypeProxy = new ElementTypeProxy();
            this.scriptingEngine.SetVariable(ScriptManager.ElTypeVariableName, this.ElementTypeProxy);

            this.AmConditionProxy = new AmConditionProxy();
            this.scriptingEngine.SetVariable(ScriptManager.AmConditionVariableName, this.AmConditionProxy);

            this.AmIntervalProxy = new AmIntervalProxy();
            this.scriptingEngine.SetVariable(ScriptManager.AmIntervalVariableName, this.AmIntervalProxy);

            this.AmTaskProxy = new AmTaskProxy();
            this.scriptingEngine.SetVariable(ScriptManager.AmTaskVariableName, this.AmTaskProxy);

            CommandProxy commandProxy = new CommandProxy();
            this.scriptingEngine.SetVariable(this.commandVariableName, commandProxy);

            ProjectProxy projectProxy = new ProjectProxy();
            this.scriptingEngine.SetVariable(this.projectVariableName, projectProxy);

            GlobalParametersProxy globalParameterProxy = new GlobalParametersProxy();
            this.scriptingEngine.SetVariable(this.globalParametersName, globalParameterProxy);

            // print(...) reaches the script window's output box through this writer, which the
            // start-up script puts behind sys.stdout, as write(...) reaches it.
            ScriptingStreamWriter outputWriter = new ScriptingStreamWriter(Stream.Null);
            // The base stream is Stream.Null, which discards what is written to it; text reaches
            // the history through the StringWritten handler.
            outputWriter.StringWritten += this.OutputWriter_StringWritten;
            this.scriptingEngine.SetVariable("outputWriter", outputWriter);
            
            // Start python pre-script file.
            this.scriptingEngine.ExecuteFile(this.pythonCommandMethodsPath, true);
            this.scriptingEngine.ExecuteFile(this.pythonMaterialToInpPath, true);
            this.scriptingEngine.ExecuteFile(this.pythonMaterialGlobalsPath, true);
            this.scriptingEngine.ExecuteFile(this.pythonHelpMathPath, true);
        }


        /// <summary>
        /// Writes nothing when the history is empty. The text comes from History, so lines moved to
        /// the start come first; with lines a and b the element holds NewLine, a, NewLine, b,
        /// NewLine and two spaces.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            if (ScriptHistory.History.Count != 0)
            { 
                writer.WriteStartElement("ScriptHistory");

                // The attribute is written only when the flag is false, as the text False; when
                // the flag is true no attribute appears, and reading then leaves the flag at its
                // current value.
                if(!scriptHistory.ShownOnlyCommandsHistory)
                    writer.WriteAttributeString("ShownOnlyCommandsHistory", scriptHistory.ShownOnlyCommandsHistory.ToString());

                string historyPython = string.Join(Environment.NewLine, ScriptHistory.History);

                writer.WriteString(Environment.NewLine);
                writer.WriteString(historyPython.ToString());
                writer.WriteString(Environment.NewLine);

                writer.WriteString("  ");
                writer.WriteEndElement();
                 
            }
        }

        public void DeserializeFrom(XElement element)
        {
            var pythonScriptsHistory = element.Element("ScriptHistory");
            if (pythonScriptsHistory != null)
            {
                XAttribute attr = pythonScriptsHistory.Attribute("ShownOnlyCommandsHistory");
                bool shownOnlyCommandsHistory;
                if (attr != null && ParserHelper.TryParse(attr.Value, out shownOnlyCommandsHistory, MessageDisplayType.None, true))
                {
                    scriptHistory.ShownOnlyCommandsHistory = shownOnlyCommandsHistory;
                }


                // A PythonHistory child of the outer element, when present, takes the place of the
                // ScriptHistory text.
                XElement scriptsHistoryLiteralElement = element.Element("PythonHistory");
                // Splits on either \n or \r; Split always yields at least one piece, so Last below
                // always has a piece to read.
                string[] scriptsLines = (scriptsHistoryLiteralElement != null ? scriptsHistoryLiteralElement.Value : pythonScriptsHistory.Value).Split(new string[] { "\n", "\r" }, StringSplitOptions.None);

                // Every piece but the last is added as its own undo group, without raising
                // ScriptLinesChanged and keeping blank lines; nothing is cleared first, so the
                // lines follow any history already present, and a batch in progress would take
                // them instead.
                for (int i = 0; i < scriptsLines.Length - 1; i++)
                {
                    // Skips the blank first piece that the leading NewLine written by Serialize
                    // produces.
                    if (i == 0 && string.IsNullOrWhiteSpace(scriptsLines[i]))
                        continue;
                    
                    this.ScriptHistory.AddScript(scriptsLines[i], false, false);
                }

                // The last piece is added only if not blank, which drops the two trailing spaces
                // Serialize writes; for text without line breaks it is the whole text.
                string lastScript = scriptsLines.Last();
                if (!string.IsNullOrWhiteSpace(lastScript))
                {
                    this.ScriptHistory.AddScript(lastScript, false, false);
                }
            }
        }

        /// <summary>
        /// Execute the script.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="result"></param>
        /// <param name="showComments"></param>
        /// <returns></returns>
        public bool ExecuteScript(string script, out object result, bool showComments = false)
        {
            // Cleared even for blank input, which returns false with result null and leaves
            // ResultOfScriptExecution and the event untouched.
            this.ExecutedCommands.Clear();
            result = null;
            if (string.IsNullOrWhiteSpace(script))
            {
                return false;
            }
            // Set true before the run and reset to false only on failure, after ScriptWasExecuted
            // handlers have already run.
            Settings.ActiveState.ResultOfScriptExecution = true;
            bool execute = this.scriptingEngine.Execute(script, showComments, out result);
            this.ScriptWasExecuted?.Invoke();
            if (!execute)
            {
                Settings.ActiveState.ResultOfScriptExecution = false;
            }
            return execute;
        }

        public void ClearHistory()
        {
            // Also clears the redo lines and the Python output, and raises ScriptLinesChanged.
            this.scriptHistory.Clear();
        }

        private void Instance_RedoClearAll(object sender, EventArgs e)
        {
            // Drops the script redo lines and group counts whenever UndoRedo clears its redo
            // records; this raises no ScriptLinesChanged.
            this.scriptHistory.RedoClearAll();
        }

        #endregion

        #region OutputWriter

        private void OutputWriter_StringWritten(object sender, ScriptEvtArgs<string> e)
        {
            // Blank or whitespace-only writes are dropped; each other string is appended with a
            // line break of its own.
            if (string.IsNullOrWhiteSpace(e.Value))
            {
                return;
            }
            this.ScriptHistory.PythonOutput.AppendLine(e.Value);
        }

        #endregion
        #region Static Methods
        /// <summary>
        /// Create the proper script.
        /// </summary>
        /// <param name="commandInPre">Command in PRE language "plate"</param>
        /// <param name="scriptBody">Body - what the command do "plate1,E,1"</param>
        /// <param name="scriptComment">Comment PRE script "# plate1,E,1"</param>
        /// <returns></returns>
        public static string CreateScript(string commandInPre, string scriptBody, string scriptComment = "")
        {
            string command = string.Empty;
            // The PRE command name is looked up in CommandMap, and the key found is used as the
            // Python function name.
            CommandMap.TryGetKey(commandInPre, out command);
            // A body built to follow other arguments begins with ", "; the comma is dropped so
            // the call is valid Python.
            if (scriptBody != null && scriptBody.StartsWith(","))
            {
                scriptBody = scriptBody.Substring(1).TrimStart();
            }
            // With commandInPre plate, body ", plate1,E,1", comment " # plate1,E,1" and K the key
            // found, the result is K(plate1,E,1) # plate1,E,1; a null body gives K().
            return command + "(" + scriptBody + ")" + scriptComment;
        }

        #endregion
    }
}
