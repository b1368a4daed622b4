/*
 * Defines a template parameter that lays out other parameters as a grid and holds no value of its
 * own. Its settings are column and row counts, optional column and row headers, and a grid-line
 * flag. DeserializeFromTemplate reuses an existing parameter or builds a new one. It then reads
 * the shared base attributes, followed by the grid attributes, all between StartDeserializing and
 * EndDeserializing. DeserializeFromProject applies the same two readers to an instance the caller
 * already has. Serialize writes an element named by the class's SerializeName attribute and lets
 * the base class fill in its content.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    /// <summary>
    /// Serialize looks this name up by reflection on the runtime type, so it becomes the XML
    /// element name.
    /// </summary>
    [SerializeName("Grid")]
    public sealed class GridViewParameter<T> : TemplateParameter<T>
        where T : IProjectEntity, ITemplated<T>
    {
        #region Constructors

        /// <summary>
        /// Used only by DeserializeFromTemplate; counts start at zero and headers at null until
        /// deserializeCommon reads the element.
        /// </summary>
        private GridViewParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : base(name, key, parentObject, parentGenOrSubGen)
        {
            ShowGridLines = false;
        }

        public GridViewParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen, IEnumerable<TemplateParameter<T>> parameters) : base(name, key, parentObject, parentGenOrSubGen)
        {
            ShowGridLines = false;
        }

        /// <summary>
        /// Copy constructor behind Clone. Header arrays are copied with ToArray, so the clone and
        /// the source never share an array, and a null header list stays null.
        /// </summary>
        public GridViewParameter(GridViewParameter<T> parameter, string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
            : base(parameter, newName, newParentObject, newParentGenOrSubGen)
        {
            ShowGridLines = parameter.ShowGridLines;
            ColumnsCount = parameter.ColumnsCount;
            RowsCount = parameter.RowsCount;
            ColumnsHeaders = parameter.ColumnsHeaders == null ? null : parameter.ColumnsHeaders.ToArray();
            RowsHeaders = parameter.RowsHeaders == null ? null : parameter.RowsHeaders.ToArray();
        }

        #endregion //Constructors

        #region Properties

        public int ColumnsCount { get; private set; }

        public int RowsCount { get; private set; }

        public string[] ColumnsHeaders { get; private set; }

        public string[] RowsHeaders { get; private set; }

        public bool ShowGridLines { get; private set; }

        #endregion //Properties

        #region Methods

        /// <summary>
        /// Clone delegates to the copy constructor so the grid settings travel with the new name,
        /// parent object and generator.
        /// </summary>
        public override TemplateParameter<T> Clone(string newName, T newParentObject, TemplateGenerator<T> newParentGenOrSubGen)
        {
            return new GridViewParameter<T>(this, newName, newParentObject, newParentGenOrSubGen);
        }

        // A layout grid arranges other parameters and holds no value of its own, like a separator.
        public override object GetValue()
        {
            throw new NotImplementedException();
        }

        public override void SetValue(object value)
        {
            throw new NotImplementedException();
        }

        public override string GetValueToInp()
        {
            throw new NotImplementedException();
        }

        #endregion //Methods

        #region Serialization

        #region Serialize

        /// <summary>
        /// The base attributes must be written after WriteStartElement and before WriteEndElement,
        /// or they would land on the wrong element.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var serializeName = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(serializeName.Name);

            base.Serialize(writer);

            writer.WriteEndElement();
        }
        #endregion

        #region Deserialize

        /// <summary>
        /// Each attribute is optional, and one that is missing or fails to parse leaves the current
        /// value untouched. Headers are read after counts and overwrite them: ColumnsCount="5" with
        /// ColumnsHeaders="A,B,C" ends with ColumnsCount 3.
        /// </summary>
        private static void deserializeCommon(XElement element, GridViewParameter<T> parameter)
        {
            var attr = element.Attribute("ColumnsCount");
            if (attr != null && ParserHelper.TryParse(attr.Value, out int columnsCount, MessageDisplayType.None))
                parameter.ColumnsCount = columnsCount;

            attr = element.Attribute("RowsCount");
            if (attr != null && ParserHelper.TryParse(attr.Value, out int rowsCount, MessageDisplayType.None))
                parameter.RowsCount = rowsCount;

            attr = element.Attribute("ColumnsHeaders");
            if (attr != null && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out string[] columnsHeaders, MessageDisplayType.None))
            {
                parameter.ColumnsHeaders = columnsHeaders;
                parameter.ColumnsCount = columnsHeaders.Length;
            }

            attr = element.Attribute("RowsHeaders");
            if (attr != null && ParserHelper.TryParseArraySeparatedByComma(attr.Value, out string[] rowsHeaders, MessageDisplayType.None))
            {
                parameter.RowsHeaders = rowsHeaders;
                parameter.RowsCount = rowsHeaders.Length;
            }

            attr = element.Attribute("ShowGridLines");
            if (attr != null && ParserHelper.TryParse(attr.Value, out bool showGridLines, MessageDisplayType.None))
                parameter.ShowGridLines = showGridLines;
        }

        // KEY IDEA: to create parameters, if is exist, take it Parameters property, and return it, if not create a new 
        public static GridViewParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            // When the base helper rejects the element, no parameter is produced and the caller
            // receives null.
            if (!DeserializeFromTemplate<GridViewParameter<T>>(element, parentObject, parentGenOrSubGen, out var name, out var key, out var existingParameter))
                return null;

            GridViewParameter<T> parameter = null;
            if (existingParameter != null)
                parameter = existingParameter;
            else
                parameter = new GridViewParameter<T>(name, key, parentObject, parentGenOrSubGen);

            // The Start/EndDeserializing bracket marks the parameter as loading while its
            // attributes are applied.
            parameter.StartDeserializing();

            // The base reader runs first so the shared attributes are in place before the
            // grid-specific ones.
            DeserializeCommon(element, parameter);

            deserializeCommon(element, parameter);

            parameter.EndDeserializing();

            return parameter;
        }

        /// <summary>
        /// Applies the attributes to an existing instance without the Start/EndDeserializing
        /// bracket, so any bracketing is left to the caller.
        /// </summary>
        public static void DeserializeFromProject(XElement element, GridViewParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);

            deserializeCommon(element, parameter);
        }

        #endregion
        #endregion
    }
}
