/*
 * Holds a template parameter whose value is a set of linked project entities: materials, element
 * types, AmParameters, load cases, monitors, conditions or tasks. The value is kept either as one
 * array or as one array per grid row. Values arrive as entities, entity arrays or comma-separated
 * name strings. During import, names are held in the name fields; after a project is read, ids are
 * held in the id fields; Link later resolves either kind into entities from the DataCenter
 * collections. Prototypes decides which entity kind the parameter targets, through the
 * Is...Parameter checks that drive AvailableLinkedItems and Link. Serialize writes entity ids,
 * DeserializeFromProject reads them back into the id fields, and UpdateLinkIds rebuilds those
 * fields from the current values.
 */
namespace AtenaStudio.Preprocessor.Data.Templating
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Xml;
    using System.Xml.Linq;
    using AtenaStudio.Common.Validation;
    using Preprocessor.Attributes;
    using Preprocessor.Data;
    using Preprocessor.Data.AnalyticModel;
    using Preprocessor.Data.ElementTypes;
    using Preprocessor.Data.Materials;
    using Preprocessor.Data.Storage;
    using Preprocessor.Helpers;
    using Preprocessor.Interfaces;
    using Preprocessor.Messaging;
    using Preprocessor.Settings;

    /// <summary>
    /// Serialize looks this attribute up on the runtime type to name the XML element it writes, so
    /// changing it changes the element name in saved output.
    /// </summary>
    [SerializeName("MultiLinkParameter")]
    public sealed class MultiLinkTemplateParameter<T>
        : TemplateParameter<T>, ILinked
        where T : IProjectEntity, ITemplated<T>
        {
        #region Fields
        /// <summary>
        /// Current single (non-grid) selection, null until assigned or linked. Link writes this
        /// field directly rather than through LinkedItems, so its assignments raise no change
        /// notifications.
        /// </summary>
        private IProjectEntity[] _linkedItems;
        /// <summary>
        /// Entity ids taken from the LinkedItems attribute by DeserializeFromProject, or rebuilt by
        /// UpdateLinkIds; outside import, Link resolves them into _linkedItems.
        /// </summary>
        private int[] _linkedItemLinkIds;
        /// <summary>
        /// Entity names recorded by the unindexed SetValue while importing, for Link to resolve
        /// later. An empty list, from an empty string, still counts as pending in Link's early-exit
        /// check, because only null is treated as nothing to do.
        /// </summary>
        private List<string> _linkedItemLinkNames;

        /// <summary>
        /// One id array per grid row, from LinkedItems child elements or UpdateLinkIds; outside
        /// import, Link rebuilds GridValues from these rows.
        /// </summary>
        private List<int[]> _gridLinkedItemLinkIds;
        /// <summary>
        /// One name list per grid row, filled while importing by InsertValue and overwritten by the
        /// indexed SetValue. It is created on first use; Link pairs list i with grid row i.
        /// </summary>
        private List<List<string>> _gridLinkedItemLinkNames;
        #endregion

        #region Constructors
        public MultiLinkTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
            : base(name, key, parentObject, parentGenOrSubGen)
        {
        }

        /// <summary>
        /// Prototypes is copied into a new array, so later changes to one parameter's prototype
        /// list don't reach the other. LinkedItems, however, assigns the same array reference, so
        /// both parameters share it until one of them gets a new array. Going through the setter
        /// runs its notification path as for any other assignment.
        /// </summary>
        public MultiLinkTemplateParameter(MultiLinkTemplateParameter<T> parameter, string newName, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
            : base(parameter, newName, parentObject, parentGenOrSubGen)
        {
            Prototypes = parameter.Prototypes?.ToArray();
            LinkedItems = parameter.LinkedItems;
        }
        #endregion

        #region Properties
        public IProjectEntity[] LinkedItems
        {
            get
            {
                return _linkedItems;
            }

            set
            {
                // Reference comparison: assigning a different array with the same entities still
                // counts as a change, while changing elements of the current array in place raises
                // nothing.
                if (_linkedItems != value)
                {
                    _linkedItems = value;

                    // While deserializing, only the property-changed event is raised; per-item
                    // notifications and the on-change function are skipped.
                    if (Deserializing == false)
                    {
                        // One OnParameterChanged call per linked item, keyed by the item's name,
                        // then a single ExecuteOnChangeFunction call after all of them.
                        foreach (var item in _linkedItems)
                        {
                            OnParameterChanged(item.Name, null);
                        }

                        ExecuteOnChangeFunction();
                    }

                    RaisePropertyChanged(() => LinkedItems);
                }
            }
        }

        /// <summary>
        /// Candidates come from the first kind that matches, checked in this order: materials,
        /// element types, AmParameters, monitors, conditions, tasks, load cases. Only entities
        /// whose Prototype is listed in Prototypes qualify, and a new array is built on each read.
        /// If no kind matches, or Prototypes is null, the result is empty.
        /// </summary>
        public IProjectEntity[] AvailableLinkedItems
        {
            get
            {
                if (IsMaterialParameter() == true)
                {
                    // For example, with Prototypes ["A"] and materials whose prototypes are A, B
                    // and A, the two A materials are returned in collection order.
                    return DataCenter.Instance.Materials.Where(m => m.Prototype is not null && Prototypes is not null && Prototypes.Contains(m.Prototype!)).ToArray();
                }

                if (IsElementTypeParameter() == true)
                {
                    return DataCenter.Instance.ElementTypes.Where(m => m.Prototype is not null && Prototypes is not null && Prototypes.Contains(m.Prototype!)).ToArray();
                }

                if (IsAmParametersParameter() == true)
                {
                    return DataCenter.Instance.AmParameters.Where(m => m.Prototype is not null && Prototypes is not null && Prototypes.Contains(m.Prototype!)).ToArray();
                }

                if (IsAmMonitorParameter() == true)
                {
                    return DataCenter.Instance.AmMonitors.Where(m => m.Prototype is not null && Prototypes is not null && Prototypes.Contains(m.Prototype!)).ToArray();
                }

                if (IsAmConditionParameter() == true)
                {
                    return DataCenter.Instance.AmConditions.Where(m => m.Prototype is not null && Prototypes is not null && Prototypes.Contains(m.Prototype!)).ToArray();
                }

                if (IsAmTaskParameter() == true)
                {
                    return DataCenter.Instance.AmTasks.Where(m => m.Prototype is not null && Prototypes is not null && Prototypes.Contains(m.Prototype!)).ToArray();
                }

                if (IsAmLoadCaseParameter() == true)
                {
                    return DataCenter.Instance.AmLoadCases.Where(m => m.Prototype is not null && Prototypes is not null && Prototypes.Contains(m.Prototype!)).ToArray();
                }

                return Array.Empty<IProjectEntity>();
            }
        }

        /// <summary>
        /// Prototype names that pick the entity kind and filter candidates. When it is null, every
        /// Is...Parameter check returns false, so AvailableLinkedItems is empty and Link resolves
        /// no single ids.
        /// </summary>
        public string[]? Prototypes { get; set; }

        /// <summary>
        /// Any non-null LinkedItems counts as valid, even an empty array. Without LinkedItems,
        /// validity falls to the grid: an empty grid is valid, otherwise every cell needs a
        /// non-null value. Having neither is invalid.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                if (LinkedItems is null)
                {
                    if (GridValues is not null)
                    {
                        // For example, a grid of three cells with one null value is invalid, while
                        // a grid of zero cells is valid.
                        return GridValues.Count == 0
                            || GridValues.All(i => i.Value is not null);
                    }

                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Per-column error text for data binding: a collapsed parameter never reports an error,
        /// and only the Values and LinkedItems columns are checked; every other column gets null.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string? result = null;

                if (Visibility == Visibility.Collapsed)
                {
                    return result;
                }

                if (columnName == "Values" || columnName == nameof(LinkedItems))
                {
                    // The missing-selection message takes precedence; the standard validation is
                    // consulted only when IsValid passes.
                    if (IsValid == false)
                    {
                        string parameterValue = "an entity";
                        // ErrorMessageExt is read right after BuildMessages, so the returned text
                        // is whatever that call produced for this parameter.
                        Validator.BuildMessages(ErrorType.Error, string.Format("Parameter \"{0}\" has not selected {1}.", Name, parameterValue));
                        result = Validator.ErrorMessageExt;
                    }
                    else if (IsStandardValid == false)
                    {
                        result = Validator.ErrorMessageExt;
                    }
                }

                return result;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Copies through the copy constructor, so the clone gets its own Prototypes array but
        /// shares the LinkedItems array.
        /// </summary>
        public override TemplateParameter<T> Clone(string newName, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            return new MultiLinkTemplateParameter<T>(this, newName, parentObject, parentGenOrSubGen);
        }

        /// <summary>
        /// Returns the single selection array itself, or null when nothing has been assigned or
        /// linked; grid rows are not part of this value.
        /// </summary>
        public override object GetValue()
        {
            return LinkedItems;
        }

        /// <summary>
        /// Exposes the prototype-filtered candidates; each call queries the DataCenter collections
        /// again.
        /// </summary>
        public override object?[]? GetAvailableValues()
        {
            return AvailableLinkedItems;
        }

        /// <summary>
        /// Accepts an entity array directly, or a string of names. A null value is ignored and
        /// leaves the selection unchanged; any other type throws NotImplementedException.
        /// </summary>
        public override void SetValue(object? value)
        {
            if (value is not null)
            {
                if (value is IProjectEntity[] linkeds)
                {
                    LinkedItems = value as IProjectEntity[];
                }
                else if (value is string stringValue)
                {
                    // One surrounding pair of square brackets is removed, so "[a, b]" becomes "a,
                    // b" and "[]" becomes empty. The stripped text is used only to detect an empty
                    // list; the parse below works on the original string.
                    string text = stringValue.ToString();
                    if (text.StartsWith("[") && text.EndsWith("]"))
                    {
                        text = text.Length > 2
                            ? text.Substring(1, text.Length - 2)
                            : string.Empty;
                    }

                    // An empty list while importing is recorded as an empty pending name list.
                    // Otherwise the selection becomes an empty array, which goes through the
                    // setter and fires its notifications.
                    if (text == string.Empty)
                    {
                        if (ActiveState.Importing == true)
                        {
                            _linkedItemLinkNames = new List<string>();
                        }
                        else
                        {
                            LinkedItems = Array.Empty<IProjectEntity>();
                        }

                        return;
                    }

                    // If the string does not parse as a comma-separated list, nothing changes and
                    // no message is logged.
                    if (ParserHelper.TryParseArraySeparatedByComma(value.ToString(), out string[] result) == true)
                    {
                        // During import the names are only stored; Link resolves them once the
                        // entities exist.
                        if (ActiveState.Importing == true)
                        {
                            _linkedItemLinkNames = result.ToList();
                            return;
                        }

                        List<IProjectEntity> objects = new();
                        // Each name is looked up in a fixed order: materials, element types,
                        // AmParameters, load cases, monitors, conditions, tasks. The first
                        // collection holding an entity with that exact name wins, so a name shared
                        // by a material and a task resolves to the material.
                        foreach (string name in result)
                        {
                            IProjectEntity? foundObject = null;

                            Material? findMaterial = DataCenter.Instance.Materials
                                                                        .FirstOrDefault(m => m.Name == name);
                            if (findMaterial is not null)
                            {
                                foundObject = findMaterial;
                            }

                            if (foundObject is null)
                            {
                                ElementType? findElementType = DataCenter.Instance.ElementTypes
                                                                                  .FirstOrDefault(el => el.Name == name);
                                if (findElementType is not null)
                                {
                                    foundObject = findElementType;
                                }
                            }

                            if (foundObject is null)
                            {
                                AmParameters? findAmParameters = DataCenter.Instance.AmParameters
                                                                                    .FirstOrDefault(p => p.Name == name);
                                if (findAmParameters is not null)
                                {
                                    foundObject = findAmParameters;
                                }
                            }

                            if (foundObject is null)
                            {
                                AmLoadCase? findAmLoadCase = DataCenter.Instance.AmLoadCases
                                                                                .FirstOrDefault(p => p.Name == name);
                                if (findAmLoadCase is not null)
                                {
                                    foundObject = findAmLoadCase;
                                }
                            }

                            if (foundObject is null)
                            {
                                AmMonitor? findAmMonitor = DataCenter.Instance.AmMonitors
                                                                               .FirstOrDefault(p => p.Name == name);
                                if (findAmMonitor is not null)
                                {
                                    foundObject = findAmMonitor;
                                }
                            }

                            if (foundObject is null)
                            {
                                AmCondition? findAmCondition = DataCenter.Instance.AmConditions
                                                                                  .FirstOrDefault(p => p.Name == name);
                                if (findAmCondition is not null)
                                {
                                    foundObject = findAmCondition;
                                }
                            }

                            if (foundObject is null)
                            {
                                AmTask? findAmTask = DataCenter.Instance.AmTasks
                                                                        .FirstOrDefault(p => p.Name == name);
                                if (findAmTask is not null)
                                {
                                    foundObject = findAmTask;
                                }
                            }

                            // Unresolved names are logged and dropped, and the rest keep their
                            // input order. For example, "a, x, b" with x unknown gives [a, b] and
                            // one error message.
                            if (foundObject is not null)
                            {
                                objects.Add(foundObject);
                            }
                            else
                            {
                                MessageLoggingCenter.Instance.ErrorMessage(string.Format("Argument \"{0}\" of a method SetValue() was not found.", name));
                            }
                        }

                        // A new array is assigned each time, so the setter's reference check
                        // always sees a change and notifies, even when the same entities were
                        // chosen again.
                        LinkedItems = objects.ToArray();
                        return;
                    }
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Finds the linked entity named linkItemName and returns its template parameter named
        /// parameterName. Returns null when nothing is linked, no linked item has that name, or the
        /// parameter isn't found. With duplicate names the first match is used. The entity is cast
        /// to IHasTemplateParameters&lt;T&gt; and dereferenced, so a linked item with that name
        /// must implement that interface.
        /// </summary>
        public TemplateParameter<T>? GetBaseParameters(string parameterName, string linkItemName)
        {
            if (LinkedItems is null ||
                LinkedItems.All(i => i.Name != linkItemName) == true)
            {
                return null;
            }

            var linkItem = LinkedItems.First(i => i.Name == linkItemName) as IHasTemplateParameters<T>;
            if (FindHelper.TryFindEntity(parameterName, linkItem!.Parameters, out TemplateParameter<T>? foundParameter) == false)
            {
                return null;
            }

            return foundParameter;
        }

        /// <summary>
        /// Writes the linked entities' names, not their ids, as one comma-separated string; an
        /// unset selection yields an empty string and grid rows are not included.
        /// </summary>
        public override string GetValueToInp()
        {
            if (LinkedItems is not null)
            {
                return ConvertHelper.ToStringSeparatedByComma(LinkedItems.Select(i => i.Name).ToArray(), null, null, true);
            }

            return string.Empty;
        }

        /// <summary>
        /// Sets grid cell index to a single entity, a name list, an entity array, or an empty array
        /// for null. Other types throw. During import, a name list is stored only for an existing
        /// row index and leaves the cell untouched.
        /// </summary>
        public override void SetValue(object? value, int index, bool isBaseValue = true)
        {
            // newValue stays null when an imported name list is recorded or the string does not
            // parse. The cell is then left untouched, though the GridValues change is still
            // raised.
            IProjectEntity[]? newValue = null;

            IProjectEntity? foundObject = null;
            // A single entity of one of the seven known kinds becomes a one-element array.
            if (value is Material mat)
            {
                foundObject = mat;
            }
            else if (value is AmParameters ampar)
            {
                foundObject = ampar;
            }
            else if (value is AmLoadCase amlc)
            {
                foundObject = amlc;
            }
            else if (value is AmMonitor ammo)
            {
                foundObject = ammo;
            }
            else if (value is AmTask amt)
            {
                foundObject = amt;
            }
            else if (value is AmCondition amc)
            {
                foundObject = amc;
            }
            else if (value is ElementType el)
            {
                foundObject = el;
            }

            if (foundObject is not null)
            {
                newValue = new IProjectEntity[] { foundObject };
            }
            else if (value is string stringValue)
            {
                // If parsing fails, newValue stays null and no cell is written.
                if (ParserHelper.TryParseArraySeparatedByComma(value.ToString(), out string[] result) == true)
                {
                    if (ActiveState.Importing == true)
                    {
                        if (_gridLinkedItemLinkNames is null)
                        {
                            _gridLinkedItemLinkNames = new List<List<string>>();
                        }

                        // Import only overwrites an existing row: an index equal to Count is
                        // rejected here, unlike in InsertValue, which accepts it as an append.
                        if (index < 0 || index >= _gridLinkedItemLinkNames.Count)
                        {
                            return;
                        }

                        _gridLinkedItemLinkNames[index] = result.ToList();
                    }
                    else
                    {
                        // Outside import, names are resolved with DataHelper.TryFindEntity, and
                        // unknown names are dropped without any logged message, unlike in the
                        // unindexed SetValue.
                        List<IProjectEntity> objects = new();
                        foreach (string name in result)
                        {
                            if (DataHelper.TryFindEntity(name, out IProjectEntity? projObject) == true)
                            {
                                objects.Add(projObject!);
                            }
                        }

                        newValue = objects.ToArray();
                    }
                }
            }
            else if (value is null)
            {
                // A null value clears the cell to an empty array rather than leaving it unchanged.
                newValue = Array.Empty<IProjectEntity>();
            }
            else if (value is IProjectEntity[] projects)
            {
                newValue = value as IProjectEntity[];
            }
            else
            {
                throw new NotImplementedException();
            }

            // CanSetValue decides whether this index may be written; when it refuses, the value is
            // discarded.
            if (newValue is not null &&
                CanSetValue(index) == true)
            {
                // The cell is rewritten only when its contents differ: a value that isn't an
                // array, a different length and a different order all count. For example, [a, b]
                // replaced by [b, a] is written, but [a, b] replaced by a new [a, b] is not.
                if (GridValues![index].Value is not IProjectEntity[] gridValues ||
                    gridValues.Length != newValue.Length ||
                    gridValues.SequenceEqual(newValue) == false)
                {
                    GridValues[index].SetValue(newValue);
                }
            }

            // Raised on every path except the early return for a rejected import index.
            RaisePropertyChanged(() => GridValues);
        }

        /// <param name="value">Can be null: insert all available linked items in GridValues
        /// Can be string: convert it to IProjectEntity and insert it in GridValues
        /// Can be IProjectEntity: insert it in GridValues
        /// Other values aren't allowed</param>
        /// <param name="index"> Index of inserted value</param>
        public override void InsertValue(object? value, int index)
        {
            // newValue stays null when an imported name list is recorded or the string does not
            // parse; a cell holding null is still inserted below.
            IProjectEntity[]? newValue = null;

            IProjectEntity? foundObject = null;
            // The same seven entity kinds as in the indexed SetValue become one-element arrays.
            if (value is Material mat)
            {
                foundObject = mat;
            }
            else if (value is AmParameters ampar)
            {
                foundObject = ampar;
            }
            else if (value is AmLoadCase amlc)
            {
                foundObject = amlc;
            }
            else if (value is AmMonitor ammo)
            {
                foundObject = ammo;
            }
            else if (value is AmTask amt)
            {
                foundObject = amt;
            }
            else if (value is AmCondition amc)
            {
                foundObject = amc;
            }
            else if (value is ElementType el)
            {
                foundObject = el;
            }

            if (foundObject is not null)
            {
                newValue = new IProjectEntity[] { foundObject };
            }
            else if (value is null)
            {
                // Unlike in the setters, null inserts a row pre-filled with every available
                // candidate rather than an empty row.
                newValue = AvailableLinkedItems.ToArray();
            }
            else if (value is string stringValue)
            {
                if (ParserHelper.TryParseArraySeparatedByComma(value.ToString(), out string[] result) == true)
                {
                    if (ActiveState.Importing == true)
                    {
                        if (_gridLinkedItemLinkNames is null)
                        {
                            _gridLinkedItemLinkNames = new List<List<string>>();
                        }

                        // Here the index may equal Count, which appends, matching the range
                        // List.Insert accepts.
                        if (index < 0 || index > _gridLinkedItemLinkNames.Count)
                        {
                            return;
                        }

                        // While importing, the names are kept aside and the grid cell below is
                        // inserted with a null value; Link later replaces row i with the entities
                        // resolved from name list i.
                        _gridLinkedItemLinkNames.Insert(index, result.ToList());
                    }
                    else
                    {
                        // Unknown names are dropped without a message, so a row can hold fewer
                        // entities than names given.
                        List<IProjectEntity> objects = new();
                        foreach (string name in result)
                        {
                            if (DataHelper.TryFindEntity(name, out IProjectEntity? projObject) == true)
                            {
                                objects.Add(projObject!);
                            }
                        }

                        newValue = objects.ToArray();
                    }
                }
            }
            else
            {
                throw new NotImplementedException();
            }

            // CanInsertValue gates the insert; the grid list is created on the first insert.
            if (CanInsertValue(index) == true)
            {
                GridValues ??= new List<GridTemplateCell<T>>();
                GridValues.Insert(index, new GridTemplateCell<T>(this, newValue));
            }

            RaisePropertyChanged(() => GridValues);
        }

        /// <summary>
        /// A missing grid and out-of-range indexes report valid; otherwise the cell only needs a
        /// non-null value, so an empty array passes.
        /// </summary>
        public override bool IsValidAt(int index)
        {
            if (GridValues is null ||
                index < 0 || index >= GridValues.Count)
            {
                return true;
            }

            return Validator.IsValid(Rule.NotNull(), GridValues[index].Value, ErrorType.Error);
        }

        /// <summary>
        /// Grid values take precedence: each row becomes a LinkedItems child element whose Value
        /// attribute holds comma-separated entity ids. Only when there are no grid rows is the
        /// single selection written, as a LinkedItems attribute of ids.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute nameAttribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(nameAttribute.Name);

            // Base content is written inside this parameter's element, ahead of the link data.
            base.Serialize(writer);

            if (GridValues is not null &&
                GridValues.Count > 0)
            {
                foreach (var item in GridValues)
                {
                    writer.WriteStartElement(nameof(LinkedItems));

                    // A row whose value isn't an entity array still gets an empty element, so the
                    // count of child elements matches the number of rows.
                    if (item.Value is IProjectEntity[] valueArray)
                    {
                        writer.WriteAttributeString("Value", ConvertHelper.ToStringSeparatedByComma(valueArray.Select(e => e.Id).ToArray(), null, null, false));
                    }

                    writer.WriteEndElement();
                }
            }
            else if (LinkedItems is not null &&
                LinkedItems.Length > 0)
            {
                // An empty selection writes nothing; on reading back the attribute is then absent,
                // so DeserializeFromProject takes the per-row path and finds no rows.
                writer.WriteAttributeString(nameof(LinkedItems), ConvertHelper.ToStringSeparatedByComma(LinkedItems.Select(i => i.Id).ToArray(), null, null, false));
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds a parameter from a template definition. The base helper either supplies a ready
        /// custom parameter or the name and key for a new one. Prototypes comes from the Prototypes
        /// attribute, and ValuesCount pre-creates that many grid rows. No linked items are read on
        /// this path.
        /// </summary>
        public static MultiLinkTemplateParameter<T>? DeserializeFromTemplate(XElement element,
                                                                          T parentObject,
                                                                          TemplateGenerator<T> parentGenOrSubGen)
        {
            if (DeserializeFromTemplate<MultiLinkTemplateParameter<T>>(element,
                                           parentObject,
                                           parentGenOrSubGen,
                                           out string? name,
                                           out string? key,
                                           out MultiLinkTemplateParameter<T>? customParameter) == false)
            {
                return null;
            }

            MultiLinkTemplateParameter<T>? newParameter = null;
            if (customParameter is not null)
            {
                newParameter = customParameter;
            }
            else
            {
                newParameter = new MultiLinkTemplateParameter<T>(name!, key!, parentObject, parentGenOrSubGen);
            }

            // Reading is bracketed by StartDeserializing and EndDeserializing, and the result is
            // returned only after EndDeserializing.
            newParameter.StartDeserializing();

            // The base DeserializeCommon runs first, then the private deserializeCommon adds
            // Prototypes; only the case of the first letter tells them apart.
            DeserializeCommon(element, newParameter);
            deserializeCommon(element, newParameter);

            // For example, ValuesCount="3" gives three cells holding null; a missing or unparsable
            // count leaves GridValues as the earlier steps left it.
            XAttribute? valuesCount = element.Attribute("ValuesCount");
            if (valuesCount is not null &&
                ParserHelper.TryParse(valuesCount.Value, out int count) == true)
            {
                newParameter.GridValues = new List<GridTemplateCell<T>>();

                for (int i = 0; i < count; i++)
                {
                    newParameter.GridValues.Add(new GridTemplateCell<T>(newParameter, null));
                }
            }

            newParameter.EndDeserializing();

            return newParameter;
        }

        /// <summary>
        /// Spaces are removed, then the list is split on commas or semicolons with empty entries
        /// dropped: "A, B;;C" gives [A, B, C]. A missing attribute leaves Prototypes as it was.
        /// </summary>
        private static void deserializeCommon(XElement element,
                                              MultiLinkTemplateParameter<T> parameter)
        {
            XAttribute? prototypesAttr = element.Attribute("Prototypes");
            if (prototypesAttr is not null)
            {
                string prototypeString = prototypesAttr.Value.Replace(" ", "");
                parameter.Prototypes = prototypeString.Split(new char[] { ',', ';' },
                                                             StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Reads saved project XML into pending ids only; entities are not resolved until Link
        /// runs. A parsable LinkedItems attribute fills the single-selection ids. Otherwise each
        /// LinkedItems child element with a parsable Value becomes one row of ids.
        /// </summary>
        public static void DeserializeFromProject(XElement element,
                                                  MultiLinkTemplateParameter<T> parameter)
        {
            DeserializeCommon(element, parameter);
            deserializeCommon(element, parameter);

            XAttribute? linkedItemsAttr = element.Attribute(nameof(LinkedItems));
            if (linkedItemsAttr is not null &&
                ParserHelper.TryParseArraySeparatedByComma(linkedItemsAttr.Value, out int[] linkIds) == true)
            {
                parameter._linkedItemLinkIds = linkIds;
            }
            else
            {
                // Replaced with a new list whenever the attribute is missing or unparsable, even
                // when no child elements follow.
                parameter._gridLinkedItemLinkIds = new List<int[]>();
                IEnumerable<XElement> linkedItems = element.Elements(nameof(LinkedItems));
                foreach (var item in linkedItems)
                {
                    XAttribute? valueAttr = item.Attribute("Value");
                    // Rows whose Value is missing or unparsable are skipped rather than kept as
                    // empty rows, so later rows move up by one.
                    if (valueAttr is not null &&
                        ParserHelper.TryParseArraySeparatedByComma(valueAttr.Value, out int[] lIds) == true)
                    {
                        parameter._gridLinkedItemLinkIds.Add(lIds);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves pending names (during import) or pending ids (otherwise) into entities. It
        /// returns at once when nothing is pending, and throws NotImplementedException when T
        /// cannot hold any of the listed entity types.
        /// </summary>
        public void Link()
        {
            // Nothing is pending only when every id and row-name collection is null or empty and
            // the single name list is null.
            if ((_gridLinkedItemLinkIds is null || _gridLinkedItemLinkIds.Count == 0) &&
                (_linkedItemLinkIds is null || _linkedItemLinkIds.Length == 0) &&
                (_gridLinkedItemLinkNames is null || _gridLinkedItemLinkNames.Count == 0) &&
                _linkedItemLinkNames is null)
            {
                return;
            }

            // Passes when a Material, ElementType, or one of the listed Am types can be assigned
            // to T; otherwise the call throws below.
            if (typeof(T).IsAssignableFrom(typeof(Material)) ||
                typeof(T).IsAssignableFrom(typeof(ElementType)) ||
                typeof(T).IsAssignableFrom(typeof(AmInterval)) ||
                typeof(T).IsAssignableFrom(typeof(AmCondition)) ||
                typeof(T).IsAssignableFrom(typeof(AmLoadCase)) ||
                typeof(T).IsAssignableFrom(typeof(AmMonitor)) ||
                typeof(T).IsAssignableFrom(typeof(AmParameters)) ||
                typeof(T).IsAssignableFrom(typeof(AmTask)))
            {
                // While importing, only the name fields are used and the id fields are ignored;
                // outside import, the reverse.
                if (ActiveState.Importing == true)
                {
                    if (_gridLinkedItemLinkNames is not null && GridValues is not null)
                    {
                        // Rows are paired by index up to the shorter of the two lists, and each
                        // row becomes a new cell with its resolved entities. Unknown names are
                        // dropped. For example, three name lists and two grid rows fill rows 0 and
                        // 1 only.
                        for (int i = 0; i < _gridLinkedItemLinkNames.Count && i < GridValues.Count; i++)
                        {
                            List<IProjectEntity> rowObjects = new();
                            foreach (string name in _gridLinkedItemLinkNames[i])
                            {
                                if (DataHelper.TryFindEntity(name, out IProjectEntity? projObject) == true)
                                {
                                    rowObjects.Add(projObject!);
                                }
                            }

                            GridValues[i] = new GridTemplateCell<T>(this, rowObjects.ToArray());
                        }
                    }

                    // Imported names of a material parameter are looked up among materials;
                    // other kinds are looked up by name among all entities.
                    if (_linkedItemLinkNames is not null)
                    {
                        // Outside the material case, every name must resolve: if even one is
                        // missing, _linkedItems is left unchanged. For example, names [a, b] with
                        // only a known keep the old selection.
                        if (IsMaterialParameter() == false)
                        {
                            List<IProjectEntity> objects = new();
                            foreach (string name in _linkedItemLinkNames)
                            {
                                if (DataHelper.TryFindEntity(name, out IProjectEntity? projObject) == true)
                                {
                                    objects.Add(projObject!);
                                }
                            }

                            if (objects.Count == _linkedItemLinkNames.Count)
                            {
                                // Assigned to the field rather than the property, so no change
                                // notifications fire.
                                _linkedItems = objects.ToArray();
                                return;
                            }
                        }
                        else if (FindHelper.TryFindEntities(_linkedItemLinkNames.ToArray(),
                                                       DataCenter.Instance.Materials,
                                                       out List<Material>? foundItems) == true)
                        {
                            _linkedItems = foundItems.ToArray();
                            return;
                        }
                    }
                }
                else
                {
                    // A single selection wins over per-row ids. If lookup fails, _linkedItems
                    // keeps its old value.
                    if (_linkedItemLinkIds is not null &&
                        _linkedItemLinkIds.Length > 0)
                    {
                        // The collection is chosen by kind in this order: materials, element
                        // types, tasks, AmParameters, load cases, monitors, conditions. This
                        // differs from the order in AvailableLinkedItems, which matters when
                        // Prototypes matches more than one kind.
                        if (IsMaterialParameter() == true)
                        {
                            if (FindHelper.TryFindEntities(_linkedItemLinkIds,
                                                           DataCenter.Instance.Materials,
                                                           out List<Material>? foundItems) == true)
                            {
                                _linkedItems = foundItems.ToArray();
                                return;
                            }
                        }
                        else if (IsElementTypeParameter() == true)
                        {
                            if (FindHelper.TryFindEntities(_linkedItemLinkIds,
                                                           DataCenter.Instance.ElementTypes,
                                                           out List<ElementType>? foundItems) == true)
                            {
                                _linkedItems = foundItems.ToArray();
                                return;
                            }
                        }
                        else if (IsAmTaskParameter() == true)
                        {
                            if (FindHelper.TryFindEntities(_linkedItemLinkIds,
                                                           DataCenter.Instance.AmTasks,
                                                           out List<AmTask>? foundItems) == true)
                            {
                                _linkedItems = foundItems.ToArray();
                                return;
                            }
                        }
                        else if (IsAmParametersParameter() == true)
                        {
                            if (FindHelper.TryFindEntities(_linkedItemLinkIds,
                                                           DataCenter.Instance.AmParameters,
                                                           out List<AmParameters>? foundItems) == true)
                            {
                                _linkedItems = foundItems.ToArray();
                                return;
                            }
                        }
                        else if (IsAmLoadCaseParameter() == true)
                        {
                            if (FindHelper.TryFindEntities(_linkedItemLinkIds,
                                                           DataCenter.Instance.AmLoadCases,
                                                           out List<AmLoadCase>? foundItems) == true)
                            {
                                _linkedItems = foundItems.ToArray();
                                return;
                            }
                        }
                        else if (IsAmMonitorParameter() == true)
                        {
                            if (FindHelper.TryFindEntities(_linkedItemLinkIds,
                                                           DataCenter.Instance.AmMonitors,
                                                           out List<AmMonitor>? foundItems) == true)
                            {
                                _linkedItems = foundItems.ToArray();
                                return;
                            }
                        }
                        else if (IsAmConditionParameter() == true)
                        {
                            if (FindHelper.TryFindEntities(_linkedItemLinkIds,
                                                           DataCenter.Instance.AmConditions,
                                                           out List<AmCondition>? foundItems) == true)
                            {
                                _linkedItems = foundItems.ToArray();
                                return;
                            }
                        }
                    }
                    else if (_gridLinkedItemLinkIds is not null &&
                        _gridLinkedItemLinkIds.Count > 0)
                    {
                        // GridValues is replaced outright, discarding any existing rows, including
                        // rows added earlier by DeserializeFromTemplate.
                        GridValues = new List<GridTemplateCell<T>>();
                        foreach (var linkedIds in _gridLinkedItemLinkIds)
                        {
                            IEnumerable<object>? linkedObjects = null;
                            if (IsMaterialParameter() == true)
                            {
                                if (FindHelper.TryFindEntities(linkedIds,
                                                               DataCenter.Instance.Materials,
                                                               out List<Material>? foundItems) == true)
                                {
                                    linkedObjects = foundItems.OfType<object>();
                                }
                            }
                            else if (IsElementTypeParameter() == true)
                            {
                                if (FindHelper.TryFindEntities(linkedIds,
                                                               DataCenter.Instance.ElementTypes,
                                                               out List<ElementType>? foundItems) == true)
                                {
                                    linkedObjects = foundItems.OfType<object>();
                                }
                            }
                            else if (IsAmTaskParameter() == true)
                            {
                                if (FindHelper.TryFindEntities(linkedIds,
                                                               DataCenter.Instance.AmTasks,
                                                               out List<AmTask>? foundItems) == true)
                                {
                                    linkedObjects = foundItems.OfType<object>();
                                }
                            }
                            else if (IsAmParametersParameter() == true)
                            {
                                if (FindHelper.TryFindEntities(linkedIds,
                                                               DataCenter.Instance.AmParameters,
                                                               out List<AmParameters>? foundItems) == true)
                                {
                                    linkedObjects = foundItems.OfType<object>();
                                }
                            }
                            else if (IsAmLoadCaseParameter() == true)
                            {
                                if (FindHelper.TryFindEntities(linkedIds,
                                                               DataCenter.Instance.AmLoadCases,
                                                               out List<AmLoadCase>? foundItems) == true)
                                {
                                    linkedObjects = foundItems.OfType<object>();
                                }
                            }
                            else if (IsAmMonitorParameter() == true)
                            {
                                if (FindHelper.TryFindEntities(linkedIds,
                                                               DataCenter.Instance.AmMonitors,
                                                               out List<AmMonitor>? foundItems) == true)
                                {
                                    linkedObjects = foundItems.OfType<object>();
                                }
                            }
                            else if (IsAmConditionParameter() == true)
                            {
                                if (FindHelper.TryFindEntities(linkedIds,
                                                               DataCenter.Instance.AmConditions,
                                                               out List<AmCondition>? foundItems) == true)
                                {
                                    linkedObjects = foundItems.OfType<object>();
                                }
                            }

                            // A row is dropped when its lookup fails or when Prototypes matches no
                            // kind, so later rows move up and the grid can end up shorter than the
                            // saved id rows.
                            if (linkedObjects is not null)
                            {
                                GridValues.Add(new GridTemplateCell<T>(this, linkedObjects));
                            }
                        }
                    }
                }
            }
            else
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// True when any prototype matches a material generator or a material sub-generator
        /// template.
        /// </summary>
        public bool IsMaterialParameter()
        {
            if (Prototypes is not null)
            {
                return Prototypes.Any(p =>
                {
                    return TemplatesManager.MaterialGenerators.FirstOrDefault(m => m.Prototype == p) is not null ||
                          TemplatesManager.MaterialSubGeneratorTemplates.Values.FirstOrDefault(m => m.Prototype == p) is not null;
                });
            }
            return false;
        }

        /// <summary>
        /// Matches against task generators, whereas the condition, interval and element-type checks
        /// match sub-generator templates.
        /// </summary>
        public bool IsAmTaskParameter()
        {
            if (Prototypes is not null)
            {
                return Prototypes.Any(p => TemplatesManager.AmTaskGenerators.FirstOrDefault(t => t.Prototype == p) is not null);
            }
            return false;
        }

        public bool IsAmConditionParameter()
        {
            if (Prototypes is not null)
            {
                return Prototypes.Any(p => TemplatesManager.AmConditionSubGeneratorTemplates.Values.FirstOrDefault(t => t.Prototype == p) is not null);
            }
            return false;
        }

        /// <summary>
        /// Checks the prototypes against the interval sub-generator templates; a null Prototypes
        /// means no match.
        /// </summary>
        public bool IsAmIntervalParameter()
        {
            if (Prototypes is not null)
            {
                return Prototypes.Any(p => TemplatesManager.AmIntervalSubGeneratorTemplates.Values.FirstOrDefault(t => t.Prototype == p) is not null);
            }
            return false;
        }

        public bool IsElementTypeParameter()
        {
            if (Prototypes is not null)
            {
                return Prototypes.Any(p => TemplatesManager.ElementTypeSubGeneratorTemplates.Values.FirstOrDefault(t => t.Prototype == p) is not null);
            }
            return false;
        }

        /// <summary>
        /// AmParameters is recognized by one fixed prototype name rather than by a template lookup.
        /// </summary>
        public bool IsAmParametersParameter()
        {
            if (Prototypes is not null)
            {
                return Prototypes.Any(p => p == "CcParameters");
            }
            return false;
        }

        /// <summary>
        /// Load cases match on the second item of each PrototypesConst tuple.
        /// </summary>
        public bool IsAmLoadCaseParameter()
        {
            if (Prototypes is not null)
            {
                return Prototypes.Any(p => AmLoadCase.PrototypesConst.FirstOrDefault(f => f.Item2 == p) is not null);
            }

            return false;
        }

        /// <summary>
        /// Monitors match against a plain list of prototype names.
        /// </summary>
        public bool IsAmMonitorParameter()
        {
            if (Prototypes is not null)
            {
                return Prototypes.Any(p => AmMonitor.PrototypesConst.FirstOrDefault(f => f == p) is not null);
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the id fields from the current values, so a later Link outside import restores
        /// the same selection. A null LinkedItems sets the single ids to null. Rows whose value
        /// isn't an entity array are skipped, so the id list can be shorter than the grid. Without
        /// a grid, the row ids keep their old contents.
        /// </summary>
        public void UpdateLinkIds()
        {
            _linkedItemLinkIds = LinkedItems?.Select(i => i.Id).ToArray();

            if (GridValues is not null)
            {
                _gridLinkedItemLinkIds = new List<int[]>();

                foreach (var item in GridValues)
                {
                    if (item.Value is IProjectEntity[] valueArray)
                    {
                        _gridLinkedItemLinkIds.Add(valueArray.Select(e => e.Id).ToArray());
                    }
                }
            }
        }
        #endregion
    }
}
