/*
 * A template parameter that holds named child parameters and three scripts: on-change, apply and
 * input. Its children and scripts are loaded from a separate XML file named by the template's File
 * attribute. Each child gets this group as its ParentGroupParameter, which is how button children
 * find the group's apply script. Validity, solver input, serialization and linking all walk the
 * child dictionary. Cloning makes deep copies of the children, bound to the new parent object and
 * generator.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("GroupParameter")]
    public sealed partial class GroupTemplateParameter<T> : TemplateParameter<T>, ILinked where T : IProjectEntity, ITemplated<T>
    {
        #region Fields
        /// <summary>
        /// Children are keyed by their Name, and storing a child under an existing name replaces
        /// the earlier one.
        /// </summary>
        private Dictionary<string, TemplateParameter<T>> _parameters;
        /// <summary>
        /// The three scripts have no setters. Only the template loader assigns them, and the copy
        /// constructor copies them.
        /// </summary>
        private string _onChangeScript;
        private string _applyScript;
        private string _inputScript;
        #endregion
        #region Constructors
        /// <summary>
        /// The constructor is private, so new groups come only from DeserializeFromTemplate or the
        /// copy constructor.
        /// </summary>
        private GroupTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : base(name, key, parentObject, parentGenOrSubGen)
        {
            _parameters = new Dictionary<string, TemplateParameter<T>>();
        }

        public GroupTemplateParameter(GroupTemplateParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen) : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            _onChangeScript = parameter.OnChangeScript;
            _applyScript = parameter.ApplyScript;
            _inputScript = parameter.InputScript;
            _parameters = new Dictionary<string, TemplateParameter<T>>();

            // Each child is cloned under its own name but with the new parent object and
            // generator, then pointed at this new group. The copy shares no child with the source.
            foreach (var sourceParameter in parameter.Parameters.Values)
            {
                var clone = sourceParameter.Clone(sourceParameter.Name, newParentObject, newParentGenOrSubGen);
                clone.ParentGroupParameter = this;
                _parameters[sourceParameter.Name] = clone;
            }
        }

        #endregion

        #region Properties
        public Dictionary<string, TemplateParameter<T>> Parameters => _parameters;
        /// <summary>
        /// Hidden children do not count. A group with no children is valid, because All returns
        /// true for an empty sequence.
        /// </summary>
        public override bool IsValid => _parameters.Values.All(p => p.IsValid || !p.IsVisible());
        /// <summary>
        /// Standard validity requires each visible child to be both standard-valid and valid.
        /// </summary>
        public override bool IsStandardValid => _parameters.Values.All(p => (p.IsStandardValid && p.IsValid) || !p.IsVisible());

        public string OnChangeScript => _onChangeScript;

        public string ApplyScript => _applyScript;

        public string InputScript => _inputScript;

        /// <summary>
        /// InpString reads this after the input script runs. Nothing in this class assigns it.
        /// </summary>
        public string InputResult { get; set; }
        #endregion
        #region Methods
        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new GroupTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        /// <summary>
        /// Returns the live dictionary, so any change the caller makes changes the group.
        /// </summary>
        public override object GetValue()
        {
            return Parameters;
        }

        public override void SetValue(object value)
        {
            // A group holds no value of its own; its parameters are set one by one.
            throw new NotSupportedException();
        }

        public override string GetValueToInp()
        {
            // The group's solver input is written by InpString.
            return InpString();
        }

        /// <summary>
        /// The input script runs first, and the returned text is InputResult as it stands
        /// afterwards, so the script has to set it. The engine's boolean result is discarded.
        /// Without an input script the group writes nothing.
        /// </summary>
        public string InpString()
        {
            if (!string.IsNullOrWhiteSpace(InputScript))
            {
                ScriptingEngine.Instance.Execute(InputScript, false, out _);
                return InputResult;
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds one script: the on-change script, then the apply script, then one call line per
        /// eligible child in dictionary order. Example: scripts S1 and S2 with children whose
        /// on-change functions are a and b give the lines S1, S2, a(), b().
        /// </summary>
        public object ExecuteAllOnChangeFunctions()
        {
            var code = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(OnChangeScript))
            {
                code.AppendLine(OnChangeScript);
            }
            if (!string.IsNullOrWhiteSpace(ApplyScript))
            {
                code.AppendLine(ApplyScript);
            }
            // Function children and nested groups are left out, as are children with a blank
            // on-change function.
            foreach (var func in Parameters.Values.Where(param => !(param is FunctionTemplateParameter<T>) && !(param is GroupTemplateParameter<T>) && !string.IsNullOrWhiteSpace(param.OnChangeFunction)).Select(param => param.OnChangeFunction))
            {
                code.AppendLine(func + "()");
            }

            var result = code.ToString();

            if (!string.IsNullOrWhiteSpace(result))
            {
                // The group is published as the templated object before the run. The script's
                // output value is returned, or null when there was nothing to run.
                ActiveState.TemplatedObject = this;
                ScriptingEngine.Instance.Execute(result, false, out var value);
                return value;
            }
            return null;
        }


        /// <summary>
        /// Nested groups are ILinked as well, so linking recurses through them. Link columns inside
        /// grid children are not direct children of the group, so they are linked separately. Ids
        /// are refreshed last, after every link is made.
        /// </summary>
        public void Link()
        {
            foreach (var param in Parameters.Values.OfType<ILinked>())
            {
                param.Link();
            }
            foreach (var gridParam in Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (var linkCol in gridParam.Columns.OfType<LinkTemplateParameter<T>>())
                {
                    linkCol.Link();
                }
            }

            UpdateLinkIds();
        }

        /// <summary>
        /// Walks the same children as Link, in the same order, but only refreshes ids.
        /// </summary>
        public void UpdateLinkIds()
        {
            foreach (var param in Parameters.Values.OfType<ILinked>())
            {
                param.UpdateLinkIds();
            }

            foreach (var gridParam in Parameters.Values.OfType<GridTemplateParameter<T>>())
            {
                foreach (var linkCol in gridParam.Columns.OfType<LinkTemplateParameter<T>>())
                {
                    linkCol.UpdateLinkIds();
                }
            }
        }

        /// <summary>
        /// Each child is written as a nested element inside the group's element, after the base
        /// content.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(attribute.Name);

            base.Serialize(writer);

            foreach (var param in _parameters.Values)
            {
                param.Serialize(writer);
            }

            writer.WriteEndElement();
        }


        #endregion
        /// <summary>
        /// Only the shared parameter data is read here, and the child dictionary is left unchanged.
        /// </summary>
        public static void DeserializeFromProject(XElement element, GroupTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
        }

        public static GroupTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out var name, out var key, out GroupTemplateParameter<T> clone))
            {
                return null;
            }

            GroupTemplateParameter<T> parameter = null;

            if (clone != null)
            {
                parameter = clone;
            }
            else
            {
                parameter = new GroupTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);
            }

            // The shared data is read first. The external file is then loaded between
            // StartDeserializing and EndDeserializing.
            DeserializeCommon(element, parameter);
            parameter.StartDeserializing();

            var fileNameAttribute = element.Attribute("File");
            if (fileNameAttribute != null)
            {
                var fileName = fileNameAttribute.Value;
                // The path is joined by plain concatenation, so TemplateDirectoryPath must end
                // with a directory separator. A missing file is logged, and the group is returned
                // without any children from it.
                var filePath = ActiveState.TemplateDirectoryPath + fileName;
                if (!File.Exists(filePath))
                {
                    MessageLoggingCenter.Instance.ErrorMessage($"File path: \"{filePath}\" in group parameter \"{name}\" was not found.");
                }
                else
                {
                    try
                    {
                        XDocument xDoc;
                        // DTDs are ignored and no resolver is set, so loading the file fetches no
                        // other resources.
                        using (var reader = XmlReader.Create(filePath, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
                        {
                            xDoc = XDocument.Load(reader);
                        }

                        var serializeNameAttr = AttributeHelper.GetSerializeName(typeof(GroupTemplateParameter<T>));
                        // The root element must carry the group's serialized name. Otherwise
                        // Element returns null, and nothing is loaded or logged.
                        var groupElement = xDoc.Element(serializeNameAttr);
                        if (groupElement != null)
                        {
                            var nameAttr2 = groupElement.Attribute("Name");
                            // The file's Name attribute must match the template's name exactly. A
                            // missing or different name is logged, and nothing is loaded.
                            if (nameAttr2 == null)
                            {
                                MessageLoggingCenter.Instance.ErrorMessage($"Name in group parameter \"{name}\" was not found.");
                            }
                            else if (nameAttr2.Value != name)
                            {
                                MessageLoggingCenter.Instance.ErrorMessage($"Name: \"{nameAttr2.Value}\" in group parameter doesn't correspond with an origin name \"{name}\".");
                            }
                            else
                            {
                                foreach (var paramElement in groupElement.Elements())
                                {
                                    // The three script elements are read separately below, so they
                                    // are not treated as parameters.
                                    if (paramElement.Name.LocalName == "OnChangePython" || paramElement.Name.LocalName == "ApplyPython" || paramElement.Name.LocalName == "InputPython")
                                    {
                                        continue;
                                    }
                                    // Each child is built with the group's parent object and with
                                    // whichever generator is set, main or sub. Elements that yield
                                    // null are dropped.
                                    var deserializedObj = DeserializeAbstractFromTemplate(paramElement, parameter.ParentObject, parameter.ParentGenerator ?? parameter.ParentSubGenerator);

                                    if (deserializedObj != null)
                                    {
                                        deserializedObj.ParentGroupParameter = parameter;
                                        // A later element with the same name replaces an earlier
                                        // one, and so does any same-named child of a reused clone.
                                        parameter.Parameters[deserializedObj.Name] = deserializedObj;
                                    }
                                }

                                // A script is replaced only when its element is present. Otherwise
                                // a reused clone keeps its copied scripts.
                                var onChangePythonElement = groupElement.Element("OnChangePython");
                                if (onChangePythonElement != null)
                                {
                                    parameter._onChangeScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(onChangePythonElement.Value);
                                }
                                var inputPythonElement = groupElement.Element("InputPython");
                                if (inputPythonElement != null)
                                {
                                    parameter._inputScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(inputPythonElement.Value);
                                }
                                var applyPythonElement = groupElement.Element("ApplyPython");
                                if (applyPythonElement != null)
                                {
                                    parameter._applyScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(applyPythonElement.Value);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure while reading or parsing is logged and swallowed. Children
                        // added before the failure stay, and EndDeserializing still runs.
                        MessageLoggingCenter.Instance.ErrorMessage($"Exception occured while loading parameters of a group parameter \"{name}\"", ex.Message);
                    }
                }
            }
            else
            {
                // Without a File attribute, the error is logged and the group is returned with no
                // loaded children.
                MessageLoggingCenter.Instance.ErrorMessage($"Missing \"File\" attribute in group parameter \"{name}\"");
            }
            parameter.EndDeserializing();
            return parameter;
        }
    }
}
