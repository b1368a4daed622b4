/*
 * Scriptable singleton commands that edit project-level settings: the fixed contact definitions
 * (add, edit, remove), the fixed 1D-2D contact definitions (edit, remove) and the general
 * ProjectSettings properties. Every command follows the same path: DoExecute type-switches its
 * parameter and hands it to processScript, which changes ProjectSettings.Instance and then records
 * a script line, built by ToScript, in ScriptManager's history. TryParseScript runs that path
 * backwards, turning script arguments into the exact parameter shape DoExecute accepts, by finding
 * entities by name and properties by reflection. Add and remove commands record every call, while
 * the edit commands record only when the stored value's text actually changed, or when
 * ProjectEditCommand forces it.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AtenaStudio.Preprocessor.Extensions;
using SelectionMethod = AtenaStudio.Preprocessor.Settings.SelectionMethod;
using AtenaStudio.Common;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Edits one property of a named fixed 1D-2D contact, chosen by reflection, so a single command
    /// covers every property the contact type exposes.
    /// </summary>
    public sealed class ProjectFixed1dBeam2dShellEditCommand : BaseCommand, IScriptable
    {
        /// <summary>
        /// Created once at type load; the constructor is private, so Instance is the only object of
        /// this type.
        /// </summary>
        private static readonly ProjectFixed1dBeam2dShellEditCommand _instance = new ProjectFixed1dBeam2dShellEditCommand();

        public static ProjectFixed1dBeam2dShellEditCommand Instance => _instance;

        private ProjectFixed1dBeam2dShellEditCommand()
        {
        }

        /// <summary>
        /// Only the resolved tuple (entity, PropertyInfo, value) is executed; TryParseScript
        /// produces this shape, and any other parameter throws NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            switch (parameter)
            {
                case Tuple<AmFixed1d2dContactName, PropertyInfo, object> contactData:
                    processScript(contactData);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Accepts the property either by name or as a PropertyInfo; the by-name form is first
        /// converted into the PropertyInfo form so that both share the single switch case below.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFixed1d2dContactName, string, object> tuple)
            {
                var contactName = tuple.Item1;
                var propertyName = tuple.Item2;
                var value = tuple.Item3;

                // GetProperty looks on the runtime type of the entity, with an exact,
                // case-sensitive public property name.
                var property = contactName.GetType().GetProperty(propertyName);
                parameter = new Tuple<AmFixed1d2dContactName, PropertyInfo, object>(contactName, property, value);
            }

            switch (parameter)
            {
                case Tuple<AmFixed1d2dContactName, PropertyInfo, object> contactData:
                    // Writes three named arguments in the order contactName, parameter, value,
                    // which is the same order TryParseScript reads them back in; the value is
                    // written in its ToInvariantString form.
                    var scriptParameters = ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        contactData.Item1.Name, contactData.Item2.Name, contactData.Item3.ToInvariantString()
                    }, new[] { "contactName", "parameter", "value" });
                    return ScriptManager.CreateScript(GetType().Name, scriptParameters);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Rebuilds the DoExecute tuple from script arguments; any wrong count, unknown name,
        /// unknown property or unparsable value returns false with a null result.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length != 3)
            {
                return false;
            }

            var index = 0;
            var contactName = args[index].ToString();
            // Matching is by exact string equality, and if two contacts share a name the first one
            // in the collection wins.
            AmFixed1d2dContactName contactNameEntity = ProjectSettings.Instance.AmFixed1d2dContactNames.FirstOrDefault(f => f.Name == contactName);
            if (contactNameEntity == null)
            {
                // Missing entity and missing property are reported through RegularMessages; a
                // value that fails to parse just returns false without a message here.
                RegularMessages.ErrorNotFoundEntity(typeof(AmFixed1d2dContactName).ToString(), contactName);
                return false;
            }
            var property = contactNameEntity.GetType().GetProperty(args[1].ToString());
            if (property == null)
            {
                RegularMessages.ErrorNotFoundProperty(contactNameEntity.Name, args[1].ToString());
                return false;
            }
            object value;
            // The value text is parsed into the declared type of the found property, so, for
            // example, a double property needs text that ParserHelper can read as a double.
            if (!ParserHelper.TryParse(args[2].ToInvariantString(), property.PropertyType, out value))
            {
                return false;
            }
            result = new Tuple<AmFixed1d2dContactName, PropertyInfo, object>(contactNameEntity, property, value);
            return true;
        }

        /// <summary>
        /// Sets the value, then reads it back so that the comparison sees what the property
        /// actually stored after its setter ran.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var values = parameter as Tuple<AmFixed1d2dContactName, PropertyInfo, object>;
            var contactNameEntity = values.Item1;
            var prop = values.Item2;
            var value = values.Item3;
            var valueOld = prop.GetValue(contactNameEntity);
            prop.SetValue(contactNameEntity, value);
            var valueNew = prop.GetValue(contactNameEntity);
            // Values are compared as text; setting a value whose ToInvariantString equals the
            // current one records no script, so repeated identical edits leave the history
            // unchanged.
            if (valueOld.ToInvariantString() != valueNew.ToInvariantString())
            {
                // The script is built from the requested value in the tuple, not from the
                // read-back value.
                var script = ToScript(values);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
        }
    }

    /// <summary>
    /// Same edit flow as the 1D-2D contact edit command, but over the fixed contacts stored in
    /// ProjectSettings.Instance.AmFixedContactNames.
    /// </summary>
    public sealed class ProjectFixedContactEditCommand : BaseCommand, IScriptable
    {
        private static readonly ProjectFixedContactEditCommand _instance = new ProjectFixedContactEditCommand();

        public static ProjectFixedContactEditCommand Instance => _instance;

        private ProjectFixedContactEditCommand()
        {
        }

        /// <summary>
        /// Only the resolved (entity, PropertyInfo, value) tuple is accepted; anything else throws
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            switch (parameter)
            {
                case Tuple<AmFixedContactName, PropertyInfo, object> contactData:
                    processScript(contactData);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// A by-name tuple is turned into the PropertyInfo form first, so both forms produce the
        /// same three-argument script.
        /// </summary>
        public string ToScript(object parameter)
        {
            if (parameter is Tuple<AmFixedContactName, string, object> tuple)
            {
                var contactName = tuple.Item1;
                var propertyName = tuple.Item2;
                var value = tuple.Item3;

                var property = contactName.GetType().GetProperty(propertyName);
                parameter = new Tuple<AmFixedContactName, PropertyInfo, object>(contactName, property, value);
            }

            switch (parameter)
            {
                case Tuple<AmFixedContactName, PropertyInfo, object> contactData:
                    var scriptParameters = ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        contactData.Item1.Name, contactData.Item2.Name, contactData.Item3.ToInvariantString()
                    }, new[] { "contactName", "parameter", "value" });
                    return ScriptManager.CreateScript(GetType().Name, scriptParameters);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Expects exactly contactName, parameter and value, in the order ToScript writes them.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length != 3)
            {
                return false;
            }

            var index = 0;
            var contactName = args[index].ToString();
            // The first fixed contact with exactly this name is the one edited.
            AmFixedContactName contactNameEntity = ProjectSettings.Instance.AmFixedContactNames.FirstOrDefault(f => f.Name == contactName);
            if (contactNameEntity == null)
            {
                RegularMessages.ErrorNotFoundEntity(typeof(AmFixedContactName).ToString(), contactName);
                return false;
            }
            var property = contactNameEntity.GetType().GetProperty(args[1].ToString());
            if (property == null)
            {
                RegularMessages.ErrorNotFoundProperty(contactNameEntity.Name, args[1].ToString());
                return false;
            }
            object value;
            // Parses into the declared type of the property; failure returns false with no
            // message.
            if (!ParserHelper.TryParse(args[2].ToInvariantString(), property.PropertyType, out value))
            {
                return false;
            }
            result = new Tuple<AmFixedContactName, PropertyInfo, object>(contactNameEntity, property, value);
            return true;
        }

        /// <summary>
        /// The old and new values are compared as text, so a script is recorded only when the
        /// stored value really changed.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var values = parameter as Tuple<AmFixedContactName, PropertyInfo, object>;
            var contactNameEntity = values.Item1;
            var prop = values.Item2;
            var value = values.Item3;
            var valueOld = prop.GetValue(contactNameEntity);
            prop.SetValue(contactNameEntity, value);
            var valueNew = prop.GetValue(contactNameEntity);
            if (valueOld.ToInvariantString() != valueNew.ToInvariantString())
            {
                var script = ToScript(values);
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            }
        }
    }

    /// <summary>
    /// Removes a fixed 1D-2D contact; the script records only its name, so replaying it looks the
    /// contact up again by name.
    /// </summary>
    public sealed class ProjectFixed1dBeam2dShellRemoveCommand : BaseCommand, IScriptable
    {
        private static readonly ProjectFixed1dBeam2dShellRemoveCommand _instance = new ProjectFixed1dBeam2dShellRemoveCommand();

        public static ProjectFixed1dBeam2dShellRemoveCommand Instance => _instance;

        private ProjectFixed1dBeam2dShellRemoveCommand()
        {
        }

        /// <summary>
        /// The parameter must be the contact entity itself; any other type throws
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            switch (parameter)
            {
                case AmFixed1d2dContactName contactName:
                    processScript(contactName);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            switch (parameter)
            {
                case AmFixed1d2dContactName contactName:
                    // Only the name is written, under the argument name contactName.
                    var scriptParameters = ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        contactName.Name
                    }, new[] { "contactName" });
                    return ScriptManager.CreateScript(GetType().Name, scriptParameters);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Accepts exactly one argument and resolves it to the first contact with that exact name,
        /// reporting an error when none matches.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length != 1)
            {
                return false;
            }

            var contactName = args[0].ToString();
            AmFixed1d2dContactName contactNameEntity = ProjectSettings.Instance.AmFixed1d2dContactNames.FirstOrDefault(f => f.Name == contactName);
            if (contactNameEntity == null)
            {
                RegularMessages.ErrorNotFoundEntity(typeof(AmFixed1d2dContactName).ToString(), contactName);
                return false;
            }
            result = contactNameEntity;
            return true;
        }

        /// <summary>
        /// The contact is removed first and the script recorded afterwards; the result of Remove is
        /// not checked, so the script is recorded either way.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var contactName = parameter as AmFixed1d2dContactName;
            ProjectSettings.Instance.AmFixed1d2dContactNames.Remove(contactName);
            var script = ToScript(contactName);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }
    }

    /// <summary>
    /// Removes a fixed contact from ProjectSettings.Instance.AmFixedContactNames, recording only
    /// its name in the script.
    /// </summary>
    public sealed class ProjectFixedContactRemoveCommand : BaseCommand, IScriptable
    {
        private static readonly ProjectFixedContactRemoveCommand _instance = new ProjectFixedContactRemoveCommand();

        public static ProjectFixedContactRemoveCommand Instance => _instance;

        private ProjectFixedContactRemoveCommand()
        {
        }

        /// <summary>
        /// Accepts only an AmFixedContactName instance; other parameters throw
        /// NotImplementedException.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            switch (parameter)
            {
                case AmFixedContactName contactName:
                    processScript(contactName);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            switch (parameter)
            {
                case AmFixedContactName contactName:
                    var scriptParameters = ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        contactName.Name
                    }, new[] { "contactName" });
                    return ScriptManager.CreateScript(GetType().Name, scriptParameters);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// One argument, the contact name; the first exact match becomes the result.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length != 1)
            {
                return false;
            }

            var contactName = args[0].ToString();
            AmFixedContactName contactNameEntity = ProjectSettings.Instance.AmFixedContactNames.FirstOrDefault(f => f.Name == contactName);
            if (contactNameEntity == null)
            {
                RegularMessages.ErrorNotFoundEntity(typeof(AmFixedContactName).ToString(), contactName);
                return false;
            }
            result = contactNameEntity;
            return true;
        }

        /// <summary>
        /// Removal happens before the script is recorded, and the result of Remove is ignored.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var contactName = parameter as AmFixedContactName;
            ProjectSettings.Instance.AmFixedContactNames.Remove(contactName);
            var script = ToScript(contactName);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }
    }

    /// <summary>
    /// Adds a new fixed contact built from script arguments or passed in directly as an entity.
    /// </summary>
    public sealed class ProjectFixedContactAddCommand : BaseCommand, IScriptable
    {
        private static readonly ProjectFixedContactAddCommand _instance = new ProjectFixedContactAddCommand();

        public static ProjectFixedContactAddCommand Instance => _instance;

        private ProjectFixedContactAddCommand()
        {
        }

        /// <summary>
        /// The parameter must already be an AmFixedContactName; TryParseScript is the step that
        /// builds one from text.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            switch (parameter)
            {
                case AmFixedContactName contactName:
                    processScript(contactName);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public string ToScript(object parameter)
        {
            switch (parameter)
            {
                case AmFixedContactName contactName:
                    // Always writes the full five-argument form (name, distance, radius,
                    // outsideElement, unit), even when the contact came from the three-argument
                    // script form.
                    var scriptParameters = ConvertHelper.ToStringSeparatedByComma(new object[]
                    {
                        contactName.Name, contactName.Distance, contactName.Radius, contactName.OutsideElement, contactName.FixedContactUnit
                    }, new[] { "contactName", "distance", "radius", "outsideElement", "unit" });
                    return ScriptManager.CreateScript(GetType().Name, scriptParameters);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Two script forms are accepted: three arguments (name, distance, unit) or five (name,
        /// distance, radius, outside element, unit); any other count returns false.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length != 3 && args.Length != 5)
            {
                return false;
            }

            var index = 0;
            var contactName = args[index].ToString();
            double distance;
            // Distance is parsed in both forms before the branch on argument count.
            if (!ParserHelper.TryParse(args[index + 1].ToString(), out distance))
            {
                return false;
            }
            if (args.Length == 3)
            {
                // A null unit argument fails the parse instead of producing a contact with no unit
                // text.
                if (args[index + 2] == null)
                {
                    return false;
                }
                var unit = args[index + 2].ToString();
                // In the three-argument form, radius and outside element take the fixed
                // constructor values 0.5 and 0.02; for example, arguments (C1, 1.5, unitText)
                // yield a contact with distance 1.5, radius 0.5 and outside element 0.02.
                result = new AmFixedContactName(contactName, distance, 0.5, 0.02, unit);
                return true;
            }
            if (args.Length == 5)
            {
                double radius;
                // In the five-argument form each number is parsed in turn, and the first one that
                // fails ends the parse with false.
                if (!ParserHelper.TryParse(args[index + 2].ToString(), out radius))
                {
                    return false;
                }
                double outsideElem;
                if (!ParserHelper.TryParse(args[index + 3].ToString(), out outsideElem))
                {
                    return false;
                }
                if (args[index + 4] == null)
                {
                    return false;
                }
                var unit = args[index + 4].ToString();
                result = new AmFixedContactName(contactName, distance, radius, outsideElem, unit);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds without any check on the name, so a second contact with an existing name is only
        /// reachable by name-based scripts if it comes first in the collection.
        /// </summary>
        protected override void processScript<T>(T parameter)
        {
            var contactName = parameter as AmFixedContactName;
            ProjectSettings.Instance.AmFixedContactNames.Add(contactName);
            var script = ToScript(contactName);
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
        }
    }

    /// <summary>
    /// Sets any public ProjectSettings property by reflection and then applies the side effects
    /// some properties need, such as entity deletion, snap, selection or redraw updates.
    /// </summary>
    public sealed class ProjectEditCommand : BaseCommand, IScriptable
    {
        private static readonly ProjectEditCommand _instance = new ProjectEditCommand();
        public static ProjectEditCommand Instance => _instance;

        private ProjectEditCommand()
        {
        }

        /// <summary>
        /// Takes a (PropertyInfo, value) tuple, the shape TryParseScript returns.
        /// </summary>
        protected override void DoExecute(object parameter)
        {
            switch (parameter)
            {
                case Tuple<PropertyInfo, object> propValuePair:
                    processScript(propValuePair);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Takes a (property name, value) tuple rather than the PropertyInfo pair that DoExecute
        /// takes; processScript builds this tuple from the property name and the value read back
        /// after setting.
        /// </summary>
        public string ToScript(object parameter)
        {
            switch (parameter)
            {
                case Tuple<string, object> tuple:
                    string propertyName = tuple.Item1;
                    object newValue = tuple.Item2;
                    string scriptParameters = ConvertHelper.ToStringSeparatedByComma(new object[] { propertyName, newValue }, new[] { "parameter", "value" });
                    return ScriptManager.CreateScript(GetType().Name, scriptParameters);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Expects exactly two arguments, the ProjectSettings property name and its value. The
        /// value is parsed into that property's type; a value left out (ToScript leaves out an
        /// empty one, such as the Automatic text format) is the empty text.
        /// </summary>
        public bool TryParseScript(object[] args, out object result)
        {
            result = null;
            if (args.Length != 2) return false;

            int idx = 0;
            string propertyName = args[idx].ToString();
            PropertyInfo settingProp = ProjectSettings.Instance.GetType().GetProperty(propertyName);
            if (settingProp == null)
            {
                RegularMessages.ErrorNotFoundProperty("Project settings", propertyName);
                return false;
            }
            idx++;
            // A null argument is parsed as empty text, so a value left out of the script can still
            // be parsed.
            if (ParserHelper.TryParse((args[idx] ?? "").ToInvariantString(), settingProp.PropertyType, out object newValue))
            {
                result = new Tuple<PropertyInfo, object>(settingProp, newValue);
                return true;
            }
            return false;
        }

        protected override void processScript<T>(T parameter)
        {
            // The analysis and space types are captured before the set, because after SetValue
            // they hold the new values, and the deletion check needs both the old and new pairs.
            var values = parameter as Tuple<PropertyInfo, object>;
            var settingProp = values.Item1;
            object newValue = values.Item2;

            AnalysisType at = ProjectSettings.Instance.AnalysisType;
            SpaceType st = ProjectSettings.Instance.SpaceType;

            // The old value is read before the set, so it can be compared as text against the
            // value read back afterwards.
            object oldValue = settingProp.GetValue(ProjectSettings.Instance);

            settingProp.SetValue(ProjectSettings.Instance, newValue);
            object finalValue = settingProp.GetValue(ProjectSettings.Instance);

            // A coordinate tolerance edit is mirrored into the T3d global options epsilon on every
            // call, before and regardless of the change check; the view model is notified only if
            // the window manager and its options view model exist.
            if (values.Item1.Name == nameof(ProjectSettings.Instance.CoordinateTolerance))
            {
                T3dGlobalOptions.Instance.UserDefinedEpsilon.Value = ProjectSettings.Instance.CoordinateTolerance;
                if (PreWindowManager.Instance != null && PreWindowManager.Instance.T3dGlobalOptionsVM != null)
                {
                    PreWindowManager.Instance.T3dGlobalOptionsVM.RaisePropertyChanged(() => PreWindowManager.Instance.T3dGlobalOptionsVM.UserDefinedEpsilon);
                }
            }

            // forceChange depends on the runtime type of the new value, so it holds for any
            // property whose value is an AnalysisType or SpaceType.
            bool forceChange = finalValue.GetType() == typeof(AnalysisType)
                        || finalValue.GetType() == typeof(SpaceType);
            // forceChange2 holds whenever the new value's text equals the current UnitsBaseSystem
            // text, whichever property was edited.
            bool forceChange2 = finalValue.ToString() == PreProject.Instance.UnitsBaseSystem.ToString();

            // A forced case is recorded and marked for saving even when the value did not change.
            if (oldValue.ToString() != finalValue.ToString() || forceChange || forceChange2)
            {
                string script = ToScript(new Tuple<string, object>(settingProp.Name, finalValue));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                // Entities are deleted only when a forced property actually changed; a forced but
                // unchanged value skips this block and none of the branches below run either.
                if ((forceChange || forceChange2) && oldValue.ToString() != finalValue.ToString())
                {
                    // The helper is given the old and new analysis/space type pairs; if it finds
                    // entities, they are deleted, the undo/redo history is cleared so earlier
                    // steps can no longer be undone, and default items are added back to the data
                    // center.
                    var groups = EntitiesDeleteHelper_New.GetEntitiesToDelete(at, st,
                        ProjectSettings.Instance.AnalysisType, ProjectSettings.Instance.SpaceType);
                    if (groups.EntitiesCount > 0)
                    {
                        EntitiesDeleteHelper_New.DeleteEntities(groups);
                        UndoRedo.Instance.ClearAll();
                        DataHelper.AddDefaultItemsToDataCenter(false);
                    }
                    // UI work is skipped under unit testing; otherwise toolbars are refreshed, the
                    // axi render objects are rebuilt for points, curves and surfaces, and all
                    // viewports are redrawn.
                    if (!ActiveState.UnitTesting)
                    {
                        PreWindowManager.Instance.UpdateModelViewToolbars();

                        CreateAllAxiRBOs();
                        PreWindowManager.Instance.RedrawAllViewports(false, true);
                    }
                }
                else if (finalValue.GetType() == typeof(SnapTypes))
                {
                    PreWindowManager.Instance.UpdateSnapSettings();
                }
                else if (finalValue.GetType() == typeof(SelectionMethod))
                {
                    // The selection manager gets its method from ProjectSettings, which now holds
                    // the value just set.
                    SelectionManager.Instance.SelectionMethod = ProjectSettings.Instance.SelectionMethod;
                }
                else if (finalValue.GetType() == typeof(CcOutlineMode) || values.Item1.Name == nameof(ProjectSettings.Instance.OutlineOffset) || values.Item1.Name == nameof(ProjectSettings.Instance.OutlineRatio))
                {
                    CreateAllRBOs();
                    PreWindowManager.Instance.RedrawAllViewports(false, true);
                }
                // Every recorded change marks the project as needing to be saved, including the
                // forced ones whose value stayed the same.
                PreProject.Instance.NeedToSave = true;
            }
        }

        /// <summary>
        /// Rebuilds render objects for curves, surfaces and solids; points are not included here.
        /// </summary>
        public void CreateAllRBOs()
        {
            foreach (var c in DataCenter.Instance.GmCurves)
            {
                c.CreateRBO(true);
            }

            foreach (var s in DataCenter.Instance.GmSurfaces)
            {
                s.CreateRBO(true);
            }

            foreach (var s in DataCenter.Instance.GmSolids)
            {
                s.CreateRBO(true);
            }
        }

        /// <summary>
        /// Rebuilds axi render objects for points, curves and surfaces; solids are not included,
        /// unlike CreateAllRBOs.
        /// </summary>
        public void CreateAllAxiRBOs()
        {
            foreach (var p in DataCenter.Instance.GmPoints)
            {
                p.CreateAxiRBO(true);
            }

            foreach (var c in DataCenter.Instance.GmCurves)
            {
                c.CreateAxiRBO(true);
            }

            foreach (var s in DataCenter.Instance.GmSurfaces)
            {
                s.CreateAxiRBO(true);
            }
        }
    }
}
