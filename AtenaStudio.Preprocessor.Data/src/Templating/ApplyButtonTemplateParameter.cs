/*
 * A template parameter that works as a button. Setting its value runs a script instead of storing
 * anything, and it adds nothing to the solver input. GetApplyScript builds that script from the
 * parent group's apply script, or from a plugin's apply script in the edit stage. It then appends
 * a call to the function named in ApplyFunction, optionally with a row and column.
 * ExecuteApplyFunction runs the script inside an inner script batch, with the parent group
 * published as the active group, and raises a parameter change when the run succeeds. Both loaders
 * read the button options from XML attributes after the shared parameter data.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("ApplyButtonParameter")]
    public sealed partial class ApplyButtonTemplateParameter<T> : TemplateParameter<T> where T : IProjectEntity, ITemplated<T>
    {
        #region Constructors

        /// <summary>
        /// A newly built button jumps to the next section, shows the message box and validates the
        /// tab section. Attributes read later can switch any of these off.
        /// </summary>
        public ApplyButtonTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : base(name, key, parentObject, parentGenOrSubGen)
        {
            JumpToNextSection = true;
            ShowMesageBox = true;
            ValidateTabSection = true;
        }

        /// <summary>
        /// Clone uses this constructor. The base copies the shared parameter data, and the five
        /// button settings are copied here.
        /// </summary>
        public ApplyButtonTemplateParameter(ApplyButtonTemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen) : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            ApplyFunction = parameter.ApplyFunction;
            SectionType = parameter.SectionType;
            JumpToNextSection = parameter.JumpToNextSection;
            ShowMesageBox = parameter.ShowMesageBox;
            ValidateTabSection = parameter.ValidateTabSection;
        }

        #endregion

        #region Properties

        public string ApplyFunction { get; set; }

        public string SectionType { get; set; }

        public bool JumpToNextSection { get; set; }

        public bool ShowMesageBox { get; set; }

        public bool ValidateTabSection { get; set; }

        #endregion


        #region Methods
        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new ApplyButtonTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        /// <summary>
        /// The button stores no value of its own, so it reports whatever GetOnChangeScript returns.
        /// </summary>
        public override object GetValue()
        {
            return GetOnChangeScript();
        }

        /// <summary>
        /// The argument is ignored, and any assignment presses the button. The boolean result of
        /// the run is not passed back.
        /// </summary>
        public override void SetValue(object value)
        {
            ExecuteApplyFunction();
        }

        public override string GetValueToInp()
        {
            // A button writes nothing to the solver input.
            return string.Empty;
        }

        /// <summary>
        /// The element name comes from the SerializeName attribute of the runtime type, which is
        /// ApplyButtonParameter. The base writes the content inside that element.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Each attribute is optional. A missing attribute, or a boolean that ParserHelper cannot
        /// parse, leaves the current value, so constructor defaults or cloned values survive. The
        /// attribute is spelled ShowMessageBox, while the property is ShowMesageBox.
        /// </summary>
        private static void deserializeCommon(XElement element, ApplyButtonTemplateParameter<T> parameter)
        {
            var attribute = element.Attribute("ApplyFunction");
            if (attribute != null)
            {
                parameter.ApplyFunction = attribute.Value;
            }
            attribute = element.Attribute("SectionType");
            if (attribute != null)
            {
                parameter.SectionType = attribute.Value;
            }
             attribute = element.Attribute("JumpToNextSection");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool jumpToNextSection))
            {
                parameter.JumpToNextSection = jumpToNextSection;
            }
            attribute = element.Attribute("ShowMessageBox");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool showMessageBox))
            {
                parameter.ShowMesageBox = showMessageBox;
            }

            attribute = element.Attribute("ValidateTabSection");
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out bool validateTabSection)) 
            {
                parameter.ValidateTabSection = validateTabSection;
            }
        }

        public static ApplyButtonTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            // The base overload supplies the name and key, and may return an existing parameter as
            // clone to reuse. When it returns false, the element is rejected and no parameter is
            // made.
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out var name, out var key, out ApplyButtonTemplateParameter<T> clone))
            {
                return null;
            }

            ApplyButtonTemplateParameter<T> parameter = null;

            if (clone != null)
            {
                parameter = clone;
            }
            else
            {
                parameter = new ApplyButtonTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);
            }

            // Reading happens between StartDeserializing and EndDeserializing. The shared base
            // data is read first, then the button attributes.
            parameter.StartDeserializing();

            DeserializeCommon(element, parameter);

            deserializeCommon(element, parameter);
            parameter.EndDeserializing();

            return parameter;
        }


        /// <summary>
        /// Applies the same attributes to an existing parameter, without the StartDeserializing and
        /// EndDeserializing bracket that the template loader uses.
        /// </summary>
        public static void DeserializeFromProject(XElement element, ApplyButtonTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);
        }

        /// <summary>
        /// Executes the current apply function.
        /// </summary>
        public bool ExecuteApplyFunction()
        {
            // A row and column of -1 make GetApplyScript emit a call without arguments.
            return ExecuteApplyFunction(-1, -1);
        }

        /// <summary>
        /// Executes the apply function with certain row and column.
        /// </summary>
        public bool ExecuteApplyFunction(int row, int col)
        {
            // A null script means no apply function is set, so nothing runs and false is
            // returned.
            var applyScript = GetApplyScript(row, col);

            // The inner batch is opened and the parent group is published in ActiveState before
            // the run. Both are reset after it, in reverse order. The batch is cancelled rather
            // than kept, whether or not the script succeeds.
            if (applyScript != null)
            {
                ScriptManager.Instance.ScriptHistory.BeginInnerBatchScript();
                ActiveState.GroupTemplateParameter = ParentGroupParameter;

                bool result = ScriptingEngine.Instance.Execute(applyScript, false, out _);

                ActiveState.GroupTemplateParameter = null;
                ScriptManager.Instance.ScriptHistory.CancelInnerBatchScript();
                if (result)
                {
                    // Only a successful run raises the change notification, with the parameter's
                    // name and a null value.
                    OnParameterChanged(Name, null);
                }
                return result;
            }

            return false;
        }

        public string GetApplyScript()
        {
            return GetApplyScript(-1, -1);
        }

        public string GetApplyScript(int row, int col)
        {
            // With no function name there is nothing to call. Null is returned here, and
            // ExecuteApplyFunction then returns false.
            if (string.IsNullOrWhiteSpace(ApplyFunction))
            {
                return null;
            }

            string script = null;
            // A parent group's apply script takes precedence over the stage. Without a group, only
            // the Edit stage with a Plugin parent supplies a script, and the None stage supplies
            // none. Every other case throws NotSupportedException.
            if (ParentGroupParameter != null)
            {
                script = ParentGroupParameter.ApplyScript;
            }
            else
            {
                switch (Stage)
                {
                    case TemplateStage.None:
                        break;
                    case TemplateStage.Edit:
                        if (ParentObject is Plugin)
                        {
                            // The cast goes through object because C# does not convert a type
                            // parameter directly to an unrelated class type.
                            script = ((Plugin)(object)ParentObject).ApplyScript;
                        }
                        else
                        {
                            throw new NotSupportedException();
                        }

                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            // A missing script becomes empty, so the call line below is still produced.
            if (script == null)
            {
                script = string.Empty;
            }

            // The arguments are passed only when both indices are non-negative. Example: script S,
            // ApplyFunction apply, row 2 and col 3 give S, a newline, apply(2, 3) and a newline.
            // With row -1 the last line is apply() instead.
            if (row >= 0 && col >= 0)
            {
                return script + "\n" + ApplyFunction + "(" + row + ", " + col + ")\n";
            }
            else
            {
                return script + "\n" + ApplyFunction + "()\n";
            }
        }

        #endregion
    }
}
