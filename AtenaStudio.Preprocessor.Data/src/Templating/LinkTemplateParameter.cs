/*
 * Holds a template parameter whose value is a reference to another project entity, such as a
 * material, an element type or one of the Am entity sets. The reference is held either as one
 * LinkedItem or as a grid of cells in GridValues. The Is…Parameter checks read the Prototypes
 * names to decide which entity set applies, and AvailableLinkedItems, Link and the entity lookups
 * all consult them. Values arrive as entities, as names looked up across the DataCenter
 * collections, or from XML as ids or names parked in private fields. Parked values become entities
 * only when Link runs, so Link must follow the loading of all project entities. UpdateLinkIds and
 * Serialize go the other way, turning the current links back into ids.
 */
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    [SerializeName("LinkParameter")]
    public sealed class LinkTemplateParameter<T> : TemplateParameter<T>, ILinked where T : IProjectEntity, ITemplated<T>
    {
        /// <summary>
        /// Entity id read from a project file's LinkedItem attribute and held until Link resolves
        /// it. Zero means none is pending, and Link only looks it up when it is positive.
        /// </summary>
        private int linkedItemLinkId;
        /// <summary>
        /// Ids read from a LinkedItems attribute for grid rows, which Link resolves into a fresh
        /// GridValues list. Null or empty means none are pending.
        /// </summary>
        private int[] linkedItemLinkIds;
        /// <summary>
        /// Name kept by SetValue(object) while importing, which Link resolves into LinkedItem.
        /// </summary>
        private string linkedItemLinkName;
        /// <summary>
        /// Names kept row by row by InsertValue and SetValue(value, index) while importing. Its
        /// indexes line up with the placeholder grid cells that InsertValue adds at the same time,
        /// and Link later replaces those cells.
        /// </summary>
        private List<string> linkedItemLinkNames;

        /// <summary>
        /// Creates a parameter with no prototypes and no link, so AvailableLinkedItems stays empty
        /// until Prototypes is set.
        /// </summary>
        public LinkTemplateParameter(string name, string key, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : base(name, key, parentObject, parentGenOrSubGen)
        {
        }

        /// <summary>
        /// Prototypes is copied into a new array so the two parameters can change their prototype
        /// lists independently, while LinkedItem is shared by reference. LinkedItem is assigned
        /// through the setter, so a non-null source link raises the change notification and runs
        /// the on-change function on the new parameter unless it is deserializing.
        /// </summary>
        public LinkTemplateParameter(LinkTemplateParameter<T> parameter, string newName, T parentObject, TemplateGenerator<T> parentGenOrSubGen) : base(parameter, newName, parentObject, parentGenOrSubGen)
        {
            Prototypes = parameter.Prototypes?.ToArray();
            LinkedItem = parameter.LinkedItem;
        }

        private IProjectEntity linkedItem;
        /// <summary>
        /// Assigning the same instance does nothing. The field is written before notifying, so
        /// handlers read the new item. Outside deserialization the change is reported with the new
        /// item's name and the on-change function runs. PropertyChanged is raised in both cases.
        /// </summary>
        public IProjectEntity LinkedItem
        {
            get => linkedItem;
            set
            {
                if (linkedItem != value)
                {
                    linkedItem = value;
                    if (!Deserializing)
                    {
                        OnParameterChanged(LinkedItem.Name, null);
                        ExecuteOnChangeFunction();
                    }
                    RaisePropertyChanged(nameof(LinkedItem));
                }
            }
        }

        /// <summary>
        /// Lists the entities that may be chosen, taken from the first collection whose kind check
        /// matches in the order below, keeping only entities whose Prototype is one of Prototypes.
        /// Each read runs a new query and returns a new array. Example: Prototypes =
        /// ["CcParameters"] selects AmParameters entities with that prototype, unless a material or
        /// element type registration also uses that name.
        /// </summary>
        public IProjectEntity[] AvailableLinkedItems
        {
            get
            {
                // Get the links to other project entities.
                if (IsMaterialParameter())
                    return DataCenter.Instance.Materials.Where(m => m.Prototype != null && Prototypes != null && Prototypes.Contains(m.Prototype)).ToArray();
                if (IsElementTypeParameter())
                    return DataCenter.Instance.ElementTypes.Where(m => m.Prototype != null && Prototypes != null && Prototypes.Contains(m.Prototype)).ToArray();
                if (IsAmParametersParameter())
                    return DataCenter.Instance.AmParameters.Where(m => m.Prototype != null && Prototypes != null && Prototypes.Contains(m.Prototype)).ToArray();
                if (IsAmMonitorParameter())
                    return DataCenter.Instance.AmMonitors.Where(m => m.Prototype != null && Prototypes != null && Prototypes.Contains(m.Prototype)).ToArray();
                if (IsAmConditionParameter())
                    return DataCenter.Instance.AmConditions.Where(m => m.Prototype != null && Prototypes != null && Prototypes.Contains(m.Prototype)).ToArray();
                if (IsAmTaskParameter())
                    return DataCenter.Instance.AmTasks.Where(m => m.Prototype != null && Prototypes != null && Prototypes.Contains(m.Prototype)).ToArray();
                if (IsAmLoadCaseParameter())
                    return DataCenter.Instance.AmLoadCases.Where(m => m.Prototype != null && Prototypes != null && Prototypes.Contains(m.Prototype)).ToArray();

                // No kind matched. An empty array rather than null lets callers such as
                // InsertValue and DeserializeFromTemplate call FirstOrDefault on it.
                return new IProjectEntity[0];
            }
        }

        /// <summary>
        /// Prototype names this parameter accepts. They decide both the entity kind and which
        /// entities of that kind are offered. deserializeCommon fills them from the Prototypes
        /// attribute.
        /// </summary>
        public string[] Prototypes { get; set; }


        /// <summary>
        /// Returns <see cref="bool"/> if parameter value is valid. Otherwise false.
        /// </summary>
        public override bool IsValid
        {
            get
            {
                // A set LinkedItem is always valid. Without one the parameter is valid only as a
                // grid: GridValues must exist and each cell must hold a value, though an empty
                // grid passes. A parameter with neither a link nor a grid is invalid.
                if (LinkedItem == null)
                    return GridValues != null && (GridValues.Count() == 0 || GridValues.All(i => i.Value != null));
                return true;
            }
        }

        /// <summary>
        /// Returns the error text for a bound column. It returns null for a collapsed parameter and
        /// for any column other than Values and LinkedItem. A missing link or an empty cell yields
        /// a built error message; otherwise the standard validation rules are checked and their
        /// message is returned.
        /// </summary>
        public override string this[string columnName]
        {
            get
            {
                string errorMessage = null;
                if (Visibility == Visibility.Collapsed)
                    return errorMessage;
                if (columnName == "Values" || columnName == nameof(LinkedItem))
                {
                    if (!IsValid)
                    {
                        string someEntity = "an entity";
                        string parameterMessage = string.Format("Parameter \"{0}\" has not selected {1}.", Name, someEntity);
                        Validator.BuildMessages(ErrorType.Error, parameterMessage);
                        errorMessage = Validator.ErrorMessageExt;
                    }
                    else if (!IsStandardValid)  // if all required values are set, check validation rules
                    {
                        errorMessage = Validator.ErrorMessageExt;
                    }
                }
                return errorMessage;
            }
        }

        /// <summary>
        /// Copies through the copy constructor. If the copy has neither a link nor a grid, it
        /// defaults to the first available entity. That default is written to the field directly,
        /// so it raises no change notification and runs no on-change function.
        /// </summary>
        public override TemplateParameter<T> Clone(string newName, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            LinkTemplateParameter<T> clone = new LinkTemplateParameter<T>(this, newName, parentObject, parentGenOrSubGen);
            if (clone.LinkedItem == null && clone.GridValues == null && clone.AvailableLinkedItems != null && clone.AvailableLinkedItems.Length > 0)
                clone.linkedItem = clone.AvailableLinkedItems.First();
            return clone;
        }

        public override object GetValue()
        {
            return LinkedItem;
        }

        public override object[] GetAvailableValues()
        {
            return AvailableLinkedItems;
        }

        /// <summary>
        /// Sets the single link from an entity or a name. A null value is ignored. Of the entity
        /// types only Material is accepted here; any other non-string value throws
        /// NotImplementedException.
        /// </summary>
        public override void SetValue(object value)
        {
            if (value != null)
            {
                if (value is Material)
                {
                    LinkedItem = value as Material;
                }
                else if (value is string)
                {
                    if (ActiveState.Importing)  // if importing, save the linked item name
                    {
                        // Link resolves this name later, when importing has made the entities
                        // available.
                        linkedItemLinkName = value.ToString();
                    }
                    else
                    {
                        // Searches by exact name in this order: Materials, ElementTypes,
                        // AmParameters, AmLoadCases, AmMonitors, AmConditions, AmTasks. The first
                        // match wins, so a name used by both a material and an element type links
                        // the material. The search ignores Prototypes.
                        IProjectEntity projectEntity = null;
                        Material material = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == value.ToString());
                        if (material != null)
                            projectEntity = material;
                        if (projectEntity == null)
                        {
                            ElementType elType = DataCenter.Instance.ElementTypes.FirstOrDefault(el => el.Name == value.ToString());
                            if (elType != null)
                                projectEntity = elType;
                        }
                        if (projectEntity == null)
                        {
                            AmParameters param = DataCenter.Instance.AmParameters.FirstOrDefault(p => p.Name == value.ToString());
                            if (param != null)
                                projectEntity = param;
                        }
                        if (projectEntity == null)
                        {
                            AmLoadCase param = DataCenter.Instance.AmLoadCases.FirstOrDefault(p => p.Name == value.ToString());
                            if (param != null)
                                projectEntity = param;
                        }
                        if (projectEntity == null)
                        {
                            AmMonitor param = DataCenter.Instance.AmMonitors.FirstOrDefault(p => p.Name == value.ToString());
                            if (param != null)
                                projectEntity = param;
                        }
                        if (projectEntity == null)
                        {
                            AmCondition param = DataCenter.Instance.AmConditions.FirstOrDefault(p => p.Name == value.ToString());
                            if (param != null)
                                projectEntity = param;
                        }
                        if (projectEntity == null)
                        {
                            AmTask param = DataCenter.Instance.AmTasks.FirstOrDefault(p => p.Name == value.ToString());
                            if (param != null)
                                projectEntity = param;
                        }
                        // An unknown name leaves LinkedItem unchanged and reports nothing.
                        if (projectEntity != null)
                            LinkedItem = projectEntity;
                    }
                }
                else
                    throw new NotImplementedException(); 
            }
        }

        /// <summary>
        /// Looks up a parameter by name among the linked entity's own template parameters and
        /// returns null when it is not found. LinkedItem must implement
        /// IHasTemplateParameters&lt;T&gt;.
        /// </summary>
        public TemplateParameter<T> GetBaseParameter(string parameterName)
        {
            IHasTemplateParameters<T> linkedItemItems = LinkedItem as IHasTemplateParameters<T>;
            TemplateParameter<T> parameter;

            return !FindHelper.TryFindEntity(parameterName, linkedItemItems.Parameters, out parameter, Messaging.MessageDisplayType.MLCenter) ? null : parameter;
        }

        /// <summary>
        /// Writes the linked entity's name as the value, so LinkedItem must be set.
        /// </summary>
        public override string GetValueToInp()
        {
            return LinkedItem.Name;
        }

        /// <summary>
        /// Sets a grid cell to an entity, or to an entity found by name.
        /// </summary>
        public override void SetValue(object value, int index, bool isBaseValue = true)
        {
            // Entities of the seven supported types are taken as they are. A null value, or any
            // other non-string type, falls to the final else and throws.
            IProjectEntity projectEntity = null;
            if (value is Material)
                projectEntity = value as Material;
            else if (value is AmParameters)
                projectEntity = value as AmParameters;
            else if (value is AmLoadCase)
                projectEntity = value as AmLoadCase;
            else if (value is AmMonitor)
                projectEntity = value as AmMonitor;
            else if (value is AmTask)
                projectEntity = value as AmTask;
            else if (value is AmCondition)
                projectEntity = value as AmCondition;
            else if (value is ElementType)
                projectEntity = value as ElementType;
            else if (value is string)
            {
                if (ActiveState.Importing)  // if importing, save the linked item name
                {
                    if (linkedItemLinkNames == null)
                        linkedItemLinkNames = new List<string>();
                    // Only rows that InsertValue has already added to the name list can be
                    // overwritten. Other indexes are ignored, and the method returns before
                    // raising PropertyChanged.
                    if (index < 0 || index >= linkedItemLinkNames.Count)
                        return;                    
                    linkedItemLinkNames[index] = value.ToString();
                }
                else
                {
                    // Uses the same name search and order as SetValue(object).
                    Material material = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == value.ToString());
                    if (material != null)
                        projectEntity = material;
                    if (projectEntity == null)
                    {
                        ElementType elType = DataCenter.Instance.ElementTypes.FirstOrDefault(el => el.Name == value.ToString());
                        if (elType != null)
                            projectEntity = elType;
                    }
                    if (projectEntity == null)
                    {
                        AmParameters param = DataCenter.Instance.AmParameters.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                    if (projectEntity == null)
                    {
                        AmLoadCase param = DataCenter.Instance.AmLoadCases.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                    if (projectEntity == null)
                    {
                        AmMonitor param = DataCenter.Instance.AmMonitors.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                    if (projectEntity == null)
                    {
                        AmCondition param = DataCenter.Instance.AmConditions.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                    if (projectEntity == null)
                    {
                        AmTask param = DataCenter.Instance.AmTasks.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                }
            }
            else
                throw new NotImplementedException();
            // Nothing is written while importing, when the name is unknown, or when CanSetValue
            // rejects the index. PropertyChanged for GridValues is raised anyway.
            if (projectEntity != null && CanSetValue(index))
                GridValues[index].SetValue(projectEntity);
            RaisePropertyChanged(() => GridValues);
        }

        /// <summary>
        /// Inserts a grid row. A null value takes the first available entity, which is null when
        /// none is available.
        /// </summary>
        public override void InsertValue(object value, int index)
        {
            IProjectEntity projectEntity = null;
            if (value == null)
                projectEntity = AvailableLinkedItems.FirstOrDefault();
            else if (value is Material)
                projectEntity = value as Material;
            else if (value is AmParameters)
                projectEntity = value as AmParameters;
            else if (value is AmLoadCase)
                projectEntity = value as AmLoadCase;
            else if (value is AmMonitor)
                projectEntity = value as AmMonitor;
            else if (value is AmTask)
                projectEntity = value as AmTask;
            else if (value is AmCondition)
                projectEntity = value as AmCondition;
            else if (value is ElementType)
                projectEntity = value as ElementType;
            else if (value is string)
            {
                if (ActiveState.Importing)  // if importing, save the linked item name
                {
                    if (linkedItemLinkNames == null)
                        linkedItemLinkNames = new List<string>();
                    // index may equal Count here, in which case the name is appended.
                    if (index < 0 || index > linkedItemLinkNames.Count)
                        return;
                    // No entity is set on this path, so the code below still inserts a cell with a
                    // null value. That placeholder keeps the grid rows aligned with
                    // linkedItemLinkNames so Link can fill them in.
                    linkedItemLinkNames.Insert(index, value.ToString());
                }
                else
                {
                    projectEntity = null;
                    // This search differs from the SetValue overloads in one place: AmTasks is
                    // searched before AmConditions. An unknown name leaves projectEntity null, and
                    // an empty cell is still inserted.
                    Material material = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == value.ToString());
                    if (material != null)
                        projectEntity = material;
                    if (projectEntity == null)
                    {
                        ElementType elType = DataCenter.Instance.ElementTypes.FirstOrDefault(el => el.Name == value.ToString());
                        if (elType != null)
                            projectEntity = elType;
                    }
                    if (projectEntity == null)
                    {
                        AmParameters param = DataCenter.Instance.AmParameters.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                    if (projectEntity == null)
                    {
                        AmLoadCase param = DataCenter.Instance.AmLoadCases.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                    if (projectEntity == null)
                    {
                        AmMonitor param = DataCenter.Instance.AmMonitors.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                    if (projectEntity == null)
                    {
                        AmTask param = DataCenter.Instance.AmTasks.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                    if (projectEntity == null)
                    {
                        AmCondition param = DataCenter.Instance.AmConditions.FirstOrDefault(p => p.Name == value.ToString());
                        if (param != null)
                            projectEntity = param;
                    }
                }
            }
            else
                throw new NotImplementedException();

            // CanInsertValue decides whether the index is accepted, and GridValues is created on
            // the first accepted insert.
            if (CanInsertValue(index))            
            {
                if (GridValues == null)
                    GridValues = new List<GridTemplateCell<T>>();
                GridValues.Insert(index, new GridTemplateCell<T>(this, projectEntity));
            }
            RaisePropertyChanged(() => GridValues);
        }

        /// <summary>
        /// Method checks whether the value at selected index is valid for this parameter.
        /// </summary>
        /// <param name="index"></param>
        /// <returns> True if the value is valid, false otherwise.</returns>
        public override bool IsValidAt(int index)
        {
            // A missing grid or an index outside it counts as valid. Only an existing cell is
            // checked, and it fails when its value is null.
            if (GridValues == null || index < 0 || index >= GridValues.Count)
                return true;
            return Validator.IsValid(Rule.NotNull(), GridValues[index].Value);
        }
        
        #region Serialization

        /// <summary>
        /// Writes an element named by the class's SerializeName attribute, holding the base
        /// attributes followed by the link. A non-empty grid is written as a LinkedItems list of
        /// ids; otherwise a set LinkedItem is written as one LinkedItem id. With neither, no link
        /// attribute is written. Grid cells without an entity are skipped, so the id list can be
        /// shorter than the grid.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            SerializeNameAttribute xmlName = typeof(LinkTemplateParameter<T>).GetAttribute<SerializeNameAttribute>(inherit: true);
            writer.WriteStartElement(xmlName.Name);
            base.Serialize(writer);

            // Serialize linked parameters (their ids)
            if (GridValues != null && GridValues.Count > 0)
                writer.WriteAttributeString("LinkedItems", GridValues.Select(v => v.Value).OfType<IProjectEntity>().Select(i => i.Id).ToArray().ToStringSeparatedByComma());
            else if (LinkedItem != null)
                writer.WriteAttributeString("LinkedItem", LinkedItem.Id.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds or refreshes a parameter from a template element. The base helper's false result
        /// rejects the element and null is returned; an existing parameter it finds is updated in
        /// place. StartDeserializing and EndDeserializing bracket the reads, so the LinkedItem
        /// setter raises no parameter change.
        /// </summary>
        public static LinkTemplateParameter<T> DeserializeFromTemplate(XElement element, T parentObject, TemplateGenerator<T> parentGenOrSubGen)
        {
            if (!DeserializeFromTemplate(element, parentObject, parentGenOrSubGen, out string name, out string key, out LinkTemplateParameter<T> existingParameter))
                return null;

            LinkTemplateParameter<T> parameter = null;
            // if not exist, create a new instance
            if (existingParameter != null)
                parameter = existingParameter;
            else
                parameter = new LinkTemplateParameter<T>(name, key, parentObject, parentGenOrSubGen);

            // start deserialization
            parameter.StartDeserializing();

            // deserialize common
            DeserializeCommon(element, parameter);

            // deserialize specific common
            deserializeCommon(element, parameter);

            // deserialize values count
            XAttribute attribute = element.Attribute("ValuesCount");
            // Prototypes must already be read here, because the default cell value comes from
            // AvailableLinkedItems. Each of the count cells gets the same first available entity:
            // ValuesCount "3" with available entities A and B gives cells A, A, A. With none
            // available the cells hold null.
            if (attribute != null && attribute.Value.TryParse(out int count, Messaging.MessageDisplayType.MLCenter, true))
            {
                parameter.GridValues = new List<GridTemplateCell<T>>();
                IProjectEntity sampleValue = parameter.AvailableLinkedItems.FirstOrDefault();
                for (int i = 0; i < count; i++)
                    parameter.GridValues.Add(new GridTemplateCell<T>(parameter, sampleValue));
            }

            // end deserialization
            parameter.EndDeserializing();
            return parameter;
        }

        
        /// <summary>
        /// Reads the Prototypes attribute. Spaces are removed, the text is split on commas and
        /// semicolons, and empty pieces are dropped, so "A, B;;C" becomes A, B and C. Without the
        /// attribute, Prototypes keeps its previous value.
        /// </summary>
        private static void deserializeCommon(XElement element, LinkTemplateParameter<T> parameter)
        {
            XAttribute attribute = element.Attribute(nameof(Prototypes));
            if (attribute != null)
            {
                string text = attribute.Value.Replace(" ", "");
                parameter.Prototypes = text.Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Reads a saved project element but only stores link ids; Link attaches the entities
        /// later.
        /// </summary>
        public static void DeserializeFromProject(XElement element, LinkTemplateParameter<T> parameter)
        {
            // deserialize common
            DeserializeCommon(element, parameter);

            // deserialize specific common
            deserializeCommon(element, parameter);

            // A LinkedItem attribute that parses takes precedence, and LinkedItems is then not
            // read.
            XAttribute attribute = element.Attribute("LinkedItem"); // in case this was a parameter
            if (attribute != null && attribute.Value.TryParse(out int linkId, Messaging.MessageDisplayType.MLCenter, true))
            {
                // link the parameter later, it requires all parameters and project items loaded to be able find linking components
                parameter.linkedItemLinkId = linkId;
            }
            else
            {
                attribute = element.Attribute("LinkedItems"); // in case this was a gridParameter
                if (attribute != null && attribute.Value.TryParseArraySeparatedByComma(out int[] linkIds))
                {
                    // link the grid parameter later, it requires all parameters and project items loaded to be able find linking components
                    parameter.linkedItemLinkIds = linkIds;
                }
            }
        }

        /// <summary>
        /// Link the <see cref="ILinked"/>.
        /// </summary>
        public void Link()
        {
            // Resolves the parked ids or names into LinkedItem and GridValues, returning early
            // when none are pending; a zero id counts as none. Results are written to the fields,
            // bypassing the LinkedItem setter, so no change notification is raised. The pending
            // values are not cleared.
            if ((linkedItemLinkIds == null || linkedItemLinkIds.Length == 0) && linkedItemLinkId == 0 && linkedItemLinkName == null && linkedItemLinkNames == null) return;
            // T must be assignable from one of the linkable entity types; any other T throws
            // NotImplementedException.
            if (typeof(T).IsAssignableFrom(typeof(Material)) || typeof(T).IsAssignableFrom(typeof(ElementType))
                || typeof(T).IsAssignableFrom(typeof(AmInterval)) || typeof(T).IsAssignableFrom(typeof(AmCondition)) || typeof(T).IsAssignableFrom(typeof(AmLoadCase)) ||
                typeof(T).IsAssignableFrom(typeof(AmMonitor)) || typeof(T).IsAssignableFrom(typeof(AmParameters)) || typeof(T).IsAssignableFrom(typeof(AmTask)))
            {
                // During import, links are held as names rather than ids. The single pending name
                // of a material parameter is resolved against Materials, other names among all
                // entities.
                if (ActiveState.Importing)
                {
                    // A row is replaced only where both the name list and the grid have an entry
                    // at that index and the name is found. Other rows keep their current cell.
                    if (linkedItemLinkNames != null && GridValues != null)
                    {
                        for (int i = 0; i < linkedItemLinkNames.Count && i < GridValues.Count; i++)
                            if (DataHelper.TryFindEntity(linkedItemLinkNames[i], out IProjectEntity rowItem))
                                GridValues[i] = new GridTemplateCell<T>(this, rowItem);
                    }
                    if (linkedItemLinkName != null)
                    {
                        if (!IsMaterialParameter())
                        {
                            if (DataHelper.TryFindEntity(linkedItemLinkName, out IProjectEntity entity))
                                linkedItem = entity;
                        }
                        else if (FindHelper.TryFindEntity(linkedItemLinkName, DataCenter.Instance.Materials, out Material item, Messaging.MessageDisplayType.MLCenter))
                            linkedItem = item;
                    }
                }
                else
                {
                    // positive linkage, set the parameters
                    if (linkedItemLinkId > 0)
                    {
                        // The branch order decides which set is searched when the prototypes match
                        // more than one kind.
                        if (IsMaterialParameter())
                        {
                            if (FindHelper.TryFindEntity(linkedItemLinkId, DataCenter.Instance.Materials, out Material item))
                                linkedItem = item;
                        }
                        else if (IsElementTypeParameter())
                        {
                            if (FindHelper.TryFindEntity(linkedItemLinkId, DataCenter.Instance.ElementTypes, out ElementType item))
                                linkedItem = item;
                        }
                        else if (IsAmTaskParameter())
                        {
                            if (FindHelper.TryFindEntity(linkedItemLinkId, DataCenter.Instance.AmTasks, out AmTask item))
                                linkedItem = item;
                        }
                        else if (IsAmParametersParameter())
                        {
                            if (FindHelper.TryFindEntity(linkedItemLinkId, DataCenter.Instance.AmParameters, out AmParameters item))
                                linkedItem = item;
                        }
                        else if (IsAmLoadCaseParameter())
                        {
                            if (FindHelper.TryFindEntity(linkedItemLinkId, DataCenter.Instance.AmLoadCases, out AmLoadCase item))
                                linkedItem = item;
                        }
                        else if (IsAmMonitorParameter())
                        {
                            if (FindHelper.TryFindEntity(linkedItemLinkId, DataCenter.Instance.AmMonitors, out AmMonitor item))
                                linkedItem = item;
                        }
                        else if (IsAmConditionParameter())
                        {
                            if (FindHelper.TryFindEntity(linkedItemLinkId, DataCenter.Instance.AmConditions, out AmCondition item))
                                linkedItem = item;
                        }
                    }
                    else if (linkedItemLinkIds != null)
                    {
                        // A positive single id wins over the id list. The list is resolved through
                        // the first matching kind, in the same order as the single id.
                        IEnumerable<object> items = null;
                        if (IsMaterialParameter())
                        {
                            if (FindHelper.TryFindEntities(linkedItemLinkIds, DataCenter.Instance.Materials, out var list))
                                items = list.OfType<object>();
                        }
                        else if (IsElementTypeParameter())
                        {
                            if (FindHelper.TryFindEntities(linkedItemLinkIds, DataCenter.Instance.ElementTypes, out var list))
                                items = list.OfType<object>();
                        }
                        else if (IsAmTaskParameter())
                        {
                            if (FindHelper.TryFindEntities(linkedItemLinkIds, DataCenter.Instance.AmTasks, out var list))
                                items = list.OfType<object>();
                        }
                        else if (IsAmParametersParameter())
                        {
                            if (FindHelper.TryFindEntities(linkedItemLinkIds, DataCenter.Instance.AmParameters, out var list))
                                items = list.OfType<object>();
                        }
                        else if (IsAmLoadCaseParameter())
                        {
                            if (FindHelper.TryFindEntities(linkedItemLinkIds, DataCenter.Instance.AmLoadCases, out var list))
                                items = list.OfType<object>();
                        }
                        else if (IsAmMonitorParameter())
                        {
                            if (FindHelper.TryFindEntities(linkedItemLinkIds, DataCenter.Instance.AmMonitors, out var list))
                                items = list.OfType<object>();
                        }
                        else if (IsAmConditionParameter())
                        {
                            if (FindHelper.TryFindEntities(linkedItemLinkIds, DataCenter.Instance.AmConditions, out var list))
                                items = list.OfType<object>();
                        }
                        
                        // GridValues is replaced only when the lookup succeeds; otherwise the grid
                        // is left as it was. The new grid holds one cell per entity the lookup
                        // returned.
                        if (items != null)
                        {
                            GridValues = new List<GridTemplateCell<T>>();
                            foreach (var item in items)
                                GridValues.Add(new GridTemplateCell<T>(this, item));
                        }
                    }
                }
            }
            else throw new NotImplementedException();
        }

        /// <summary>
        /// Each kind check is true when any of Prototypes matches a registered prototype of that
        /// kind, so several checks can be true at once and the caller's branch order decides. A
        /// material matches either a material generator or a material sub-generator template.
        /// </summary>
        public bool IsMaterialParameter()
        {
            return Prototypes != null && Prototypes.Any(p => TemplatesManager.MaterialGenerators.FirstOrDefault(m => m.Prototype == p) != null || TemplatesManager.MaterialSubGeneratorTemplates.Values.FirstOrDefault(m => m.Prototype == p) != null);
        }
        public bool IsAmTaskParameter()
        {
            // Matches against the registered task generators only.
            return Prototypes != null && Prototypes.Any(p => TemplatesManager.AmTaskGenerators.FirstOrDefault(t => t.Prototype == p) != null);
        }
        public bool IsAmConditionParameter()
        {
            return Prototypes != null && Prototypes.Any(p => TemplatesManager.AmConditionSubGeneratorTemplates.Values.FirstOrDefault(t => t.Prototype == p) != null);
        }
        public bool IsAmIntervalParameter()
        {
            return Prototypes != null && Prototypes.Any(p => TemplatesManager.AmIntervalSubGeneratorTemplates.Values.FirstOrDefault(t => t.Prototype == p) != null);
        }
        public bool IsElementTypeParameter()
        {
            return Prototypes != null && Prototypes.Any(p => TemplatesManager.ElementTypeSubGeneratorTemplates.Values.FirstOrDefault(t => t.Prototype == p) != null);
        }
        public bool IsAmParametersParameter()
        {
            // Matches only this literal prototype name rather than a registry.
            return Prototypes != null && Prototypes.Any(p => p == "CcParameters");
        }
        public bool IsAmLoadCaseParameter()
        {
            // Load case prototypes are compared against the second item of each PrototypesConst
            // tuple.
            return Prototypes != null && Prototypes.Any(p => AmLoadCase.PrototypesConst.FirstOrDefault(f => f.Item2 == p) != null);
        }
        public bool IsAmMonitorParameter()
        {
            // Monitor prototypes are compared directly against the strings in PrototypesConst.
            return Prototypes != null && Prototypes.Any(p => AmMonitor.PrototypesConst.FirstOrDefault(f => f == p) != null);
        }

        /// <summary>
        /// Refreshes the pending ids from the current links so that a later Link restores the same
        /// entities. The single id becomes 0 when LinkedItem is unset. The id list becomes null
        /// when there is no grid, and otherwise holds the ids of cells that hold entities, with
        /// empty cells skipped.
        /// </summary>
        public void UpdateLinkIds()
        {
            linkedItemLinkId = LinkedItem != null ? LinkedItem.Id : 0;
            linkedItemLinkIds = GridValues != null ? GridValues.Select(v => v.Value).OfType<IProjectEntity>().Select(v => v.Id).ToArray() : null;
        }
        #endregion
    }
}
