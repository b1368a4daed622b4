/*
 * Builds and maintains a set of named template parameters, grouped into visibility-controlled tab
 * sections, for a parent project entity. A generator is first read from a template definition by
 * DeserializeFromTemplate. For each project entity, DeserializeFromProject looks that template up,
 * deep-copies it onto the entity and overlays the values saved in the project, which Serialize
 * wrote earlier. The validation checks, link defaulting and on-change script run all work over the
 * same Parameters and TabSections dictionaries, and each parameter's tab section is expected to be
 * a key in TabSections.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.Data.Templating
{
        [ClassDisplayStringAttribute("Generator")]
        public class TemplateGenerator<T> : ISerializableObject, IHasDialogSize where T : IProjectEntity, ITemplated<T>
        {
            /// <summary>
            /// Produces a generator with no parameters or tab sections, named "[Empty]" and
            /// carrying the parent's prototype. It attaches itself to the parent only when the
            /// parent implements IHasTemplateGenerator&lt;T&gt;; otherwise the caller must keep the
            /// returned instance.
            /// </summary>
            public static TemplateGenerator<T> CreateEmpty(T parentObject, bool isMine)
            {
                TemplateGenerator<T> generator = new TemplateGenerator<T>(isMine);

                generator.Name = "[Empty]";
                generator.Prototype = parentObject.Prototype;
                generator.ParentObject = parentObject;
                if(parentObject is IHasTemplateGenerator<T>)
                    ((object)parentObject as IHasTemplateGenerator<T>).Generator = generator;

                return generator;
            }

            /// <summary>
            /// Starts with empty dictionaries and DisplayOrder 1000, so DisplayPriority reads -1000
            /// until a template sets either value.
            /// </summary>
            private TemplateGenerator(bool isMine)
            {
                Parameters = new System.Collections.Generic.Dictionary<string, TemplateParameter<T>>();
                TabSections = new System.Collections.Generic.Dictionary<string, AtenaStudio.Preprocessor.Base.RichVisibility>();
                IsMine = isMine;
                DisplayOrder = 1000;
            }

            /// <summary>
            /// Deep copy used by Clone. ParentObject is assigned first because each parameter clone
            /// below is handed the new parent. Copying DisplayPriority stores its negation back
            /// into DisplayOrder, so an order of 7 becomes priority -7 and then order 7 again.
            /// </summary>
            public TemplateGenerator(TemplateGenerator<T> generator, T newParentObject)
            {

                ParentObject = newParentObject;

                IsMine = generator.IsMine;
                Name = generator.Name;
                SubName = generator.SubName;
                Prototype = generator.Prototype;
                DisplayPriority = generator.DisplayPriority;
                GenerateScript = generator.GenerateScript;
                OnChangeScript = generator.OnChangeScript;
                IsModified = generator.IsModified;
                IsUsedSubgenerator = generator.IsUsedSubgenerator;
                DialogWidth = generator.DialogWidth;
                DialogHeight = generator.DialogHeight;

                Parameters = new System.Collections.Generic.Dictionary<string, TemplateParameter<T>>();

                foreach (System.Collections.Generic.KeyValuePair<System.String, TemplateParameter<T>> pair in generator.Parameters)
                {
                    // Each parameter is cloned against the new parent and this generator, so edits
                    // to the copy never reach the template's parameter objects.
                    Parameters[pair.Key] = pair.Value.Clone(pair.Value.Name, ParentObject, this);
                }

                TabSections = new System.Collections.Generic.Dictionary<string, AtenaStudio.Preprocessor.Base.RichVisibility>();

                foreach (System.Collections.Generic.KeyValuePair<System.String, AtenaStudio.Preprocessor.Base.RichVisibility> pair in generator.TabSections)
                {
                    // Fresh RichVisibility instances keep tab visibility changes on the copy from
                    // leaking back into the source generator.
                    TabSections[pair.Key] = new AtenaStudio.Preprocessor.Base.RichVisibility(pair.Value.ElementName, pair.Value.Visibility, pair.Value.IsEnabled);
                }
            }


            public bool IsMine { get; private set; }


            

            public string Name { get; private set; }
            public string SubName { get; private set; }
            public string Prototype { get; private set; }

            public int? DialogWidth { get; private set; }
            public int? DialogHeight { get; private set; }

            /// <summary>
            /// DisplayPriority has no storage of its own and is the negation of DisplayOrder:
            /// setting priority 5 stores order -5.
            /// </summary>
            public int DisplayPriority
            {
              get
              {
                return -this.DisplayOrder;
              }
              set
              {
                this.DisplayOrder = -value;
              }
            }

            public int DisplayOrder { get; private set; }

            public string GenerateScript { get; private set; }
            public string OnChangeScript { get; private set; }





            public T ParentObject { get; private set; }
            public Dictionary<string, TemplateParameter<T>> Parameters { get; private set; }
            public Dictionary<string, RichVisibility> TabSections { get; private set; }
            public bool IsModified { get; set; }



          /// <summary>
          /// A generator is a sub-generator exactly when it has a non-empty SubName; Serialize and
          /// both loaders branch on this.
          /// </summary>
          public bool IsSubGenerator
          {
            get
            {
              return !string.IsNullOrEmpty(this.SubName);
            }
          }


          public bool IsUsedSubgenerator { get; set; }




          /// <summary>
          /// Reports an error when some parameter is invalid while neither it nor its tab section
          /// is collapsed. For example, an invalid parameter on a collapsed tab does not count, but
          /// the same parameter on a visible tab does. Each parameter's TabSection is looked up by
          /// indexer, so it must be present in TabSections.
          /// </summary>
          public bool HasValidationErrors()
            {
                return !this.Parameters.Values.All((TemplateParameter<T> parameter) =>
                        parameter.IsValid || parameter.Visibility == Visibility.Collapsed || TabSections[parameter.TabSection].Visibility == System.Windows.Visibility.Collapsed);
            }

            /// <summary>
            /// Same rule as HasValidationErrors but tests IsStandardValid, so it reports the softer
            /// warning state for visible parameters.
            /// </summary>
            public bool HasValidationWarnings()
            {
                return !this.Parameters.Values.All((TemplateParameter<T> parameter) =>
                        parameter.IsStandardValid || parameter.Visibility == Visibility.Collapsed || TabSections[parameter.TabSection].Visibility == System.Windows.Visibility.Collapsed);
            }

            public TemplateGenerator<T> Clone(T newParentObject)
            {
                return new TemplateGenerator<T>(this, newParentObject);
            }

            /// <summary>
            /// Unknown tab names give false rather than an exception, and only the Visible state
            /// counts; Hidden and Collapsed both give false.
            /// </summary>
            public bool IsVisibleTabSection(string tabSectionName)
            {
                return TabSections.ContainsKey(tabSectionName) && TabSections[tabSectionName].Visibility == Visibility.Visible;
            }

            /// <summary>
            /// Collects the distinct OnChangeFunction names of all non-function parameters and
            /// appends a call to each after OnChangeScript. With script S and functions A, A, B the
            /// text run is S + "\nA()\n" + "\nB()\n". Nothing runs, and null is returned, when
            /// there are no such parameters or the script is null or empty.
            /// </summary>
            public object ExecuteOnChangeFunctions()
            {
                IEnumerable<string> functions = (from p in this.Parameters.Values
                                                 where !(p is FunctionTemplateParameter<T>)
                                                 select p.OnChangeFunction).Distinct();

                string finalSript = this.OnChangeScript;

                if (functions.Count() > 0 && !string.IsNullOrEmpty(finalSript))
                {
                    foreach (string f in functions)
                    {
                        finalSript += "\n" + f + "()\n";
                    }

                    object result;
                    // The script's output value comes back through the out argument and is handed
                    // to the caller unchanged.
                    ScriptingEngine.Instance.Execute(finalSript, false, out result);
                    return result;
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Fills only links that have not been chosen yet. A single link takes the first
            /// available item, which is null when none are available, and a multi-link takes every
            /// available item. Links that already have a value are left as they are.
            /// </summary>
            public void ConnectLinkParametersWithItems()
            {
                foreach(LinkTemplateParameter<T> parameter in Parameters.Values.OfType<LinkTemplateParameter<T>>())
                {
                    if(parameter.LinkedItem == null)
                    {
                        parameter.LinkedItem = parameter.AvailableLinkedItems.FirstOrDefault();
                    }
                }

                foreach(MultiLinkTemplateParameter<T> parameter in Parameters.Values.OfType<MultiLinkTemplateParameter<T>>())
                {
                    if (parameter.LinkedItems == null)
                    {
                        parameter.LinkedItems = parameter.AvailableLinkedItems.ToArray();
                    }
                }
            }

          /// <summary>
          /// Writes only what identifies the generator plus the parameter values. Scripts, dialog
          /// size and display order are not written, because DeserializeFromProject takes them from
          /// the template again.
          /// </summary>
          public virtual void Serialize(XmlWriter writer)
          {
            writer.WriteAttributeString("Name", this.Name);
            writer.WriteAttributeString("Prototype", this.Prototype);
            writer.WriteAttributeString("IsModified", this.IsModified.ToString());

            if (this.IsSubGenerator)
            {
              // SubName is written only for sub-generators; its presence on load decides whether
              // the sub-generator template table is searched.
              writer.WriteAttributeString("SubName", this.SubName.ToString());
            }

            foreach (TemplateParameter<T> parameter in this.Parameters.Values)
            {
              // Parameters hidden in analysis or in space are not saved. When the project is
              // loaded they therefore keep the values from the cloned template.
              if (parameter.IsVisibleInAnalysis && parameter.IsVisibleInSpace)
              {
                parameter.Serialize(writer);
              }
            }
          }

          /// <summary>
          /// Rebuilds a project generator from its template rather than from the XML alone. A
          /// missing Name or Prototype, or an unknown template, is logged and null is returned
          /// instead of throwing.
          /// </summary>
          public static TemplateGenerator<T> DeserializeFromProject(XElement element, T parentObject)
          {
            XAttribute xAttribute = element.Attribute((XName) "Name");
            if (xAttribute == null)
            {
              MessageLoggingCenter.Instance.ErrorMessage("Generator has not \"Name\" attribute", (string) null, false, (Log) null);
              return (TemplateGenerator<T>) null;
            }
            string name = xAttribute.Value;
            xAttribute = element.Attribute((XName) "Prototype");
            if (xAttribute == null)
            {
              MessageLoggingCenter.Instance.ErrorMessage("Generator has not \"Prototype\" attribute", (string) null, false, (Log) null);
              return (TemplateGenerator<T>) null;
            }
            string prototype = xAttribute.Value;
            string subName = (string) null;
            xAttribute = element.Attribute((XName) "SubName");
            if (xAttribute != null)
              subName = xAttribute.Value;
            // The lookup key is built from prototype and name for both kinds; SubName only selects
            // which table is searched.
            string key = TemplatesManager.GetGenOrSubGenKey(prototype, name);
            TemplateGenerator<T> template = (TemplateGenerator<T>) null;
            if (subName == null)
            {
              if (!TemplatesManager.GetGeneratorTemplates<T>().TryGetValue(key, out template))
              {
                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Generator \"{0}\" of type \"{1}\" was not found in generator templates.", name, typeof (T).ToString()), (string) null, false, (Log) null);
                return (TemplateGenerator<T>) null;
              }
            }
            else if (!TemplatesManager.GetSubGeneratorTemplates<T>().TryGetValue(key, out template))
            {
              MessageLoggingCenter.Instance.ErrorMessage(string.Format("SubGenerator \"{0}\" of type \"{1}\" was not found in subgenerator templates.", name, typeof (T).ToString()), (string) null, false, (Log) null);
              return (TemplateGenerator<T>) null;
            }
            // Cloning gives the project entity its own parameter objects, so the overlay below
            // never changes the shared template.
            TemplateGenerator<T> templateGenerator = template.Clone(parentObject);
            xAttribute = element.Attribute((XName) "IsModified");
            bool isModified;
            // An IsModified value that is missing or cannot be parsed leaves the flag copied from
            // the template.
            if (xAttribute != null && ParserHelper.TryParse<bool>(xAttribute.Value, out isModified, MessageDisplayType.None, true))
              templateGenerator.IsModified = isModified;
            // This overwrites the template's SubName with the saved one, so a generator saved
            // without SubName is treated as a main generator from here on.
            templateGenerator.SubName = subName;
            // Child elements are matched to parameters by their Name attribute; children without a
            // Name or with a name the template lacks are skipped.
            foreach (XElement current in element.Elements())
            {
              xAttribute = current.Attribute((XName) "Name");
              if (xAttribute != null)
              {
                TemplateParameter<T> ret;
                if (templateGenerator.Parameters.TryGetValue(xAttribute.Value, out ret))
                {
                  TemplateParameter<T>.DeserializeAbstractFromProject(current, ret);
                  if (templateGenerator.IsSubGenerator)
                    ret.SetParentSubGenerator(templateGenerator);
                }
              }
            }
            return templateGenerator;
          }

          /// <summary>
          /// Reads a template definition. Unlike the project loader it throws ArgumentException for
          /// a missing Name or Prototype, and it only returns null when a Material or Plugin
          /// prototype is not found.
          /// </summary>
          public static TemplateGenerator<T> DeserializeFromTemplate(XElement element, bool isMine)
          {
            TemplateGenerator<T> templateGenerator = new TemplateGenerator<T>(isMine);
            XAttribute xAttribute = element.Attribute((XName) "Name");
            if (xAttribute == null)
              throw new ArgumentException("Generator has not \"Name\" attribute");
            templateGenerator.Name = xAttribute.Value;
            xAttribute = element.Attribute((XName) "Prototype");
            if (xAttribute == null)
              throw new ArgumentException("Generator has not \"Prototype\" atribute");
            templateGenerator.Prototype = xAttribute.Value;
            xAttribute = element.Attribute((XName) "SubName");
            if (xAttribute != null)
              templateGenerator.SubName = xAttribute.Value;
            xAttribute = element.Attribute((XName) "DialogWidth");
            int dialogWidth;
            // Optional numeric attributes that are missing or do not parse keep their defaults: no
            // dialog size, and order 1000.
            if (xAttribute != null && ParserHelper.TryParse<int>(xAttribute.Value, out dialogWidth, MessageDisplayType.None, true))
              templateGenerator.DialogWidth = new int?(dialogWidth);
            xAttribute = element.Attribute((XName) "DialogHeight");
            int dialogHeight;
            if (xAttribute != null && ParserHelper.TryParse<int>(xAttribute.Value, out dialogHeight, MessageDisplayType.None, true))
              templateGenerator.DialogHeight = new int?(dialogHeight);
            xAttribute = element.Attribute((XName) "DisplayPriority");
            int displayPriority;
            if (xAttribute != null && ParserHelper.TryParse<int>(xAttribute.Value, out displayPriority, MessageDisplayType.None, true))
              templateGenerator.DisplayPriority = displayPriority;
            // DisplayOrder is read after DisplayPriority, so it wins when both are given: priority
            // 3 with order 7 ends as order 7.
            xAttribute = element.Attribute((XName) "DisplayOrder");
            int displayOrder;
            if (xAttribute != null && ParserHelper.TryParse<int>(xAttribute.Value, out displayOrder, MessageDisplayType.None, true))
              templateGenerator.DisplayOrder = displayOrder;
            XElement generateElement = element.Element((XName) "GeneratePython");
            // Leading whitespace is stripped from the script lines, so indentation from the
            // surrounding XML does not reach the script engine.
            if (generateElement != null)
              templateGenerator.GenerateScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(generateElement.Value);
            XElement onChangeElement = element.Element((XName) "OnChangePython");
            if (onChangeElement != null)
              templateGenerator.OnChangeScript = ScriptHelper.RemoveUselessWhiteSpacesAtLineStarts(onChangeElement.Value);
            // For materials the parent is the template material with the same prototype, and the
            // generator is registered on it as its main generator or under a sub-generator key.
            if (typeof (T) == typeof (Material))
            {
              Material material = TemplatesManager.Materials.FirstOrDefault<Material>((Func<Material, bool>) (m => m.Prototype == templateGenerator.Prototype));
              if (material == null)
              {
                MessageCenter.Instance.ErrorMessage("Error occured because material prototype \"" + templateGenerator.Prototype + "\" was not found in templates.", string.Empty, false, (Log) null);
                return (TemplateGenerator<T>) null;
              }
              templateGenerator.ParentObject = (T) (object) material;
              if (templateGenerator.IsSubGenerator)
                material.SubGenerators[TemplatesManager.GetGenOrSubGenKey(material.Prototype, templateGenerator.Name)] = (object) templateGenerator as TemplateGenerator<Material>;
              else
                material.Generator = (object) templateGenerator as TemplateGenerator<Material>;
            }
            else if (typeof (T) == typeof (Plugin))
            {
              // Plugin generators are always registered as sub-generators, keyed by the plugin's
              // prototype and the generator name, whatever SubName says.
              Plugin plugin = TemplatesManager.Plugins.FirstOrDefault<Plugin>((Func<Plugin, bool>) (m => m.Prototype == templateGenerator.Prototype));
              if (plugin == null)
              {
                MessageCenter.Instance.ErrorMessage("Error occured because plugin prototype \"" + templateGenerator.Prototype + "\" was not found in templates.", string.Empty, false, (Log) null);
                return (TemplateGenerator<T>) null;
              }
              templateGenerator.ParentObject = (T) (object) plugin;
              plugin.SubGenerators[TemplatesManager.GetGenOrSubGenKey(plugin.Prototype, templateGenerator.Name)] = (object) templateGenerator as TemplateGenerator<Plugin>;
            }
            else if (!(typeof (T) == typeof (ElementType)) && !(typeof (T) == typeof (AmCondition)) && !(typeof (T) == typeof (AmInterval)) && !(typeof (T) == typeof (AmTask)))
            {
              // ElementType and the three analytic-model types pass through without a parent, so
              // their ParentObject stays at its default; any other T is rejected here.
              throw new NotImplementedException();
            }
            foreach (XElement parameterElement in element.Elements())
            {
              // Every child element except the two script elements is read as a parameter.
              if (!(parameterElement.Name.LocalName == "GeneratePython") && !(parameterElement.Name.LocalName == "OnChangePython"))
              {
                TemplateParameter<T> p = TemplateParameter<T>.DeserializeAbstractFromTemplate(parameterElement, templateGenerator.ParentObject, templateGenerator);
                // A later parameter with the same name replaces an earlier one.
                templateGenerator.Parameters[p.Name] = p;
                // Each parameter's tab section is registered as visible and enabled, which gives
                // the validation checks the tab entries they index. A section shared by several
                // parameters is simply set again.
                templateGenerator.TabSections[p.TabSection] = new RichVisibility(p.TabSection, Visibility.Visible, true);
              }
            }
            return templateGenerator;
          }
        }
}
