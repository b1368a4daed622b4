/*
 * Implements a named global parameter: an expression with a unit that tracks which project
 * entities use it (with a use count per entity) and which other parameters depend on it. When the
 * expression's result is set, the parameter asks each registered entity that implements
 * IGlobalParametric to recompute. Links are kept in two forms: live references used at run time,
 * and id arrays used for XML. UpdateLinkIds turns live references into ids, Link turns ids back
 * into references by lookup in DataCenter, and DeserializeFrom fills only the id arrays, so Link
 * has to run after loading. Mutators that take a CommandStamp save the parameter to DataCenter's
 * GlobalParameters collection before they change any state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Common;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.GlobalParameters
{
    /// <summary>
    /// Serialize looks this attribute up on GetType() and writes its name as the XML element name.
    /// </summary>
    [SerializeName("GlobalParameter")]
    [ClassDisplayString("Global parameter")]
    public sealed class GlobalParameter : ObservableObject, IProjectEntity, ILinked, ISerializableObject, ICreateClone<GlobalParameter>, IGlobalParametric
    {
        #region Fields
        /// <summary>
        /// Its Result is the parameter's Value; both public constructors subscribe
        /// Expression_ResultWasSet to it.
        /// </summary>
        private ExpressionObject _expressionObject;

        /// <summary>
        /// Maps each entity to how many times it registered; UnregisterEntity removes an entry when
        /// its count drops to zero, so stored counts stay at one or more.
        /// </summary>
        private Dictionary<IProjectEntity, int> _registredEntities = new Dictionary<IProjectEntity, int>();
        /// <summary>
        /// Parameters whose expressions include this one; the cross-linking constructor appends to
        /// this list on each included parameter.
        /// </summary>
        private List<GlobalParameter> _dependentParameters = new List<GlobalParameter>();


        private int _id; // global ID in project
        private string _name;
        private bool _isComplete;
        private bool _isDeleted;
        private bool _isLocked;
        private bool _isFrozen;
        private string _toolTip;
        private bool _isSelected;
        private bool _isUsed;
        private bool _isValid;

        /// <summary>
        /// Triples of (entity id, entity type, registration count) used while references are
        /// unresolved; filled by UpdateLinkIds, the WithLinkIds clone and DeserializeFrom, and read
        /// by Link. Null means no registrations.
        /// </summary>
        private Tuple<int, EntityDataTypes, int>[] _registeredEntityLinkIds;
        /// <summary>
        /// Ids of dependent parameters, with the same fill and read path as the triples above.
        /// </summary>
        private int[] _dependentParameterLinkIds;

        #endregion

        #region ctors

        /// <summary>
        /// Global parameter constructor. Mostly used when creating parameter first time.
        /// </summary>
        /// <param name="name">Display name</param>
        /// <param name="expression">Expression object</param>
        /// <param name="unit">Unit</param>
        /// <param name="crossLink">Cross-link parameter to other parameters, used in expression</param>
        /// <param name="stamp">Command stamp where was this parameter created</param>
        public GlobalParameter(string name, ExpressionObject expression, string unit, bool crossLink, CommandStamp stamp)
        {
            Name = name;
            Unit = unit;
            WasVisited = false;


            // Validity is taken once from the supplied expression; later changes go through
            // UpdateExpressionResults.
            IsValid = expression.IsValid;

            _expressionObject = expression;
            // Subscribing here lets later result changes reach the registered entities through
            // Expression_ResultWasSet.
            _expressionObject.ResultWasSet += Expression_ResultWasSet;
            

            // CrossLink
            if (crossLink && ExpressionObject.IncludedParameters != null)
            {
                // Each parameter named in the expression gets this one added to its dependents;
                // with a stamp it is saved first, so undo holds its list as it was before the add.
                foreach (var parameter in ExpressionObject.IncludedParameters)
                {
                    if (stamp != null)
                        DataCenter.Instance.GlobalParameters.Save(parameter, stamp, true);

                    parameter._dependentParameters.Add(this);
                }
            }
        }

        private GlobalParameter()
        {
            WasVisited = false;
        }


        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="parameter">Source parameter</param>
        /// <param name="cloneType">Object clone type</param>
        public GlobalParameter(GlobalParameter parameter, CloneTypes cloneType)
        {
            // base properties
            _id = parameter.Id;
            // The copy takes id, imported id, name, completion, lock and validity; the deleted,
            // frozen and selected flags start out false.
            ImportedId = parameter.ImportedId;

            _name = parameter.Name;
            _isComplete = parameter.IsComplete;
            _isLocked =parameter.IsLocked;
            _isValid = parameter.IsValid;

            // others...
            _expressionObject = new ExpressionObject(parameter.ExpressionObject.Expression, MessageDisplayType.Box);
            // The clone subscribes its own handler, so a result change on its expression notifies
            // its own registered entities rather than the source's.
            _expressionObject.ResultWasSet += Expression_ResultWasSet;
            this.Unit = parameter.Unit;
            
            // WithLinks shares the live entity and parameter references in new containers;
            // WithLinkIds holds ids only and leaves the live dictionary empty; WithoutLinks drops
            // every link.
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                    _registredEntities = new Dictionary<IProjectEntity, int>(parameter.RegisteredEntities);
                    _dependentParameters = new List<GlobalParameter>(parameter.DependentParameters);
                    break;

                // Under this case the dictionary and list keep their empty field initializers
                // until Link fills them from the ids captured below.
                case CloneTypes.WithLinkIds:
                    // For presention update of serializng data when entity is registred
                    int regCount = parameter.RegisteredEntities.Count();
                    if (regCount > 0)
                    {
                        _registeredEntityLinkIds = new Tuple<int, EntityDataTypes, int>[parameter.RegisteredEntities.Count()];
                        for (int i = 0; i < regCount; i++)
                        {
                            KeyValuePair<IProjectEntity, int> pair = parameter.RegisteredEntities.ElementAt(i);
                            // Each triple records the entity's Id, its EntityDataTypes from
                            // EntityDataTypesMap, and its count; an entity with id 2 registered
                            // three times becomes (2, type, 3).
                            _registeredEntityLinkIds[i] = new Tuple<int, EntityDataTypes, int>(pair.Key.Id, EntityDataTypesMap.Convert(pair.Key), pair.Value);
                        }
                    }
                    else
                    {
                        // Null stands for "no registrations", the same marker UpdateLinkIds writes
                        // and Link checks.
                        _registeredEntityLinkIds = null;
                    }

                    // Only the dependents' ids are kept; Link resolves them again later.
                    _dependentParameterLinkIds = parameter.DependentParameters.Select(p => p.Id).ToArray();
                    break;

                case CloneTypes.WithoutLinks:
                    _registredEntities = new Dictionary<IProjectEntity, int>();
                    _dependentParameters = new List<GlobalParameter>();
                    break;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Traversal flag that every constructor leaves false.
        /// </summary>
        internal bool WasVisited { get; set; }
        public ExpressionObject ExpressionObject { get { return _expressionObject; } }

        /// <summary>
        /// Returns 0 when there is no expression object; otherwise returns its Result.
        /// </summary>
        public double Value { get { return ExpressionObject == null ? 0 : ExpressionObject.Result; } }
        public string Expression { get { return _expressionObject.Expression; } }
        public double ExpressionResult { get { return _expressionObject.Result; } }
        /// <summary>
        /// For Name "h" and expression "2*w" this gives "h = 2*w".
        /// </summary>
        public string EquationText { get { return string.Format("{0} = {1}", Name, ExpressionObject.Expression); } }
        public string Unit
        {
            get; set;
        }

        /// <summary>
        /// Returns the internal dictionary itself, so callers see and can change the live counts.
        /// </summary>
        public Dictionary<IProjectEntity, int> RegisteredEntities { get { return _registredEntities; } }
        public IEnumerable<GlobalParameter> DependentParameters { get { return _dependentParameters; } }
        public IEnumerable<GlobalParameter> IncludedParameters { get { return ExpressionObject.IncludedParameters; } }

        /// <summary>
        /// Constant false; this parameter reports no errors or warnings of its own.
        /// </summary>
        public bool HasTrueErrors { get { return false; } }
        public bool HasWarnings { get { return false; } }

        #endregion

        #region IProjectEntity implementation

        /// <summary>
        /// SetId changes the id only when this equals AccessLocks.EntityIdLock.
        /// </summary>
        public int IdLock { get; set; }
        public int Id { get { return _id; } }

        /// <summary>
        /// Display name
        /// </summary>
        public string Name { get { return _name; } set { SetProperty(ref _name, value); } }
        public int ImportedId { get; set; }

        public bool IsComplete { get { return _isComplete; } private set { SetProperty(ref _isComplete, value); } }
        public bool IsDeleted { get { return _isDeleted; } private set { SetProperty(ref _isDeleted, value); } }
        public bool IsLocked { get { return _isLocked; } set { SetProperty(ref _isLocked, value); } }
        public bool IsFrozen { get { return _isFrozen; } set { SetProperty(ref _isFrozen, value); } }

        /// <summary>
        /// Tool tip shown in UI, not serialized
        /// </summary>
        public string ToolTip { get { return _toolTip; } set { SetProperty(ref _toolTip, value); } }

        /// <summary>
        /// Selection in UI list, not serialized
        /// </summary>
        public bool IsSelected { get { return _isSelected; } set { if (SetProperty(ref _isSelected, value)) { IsSelectedChanged?.Invoke(this, null); } } }
        /// <summary>
        /// Static, so one subscriber list serves every instance; IsSelected raises it with the
        /// changed parameter as sender and null arguments, and only when SetProperty reports a
        /// change.
        /// </summary>
        public static event EventHandler IsSelectedChanged;

        /// <summary>
        /// if any entity is using it, not serialized
        /// </summary>
        public bool IsUsed { get { return _isUsed; } private set { SetProperty(ref _isUsed, value); } }

        /// <summary>
        /// if parameter can be computed, not serialized
        /// </summary>
        public bool IsValid { get { return _isValid; } private set { SetProperty(ref _isValid, value); } }

        public IProjectEntity AsIProjectEntity { get { return this; } }
        public bool IsVisibleInCollection { get { return true; } }

        #endregion

        #region Methodes

        /// <summary>
        /// The type test filters the entities that Link restored from DataCenter. A GlobalParameter
        /// registered here recomputes through UpdateExpressionResults, so one change can spread
        /// along a chain of parameters.
        /// </summary>
        private void Expression_ResultWasSet()
        {
            foreach (var registredEntity in _registredEntities)
            {
                if (registredEntity.Key is IGlobalParametric parametric)
                    parametric.UpdateExpressionResults();
            }
        }

        /// <summary>
        /// Register entity to update in future when parameter is modifed
        /// </summary>
        /// <typeparam name="T">Global parametric entity</typeparam>
        /// <param name="entityToAdd">Entity to register</param>
        /// <param name="stamp">Command when saving parameter for undo</param>
        public void RegisterEntity<T>(T entityToAdd, CommandStamp stamp) where T : IProjectEntity, IGlobalParametric
        {
            // The save comes before the count changes, so the undo snapshot holds the earlier
            // registrations.
            if (stamp != null)
                DataCenter.Instance.GlobalParameters.Save(this, stamp, true);

            // Registering the same entity twice leaves a count of 2, and it then takes two
            // UnregisterEntity calls to remove it.
            if (!_registredEntities.ContainsKey(entityToAdd))
                _registredEntities[entityToAdd] = 1;
            else
                _registredEntities[entityToAdd] = _registredEntities[entityToAdd] + 1;
        }

        public void UnregisterEntity<T>(T entityToRemove, CommandStamp stamp) where T : IProjectEntity, IGlobalParametric
        {
            // An entity that was never registered is ignored, and no undo save is made for it.
            if (_registredEntities.ContainsKey(entityToRemove))
            {
                if (stamp != null)
                    DataCenter.Instance.GlobalParameters.Save(this, stamp, true);

                _registredEntities[entityToRemove] = _registredEntities[entityToRemove] - 1;

                // Removing the entry at zero keeps every stored count at one or more.
                if (_registredEntities[entityToRemove] == 0)
                    _registredEntities.Remove(entityToRemove);
            }
        }

        /// <summary>
        /// Drops every entity whatever its count; with a stamp the prior state is saved first.
        /// </summary>
        public void RemoveAllRegistredEntities(CommandStamp stamp)
        {
            if (stamp != null)
                DataCenter.Instance.GlobalParameters.Save(this, stamp, true);

            _registredEntities.Clear();
        }

        /// <summary>
        /// Command string shown in UI
        /// </summary>
        /// <returns></returns>
        public string CmdString()
        {
            // For Name "h" and expression "2*w" this returns Global parameter "h = 2*w" with the
            // inner quotes included.
            return string.Format("Global parameter \"{0} = {1}\"", Name, ExpressionObject.Expression);
        }

        #region IProjectEntity methodes
        /// <summary>
        /// Returns false and keeps the old id unless IdLock holds the entity id lock.
        /// </summary>
        public bool SetId(int newValue)
        {
            if (IdLock != AccessLocks.EntityIdLock)
                return false;

            _id = newValue;
            return true;
        }

        /// <summary>
        /// Returns whether the flag actually changed; Delete on a parameter that is already deleted
        /// returns false.
        /// </summary>
        public bool SetDeleted(bool deletionStatus)
        {
            bool original = _isDeleted;
            IsDeleted = deletionStatus;
            return original != _isDeleted;
        }

        public bool Delete()
        {
            return SetDeleted(true);
        }

        public bool Undelete()
        {
            return SetDeleted(false);
        }

        /// <summary>
        /// Same pattern as SetDeleted: true only when the lock state flips.
        /// </summary>
        public bool SetLocked(bool lockStatus)
        {
            bool original = _isLocked;
            IsLocked = lockStatus;
            return original != _isLocked;
        }

        public bool Lock()
        {
            return SetLocked(true);
        }

        public bool Unlock()
        {
            return SetLocked(false);
        }

        /// <summary>
        /// Goes through IsSelected, so a real change also raises the static IsSelectedChanged
        /// event.
        /// </summary>
        public bool SetSelected(bool selectionStatus)
        {
            bool original = _isSelected;
            IsSelected = selectionStatus;
            return original != _isSelected;
        }

        public bool Select()
        {
            return SetSelected(true);
        }

        public bool Unselect()
        {
            return SetSelected(false);
        }

        #endregion

        /// <summary>
        /// Rebuilds live references from the stored ids. The dependent list is replaced by the
        /// lookup result when TryFindEntities succeeds and is emptied otherwise.
        /// </summary>
        public void Link()
        {
            // Dependent parameters
            if (FindHelper.TryFindEntities(_dependentParameterLinkIds, DataCenter.Instance.GlobalParameters, out List<GlobalParameter> list))
            {
                _dependentParameters = list;
            }
            else
            {
                _dependentParameters.Clear();
            }

            // Find registred entities
            _registredEntities.Clear();

            if (_registeredEntityLinkIds != null)
            {
                for (int i = 0; i < _registeredEntityLinkIds.Length; i++)
                {
                    var idTypeCount = _registeredEntityLinkIds[i];
                    // Item1 is the id and Item2 the entity type; a triple that matches no entity
                    // is skipped.
                    if (DataCenter.Instance.TryFindEntity(idTypeCount.Item2, idTypeCount.Item1, out var entity))
                    {
                        // The stored count is restored, so later unregistrations still need the
                        // same number of calls.
                        _registredEntities[entity] = idTypeCount.Item3; // count
                    }
                }
            }


            // The expression resolves its own parameter references after the parameter's links.
            ExpressionObject.Link();
        }

        /// <summary>
        /// Inverse of Link: records the current live references as ids so they can be serialized or
        /// restored later.
        /// </summary>
        public void UpdateLinkIds()
        {
            // Dependent parameters
            _dependentParameterLinkIds = DependentParameters.Select(p => p.Id).ToArray();

            // Registred entities
            if (_registredEntities.Count > 0)
            {
                // Entries are copied in the dictionary's enumeration order through ElementAt.
                _registeredEntityLinkIds = new Tuple<int, EntityDataTypes, int>[_registredEntities.Count];
                for (int i = 0; i < _registredEntities.Count; i++)
                {
                    KeyValuePair<IProjectEntity, int> pair = _registredEntities.ElementAt(i);
                    _registeredEntityLinkIds[i] = new Tuple<int, EntityDataTypes, int>(pair.Key.Id, EntityDataTypesMap.Convert(pair.Key), pair.Value);
                }
            }
            else
            {
                _registeredEntityLinkIds = null;
            }

            ExpressionObject.UpdateLinkIds();
        }
        #endregion

        #region Serializable

        /// <summary>
        /// Returns null when the expression or the Name attribute is missing. Extra data such as
        /// the id and links is read whether or not the expression can be computed yet.
        /// </summary>
        public static GlobalParameter DeserializeFromProject(XElement element)
        {
            // The Expression attribute text is handed to the ExpressionObject parser; if the
            // parser gives null, the whole parameter is rejected.
            var expressionObject = ExpressionObject.DeserializeFromProject(element, element.Attribute("Expression").Value);
            if (expressionObject == null)
                return null;

            var att = element.Attribute("Name");
            if (att == null)
            {
                RegularMessages.ErrorNotFoundSerializeAttribName("Name", element.Name.LocalName);
                return null;
            }
            string name = att.Value;

            string unit = null;
            att = element.Attribute("Unit");
            if (att != null)
                unit = att.Value;
                


            // Built with cross-linking off and no stamp, so no dependents are added and no undo
            // save is made; dependents come later from the stored ids through Link.
            var param = new GlobalParameter(name, expressionObject, unit, false, null);

            if (param != null)
                param.DeserializeFrom(element);

            return param;
        }

        public void DeserializeFrom(XElement element)
        {
            AsIProjectEntity.DeserializeFrom(element);

            // DependentParameters
            XAttribute att = null;
            // Expects comma-separated ids, such as "4,7" giving [4, 7]; if parsing fails, the
            // previous ids are kept.
            att = element.Attribute("DependentParameters");
            if (att != null)
            {
                if (ParserHelper.TryParseArraySeparatedByComma(att.Value, out int[] values))
                {
                    _dependentParameterLinkIds = values;
                }
            }

            // Registered entities
            att = element.Attribute("RegistredEntities");
            if (att != null)
            {
                if (ParserHelper.TryParseArraySeparatedByComma(att.Value, out string[] strs))
                {
                    List<Tuple<int, EntityDataTypes, int>> tuples = new List<Tuple<int, EntityDataTypes, int>>();

                    for (int i = 0; i < strs.Length; i++)
                    {
                        // Spaces are stripped before splitting, so "L2 : 3" parses the same as
                        // "L2:3".
                        string[] idCountStrs = strs[i].Replace(" ", "").
                            Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);

                        // More than two parts is reported and that item skipped; the rest of the
                        // list is still read.
                        if (idCountStrs.Length > 2)
                        {
                            RegularMessages.ErrorWrongNumberOfParameters("RegistredEntities", idCountStrs.Length, new int[] { 2, 0 });
                            continue;
                        }


                        string str = idCountStrs[0];
                        // The first digit marks where the short name ends and the id begins.
                        int indexSep = str.IndexOfAny("1234567890".ToCharArray());
                        if (indexSep < 0)
                        {
                            RegularMessages.ErrorIsNotNumber(idCountStrs[0]);
                            continue;
                        }
                        string entityMinorName = str.Substring(0, indexSep);

                        var entityType = DataCenter.Instance.GetEntityTypeFromSerializeShortName(entityMinorName);
                        // An unknown short name is reported and its item skipped.
                        if (entityType == EntityDataTypes.None)
                        {
                            RegularMessages.ErrorNotSupportedSerializeShortName(entityMinorName, att.Name.LocalName);
                            continue;
                        }

                        // Items whose id or count does not parse are skipped without building a
                        // triple.
                        if (!ParserHelper.TryParse<int>(str.Substring(indexSep, str.Length - indexSep), out var id))
                            continue;

                        int count;
                        if (idCountStrs.Length == 2)
                        {
                            if (!ParserHelper.TryParse<int>(idCountStrs[1], out count))
                                continue;
                        }
                        else
                            count = 1;

                        tuples.Add(new Tuple<int, EntityDataTypes, int>(id, entityType, count));
                    }

                    // Replaces any earlier triples, even with an empty array when every item was
                    // skipped.
                    _registeredEntityLinkIds = tuples.ToArray();
                }
            }
            
        }

        public void Serialize(XmlWriter writer)
        {
            // The element name comes from the class's SerializeName attribute, "GlobalParameter".
            SerializeNameAttribute att = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);

            writer.WriteStartElement(att.Name);

            /// Base properties
            AsIProjectEntity.Serialize(writer);

            /// Expression
            ExpressionObject.Serialize(writer, "Expression");

            
            // Only a non-empty unit is written, so null and "" both read back as null.
            if (!string.IsNullOrEmpty(Unit))
                writer.WriteAttributeString("Unit", Unit);

            /// Depandent parameters
            if (_dependentParameters.Count > 0)
            {
                // Ids are taken from the live dependents, not from the stored id array.
                writer.WriteAttributeString("DependentParameters", ConvertHelper.ToStringSeparatedByComma(
                    DependentParameters.Select(p => p.Id).ToArray(), null, null, true));
            }

            /// Registred entities
            if (RegisteredEntities.Count > 0)
            {
                // ID:count (e.g. "L2:3" where 2 is LayerId and 3 is count 
                List<string> idColnt = new List<string>();
                foreach (var item in _registredEntities)
                {
                    string minorNameAbbrevation = AttributeHelper.GetSerializeShortName(EntityDataTypesMap.Convert(item.Key));
                    // A count of 1 is written as a bare short name and id, matching the reader's
                    // default count of 1; a count of 3 adds ":3".
                    if (item.Value > 1)
                    {
                        idColnt.Add(string.Format("{0}{1}:{2}", minorNameAbbrevation, item.Key.Id, item.Value));
                    }
                    else
                    {
                        idColnt.Add(string.Format("{0}{1}", minorNameAbbrevation, item.Key.Id));
                    }
                }
                // The items are joined into one comma-separated attribute that DeserializeFrom
                // splits again.
                string idStr = ConvertHelper.ToStringSeparatedByComma(idColnt.ToArray(), null, null, false);
                writer.WriteAttributeString("RegistredEntities", idStr);
            }

            writer.WriteEndElement();
        }
        #endregion
       
        #region ICreateClone implementation
       
        /// <summary>
        /// Delegates to the copy constructor; the clone type decides how links are carried over.
        /// </summary>
        public GlobalParameter CreateClone(CloneTypes type)
        {
            return new GlobalParameter(this, type);
        }

        #endregion

        #region interface: IGlobalParametric implementation

        /// <summary>
        /// Recomputes the expression and marks the parameter valid only if that succeeds; called
        /// when a parameter this one is registered with reports a new result.
        /// </summary>
        public void UpdateExpressionResults()
        {
            IsValid = ExpressionObject.TryComputeExpression(MessageDisplayType.Box ,false);
        }
        #endregion
    }
}
