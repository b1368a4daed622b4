/*
 * Backs the dialog that edits advanced finite-element mesh parameters for one geometry kind:
 * point, curve, surface or solid. A constructor either creates a fresh parameter object with a
 * unique name or wraps an existing one, then fills the dropdown lists. Each editable property
 * reads from and writes to the model, cast to its curve or surface form. Every real change is also
 * turned into a script line through the edit command and appended to the script history.
 * Visibility and enabled properties are derived from the target kind and the current flags, and
 * validation runs with the model published as the active validated object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class FEMeshAdvancedParamsViewModel : FEMeshParamsViewModel
    {
        /// <summary>
        /// Creates a new parameter set for the given geometry kind. _idOld is set to zero
        /// afterwards, which marks the view model as creating rather than editing, and
        /// CanAssignToGeometry depends on that.
        /// </summary>
        public FEMeshAdvancedParamsViewModel(GmObjectType targetGmType)
            : base()
        {
            _targetGmType = targetGmType;
            // Builds the candidate name from the root name plus the localized text of the geometry
            // kind, and passes in the names of existing mesh parameters so the helper can pick one
            // not already taken. Entries whose Id equals _idOld are left out of that comparison.
            var suitableName = NamesHelper.GetSuitableName($"{FEMeshAdvancedParams.RootName}{EnumToStringConverter.ConvertValue(targetGmType)}",
                DataCenter.Instance.FEMeshParams.Where(m => m.Id != _idOld).Select(m => m.Name));
            _model = FEMeshParamsHelper.CreateFEMeshAdvancedParams(targetGmType, suitableName);
            _idOld = 0;

            // The model and _idOld are assigned first, then the enum lists are built, then
            // InitializeProperties runs.
            PrepareEnums();
            InitializeProperties();
        }

        /// <summary>
        /// Wraps an existing parameter set for editing. The target kind is taken from the model,
        /// and _idOld keeps its Id, so CanAssignToGeometry returns false for this instance.
        /// </summary>
        public FEMeshAdvancedParamsViewModel(FEMeshAdvancedParams feMeshAdvancedParams)
            : base()
        {
            _targetGmType = feMeshAdvancedParams.TargetGmType;
            _model = feMeshAdvancedParams;
            _idOld = _model.Id;

            PrepareEnums();
            InitializeProperties();
        }

        /// <summary>
        /// Typed views of the same Model. An as-cast yields null when Model is not of that type, so
        /// at most the matching view is non-null, and the properties below test these for null to
        /// decide which branch applies.
        /// </summary>
        public FEMeshAdvancedParams FEMeshAdvancedParams => Model as FEMeshAdvancedParams;

        public FEMeshAdvancedCurveParams FEMeshAdvancedCurveParams => Model as FEMeshAdvancedCurveParams;

        public FEMeshAdvancedSurfaceParams FEMeshAdvancedSurfaceParams => Model as FEMeshAdvancedSurfaceParams;

        public bool IsUsedMirror
        {
            // Curve parameters take precedence over surface parameters. If neither cast succeeds,
            // for example for a point or solid target, the getter reports false.
            get => FEMeshAdvancedCurveParams?.IsUsedMirror ?? FEMeshAdvancedSurfaceParams?.IsUsedMirror ?? false;
            set
            {
                // The surface branch runs only when the curve view is null or its value already
                // equals the new one. An unchanged value therefore writes nothing and records no
                // script line.
                if (FEMeshAdvancedCurveParams != null && FEMeshAdvancedCurveParams.IsUsedMirror != value)
                {
                    FEMeshAdvancedCurveParams.IsUsedMirror = value;
                    // Records the edit as a script line built from the parameter object, the
                    // property name and the new value, so the change is kept in the script history
                    // along with the direct assignment.
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.IsUsedMirror), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }
                else if (FEMeshAdvancedSurfaceParams != null && FEMeshAdvancedSurfaceParams.IsUsedMirror != value)
                {
                    FEMeshAdvancedSurfaceParams.IsUsedMirror = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.IsUsedMirror), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }

                // These notifications are raised even when nothing changed. MirrorId and both
                // mirror visibilities are refreshed because they follow the flag.
                RaisePropertyChanged(() => IsUsedMirror);
                RaisePropertyChanged(() => MirrorId);
                RaisePropertyChanged(() => MirrorVisibility);
                RaisePropertyChanged(() => MirrorSurfaceVisibility);
            }
        }

        public int MirrorId
        {
            // Falls back to 0 when the model is neither curve nor surface parameters.
            get => FEMeshAdvancedCurveParams?.MirrorId ?? FEMeshAdvancedSurfaceParams?.MirrorId ?? default;
            set
            {
                if (FEMeshAdvancedCurveParams != null && FEMeshAdvancedCurveParams.MirrorId != value)
                {
                    FEMeshAdvancedCurveParams.MirrorId = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.MirrorId), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }
                else if (FEMeshAdvancedSurfaceParams != null && FEMeshAdvancedSurfaceParams.MirrorId != value)
                {
                    FEMeshAdvancedSurfaceParams.MirrorId = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.MirrorId), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }

                RaisePropertyChanged(() => MirrorId);
            }
        }

        /// <summary>
        /// Localized items for the slave/master dropdown, filled once by PrepareEnums.
        /// </summary>
        public List<LocalizedEnumItem> AvailableSlaveMaster { get; private set; }

        public FEMeshSlaveMasterDefinition SelectedSlaveMaster
        {
            // Reads the base FEMeshAdvancedParams view directly, so this property requires Model
            // to be an FEMeshAdvancedParams, which both constructors set up.
            get => FEMeshAdvancedParams.SlaveMasterDef;
            set
            {
                if (FEMeshAdvancedParams.SlaveMasterDef != value)
                {
                    FEMeshAdvancedParams.SlaveMasterDef = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedParams,
                                                                               nameof(FEMeshAdvancedParams.SlaveMasterDef), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                    // Only SelectedMirrorWeakSimple is re-raised after a slave/master change, and
                    // only when the value actually differed.
                    RaisePropertyChanged(() => SelectedMirrorWeakSimple);
                }
            }
        }

        public List<LocalizedEnumItem> AvailableMirrorWeakSimple { get; private set; }

        public FEMeshWeakSimpleDefinition SelectedMirrorWeakSimple
        {
            // Uses the same curve-then-surface fallback as the other mirror properties, yielding
            // the enum's default when neither view exists.
            get => FEMeshAdvancedCurveParams?.MirrorWeakSimple ?? FEMeshAdvancedSurfaceParams?.MirrorWeakSimple ?? default;
            set
            {
                if (FEMeshAdvancedCurveParams != null && FEMeshAdvancedCurveParams.MirrorWeakSimple != value)
                {
                    FEMeshAdvancedCurveParams.MirrorWeakSimple = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.MirrorWeakSimple), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }
                else if (FEMeshAdvancedSurfaceParams != null && FEMeshAdvancedSurfaceParams.MirrorWeakSimple != value)
                {
                    FEMeshAdvancedSurfaceParams.MirrorWeakSimple = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.MirrorWeakSimple), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }

                RaisePropertyChanged(() => SelectedMirrorWeakSimple);
            }
        }

        /// <summary>
        /// Octree and smooth share one enum type but get separate list instances from PrepareEnums.
        /// </summary>
        public List<LocalizedEnumItem> AvailableMirrorOctree { get; private set; }

        public FEMeshYesNoNotUsedDefinition SelectedMirrorOctree
        {
            get => FEMeshAdvancedCurveParams?.MirrorOctree ?? FEMeshAdvancedSurfaceParams?.MirrorOctree ?? default;
            set
            {
                if (FEMeshAdvancedCurveParams != null && FEMeshAdvancedCurveParams.MirrorOctree != value)
                {
                    FEMeshAdvancedCurveParams.MirrorOctree = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.MirrorOctree), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }
                else if (FEMeshAdvancedSurfaceParams != null && FEMeshAdvancedSurfaceParams.MirrorOctree != value)
                {
                    FEMeshAdvancedSurfaceParams.MirrorOctree = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.MirrorOctree), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }

                RaisePropertyChanged(() => SelectedMirrorOctree);
            }
        }

        public List<LocalizedEnumItem> AvailableMirrorSmooth { get; private set; }

        public FEMeshYesNoNotUsedDefinition SelectedMirrorSmooth
        {
            // Smooth mirroring exists only on surface parameters. The getter returns the enum
            // default for other models, and the setter dereferences the surface view without a
            // null check, so it requires surface parameters.
            get => FEMeshAdvancedSurfaceParams?.MirrorSmooth ?? default;
            set
            {
                if (FEMeshAdvancedSurfaceParams.MirrorSmooth != value)
                {
                    FEMeshAdvancedSurfaceParams.MirrorSmooth = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.MirrorSmooth), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    // Here the notification is raised only when the value actually changed, unlike
                    // the mirror flag setters above.
                    RaisePropertyChanged(() => SelectedMirrorSmooth);
                }
            }
        }

        public bool IsUsedDuplicate
        {
            get => FEMeshAdvancedCurveParams?.IsUsedDuplicate ?? FEMeshAdvancedSurfaceParams?.IsUsedDuplicate ?? false;
            set
            {
                if (FEMeshAdvancedCurveParams != null && FEMeshAdvancedCurveParams.IsUsedDuplicate != value)
                {
                    FEMeshAdvancedCurveParams.IsUsedDuplicate = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.IsUsedDuplicate), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }
                else if (FEMeshAdvancedSurfaceParams != null && FEMeshAdvancedSurfaceParams.IsUsedDuplicate != value)
                {
                    FEMeshAdvancedSurfaceParams.IsUsedDuplicate = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.IsUsedDuplicate), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }

                // DuplicateId and DuplicateVisibility depend on this flag, so they are refreshed
                // together with it.
                RaisePropertyChanged(() => IsUsedDuplicate);
                RaisePropertyChanged(() => DuplicateId);
                RaisePropertyChanged(() => DuplicateVisibility);
            }
        }

        public int DuplicateId
        {
            get => FEMeshAdvancedCurveParams?.DuplicateId ?? FEMeshAdvancedSurfaceParams?.DuplicateId ?? default;
            set
            {
                if (FEMeshAdvancedCurveParams != null && FEMeshAdvancedCurveParams.DuplicateId != value)
                {
                    FEMeshAdvancedCurveParams.DuplicateId = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.DuplicateId), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }
                else if (FEMeshAdvancedSurfaceParams != null && FEMeshAdvancedSurfaceParams.DuplicateId != value)
                {
                    FEMeshAdvancedSurfaceParams.DuplicateId = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.DuplicateId), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);
                }

                RaisePropertyChanged(() => DuplicateId);
            }
        }

        public bool IsUsedTransition
        {
            // Transition settings apply to curves only. The getter reads false for other targets,
            // and the setter requires curve parameters to be present.
            get => FEMeshAdvancedCurveParams?.IsUsedTransition ?? false;
            set
            {
                if (FEMeshAdvancedCurveParams.IsUsedTransition != value)
                {
                    FEMeshAdvancedCurveParams.IsUsedTransition = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.IsUsedTransition), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    // Both factor values and the curve transition panel visibility follow this
                    // flag, so they are re-raised.
                    RaisePropertyChanged(() => IsUsedTransition);
                    RaisePropertyChanged(() => TransitionFactor1);
                    RaisePropertyChanged(() => TransitionFactor2);
                    RaisePropertyChanged(() => TransitionCurveVisibility);
                }
            }
        }

        /// <summary>
        /// Items for the first end's definition dropdown. The second end gets its own list from the
        /// same enum.
        /// </summary>
        public List<LocalizedEnumItem> AvailaibleTransitionDefinition1 { get; private set; }

        public FEMeshUserDefaultDefinition SelectedTransitionDefinition1
        {
            get => FEMeshAdvancedCurveParams?.TransitionDefinition1 ?? default;
            set
            {
                if (FEMeshAdvancedCurveParams.TransitionDefinition1 != value)
                {
                    FEMeshAdvancedCurveParams.TransitionDefinition1 = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.TransitionDefinition1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => SelectedTransitionDefinition1);
                    // TransitionEnabled1 combines this definition with IsUsedTransition, so it
                    // must be refreshed whenever the definition changes.
                    RaisePropertyChanged(() => TransitionEnabled1);
                }
            }
        }

        public double TransitionFactor1
        {
            // A numeric factor compared with != on doubles, so any bitwise-different value,
            // however small the difference, counts as a change and is scripted.
            get => FEMeshAdvancedCurveParams?.TransitionFactor1 ?? default;
            set
            {
                if (FEMeshAdvancedCurveParams.TransitionFactor1 != value)
                {
                    FEMeshAdvancedCurveParams.TransitionFactor1 = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.TransitionFactor1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => TransitionFactor1);
                }
            }
        }

        public List<LocalizedEnumItem> AvailaibleTransitionDefinition2 { get; private set; }

        public FEMeshUserDefaultDefinition SelectedTransitionDefinition2
        {
            get => FEMeshAdvancedCurveParams?.TransitionDefinition2 ?? default;
            set
            {
                if (FEMeshAdvancedCurveParams.TransitionDefinition2 != value)
                {
                    FEMeshAdvancedCurveParams.TransitionDefinition2 = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.TransitionDefinition2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => SelectedTransitionDefinition2);
                    // Refreshes TransitionEnabled2, which depends on this selection.
                    RaisePropertyChanged(() => TransitionEnabled2);
                }
            }
        }

        public double TransitionFactor2
        {
            get => FEMeshAdvancedCurveParams?.TransitionFactor2 ?? default;
            set
            {
                if (FEMeshAdvancedCurveParams.TransitionFactor2 != value)
                {
                    FEMeshAdvancedCurveParams.TransitionFactor2 = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedCurveParams,
                                                                               nameof(FEMeshAdvancedCurveParams.TransitionFactor2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => TransitionFactor2);
                }
            }
        }

        public bool IsUsedOrigin
        {
            // Origin settings exist only on surface parameters, and the setter requires them.
            get => FEMeshAdvancedSurfaceParams?.IsUsedOrigin ?? false;
            set
            {
                if (FEMeshAdvancedSurfaceParams.IsUsedOrigin != value)
                {
                    FEMeshAdvancedSurfaceParams.IsUsedOrigin = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.IsUsedOrigin), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => IsUsedOrigin);
                    // OkCommandLabel is re-raised along with the flag. This flag also takes part
                    // in the planar-surface test in CanAssignToGeometry.
                    RaisePropertyChanged(() => OkCommandLabel);
                    RaisePropertyChanged(() => OriginSurfaceVisibility);
                }
            }
        }

        public double OriginX
        {
            // The three origin coordinates are edited and scripted one at a time, so setting a
            // full point produces up to three script lines.
            get => FEMeshAdvancedSurfaceParams?.OriginX ?? default;
            set
            {
                if (FEMeshAdvancedSurfaceParams.OriginX != value)
                {
                    FEMeshAdvancedSurfaceParams.OriginX = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.OriginX), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => OriginX);
                }
            }
        }

        public double OriginY
        {
            get => FEMeshAdvancedSurfaceParams?.OriginY ?? default;
            set
            {
                if (FEMeshAdvancedSurfaceParams.OriginY != value)
                {
                    FEMeshAdvancedSurfaceParams.OriginY = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.OriginY), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => OriginY);
                }
            }
        }

        public double OriginZ
        {
            get => FEMeshAdvancedSurfaceParams?.OriginZ ?? default;
            set
            {
                if (FEMeshAdvancedSurfaceParams.OriginZ != value)
                {
                    FEMeshAdvancedSurfaceParams.OriginZ = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.OriginZ), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => OriginZ);
                }
            }
        }

        public bool IsUsedEpsilon
        {
            // Epsilon settings are surface-only, and the setter requires surface parameters.
            get => FEMeshAdvancedSurfaceParams?.IsUsedEpsilon ?? false;
            set
            {
                if (FEMeshAdvancedSurfaceParams.IsUsedEpsilon != value)
                {
                    FEMeshAdvancedSurfaceParams.IsUsedEpsilon = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.IsUsedEpsilon), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => IsUsedEpsilon);
                    // Like IsUsedOrigin, this flag feeds the planar-surface condition in
                    // CanAssignToGeometry, and OkCommandLabel is re-raised with it.
                    RaisePropertyChanged(() => OkCommandLabel);
                    RaisePropertyChanged(() => EpsilonSurfaceVisibility);
                }
            }
        }

        public double Epsilon
        {
            // Returns 0.0 when the model is not surface parameters.
            get => FEMeshAdvancedSurfaceParams?.Epsilon ?? default;
            set
            {
                if (FEMeshAdvancedSurfaceParams.Epsilon != value)
                {
                    FEMeshAdvancedSurfaceParams.Epsilon = value;
                    var scriptLine = FEMeshParamsEditCommand.Instance.ToScript(new Tuple<FEMeshParams, string, object>(FEMeshAdvancedSurfaceParams,
                                                                               nameof(FEMeshAdvancedSurfaceParams.Epsilon), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scriptLine);

                    RaisePropertyChanged(() => Epsilon);
                }
            }
        }

        public override bool CanAssignToGeometry
        {
            get
            {
                // True only for a newly created set (_idOld == 0) when matching geometry exists. A
                // surface target that uses origin or epsilon needs at least one planar surface;
                // otherwise any surface will do. Example: target Surface, IsUsedOrigin true, three
                // surfaces, none planar gives false; switch IsUsedOrigin and IsUsedEpsilon off and
                // the same three surfaces give true.
                if (_idOld == 0 && ((_targetGmType == GmObjectType.Point && DataCenter.Instance.GmPoints.Count > 0) ||
                    (_targetGmType == GmObjectType.Curve && DataCenter.Instance.GmCurves.Count > 0) ||
                    (_targetGmType == GmObjectType.Surface && !IsUsedOrigin && !IsUsedEpsilon && DataCenter.Instance.GmSurfaces.Count > 0) ||
                    (_targetGmType == GmObjectType.Surface && (IsUsedOrigin || IsUsedEpsilon) && DataCenter.Instance.GmSurfaces.Any(s => s.IsPlanar)) ||
                    (_targetGmType == GmObjectType.Solid && DataCenter.Instance.GmSolids.Count > 0)))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Wraps the project's distance unit in brackets for labels; a unit text "m" becomes "[m]".
        /// </summary>
        public string ProjectUnit => $"[{PreProject.Instance.UnitsForDistance}]";

        public Visibility CurveVisibility => _targetGmType == GmObjectType.Curve ? Visibility.Visible : Visibility.Collapsed;

        public Visibility SurfaceVisibility => _targetGmType == GmObjectType.Surface ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Shows controls shared by curve and surface parameters. Point and solid targets collapse
        /// them.
        /// </summary>
        public Visibility CurveAndSurfaceVisibility => (_targetGmType == GmObjectType.Curve || _targetGmType == GmObjectType.Surface) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// The slave/master selector is hidden only for solids, and shown for points, curves and
        /// surfaces.
        /// </summary>
        public Visibility SlaveMasterVisibility => _targetGmType == GmObjectType.Solid ? Visibility.Collapsed : Visibility.Visible;

        public Visibility MirrorVisibility => IsUsedMirror ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Requires both the mirror flag and a surface target. With a curve target,
        /// MirrorVisibility can be Visible while this stays Collapsed.
        /// </summary>
        public Visibility MirrorSurfaceVisibility => (IsUsedMirror && _targetGmType == GmObjectType.Surface) ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DuplicateVisibility => IsUsedDuplicate ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Since IsUsedTransition already reads false for non-curve models, the extra target check
        /// repeats that condition for the curve panel.
        /// </summary>
        public Visibility TransitionCurveVisibility => (IsUsedTransition && _targetGmType == GmObjectType.Curve) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// True only when transition is on and the first end uses the UserDefined definition; otherwise
        /// the factor input is disabled.
        /// </summary>
        public bool TransitionEnabled1 => (IsUsedTransition && SelectedTransitionDefinition1 == FEMeshUserDefaultDefinition.UserDefined) ? true : false;

        /// <summary>
        /// Mirrors TransitionEnabled1 for the second end. The definition must be UserDefined and
        /// transition must be on.
        /// </summary>
        public bool TransitionEnabled2 => (IsUsedTransition && SelectedTransitionDefinition2 == FEMeshUserDefaultDefinition.UserDefined) ? true : false;

        /// <summary>
        /// Both conditions must hold. IsUsedOrigin already reads false for non-surface models, so
        /// only surface targets can show the origin inputs.
        /// </summary>
        public Visibility OriginSurfaceVisibility => (IsUsedOrigin && _targetGmType == GmObjectType.Surface) ? Visibility.Visible : Visibility.Collapsed;

        public Visibility EpsilonSurfaceVisibility => (IsUsedEpsilon && _targetGmType == GmObjectType.Surface) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Builds the localized item lists for every dropdown. Each call produces a new list, so
        /// the two transition lists and the octree/smooth lists are separate objects even though
        /// their enum types match.
        /// </summary>
        private void PrepareEnums()
        {
            AvailableSlaveMaster = typeof(FEMeshSlaveMasterDefinition).GetLocalized().ToList();
            AvailableMirrorWeakSimple = typeof(FEMeshWeakSimpleDefinition).GetLocalized().ToList();
            AvailableMirrorOctree = typeof(FEMeshYesNoNotUsedDefinition).GetLocalized().ToList();
            AvailableMirrorSmooth = typeof(FEMeshYesNoNotUsedDefinition).GetLocalized().ToList();
            AvailaibleTransitionDefinition1 = typeof(FEMeshUserDefaultDefinition).GetLocalized().ToList();
            AvailaibleTransitionDefinition2 = typeof(FEMeshUserDefaultDefinition).GetLocalized().ToList();
        }

        /// <summary>
        /// Copies the model's rule set into _rules. OnPropertyChanged checks _rules before
        /// validating.
        /// </summary>
        protected override void SetRules()
        {
            _rules = Model.Rules;
        }

        /// <summary>
        /// Takes the display labels for properties from the model.
        /// </summary>
        protected override void SetLabels()
        {
            _propertyLabels = Model.PropertyLabels;
        }

        /// <summary>
        /// Validates the property named in the event. It does nothing while no rules are set, and
        /// changes to HasErrors are skipped so an error-state notification does not itself trigger
        /// validation.
        /// </summary>
        private void OnPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            if (_rules == null) { return; }
            if (e.PropertyName == "HasErrors") { return; }

            Validate(e.PropertyName);
        }

        public override bool Validate(string propertyName, object propertyValue = null)
        {
            // Publishes the model as the object under validation for the duration of the base
            // call, then clears it. If base.Validate throws, the reset line is not reached.
            ActiveState.ValidatedObject = Model;

            var result = base.Validate(propertyName, propertyValue);
            
            ActiveState.ValidatedObject = null;
            return result;
        }

        protected override void OKExecute()
        {
            // A null, empty or whitespace-only name stops the OK action with an error box before
            // the base logic runs.
            if (string.IsNullOrWhiteSpace(Name))
            {
                MessageBoxExt.Error("Cannot create a new FE mesh type parameters.", "Name must be filled to create a new FE mesh type parameters.");
                return;
            }

            base.OKExecute();
        }

        public override bool ValidateAll()
        {
            // Same publish-then-clear pattern as Validate, applied while the base class checks all
            // properties.
            ActiveState.ValidatedObject = Model;

            var result = base.ValidateAll();

            ActiveState.ValidatedObject = null;
            return result;
        }
    }
}
