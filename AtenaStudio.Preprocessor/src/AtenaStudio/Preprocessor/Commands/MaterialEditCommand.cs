/*
 * Runs a material parameter edit as a single undoable command and records it in the script
 * history. DoExecute takes a tuple of parameter, value and unit and passes it to the generic
 * template edit command. Only if that edit reports success does it turn the same tuple into a
 * script line with ToScript and append it to the history. TryParseScript works the other way,
 * resolving a material name and a parameter name from a script line back into a tuple of that
 * shape. Undo and redo restore stamped state across three data center stores.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Undoable edit of a material parameter, recorded as a script line only when the edit
    /// succeeds.
    /// </summary>
    public sealed class MaterialEditCommand : UndoableCommand, IScriptable
    {
        #region Static Fields and Constants - - - - - - - - - - - - - - -    

        /// <summary>
        /// The only instance, created by the static constructor; the private constructor stops
        /// other code from making more.
        /// </summary>
        private static readonly MaterialEditCommand _instance;

        #endregion Static Fields and Constants - - - - - - - - - - - - - -

        #region Constructors and Destructors - - - - - - - - - - - - - - -

        private MaterialEditCommand() : base(string.Empty) { }

        static MaterialEditCommand()
        {
            _instance = new MaterialEditCommand();
        }

        #endregion Constructors and Destructors - - - - - - - - - - - - - - -

        #region Properties and Indexers - - - - - - - - - - - - - - - -

        public static MaterialEditCommand Instance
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
            // Any other argument, null included, throws NotImplementedException.
            if (parameter is Tuple<TemplateParameter<Material>, string, string>)
            {
                // The change itself is made by the generic template edit singleton, and its
                // ExecuteSuccess flag is read right after to decide whether anything is recorded.
                TemplateEditCommand<Material>.Instance.Execute(parameter);
                // A failed edit records nothing.
                if (TemplateEditCommand<Material>.Instance.ExecuteSuccess == false)
                    return;
                string script = ToScript(parameter);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
            else
                throw new NotImplementedException();
        }

        public override void Undo(CommandStamp stamp)
        {
            // Undo and redo cover element types and functions too, since a parameter edit can
            // change their links.
            UndoAndLink(stamp, DataCenter.Instance.ElementTypes, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions); 
        }

        public override void Redo(CommandStamp stamp)
        {
            // Redo restores the same three stores as Undo, in the same order.
            RedoAndLink(stamp, DataCenter.Instance.ElementTypes, DataCenter.Instance.Materials, DataCenter.Instance.AmFunctions);
        }

        public string ToScript(object parameter)
        {
            if (parameter is Tuple<TemplateParameter<Material>, string, string>)
            {
                Tuple<TemplateParameter<Material>, string, string> pr = parameter as Tuple<TemplateParameter<Material>, string, string>;
                // This uses the key name where the generator edit uses material, so the two script
                // lines are not interchangeable.
                string args = ConvertHelper.ToStringSeparatedByComma(
                    new object[] { pr.Item1.ParentObject.Name, pr.Item1.Name, pr.Item2, pr.Item3 },
                    new string[] { "name", "parameter", "value", "unit" });
                // The class name labels the line. For example, setting parameter E of material
                // Concrete to 30000 in MPa gives Concrete, E, 30000 and MPa under the keys name,
                // parameter, value and unit.
                return ScriptManager.CreateScript(GetType().Name, args);
            }
            else
                throw new NotImplementedException();
        }

        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            // Any argument count other than four fails the parse and leaves result null.
            if (args.Length == 4)
            {
                string materialName = args[0].ToString();
                string parameterName = args[1].ToString();
                // The value is converted invariantly; a null unit stays null.
                string value = args[2].ToInvariantString();
                string unit = args[3] == null ? null : args[3].ToString();

                Material material;
                // An unknown material name is reported with the MLCenter display type and ends the
                // parse.
                if (!FindHelper.TryFindEntity(materialName, DataCenter.Instance.Materials, out material, Messaging.MessageDisplayType.MLCenter))
                    return false;

                TemplateParameter<Material> param = null;
                // Grid columns are searched before the top level parameters; the first matching
                // name wins.
                foreach (GridTemplateParameter<Material> gp in material.Parameters.Values.OfType<GridTemplateParameter<Material>>())
                {
                    foreach (TemplateParameter<Material> p in gp.Columns)
                    {
                        if (p.Name == parameterName)
                        {
                            param = p;
                            break;
                        }
                    }
                    if (param != null)
                        break;
                }
                // The material's top level parameters are searched only when no grid column
                // matched; a miss there ends the parse as well.
                if (param == null)
                    if (!FindHelper.TryFindEntity(parameterName, material.Parameters, out param, Messaging.MessageDisplayType.MLCenter))
                        return false;

                // The tuple has the same shape DoExecute accepts, so a successful parse can be
                // executed unchanged.
                result = new Tuple<TemplateParameter<Material>, string, string>(param, value, unit);
                return true;
            }
            return false;
        }

        #endregion Methods - - - - - - - - - - - - - - - - - - - - - - - -
    }
}
