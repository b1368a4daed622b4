/*
 * Backs a dialog that either creates a new spring element type or edits an existing one, and keeps
 * each edit in step with the scripting history. Every settable property follows one pattern: it
 * writes the value into the element type or its spring geometry, records one script line through
 * ScriptManager.Instance.ScriptHistory, and raises change notifications for the bound values that
 * depend on it. The two constructors differ only in where the element type comes from and in the
 * id stored in _idOld, then share commonInit, which does the extra setup for new types only.
 * Switching between point, curve and surface springs swaps the whole _elementType object through
 * ElementTypeMainTypeChangeCommand, so members read the geometry through _elementType each time
 * rather than holding onto it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// View model for one spring element type, built on ElementTypeViewModel, which supplies
    /// _elementType, _idOld, validation, labels and the OK handling used here.
    /// </summary>
    public class SpringTypeViewModel : ElementTypeViewModel
    {
        /// <summary>
        /// Base name handed to NamesHelper.GetSuitableName when an automatic name is generated for
        /// a spring type.
        /// </summary>
        public const string RootName = "Spring";

        /// <summary>
        /// Stamp passed on to ElementTypeMainTypeChangeCommand each time the spring kind is
        /// switched and a replacement element type is built.
        /// </summary>
        private CommandStamp _stamp;
        /// <summary>
        /// Backing flags for the three spring-kind choices; only commonInit for a new type sets one
        /// of them to true, so in edit mode all three start false.
        /// </summary>
        private bool _pointButton;
        private bool _curveButton;
        private bool _surfaceButton;
        /// <summary>
        /// Cached copies of the geometry's three direction vectors, taken once in commonInit; the
        /// DirectionN_X/Y/Z setters change one component here and then write the whole vector back
        /// to the geometry.
        /// </summary>
        private CcVector3d _direction1;
        private CcVector3d _direction2;
        private CcVector3d _direction3;

        /// <summary>
        /// Creates a fresh spring type of the requested main kind; _idOld of 0 is the marker every
        /// later check uses to mean "new element".
        /// </summary>
        public SpringTypeViewModel(SpringMainType mainType, CommandStamp stamp)
        {
            // The helper builds a new, unsaved spring type, so at this point nothing about it has
            // been recorded in the script history yet.
            _elementType = SpringTypeHelper.CreateSpringType(mainType);
            _stamp = stamp;
            DialogTitle = "Create new spring";
            _idOld = 0;
            commonInit(_elementType.ElementMainType);
        }

        /// <summary>
        /// Edits an existing spring type in place; the object passed in is the one the setters
        /// change directly.
        /// </summary>
        public SpringTypeViewModel(SpringType springType, CommandStamp stamp)
        {
            _elementType = springType;
            _stamp = stamp;
            DialogTitle = "Edit spring";
            // Storing the real id lets setupAutomaticName leave this type out of the name-clash
            // check and makes CanAssignToGeometry return false.
            _idOld = _elementType.Id;
            commonInit(_elementType.ElementMainType);
        }

        /// <summary>
        /// Shared setup: decides which kind buttons are enabled, caches the direction vectors and
        /// loads the material list, then for a new type names it, records its creation and picks
        /// defaults before finishing with the mesh settings and base initialisation.
        /// </summary>
        private void commonInit(ElementMainType mainType)
        {
            // Must run before anything else so the Enabled flags reflect which points, curves or
            // surfaces the type is already assigned to.
            SetEnabledButton();
            // The vectors are read from the geometry that exists now; later kind switches replace
            // _elementType but leave these cached copies as they are.
            _direction1 = Spring.DirectionVector1;
            _direction2 = Spring.DirectionVector2;
            _direction3 = Spring.DirectionVector3;
            // Has to be filled before the new-type branch below, because that branch indexes
            // AvailableMaterials at 0 and skips 1.
            AvailableMaterials = GetAvailableMaterials();

            // Only a new type (_idOld == 0) gets a generated name, a creation script, default
            // materials and a preselected kind button; an edited type keeps its stored values.
            if (_idOld == 0)
            {
                SetEnabledButton();
                // Passing false writes the name straight into _elementType without validation or a
                // script, so the name is already set when the creation script below is built from
                // the element type.
                setupAutomaticName(false);

                // Index 0 is always the placeholder material built first in GetAvailableMaterials,
                // so Skip(1) picks the first real spring or transport material. If the project has
                // no such material, the placeholder at index 0 is used instead.
                Material material = AvailableMaterials.Skip(1).DefaultIfEmpty(AvailableMaterials[0]).First();
                // The creation script is recorded before the Material1..3 assignments, so any
                // material scripts those setters produce come after it in the history.
                string script = ElementTypeCreateCommand.Instance.ToScript(new Tuple<ElementType, Material>(_elementType, material));
                ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                // Assigning through the properties rather than the geometry means each slot
                // records its own material script if the value differs from the one already on the
                // geometry.
                Material1 = material;
                Material2 = material;
                Material3 = material;

                // Sets only the backing field of the button that matches the geometry, so the
                // Point/Curve/SurfaceButton setters, which would build a replacement element type,
                // are bypassed.
                if (_elementType.Geometry.GeometryType == ElementGeometryType.GeometryPointSpring)
                {
                    _pointButton = true;
                    RaisePropertyChanged(() => PointButton);
                }
                else if (_elementType.Geometry.GeometryType == ElementGeometryType.GeometryCurveSpring)
                {
                    _curveButton = true;
                    RaisePropertyChanged(() => CurveButton);
                }
                else
                {
                    _surfaceButton = true;
                    RaisePropertyChanged(() => SurfaceButton);
                }
                SetSpringText();
            }
            // Runs for both new and edited types and fixes meshing to linear only.
            SetMeshParameters();
            // InitializeProperties comes from the base class and runs last, after the element
            // type, name and materials are in their final state.
            InitializeProperties();
        }

        /// <summary>
        /// Null unless the current geometry is a point spring; the cross-section members below
        /// dereference it only after checking the geometry type in their getters.
        /// </summary>
        public GeometryPointSpring GeometryPointSpring
        {
            get { return _elementType.Geometry as GeometryPointSpring; }
        }

        public GeometryCurveSpring GeometryCurveSpring
        {
            get { return _elementType.Geometry as GeometryCurveSpring; }
        }

        public string DialogTitle { get; set; }

        /// <summary>
        /// Mirrors the base class's error state: true exactly when HasTrueErrors is false.
        /// </summary>
        public bool IsValid
        {
            get { return !HasTrueErrors; }
        }

        /// <summary>
        /// Assignment is offered only while creating a type, and only when the project has at least
        /// one geometric object of the kind the type targets. For example, a new type targeting
        /// curves with zero entries in GmCurves gives false, and any edited type gives false
        /// whatever exists.
        /// </summary>
        public override bool CanAssignToGeometry
        {
            get
            {
                if (_idOld == 0) //New element
                {
                    if (!(TargetGmType == GmObjectType.Point && DataCenter.Instance.GmPoints.Count > 0
                          || TargetGmType == GmObjectType.Curve && DataCenter.Instance.GmCurves.Count > 0
                          || TargetGmType == GmObjectType.Surface && DataCenter.Instance.GmSurfaces.Count > 0))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
        }

        public TabShellViewModel TabBeamViewModel { get; set; }

        /// <summary>
        /// Read from the current element type, so it changes whenever ChangeTypeOfSpringType swaps
        /// in a type of another kind.
        /// </summary>
        public GmObjectType TargetGmType
        {
            get { return _elementType.TargetGmType; }
        }

        /// <summary>
        /// Acts like one option of a group: setting true switches the type to a point spring, while
        /// setting false only stores the flag and raises nothing.
        /// </summary>
        public bool PointButton
        {
            get { return _pointButton; }
            set
            {
                if (_pointButton != value)
                {
                    _pointButton = value;
                    if (value)
                    {
                        // The switch happens first, so the VectorLocal setters on the next line
                        // change the new point geometry, not the replaced one.
                        ChangeTypeOfSpringType(SpringMainType.SpringPointType);
                        // Clears all three local-vector flags through their setters, so each one
                        // that was true records its own script line; the explicit notifications
                        // that follow refresh the bindings even when nothing changed.
                        VectorLocal1 = VectorLocal2 = VectorLocal3 = false;
                        RaisePropertyChanged(() => PointButton);
                        RaisePropertyChanged(() => VectorLocal1);
                        RaisePropertyChanged(() => VectorLocal2);
                        RaisePropertyChanged(() => VectorLocal3);
                        RaisePropertyChanged(() => VectorLocalEnabled);
                    }
                }
            }
        }

        /// <summary>
        /// Same option-group behaviour as PointButton, switching to a curve spring; the
        /// local-vector flags are left as the new geometry has them.
        /// </summary>
        public bool CurveButton
        {
            get { return _curveButton; }
            set
            {
                if (_curveButton != value)
                {
                    _curveButton = value;
                    if (value)
                    {
                        ChangeTypeOfSpringType(SpringMainType.SpringCurveType);
                        RaisePropertyChanged(() => CurveButton);
                        RaisePropertyChanged(() => VectorLocalEnabled);
                    }
                }
            }
        }

        /// <summary>
        /// Same option-group behaviour, switching to a surface spring.
        /// </summary>
        public bool SurfaceButton
        {
            get { return _surfaceButton; }
            set
            {
                if (_surfaceButton != value)
                {
                    _surfaceButton = value;
                    if (value)
                    {
                        ChangeTypeOfSpringType(SpringMainType.SpringSurfaceType);
                        RaisePropertyChanged(() => SurfaceButton);
                        RaisePropertyChanged(() => VectorLocalEnabled);
                    }
                }
            }
        }

        /// <summary>
        /// Hides the surface option when SpringTypeConstants lists no surface target for the
        /// project's current space type.
        /// </summary>
        public Visibility SurfaceButtonVisibility
        {
            get
            {
                // Re-evaluated on every read, so it follows the project's space type as it is at
                // the moment the binding asks.
                if (!SpringTypeConstants.GetAvailableGmTargetTypes(PreProject.Instance.SpaceType).Contains(
                        GmObjectType.Surface))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public string GeometryText { get; set; }

        public bool FEMeshQuadraticEnabled { get; set; }
        public bool FEMeshLinearEnabled { get; set; }

        /// <summary>
        /// Stores the flag on the element type and records it with ElementTypeEditCommand, the
        /// command used for element-type-level settings, as opposed to the geometry-level command
        /// used further down.
        /// </summary>
        public bool FEMeshQuadratic
        {
            get { return _elementType.FEMeshQuadratic; }
            set
            {
                if (_elementType.FEMeshQuadratic != value)
                {
                    _elementType.FEMeshQuadratic = value;
                    string script =
                        ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType,
                            nameof(FEMeshQuadratic), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => FEMeshQuadratic);
                    // UsedFETypes is re-raised because the finite element types on display depend
                    // on the quadratic setting.
                    RaisePropertyChanged(() => UsedFETypes);
                }
            }
        }

        /// <summary>
        /// Set by SetEnabledButton; private setters, so only this class decides which kinds may be
        /// chosen.
        /// </summary>
        public bool PointButtonEnabled { get; private set; }
        public bool CurveButtonEnabled { get; private set; }
        public bool SurfaceButtonEnabled { get; private set; }

        /// <summary>
        /// Visible only for ATENA 3D projects; every other space type collapses the 3D-only fields.
        /// </summary>
        public Visibility SpaceVisibility
        {
            get
            {
                if (PreProject.Instance.SpaceType != SpaceType.Atena3D)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Collapsed whenever the first spring component is switched off on the geometry.
        /// </summary>
        public Visibility Spring1Visibility
        {
            get
            {
                if (!Spring.ActivateSpring1)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public Visibility Spring2Visibility
        {
            get
            {
                if (!Spring.ActivateSpring2)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The third component needs both a 3D project and the activation flag; in 2D it stays
        /// hidden even when ActivateSpring3 is true.
        /// </summary>
        public Visibility Spring3Visibility
        {
            get
            {
                if (PreProject.Instance.SpaceType != SpaceType.Atena3D || !Spring.ActivateSpring3)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Thickness belongs to curve springs only; point and surface springs collapse these
        /// fields.
        /// </summary>
        public Visibility ThicknessVisibility
        {
            get
            {
                if (!(_elementType.Geometry is GeometryCurveSpring))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Cross-section area belongs to point springs only; curve and surface springs collapse
        /// these fields.
        /// </summary>
        public Visibility CrossSectionAreaVisibility
        {
            get
            {
                if (!(_elementType.Geometry is GeometryPointSpring))
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        public bool FEMeshStructured
        {
            get { return _elementType.FEMeshStructured; }
            set
            {
                if (_elementType.FEMeshStructured != value)
                {
                    _elementType.FEMeshStructured = value;
                    string script =
                        ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType,
                            nameof(FEMeshStructured), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => FEMeshStructured);
                }
            }
        }

        /// <summary>
        /// Geometry-level flag, so the script goes through ElementGeometryEditCommand using the
        /// property name "ActivateSpring1".
        /// </summary>
        public bool ActivateSpring1
        {
            get { return Spring.ActivateSpring1; }
            set
            {
                if (Spring.ActivateSpring1 != value)
                {
                    Spring.ActivateSpring1 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(ActivateSpring1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // All three activation flags are re-raised, not just this one, so every bound
                    // checkbox reads its value back from the geometry after the change; the
                    // component's visibility, thickness, material and direction fields are
                    // refreshed as well.
                    RaisePropertyChanged(() => ActivateSpring1);
                    RaisePropertyChanged(() => ActivateSpring2);
                    RaisePropertyChanged(() => ActivateSpring3);
                    RaisePropertyChanged(() => Spring1Visibility);
                    RaisePropertyChanged(() => Thickness1);
                    RaisePropertyChanged(() => Material1);
                    RaisePropertyChanged(() => Direction1_X);
                    RaisePropertyChanged(() => Direction1_Y);
                    RaisePropertyChanged(() => Direction1_Z);
                }
            }
        }

        /// <summary>
        /// Same pattern as ActivateSpring1, applied to the second component and its fields.
        /// </summary>
        public bool ActivateSpring2
        {
            get { return Spring.ActivateSpring2; }
            set
            {
                if (Spring.ActivateSpring2 != value)
                {
                    Spring.ActivateSpring2 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(ActivateSpring2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ActivateSpring1);
                    RaisePropertyChanged(() => ActivateSpring2);
                    RaisePropertyChanged(() => ActivateSpring3);
                    RaisePropertyChanged(() => Spring2Visibility);
                    RaisePropertyChanged(() => Thickness2);
                    RaisePropertyChanged(() => Material2);
                    RaisePropertyChanged(() => Direction2_X);
                    RaisePropertyChanged(() => Direction2_Y);
                    RaisePropertyChanged(() => Direction2_Z);
                }
            }
        }

        /// <summary>
        /// Same pattern as ActivateSpring1, applied to the third component; its visibility also
        /// depends on the space type.
        /// </summary>
        public bool ActivateSpring3
        {
            get { return Spring.ActivateSpring3; }
            set
            {
                if (Spring.ActivateSpring3 != value)
                {
                    Spring.ActivateSpring3 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(ActivateSpring3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => ActivateSpring1);
                    RaisePropertyChanged(() => ActivateSpring2);
                    RaisePropertyChanged(() => ActivateSpring3);
                    RaisePropertyChanged(() => Spring3Visibility);
                    RaisePropertyChanged(() => Thickness3);
                    RaisePropertyChanged(() => Material3);
                    RaisePropertyChanged(() => Direction3_X);
                    RaisePropertyChanged(() => Direction3_Y);
                    RaisePropertyChanged(() => Direction3_Z);
                }
            }
        }

        /// <summary>
        /// The script records the name "IsVectorLocal1", since nameof of a member access yields the
        /// geometry property's own name rather than this view-model property's name.
        /// </summary>
        public bool VectorLocal1
        {
            get { return Spring.IsVectorLocal1; }
            set
            {
                if (Spring.IsVectorLocal1 != value)
                {
                    Spring.IsVectorLocal1 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(Spring.IsVectorLocal1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => VectorLocal1);
                }
            }
        }

        public bool VectorLocal2
        {
            get { return Spring.IsVectorLocal2; }
            set
            {
                if (Spring.IsVectorLocal2 != value)
                {
                    Spring.IsVectorLocal2 = value;
                    string script =
                        ElementGeometryEditCommand.Instance
                            .ToScript(new Tuple<ElementType, string, object>(_elementType, nameof(Spring.IsVectorLocal2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => VectorLocal2);
                }
            }
        }

        public bool VectorLocal3
        {
            get { return Spring.IsVectorLocal3; }
            set
            {
                if (Spring.IsVectorLocal3 != value)
                {
                    Spring.IsVectorLocal3 = value;
                    string script =
                        ElementGeometryEditCommand.Instance
                            .ToScript(new Tuple<ElementType, string, object>(_elementType, nameof(Spring.IsVectorLocal3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => VectorLocal3);
                }
            }
        }

        /// <summary>
        /// False only when the geometry is a point spring; for curve and surface springs the
        /// local-vector options stay available.
        /// </summary>
        public bool VectorLocalEnabled
        {
            get { return _elementType.Geometry as GeometryPointSpring == null; }
        }

        /// <summary>
        /// Returns 0.0 for any non-curve geometry, so bindings can read it safely whatever the
        /// spring kind.
        /// </summary>
        public double Thickness1
        {
            get
            {
                if (!(_elementType.Geometry is GeometryCurveSpring))
                {
                    return 0.0;
                }

                return GeometryCurveSpring.Thickness1;
            }
            // Unlike the getter, the setter has no type check: it expects a curve spring geometry,
            // because for any other kind GeometryCurveSpring is null.
            set
            {
                if (GeometryCurveSpring.Thickness1 != value)
                {
                    GeometryCurveSpring.Thickness1 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(Thickness1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Thickness1);
                }
            }
        }

        /// <summary>
        /// Same guarded getter and unguarded setter as Thickness1, for the second component.
        /// </summary>
        public double Thickness2
        {
            get
            {
                if (!(_elementType.Geometry is GeometryCurveSpring))
                {
                    return 0.0;
                }

                return GeometryCurveSpring.Thickness2;
            }
            set
            {
                if (GeometryCurveSpring.Thickness2 != value)
                {
                    GeometryCurveSpring.Thickness2 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(Thickness2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Thickness2);
                }
            }
        }

        /// <summary>
        /// Same guarded getter and unguarded setter as Thickness1, for the third component.
        /// </summary>
        public double Thickness3
        {
            get
            {
                if (!(_elementType.Geometry is GeometryCurveSpring))
                {
                    return 0.0;
                }

                return GeometryCurveSpring.Thickness3;
            }
            set
            {
                if (GeometryCurveSpring.Thickness3 != value)
                {
                    GeometryCurveSpring.Thickness3 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(Thickness3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Thickness3);
                }
            }
        }

        /// <summary>
        /// Null rather than a unit string when the geometry is not a curve spring.
        /// </summary>
        public string ThicknessUnit
        {
            get
            {
                if (!(_elementType.Geometry is GeometryCurveSpring))
                {
                    return null;
                }

                return GeometryCurveSpring.ThicknessUnit;
            }
            set
            {
                if (GeometryCurveSpring.ThicknessUnit != value)
                {
                    GeometryCurveSpring.ThicknessUnit = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(ThicknessUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // The three thickness values are re-raised together with the unit, so the
                    // bound fields refresh as one group after a unit change.
                    RaisePropertyChanged(() => Thickness1);
                    RaisePropertyChanged(() => Thickness2);
                    RaisePropertyChanged(() => Thickness3);
                    RaisePropertyChanged(() => ThicknessUnit);
                }
            }
        }

        /// <summary>
        /// Returns 0.0 for any non-point geometry; the setter below expects a point spring, because
        /// GeometryPointSpring is null for any other kind.
        /// </summary>
        public double CrossSectionArea1
        {
            get
            {
                if (!(_elementType.Geometry is GeometryPointSpring))
                {
                    return 0.0;
                }

                return GeometryPointSpring.CrossSectionArea1;
            }
            set
            {
                if (GeometryPointSpring.CrossSectionArea1 != value)
                {
                    GeometryPointSpring.CrossSectionArea1 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(CrossSectionArea1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => CrossSectionArea1);
                }
            }
        }

        /// <summary>
        /// Same guarded getter and unguarded setter as CrossSectionArea1, for the second component.
        /// </summary>
        public double CrossSectionArea2
        {
            get
            {
                if (!(_elementType.Geometry is GeometryPointSpring))
                {
                    return 0.0;
                }

                return GeometryPointSpring.CrossSectionArea2;
            }
            set
            {
                if (GeometryPointSpring.CrossSectionArea2 != value)
                {
                    GeometryPointSpring.CrossSectionArea2 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(CrossSectionArea2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => CrossSectionArea2);
                }
            }
        }

        /// <summary>
        /// Same guarded getter and unguarded setter as CrossSectionArea1, for the third component.
        /// </summary>
        public double CrossSectionArea3
        {
            get
            {
                if (!(_elementType.Geometry is GeometryPointSpring))
                {
                    return 0.0;
                }

                return GeometryPointSpring.CrossSectionArea3;
            }
            set
            {
                if (GeometryPointSpring.CrossSectionArea3 != value)
                {
                    GeometryPointSpring.CrossSectionArea3 = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(CrossSectionArea3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => CrossSectionArea3);
                }
            }
        }

        /// <summary>
        /// Null for any non-point geometry; only the unit itself is re-raised here, not the three
        /// area values.
        /// </summary>
        public string CrossSectionAreaUnit
        {
            get
            {
                if (!(_elementType.Geometry is GeometryPointSpring))
                {
                    return null;
                }

                return GeometryPointSpring.CrossSectionAreaUnit;
            }
            set
            {
                if (GeometryPointSpring.CrossSectionAreaUnit != value)
                {
                    GeometryPointSpring.CrossSectionAreaUnit = value;
                    string script =
                        ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType
                            , nameof(CrossSectionAreaUnit), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => CrossSectionAreaUnit);
                }
            }
        }

        /// <summary>
        /// Reads and writes the spring geometry through Spring, so it works for every spring kind
        /// as long as the geometry derives from GeometrySpring.
        /// </summary>
        public double VectorLength1
        {
            get { return Spring.VectorLength1; }
            set
            {
                if (Spring.VectorLength1 != value)
                {
                    Spring.VectorLength1 = value;
                    string script = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(
                        _elementType, nameof(VectorLength1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => VectorLength1);
                }
            }
        }

        public double VectorLength2
        {
            get { return Spring.VectorLength2; }
            set
            {
                if (Spring.VectorLength2 != value)
                {
                    Spring.VectorLength2 = value;
                    string script = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(
                        _elementType, nameof(VectorLength2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => VectorLength2);
                }
            }
        }

        public double VectorLength3
        {
            get { return Spring.VectorLength3; }
            set
            {
                if (Spring.VectorLength3 != value)
                {
                    Spring.VectorLength3 = value;
                    string script = ElementGeometryEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(
                        _elementType, nameof(VectorLength3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => VectorLength3);
                }
            }
        }

        /// <summary>
        /// Changing the unit re-raises all three vector lengths along with the unit, the same way
        /// ThicknessUnit does for thickness.
        /// </summary>
        public string VectorLengthUnit
        {
            get { return Spring.VectorLengthUnit; }
            set
            {
                if (Spring.VectorLengthUnit != value)
                {
                    Spring.VectorLengthUnit = value;
                    string script = ElementGeometryEditCommand.Instance
                        .ToScript(new Tuple<ElementType, string, object>(_elementType, nameof(VectorLengthUnit)
                            , value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => VectorLength1);
                    RaisePropertyChanged(() => VectorLength2);
                    RaisePropertyChanged(() => VectorLength3);
                    RaisePropertyChanged(() => VectorLengthUnit);
                }
            }
        }

        /// <summary>
        /// The getter reads the live geometry vector, while the setter compares against the cached
        /// _direction1, so the comparison uses whatever was last written through these setters or
        /// read in commonInit.
        /// </summary>
        public double Direction1_X
        {
            get { return Spring.DirectionVector1.X; }
            set
            {
                if (_direction1.X != value)
                {
                    _direction1.X = value;
                    // The full cached vector is assigned back to the geometry so that all three
                    // components are written, not only the one that changed.
                    Spring.DirectionVector1 = _direction1;
                    // ElementGeometryVectorSetCommand records one component only: here the
                    // vector's property name "DirectionVector1", the axis letter "x" and the new
                    // value.
                    string script =
                        ElementGeometryVectorSetCommand.Instance.ToScript(new Tuple<ElementType, string, string, double>(
                            _elementType,
                            nameof(Spring.DirectionVector1), "x", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // All three components are re-raised because the whole vector was reassigned
                    // on the geometry.
                    RaisePropertyChanged(() => Direction1_X);
                    RaisePropertyChanged(() => Direction1_Y);
                    RaisePropertyChanged(() => Direction1_Z);
                }
            }
        }

        public double Direction1_Y
        {
            get { return Spring.DirectionVector1.Y; }
            set
            {
                if (_direction1.Y != value)
                {
                    _direction1.Y = value;
                    Spring.DirectionVector1 = _direction1;
                    string script =
                        ElementGeometryVectorSetCommand.Instance.ToScript(new Tuple<ElementType, string, string, double>(
                            _elementType,
                            nameof(Spring.DirectionVector1), "y", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Direction1_X);
                    RaisePropertyChanged(() => Direction1_Y);
                    RaisePropertyChanged(() => Direction1_Z);
                }
            }
        }

        public double Direction1_Z
        {
            get { return Spring.DirectionVector1.Z; }
            set
            {
                if (_direction1.Z != value)
                {
                    _direction1.Z = value;
                    Spring.DirectionVector1 = _direction1;
                    string script =
                        ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(_elementType,
                                nameof(Spring.DirectionVector1), "z", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Direction1_X);
                    RaisePropertyChanged(() => Direction1_Y);
                    RaisePropertyChanged(() => Direction1_Z);
                }
            }
        }

        /// <summary>
        /// Same component-wise pattern as Direction1_X, working on _direction2 and
        /// DirectionVector2.
        /// </summary>
        public double Direction2_X
        {
            get { return Spring.DirectionVector2.X; }
            set
            {
                if (_direction2.X != value)
                {
                    _direction2.X = value;
                    Spring.DirectionVector2 = _direction2;
                    string script =
                        ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(_elementType,
                                nameof(Spring.DirectionVector2), "x", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Direction2_X);
                    RaisePropertyChanged(() => Direction2_Y);
                    RaisePropertyChanged(() => Direction2_Z);
                }
            }
        }

        public double Direction2_Y
        {
            get { return Spring.DirectionVector2.Y; }
            set
            {
                if (_direction2.Y != value)
                {
                    _direction2.Y = value;
                    Spring.DirectionVector2 = _direction2;
                    string script =
                        ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(_elementType,
                                nameof(Spring.DirectionVector2), "y", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Direction2_X);
                    RaisePropertyChanged(() => Direction2_Y);
                    RaisePropertyChanged(() => Direction2_Z);
                }
            }
        }

        public double Direction2_Z
        {
            get { return Spring.DirectionVector2.Z; }
            set
            {
                if (_direction2.Z != value)
                {
                    _direction2.Z = value;
                    Spring.DirectionVector2 = _direction2;
                    string script =
                        ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(_elementType,
                                nameof(Spring.DirectionVector2), "z", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Direction2_X);
                    RaisePropertyChanged(() => Direction2_Y);
                    RaisePropertyChanged(() => Direction2_Z);
                }
            }
        }

        /// <summary>
        /// Same component-wise pattern as Direction1_X, working on _direction3 and
        /// DirectionVector3.
        /// </summary>
        public double Direction3_X
        {
            get { return Spring.DirectionVector3.X; }
            set
            {
                if (_direction3.X != value)
                {
                    _direction3.X = value;
                    Spring.DirectionVector3 = _direction3;
                    string script =
                        ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(_elementType,
                                nameof(Spring.DirectionVector3), "x", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Direction3_X);
                    RaisePropertyChanged(() => Direction3_Y);
                    RaisePropertyChanged(() => Direction3_Z);
                }
            }
        }

        public double Direction3_Y
        {
            get { return Spring.DirectionVector3.Y; }
            set
            {
                if (_direction3.Y != value)
                {
                    _direction3.Y = value;
                    Spring.DirectionVector3 = _direction3;
                    string script =
                        ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(_elementType,
                                nameof(Spring.DirectionVector3), "y", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Direction3_X);
                    RaisePropertyChanged(() => Direction3_Y);
                    RaisePropertyChanged(() => Direction3_Z);
                }
            }
        }

        public double Direction3_Z
        {
            get { return Spring.DirectionVector3.Z; }
            set
            {
                if (_direction3.Z != value)
                {
                    _direction3.Z = value;
                    Spring.DirectionVector3 = _direction3;
                    string script =
                        ElementGeometryVectorSetCommand.Instance
                            .ToScript(new Tuple<ElementType, string, string, double>(_elementType,
                                nameof(Spring.DirectionVector3), "z", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Direction3_X);
                    RaisePropertyChanged(() => Direction3_Y);
                    RaisePropertyChanged(() => Direction3_Z);
                }
            }
        }

        /// <summary>
        /// After the flag's own script, setupAutomaticName(true) runs whether the flag was turned
        /// on or off, sending a generated name through the Name setter.
        /// </summary>
        public bool AutomaticName
        {
            get { return _elementType.AutomaticName; }
            set
            {
                if (_elementType.AutomaticName != value)
                {
                    _elementType.AutomaticName = value;
                    string script =
                        ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType,
                            nameof(AutomaticName), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    // Going through the Name property means the generated name is validated and,
                    // if it differs, recorded as a second script line after the AutomaticName one.
                    setupAutomaticName(true);
                    RaisePropertyChanged(() => AutomaticName);
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one validates first against every element type in
        /// DataCenter and returns silently on failure, leaving the old name and recording nothing.
        /// </summary>
        public string Name
        {
            get { return _elementType.Name; }
            set
            {
                if (_elementType.Name != value)
                {
                    if (!ValidateName(value, DataCenter.Instance.ElementTypes))
                    {
                        return;
                    }

                    // The script is built before the name is stored on the element type, the
                    // reverse of the order used by the other setters.
                    string script =
                        ElementTypeEditCommand.Instance.ToScript(new Tuple<ElementType, string, object>(_elementType,
                            nameof(Name), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    _elementType.Name = value;
                    RaisePropertyChanged(() => Name);
                }
            }
        }

        /// <summary>
        /// Set once in commonInit; index 0 always holds the placeholder material created in
        /// GetAvailableMaterials.
        /// </summary>
        public List<Material> AvailableMaterials { get; private set; }

        /// <summary>
        /// Null when the geometry does not derive from GeometrySpring; every member that goes
        /// through Spring assumes it does.
        /// </summary>
        private GeometrySpring Spring
        {
            get { return _elementType.Geometry as GeometrySpring; }
        }

        /// <summary>
        /// Material slots are recorded with ElementGeometryMaterialSetCommand, which takes the
        /// Material object rather than a generic value.
        /// </summary>
        public Material Material1
        {
            get { return Spring.Material1; }
            set
            {
                if (Spring.Material1 != value)
                {
                    Spring.Material1 = value;
                    string script =
                        ElementGeometryMaterialSetCommand.Instance.ToScript(
                            new Tuple<ElementType, string, Material>(_elementType, nameof(Material1), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Material1);
                }
            }
        }

        /// <summary>
        /// Same pattern as Material1, for the second spring component.
        /// </summary>
        public Material Material2
        {
            get { return Spring.Material2; }
            set
            {
                if (Spring.Material2 != value)
                {
                    Spring.Material2 = value;
                    string script =
                        ElementGeometryMaterialSetCommand.Instance.ToScript(
                            new Tuple<ElementType, string, Material>(_elementType, nameof(Material2), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Material2);
                }
            }
        }

        /// <summary>
        /// Same pattern as Material1, for the third spring component.
        /// </summary>
        public Material Material3
        {
            get { return Spring.Material3; }
            set
            {
                if (Spring.Material3 != value)
                {
                    Spring.Material3 = value;
                    string script =
                        ElementGeometryMaterialSetCommand.Instance.ToScript(
                            new Tuple<ElementType, string, Material>(_elementType, nameof(Material3), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
                    RaisePropertyChanged(() => Material3);
                }
            }
        }

        /// <summary>
        /// Replaces the element type with a new one of the requested spring kind, records the swap
        /// as one script entry pairing the old and new objects, then refreshes rules, labels and
        /// every kind-dependent binding.
        /// </summary>
        private void ChangeTypeOfSpringType(SpringMainType mainType)
        {
            // The old object is kept only so the script can refer to both types; from here on
            // every member works on the new _elementType.
            ElementType oldElementType = _elementType;
            _elementType =
                ElementTypeMainTypeChangeCommand.Instance.CreateNewSpringType(oldElementType as SpringType, mainType,
                    _stamp);

            string script = ElementTypeMainTypeChangeCommand.Instance.ToScript(
                new Tuple<ElementType, ElementType>(oldElementType, _elementType));
            ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

            // Rules and labels come from the base class and have to be rebuilt because they depend
            // on the element type that was just swapped in.
            SetRules();
            SetLabels();
            RaisePropertyChanged(() => UsedFETypes);
            SetSpringText();
            RaisePropertyChanged(() => OkCommandLabel);
        }

        /// <summary>
        /// Refreshes the geometry caption and every thickness and cross-section binding, since
        /// which of those groups applies depends on the geometry kind.
        /// </summary>
        private void SetSpringText()
        {
            // The caption comes from the geometry type's enum value converted by
            // EnumToStringConverter, so it follows the current kind.
            GeometryText = EnumToStringConverter.ConvertValue(_elementType.Geometry.GeometryType);
            RaisePropertyChanged(() => GeometryText);
            RaisePropertyChanged(() => ElementGeometry);
            RaisePropertyChanged(() => OkCommandLabel);

            RaisePropertyChanged(() => ThicknessVisibility);
            RaisePropertyChanged(() => Thickness1);
            RaisePropertyChanged(() => Thickness2);
            RaisePropertyChanged(() => Thickness3);
            RaisePropertyChanged(() => ThicknessUnit);

            RaisePropertyChanged(() => CrossSectionAreaVisibility);
            RaisePropertyChanged(() => CrossSectionArea1);
            RaisePropertyChanged(() => CrossSectionArea2);
            RaisePropertyChanged(() => CrossSectionArea3);
            RaisePropertyChanged(() => CrossSectionAreaUnit);
        }

        /// <summary>
        /// Fixed setting for springs: the linear option is enabled and the quadratic one disabled,
        /// whatever the element type holds.
        /// </summary>
        private void SetMeshParameters()
        {
            FEMeshLinearEnabled = true;
            FEMeshQuadraticEnabled = false;
            RaisePropertyChanged(() => FEMeshLinearEnabled);
            RaisePropertyChanged(() => FEMeshQuadraticEnabled);
            RaisePropertyChanged(() => UsedFETypes);
        }

        /// <summary>
        /// Locks the kind choice to whatever the type is already assigned to, checking points
        /// first, then curves, then surfaces. For example, a type with no points and two curves
        /// enables only the curve button, and a type assigned to nothing enables all three.
        /// </summary>
        private void SetEnabledButton()
        {
            if (_elementType.Points.Count() > 0)
            {
                PointButtonEnabled = true;
                CurveButtonEnabled = false;
                SurfaceButtonEnabled = false;
            }
            else if (_elementType.Curves.Count() > 0)
            {
                PointButtonEnabled = false;
                CurveButtonEnabled = true;
                SurfaceButtonEnabled = false;
            }
            else if (_elementType.Surfaces.Count() > 0)
            {
                PointButtonEnabled = false;
                CurveButtonEnabled = false;
                SurfaceButtonEnabled = true;
            }
            else
            {
                PointButtonEnabled = true;
                CurveButtonEnabled = true;
                SurfaceButtonEnabled = true;
            }
        }

        /// <summary>
        /// Picks a name built from RootName that avoids the names of all other spring types;
        /// leaving out _idOld keeps an edited type from clashing with its own current name.
        /// </summary>
        private void setupAutomaticName(bool setProperty)
        {
            string name = NamesHelper.GetSuitableName(RootName,
                DataCenter.Instance.ElementTypes.SpringTypes
                    .Where(s => s.Id != _idOld)
                    .Select(n => n.Name));
            // true goes through the validated, scripted Name setter; false writes straight to the
            // element type and is used only during construction.
            if (setProperty)
            {
                Name = name;
            }
            else
            {
                _elementType.Name = name;
            }
        }

        private List<Material> GetAvailableMaterials()
        {
            // The list always starts with one placeholder entry, so it is never empty even when
            // the project defines no materials. Transport analysis uses transport materials, and
            // every other analysis type uses spring materials.
            List<Material> materials = new List<Material>();
            if (ProjectSettings.Instance.AnalysisType != AnalysisType.Transport)
            {
                materials.Add(new SpringMaterial("__/Spring/__", false));
                // OfType keeps only spring materials, in the order DataCenter holds them, after
                // the placeholder.
                materials.AddRange(DataCenter.Instance.Materials.OfType<SpringMaterial>().ToList());
            }
            else
            {
                materials.Add(new TransportMaterial("__/Transport/__", false));
                materials.AddRange(DataCenter.Instance.Materials.OfType<TransportMaterial>().ToList());
            }

            return materials;
        }

        /// <summary>
        /// Adds nothing of its own and passes straight on to the base class's OK handling.
        /// </summary>
        protected override void OKExecute()
        {
            base.OKExecute();
        }
    }
}
