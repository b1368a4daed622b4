/*
 * Copies finite-element mesh parameter sets as one undoable, scriptable command that exists as a
 * single shared instance. DoExecute takes either a list of selected entities, for an interactive
 * copy, or a tuple of source and new name, which is what TryParseScript produces when a script is
 * replayed. Each clone is made without links and added to the collection for its parameter type,
 * tagged with the command's Stamp. Undo and Redo then hand that stamp to all four collections.
 * ToScript writes the type, source name and new name that TryParseScript reads back in the same
 * order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class FEMeshParamsCopyCommand : UndoableCommand, IScriptable
    {
        #region Singleton

        /// <summary>
        /// Created once in the static constructor. The constructor is private, so this is the only
        /// object, and it is the one passed to SendUndoAdded.
        /// </summary>
        private static readonly FEMeshParamsCopyCommand _instance;

        static FEMeshParamsCopyCommand()
        {
            _instance = new FEMeshParamsCopyCommand();
        }

        public static FEMeshParamsCopyCommand Instance
        {
            get { return _instance; }
        }

        #endregion Singleton

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        private FEMeshParamsCopyCommand()
            : base("FE mesh params copied")
        {
        }

        #endregion Constructors

        #region UndoableCommand Members

        /// <summary>
        /// The list branch names each clone itself and groups its script lines into one batch. The
        /// tuple branch trusts the name it is given, which TryParseScript has already checked for
        /// clashes. Any other parameter type throws.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            if (parameter is List<IProjectEntity>)
            {
                // One copy is one history group, as it is one undo step.
                ScriptManager.Instance.ScriptHistory.BeginBatchScript();
                // Each list item is expected to be an FEMeshParams, because the loop reads its
                // type and target geometry type straight away.
                foreach (IProjectEntity item in parameter as List<IProjectEntity>)
                {
                    FEMeshParams source = item as FEMeshParams;
                    FEMeshParams clone = null;
                    // The name is made before the clone is added, so it only has to be unique
                    // among the existing mesh parameter names of every type. The base is the
                    // type's root name joined with the display text of the target geometry type,
                    // and NamesHelper adjusts it if that name is already taken.
                    string name = NamesHelper.GetSuitableName(getRootName(source) + EnumToStringConverter.ConvertValue(source.TargetGmType), DataCenter.Instance.FEMeshParams.Select(m => m.Name));
                    // The clone has to go into the collection for its own type, because Undo and
                    // Redo work per collection through the stamp.
                    switch (source.FEMeshParamsType)
                    {
                        case FEMeshParamsType.Size:
                            clone = (source as FEMeshSizeParams).CreateClone(CloneTypes.WithoutLinks);
                            // Tagging the addition with Stamp is what lets Undo and Redo find this
                            // clone later.
                            DataCenter.Instance.FEMeshSizeParams.Add(clone as FEMeshSizeParams, commandStamp: Stamp);
                            break;
                        case FEMeshParamsType.Type:
                            clone = (source as FEMeshTypeParams).CreateClone(CloneTypes.WithoutLinks);
                            DataCenter.Instance.FEMeshTypeParams.Add(clone as FEMeshTypeParams, commandStamp: Stamp);
                            break;
                        case FEMeshParamsType.Advanced:
                            clone = (source as FEMeshAdvancedParams).CreateClone(CloneTypes.WithoutLinks);
                            DataCenter.Instance.FEMeshAdvancedParams.Add(clone as FEMeshAdvancedParams, commandStamp: Stamp);
                            break;
                        case FEMeshParamsType.Extrusion:
                            clone = (source as FEMeshExtrusionParams).CreateClone(CloneTypes.WithoutLinks);
                            DataCenter.Instance.FEMeshExtrusionParams.Add(clone as FEMeshExtrusionParams, commandStamp: Stamp);
                            break;
                        default:
                            break;
                    }

                    // Resetting ItemsSource refreshes an open collection view, but only when that
                    // view is showing mesh parameters.
                    if (PreWindowManager.Instance.CollectionVM != null && PreWindowManager.Instance.CollectionVM.ContentType == EntityDataTypes.FEMeshParams)
                    {
                        PreWindowManager.Instance.CollectionVM.ItemsSource = DataCenter.Instance.FEMeshParams;
                    }
                    // Raised for each copied item, so bindings to the combined FEMeshParams list
                    // see the new entry.
                    DataCenter.Instance.RaisePropertyChanged("FEMeshParams");

                    // The new name is set only after the clone has been added to its collection.
                    clone.Name = name;
                    // Validates the clone under its new name and updates its state flags before
                    // the script line is recorded.
                    clone.ValidateAllAndUpdateHasProperties();

                    // The script stores the source name together with the chosen new name, so a
                    // replay makes a copy with the same name instead of generating a fresh one.
                    string script = ToScript(new Tuple<FEMeshParams, string>(source, clone.Name));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true);
                }
                // Closes the batch opened before the loop, so all copies from one list form one
                // history group.
                ScriptManager.Instance.ScriptHistory.EndBatchScript();
                // Registers this instance as a new undo entry once, after every item in the list
                // has been copied.
                SendUndoAdded(_instance);
            }
            else if (parameter is Tuple<FEMeshParams, string>)
            {
                // Replay path. Item1 is the source that TryParseScript found, and Item2 is the new
                // name it accepted or generated.
                Tuple<FEMeshParams, string> tuple = parameter as Tuple<FEMeshParams, string>;
                FEMeshParams source = tuple.Item1;
                FEMeshParams clone = null;
                string name = tuple.Item2;
                switch (source.FEMeshParamsType)
                {
                    case FEMeshParamsType.Size:
                        clone = (source as FEMeshSizeParams).CreateClone(CloneTypes.WithoutLinks);
                        DataCenter.Instance.FEMeshSizeParams.Add(clone as FEMeshSizeParams, commandStamp: Stamp);
                        break;
                    case FEMeshParamsType.Type:
                        clone = (source as FEMeshTypeParams).CreateClone(CloneTypes.WithoutLinks);
                        DataCenter.Instance.FEMeshTypeParams.Add(clone as FEMeshTypeParams, commandStamp: Stamp);
                        break;
                    case FEMeshParamsType.Advanced:
                        clone = (source as FEMeshAdvancedParams).CreateClone(CloneTypes.WithoutLinks);
                        DataCenter.Instance.FEMeshAdvancedParams.Add(clone as FEMeshAdvancedParams, commandStamp: Stamp);
                        break;
                    case FEMeshParamsType.Extrusion:
                        clone = (source as FEMeshExtrusionParams).CreateClone(CloneTypes.WithoutLinks);
                        DataCenter.Instance.FEMeshExtrusionParams.Add(clone as FEMeshExtrusionParams, commandStamp: Stamp);
                        break;
                    default:
                        break;
                }

                clone.Name = name;

                if (PreWindowManager.Instance.CollectionVM != null && PreWindowManager.Instance.CollectionVM.ContentType == EntityDataTypes.FEMeshParams)
                {
                    PreWindowManager.Instance.CollectionVM.ItemsSource = DataCenter.Instance.FEMeshParams;
                }

                string script = ToScript(new Tuple<FEMeshParams, string>(source, clone.Name));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true);
            }
            else
            {
                // Only a List of IProjectEntity or a Tuple of FEMeshParams and string is accepted.
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
            }
        }

        /// <summary>
        /// A list copy can add clones to several collections under one stamp, so every collection
        /// is asked to undo the entries that carry this stamp.
        /// </summary>
        public override void Undo(CommandStamp stamp)
        {
            DataCenter.Instance.FEMeshSizeParams.UndoCommand(stamp);
            DataCenter.Instance.FEMeshTypeParams.UndoCommand(stamp);
            DataCenter.Instance.FEMeshAdvancedParams.UndoCommand(stamp);
            DataCenter.Instance.FEMeshExtrusionParams.UndoCommand(stamp);
        }

        /// <summary>
        /// Mirrors Undo: each collection redoes whatever entries it holds under this stamp.
        /// </summary>
        public override void Redo(CommandStamp stamp)
        {
            DataCenter.Instance.FEMeshSizeParams.RedoCommand(stamp);
            DataCenter.Instance.FEMeshTypeParams.RedoCommand(stamp);
            DataCenter.Instance.FEMeshAdvancedParams.RedoCommand(stamp);
            DataCenter.Instance.FEMeshExtrusionParams.RedoCommand(stamp);
        }

        #endregion UndoableCommand Members

        #region IScriptable Members

        /// <summary>
        /// Only a source and new name tuple can be turned into a script; anything else throws.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<FEMeshParams, string>)
            {
                Tuple<FEMeshParams, string> tuple = parameter as Tuple<FEMeshParams, string>;
                // Worked case: copying a Size set named A to B gives the values Size, A and B,
                // labelled type, name and newName in that order.
                string arguments = ConvertHelper.ToStringSeparatedByComma(new object[] { tuple.Item1.FEMeshParamsType, tuple.Item1.Name, tuple.Item2 }, new[] { "type", "name", "newName" });
                return ScriptManager.CreateScript(GetType().Name, arguments);
            }
            else
            {
                throw new ArgumentException("Unsupported parameter type.", nameof(parameter));
            }
        }

        /// <summary>
        /// Needs exactly three arguments: a type, a source name and a new name. It returns false if
        /// the type can't be parsed, the source can't be found, or the new name is already in use.
        /// On failure, result stays null.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length == 3)
            {
                // An unparsable type makes parsing fail at once, before any entity lookup.
                if (!ParserHelper.TryParse<FEMeshParamsType>(args[0].ToString(), out FEMeshParamsType femeshParamsType))
                {
                    return false;
                }
                string meshParamsName = args[1].ToString();
                FEMeshParams meshParams = null;
                // The source is searched for only in the collection for the parsed type, so a
                // matching name under another type does not match.
                switch (femeshParamsType)
                {
                    case FEMeshParamsType.Size:
                        if (!FindHelper.TryFindEntity(meshParamsName, DataCenter.Instance.FEMeshSizeParams, out meshParams))
                        {
                            return false;
                        }
                        break;
                    case FEMeshParamsType.Type:
                        if (!FindHelper.TryFindEntity(meshParamsName, DataCenter.Instance.FEMeshTypeParams, out meshParams))
                        {
                            return false;
                        }
                        break;
                    case FEMeshParamsType.Advanced:
                        if (!FindHelper.TryFindEntity(meshParamsName, DataCenter.Instance.FEMeshAdvancedParams, out meshParams))
                        {
                            return false;
                        }
                        break;
                    case FEMeshParamsType.Extrusion:
                        if (!FindHelper.TryFindEntity(meshParamsName, DataCenter.Instance.FEMeshExtrusionParams, out meshParams))
                        {
                            return false;
                        }
                        break;
                    default:
                        break;
                }

                string meshParamsNewName;
                // If the new name is null, one is generated the same way as in an interactive
                // copy. A given name is checked instead.
                if (args[2] != null)
                {
                    meshParamsNewName = args[2].ToString();
                    // The clash check covers all mesh parameter types, not just the source's type.
                    FEMeshParams checkMeshParams = DataCenter.Instance.FEMeshParams.FirstOrDefault(m => m.Name == meshParamsNewName);
                    if (checkMeshParams != null)
                    {
                        // Reports the clash, naming the existing entity's Id, before the parse is
                        // rejected.
                        RegularMessages.ErrorNameAlreadyExists(meshParamsNewName, checkMeshParams.Id);
                        return false;
                    }
                }
                else
                {
                    meshParamsNewName = NamesHelper.GetSuitableName(getRootName(meshParams) + EnumToStringConverter.ConvertValue(meshParams.TargetGmType), DataCenter.Instance.FEMeshParams.Select(m => m.Name));
                }

                result = new Tuple<FEMeshParams, string>(meshParams, meshParamsNewName);
                return true;
            }
            return false;
        }

        #endregion IScriptable Members

        #region Methods

        /// <summary>
        /// Maps the parameter type to the RootName of the matching class, which is used as the base
        /// for generated names. Any type not listed returns null.
        /// </summary>
        private string getRootName(FEMeshParams parameters)
        {
            switch (parameters.FEMeshParamsType)
            {
                case FEMeshParamsType.Size:
                    return FEMeshSizeParams.RootName;
                case FEMeshParamsType.Type:
                    return FEMeshTypeParams.RootName;
                case FEMeshParamsType.Advanced:
                    return FEMeshAdvancedParams.RootName;
                case FEMeshParamsType.Extrusion:
                    return FEMeshExtrusionParams.RootName;
                default:
                    break;
            }
            return null;
        }

        #endregion Methods
    }
}
