/*
 * Groups several template parameters as the columns of a table, where each column keeps its own
 * GridValues list and a row is the same index across every column. Row operations touch each
 * column in turn and then fire ValuesWereChanged. Validity combines the columns' checks with an
 * optional rule that the table has at least one row. On-change scripts are built by prefixing the
 * owner's script to a call of the named function with the row index. Serialization nests each
 * column's element inside the grid element; reading a template rebuilds the columns from the child
 * elements, while reading a project matches them by Name.
 */
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data;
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

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("GridParameter")]
    public sealed class GridTemplateParameter<T> : TemplateParameter<T>
        where T : IProjectEntity, ITemplated<T>
    {
        #region Fields

        /// <summary>
        /// Visibility of the row buttons, read from the ButtonsVisibility attribute.
        /// </summary>
        private Visibility _buttonsVisibility;
        /// <summary>
        /// When true, IsValid fails for a table with no rows.
        /// </summary>
        private bool _cannotBeEmpty;

        #endregion

        #region Events

        /// <summary>
        /// Raised after AddRow, RemoveRow or RemoveAllRows has changed every column; not raised by
        /// edits made directly to single cells.
        /// </summary>
        public event Action ValuesWereChanged;

        #endregion

        #region Constructors

        /// <summary>
        /// Starts with no columns; DeserializeFromTemplate uses it and then adds columns from the
        /// child elements.
        /// </summary>
        private GridTemplateParameter(string name, string key, T parentObject,
                                      TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen) 
        {
            this.Columns = new List<TemplateParameter<T>>();
        }
        
        public GridTemplateParameter(string name, string key, T parentObject,
                                     TemplateGenerator<T> parentGenOrSubGen,
                                     IEnumerable<TemplateParameter<T>> parameters)
            : base(name, key, parentObject, parentGenOrSubGen) 
        {
            // Copies the given sequence into a new list, so later changes to the caller's
            // collection don't affect Columns.
            this.Columns = new List<TemplateParameter<T>>(parameters);
        }

        public GridTemplateParameter(GridTemplateParameter<T> parameter, string newName, T newParentObject,
                                     TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            this.ButtonsVisibility = parameter.ButtonsVisibility;
            this.CannotBeEmpty = parameter.CannotBeEmpty;
            this.OnSelectionChangeFunction = parameter.OnSelectionChangeFunction;

            this.Columns = new List<TemplateParameter<T>>();
            // Each column is cloned under its own name for the new parent and pointed back at this
            // grid, so the copy shares no column objects with the source.
            foreach (TemplateParameter<T> giTempl in parameter.Columns)
            {
                TemplateParameter<T> param = giTempl.Clone(giTempl.Name, newParentObject, newParentGenOrSubGen);
                param.ParentGridParameter = this;
                this.Columns.Add(param);
            }
        }

        #endregion

        #region Properties

        public List<TemplateParameter<T>> Columns { get; private set; }

        public override bool IsValid
        {
            get
            {
                // Checks only the first column's count; the row methods add to and remove from
                // every column together, so column 0's count equals the row count. A null
                // GridValues list isn't treated as empty.
                if (this.CannotBeEmpty && Columns.Count > 0 &&
                    Columns[0].GridValues != null && Columns[0].GridValues.Count == 0)
                    return false;

                // A table that passes the row check is valid only if every column is; an empty
                // column list gives true.
                bool ret = true;
                foreach (TemplateParameter<T> tp in this.Columns)
                    ret = ret && tp.IsValid;

                return ret;
            }
        }

        public override bool IsStandardValid
        {
            get
            {
                bool ret = true;
                // The grid passes the standard check only when every column does.
                foreach (TemplateParameter<T> tp in this.Columns)
                    ret = ret && tp.IsStandardValid;

                return ret;
            }
        }

        public Visibility ButtonsVisibility
        {
            get { return this._buttonsVisibility; }
            set
            {
                if (this._buttonsVisibility != value)
                {
                    this._buttonsVisibility = value;
                    this.RaisePropertyChanged(() => this.ButtonsVisibility);
                }
            }
        }

        public bool CannotBeEmpty
        {
            get { return this._cannotBeEmpty; }
            set
            {
                if (this._cannotBeEmpty != value)
                {
                    this._cannotBeEmpty = value;
                    this.RaisePropertyChanged(() => this.CannotBeEmpty);
                }
            }
        }

        /// <summary>
        /// Name of a script function for selection changes, copied on clone and read from the
        /// OnSelectionChange attribute.
        /// </summary>
        public string OnSelectionChangeFunction { get; set; }

        #endregion

        #region Methods

        public void ExecuteOnChangeFunction(string onChangeFunction, int rowIndex)
        {
            // Nothing runs when GetOnChangeScript returns null for a blank function name; the
            // script's result is discarded.
            string script = this.GetOnChangeScript(onChangeFunction, rowIndex);

            if (script != null)
            {
                object ret;
                ScriptingEngine.Instance.Execute(script, false, out ret);
            }
        }

        /// <summary>
        /// Builds the text to run: the owner's on-change script followed by a call of the function
        /// with the row index, e.g. function "f" and row 2 yield script + "\nf(2)\n".
        /// </summary>
        public string GetOnChangeScript(string onChangeFunction, int selectedRowIndex)
        {
            string onChangeScript = null;
            if (string.IsNullOrWhiteSpace(onChangeFunction))
                return null;

            // The base script depends on the stage: the generator, the sub-generator, or in Edit
            // the material or plugin being edited; other parent types and unknown stages throw
            // NotImplementedException.
            switch (this.Stage)
            {
                case TemplateStage.Generator:
                    onChangeScript = this.ParentGenerator.OnChangeScript; break;

                case TemplateStage.SubGenerator:
                    onChangeScript = this.ParentSubGenerator.OnChangeScript; break;

                case TemplateStage.Edit:

                    if (this.ParentObject is AtenaStudio.Preprocessor.Data.Materials.Material)
                        onChangeScript = (this.ParentObject as AtenaStudio.Preprocessor.Data.Materials.Material).OnChangeScript;

                    else if (this.ParentObject is Plugin)
                        onChangeScript = (this.ParentObject as Plugin).OnChangeScript;

                    else throw new NotImplementedException();
                    break;

                // With no stage there is no base script, so only the function call is returned.
                case TemplateStage.None: break;

                default: throw new NotImplementedException();
            }

            if (onChangeScript == null)
                onChangeScript = string.Empty;

            return onChangeScript + '\n' + onChangeFunction +
                     '(' + selectedRowIndex.ToString() + ')' + '\n';
        }

        public void AddRow()
        {
            // Adds a null value to each column so that all columns keep the same length.
            foreach (TemplateParameter<T> t in this.Columns)
                t.AddValue(null);
            if (this.ValuesWereChanged != null)
                this.ValuesWereChanged();
        }

        public void RemoveRow(int index)
        {
            // Removes the same index from each column; the index check is left to each column's
            // RemoveValue.
            foreach (TemplateParameter<T> t in this.Columns)
                t.RemoveValue(index);
            if (this.ValuesWereChanged != null)
                this.ValuesWereChanged();
        }

        public void RemoveAllRows()
        {
            foreach (TemplateParameter<T> t in this.Columns)
                t.RemoveAllValues();
            if (this.ValuesWereChanged != null)
                this.ValuesWereChanged();
        }

        public override TemplateParameter<T> Clone(string newName, T newParentObject,
                                                   TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new GridTemplateParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        /// <summary>
        /// The grid has no single value of its own; callers work with the column parameters
        /// instead.
        /// </summary>
        public override void SetValue(object value)
        {
            throw new NotImplementedException();
        }

        public override object GetValue()
        {
            throw new NotImplementedException();
        }

        public override string GetValueToInp()
        {
            throw new NotImplementedException();
        }

        #region Serialization

        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute sna = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);

            writer.WriteStartElement(sna.Name);
            // Columns are written as child elements after the grid's own attributes, the form both
            // deserialization methods read back.
            base.Serialize(writer);

            foreach (TemplateParameter<T> tp in this.Columns)
                tp.Serialize(writer);

            writer.WriteEndElement();
        }

        private static void deserializeCommon(XElement element, GridTemplateParameter<T> parameter)
        {
            XAttribute attr = element.Attribute("ButtonsVisibility");
            Visibility buttonsVis;
            bool collapseIfZero;
            // A missing attribute, or one that doesn't parse, leaves the current setting
            // unchanged.
            if (attr != null && ParserHelper.TryParseVisibility(attr.Value, out buttonsVis, out collapseIfZero))
                parameter.ButtonsVisibility = buttonsVis;

            attr = element.Attribute("CannotBeEmpty");
            bool cannotBeEmpty;
            if (attr != null && ParserHelper.TryParse(attr.Value, out cannotBeEmpty))
                parameter.CannotBeEmpty = cannotBeEmpty;

            attr = element.Attribute("OnSelectionChange");
            string onSelectionChange;
            if (attr != null && ParserHelper.TryParse(attr.Value, out onSelectionChange))
                parameter.OnSelectionChangeFunction = onSelectionChange;
        }

        public static GridTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject,
                                                                       TemplateGenerator<T> parentGenOrSubGen)
        {
            string name, key;
            GridTemplateParameter<T> param;

            // False means the element can't produce a parameter; otherwise an existing one may
            // come back through param.
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out name, out key, out param))
                return null;

            GridTemplateParameter<T> returnParam = null;
            if (param != null)
                returnParam = param;
            else
                returnParam = new GridTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);

            returnParam.StartDeserializing();

            DeserializeCommon(element, returnParam);
            deserializeCommon(element, returnParam);

            // Each child element becomes a column in document order; children that don't
            // deserialize to a parameter are skipped and take no column index.
            foreach (XElement columnElement in element.Elements())
            {
                TemplateParameter<T> templArea = DeserializeAbstractFromTemplate(columnElement, returnParam.ParentObject,
                                                                                 returnParam.ParentGenerator);
                if (templArea != null)
                {
                    // Every added column ends up with a list, even an empty one, so the row
                    // methods and the row count work on it.
                    if (templArea.GridValues == null)
                        templArea.GridValues = new List<GridTemplateCell<T>>();

                    // The column's index is its position in Columns, e.g. the third column added
                    // gets 2.
                    templArea.GridColumnIndex = returnParam.Columns.Count;
                    returnParam.Columns.Add(templArea);

                    templArea.ParentGridParameter = returnParam;
                }
            }

            returnParam.EndDeserializing();

            return returnParam;
        }

        public static void DeserializeFromProject(XElement element, GridTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);

            // Adds no columns: each child is matched by its Name attribute to an existing column,
            // and unnamed or unknown children are ignored.
            foreach (XElement columnElement in element.Elements())
            {
                string paramName = columnElement.Attribute("Name")?.Value;
                if (paramName != null)
                {
                    TemplateParameter<T> param = parameter.Columns.FirstOrDefault(p => p.Name == paramName);
                    if (param != null)
                    {
                        DeserializeAbstractFromProject(columnElement, param);

                        if (param.GridValues == null)
                            param.GridValues = new List<GridTemplateCell<T>>();
                    }
                }
            }
        }

        #endregion // Serialization

        #endregion // Methods

    }
}
