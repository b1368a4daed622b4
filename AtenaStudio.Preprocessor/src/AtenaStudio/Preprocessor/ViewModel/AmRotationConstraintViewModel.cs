/*
 * Provides a WPF view model for editing a rotation constraint boundary condition. Every editable
 * property reads from and writes to the wrapped AmRotationConstraint. When a value changes, the
 * setter records the change as a script in the shared script history and raises change
 * notifications for the properties that depend on it. Visibilities, labels and the picture are
 * computed each time from the chosen coordinate system, the chosen displacement direction and the
 * project's analysis and space type. When a vector component is edited, the displacement direction
 * is set again from which components are zero.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Utils;
using CALMENO.GeometryLibrary;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Sits under an AmConditionsViewModel; the base class keeps the condition, and Model casts it
    /// back to its real type.
    /// </summary>
    public sealed class AmRotationConstraintViewModel :
        AmConditionSubViewModel
    {
        /// <summary>
        /// Working copy of the direction vector, taken from the model in the constructor. The
        /// component setters check for a change against this copy, edit it, and then assign the
        /// whole vector back to Model.Vector.
        /// </summary>
        private CcVector3d _vector;

        /// <summary>
        /// PrepareEnums runs first, so the coordinate system list and the displacement choices are
        /// filled before any binding reads them.
        /// </summary>
        public AmRotationConstraintViewModel(AmRotationConstraint rotationConstraint, AmConditionsViewModel parentViewModel)
            : base(rotationConstraint, parentViewModel)
        {
            this.PrepareEnums();

            this._vector = this.Model.Vector;
        }

        /// <summary>
        /// Coordinate systems offered to the view. PrepareEnums filters it by the project's space
        /// type, so 2D and 3D projects can show different entries.
        /// </summary>
        public List<LocalizedEnumItem> CoordinateSystems { get; private set; }

        /// <summary>
        /// Is null if the base condition is not an AmRotationConstraint, and every getter that goes
        /// through Model would then throw.
        /// </summary>
        public AmRotationConstraint Model
        {
            get { return this.Condition as AmRotationConstraint; }
        }

        /// <summary>
        /// Changing the coordinate system affects most of the derived display properties, so the
        /// setter re-raises all of them after recording the edit.
        /// </summary>
        public BcCoordinateSystem SelectedCoordinateSystem
        {
            get
            {
                return this.Model.CoordinateSystem;
            }
            set
            {
                // Skipping equal values stops a rebinding from adding a duplicate script entry to
                // the history.
                if (this.Model.CoordinateSystem != value)
                {
                    this.Model.CoordinateSystem = value;

                    // The script gets the condition, the model property name and the new value, so
                    // the edit is recorded with its target. The model has already been written
                    // when the script is built.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(this.Model, "CoordinateSystem", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.SelectedCoordinateSystem);
                    this.RaisePropertyChanged(() => this.ConstraintXYVisibility);
                    this.RaisePropertyChanged(() => this.ConstraintZVisibility);
                    this.RaisePropertyChanged(() => this.ImageSource);
                    this.RaisePropertyChanged(() => this.VectorLabel);
                    this.RaisePropertyChanged(() => this.LabelEquation);
                    this.RaisePropertyChanged(() => this.InclinedVisibility);
                    this.RaisePropertyChanged(() => this.uxSlaveVisibility);
                    this.RaisePropertyChanged(() => this.uySlaveVisibility);
                    this.RaisePropertyChanged(() => this.uzSlaveVisibility);
                    this.RaisePropertyChanged(() => this.uxMasterVisibility);
                    this.RaisePropertyChanged(() => this.uyMasterVisibility);
                    this.RaisePropertyChanged(() => this.uzMasterVisibility);

                }
            }
        }

        /// <summary>
        /// The three axis flags share one pattern. Each setter writes only its own model flag, then
        /// raises notifications for all three so the bindings read every flag from the model again.
        /// </summary>
        public bool ActivateRotationConstraintX
        {
            get
            {
                return this.Model.ActivateRotationConstraintX;
            }
            set
            {
                if (this.Model.ActivateRotationConstraintX != value)
                {
                    this.Model.ActivateRotationConstraintX = value;

                    // Recorded under the model property name, like the other simple edits, through
                    // the generic edit command.
                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(this.Model, "ActivateRotationConstraintX", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintX);
                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintY);
                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintZ);
                }
            }
        }

        public bool ActivateRotationConstraintY
        {
            get
            {
                return this.Model.ActivateRotationConstraintY;
            }
            set
            {
                if (this.Model.ActivateRotationConstraintY != value)
                {
                    this.Model.ActivateRotationConstraintY = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(this.Model, "ActivateRotationConstraintY", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintX);
                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintY);
                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintZ);
                }
            }
        }

        public bool ActivateRotationConstraintZ
        {
            get
            {
                return this.Model.ActivateRotationConstraintZ;
            }
            set
            {
                if (this.Model.ActivateRotationConstraintZ != value)
                {
                    this.Model.ActivateRotationConstraintZ = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(this.Model, "ActivateRotationConstraintZ", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintX);
                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintY);
                    this.RaisePropertyChanged(() => this.ActivateRotationConstraintZ);
                }
            }
        }

        /// <summary>
        /// Switches whether the constraint is defined by a vector. Only this property is re-raised,
        /// because nothing else here reads it.
        /// </summary>
        public bool DefinitionByVector
        {
            get
            {
                return this.Model.DefinitionByVector;
            }
            set
            {
                if (this.Model.DefinitionByVector != value)
                {
                    this.Model.DefinitionByVector = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(this.Model, "DefinitionByVector", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.DefinitionByVector);
                }
            }
        }

        /// <summary>
        /// The vector components are recorded through the vector-set command with the axis letter,
        /// not through the generic edit command. So one component change produces one script entry
        /// rather than a whole-vector assignment.
        /// </summary>
        public double Vector_X
        {
            get
            {
                return this.Model.Vector.X;
            }
            set
            {
                // Compares against the cached _vector rather than the model, so the cached copy
                // has to stay in step with Model.Vector for change detection to work.
                if (this._vector.X != value)
                {
                    this._vector.X = value;
                    // The whole edited vector is assigned back, so the model always receives all
                    // three components, not just the one that changed.
                    this.Model.Vector = this._vector;

                    var script = BoundaryConditionVectorSetCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, string, double>(this.Model, "Vector", "x", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    // Must run after the model vector is updated, because SetSelectedDisplacement
                    // reads the components back through the getters, which read Model.Vector.
                    this.SetSelectedDisplacement();

                    this.RaisePropertyChanged(() => this.Vector_Y);
                    this.RaisePropertyChanged(() => this.Vector_Z);
                    // The coefficients are re-raised in case the model changed them in response to
                    // the new vector; the view then shows whatever the model now holds.
                    this.RaisePropertyChanged(() => this.F1Coefficient);
                    this.RaisePropertyChanged(() => this.F2Coefficient);
                    this.RaisePropertyChanged(() => this.F3Coefficient);
                }
            }
        }

        public double Vector_Y
        {
            get
            {
                return this.Model.Vector.Y;
            }
            set
            {
                if (this._vector.Y != value)
                {
                    // Same flow as Vector_X: edit the cached copy, push the whole vector to the
                    // model, record the y component, then pick the displacement again.
                    this._vector.Y = value;
                    this.Model.Vector = this._vector;

                    var script = BoundaryConditionVectorSetCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, string, double>(this.Model, "Vector", "y", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.SetSelectedDisplacement();

                    this.RaisePropertyChanged(() => this.Vector_X);
                    this.RaisePropertyChanged(() => this.Vector_Y);
                    this.RaisePropertyChanged(() => this.Vector_Z);
                    this.RaisePropertyChanged(() => this.F1Coefficient);
                    this.RaisePropertyChanged(() => this.F2Coefficient);
                    this.RaisePropertyChanged(() => this.F3Coefficient);
                }
            }
        }
        public double Vector_Z
        {
            get
            {
                return this.Model.Vector.Z;
            }
            set
            {
                if (this._vector.Z != value)
                {
                    // Same flow for the z component. Z is never tested by SetSelectedDisplacement,
                    // but the selection is still run again because it depends on the current X and
                    // Y.
                    this._vector.Z = value;
                    this.Model.Vector = this._vector;

                    var script = BoundaryConditionVectorSetCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, string, double>(this.Model, "Vector", "z", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.SetSelectedDisplacement();

                    this.RaisePropertyChanged(() => this.Vector_X);
                    this.RaisePropertyChanged(() => this.Vector_Y);
                    this.RaisePropertyChanged(() => this.Vector_Z);
                    this.RaisePropertyChanged(() => this.F1Coefficient);
                    this.RaisePropertyChanged(() => this.F2Coefficient);
                    this.RaisePropertyChanged(() => this.F3Coefficient);
                }
            }
        }

        /// <summary>
        /// Plain model-backed coefficient. It is recorded by name through the generic edit command
        /// and notifies only itself.
        /// </summary>
        public double F1Coefficient
        {
            get
            {
                return this.Model.F1Coefficient;
            }
            set
            {
                if (this.Model.F1Coefficient != value)
                {
                    this.Model.F1Coefficient = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(this.Model, "F1Coefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.F1Coefficient);
                }
            }
        }

        /// <summary>
        /// Same pattern as F1Coefficient, for the second coefficient.
        /// </summary>
        public double F2Coefficient
        {
            get
            {
                return this.Model.F2Coefficient;
            }
            set
            {
                if (this.Model.F2Coefficient != value)
                {
                    this.Model.F2Coefficient = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(this.Model, "F2Coefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.F2Coefficient);
                }
            }
        }

        /// <summary>
        /// Same pattern as F1Coefficient, for the third coefficient.
        /// </summary>
        public double F3Coefficient
        {
            get
            {
                return this.Model.F3Coefficient;
            }
            set
            {
                if (this.Model.F3Coefficient != value)
                {
                    this.Model.F3Coefficient = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                        new System.Tuple<AmCondition, string, object>(this.Model, "F3Coefficient", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.F3Coefficient);
                }
            }
        }

        /// <summary>
        /// Every value of RotationDisplacementDirection, filled once by PrepareEnums.
        /// </summary>
        public RotationDisplacementDirection[] AvailableDisplacement { get; private set; }

        /// <summary>
        /// Can be set by the user or by SetSelectedDisplacement. In both cases the change is
        /// written to the model and recorded as a script, and the six slave and master visibilities
        /// are refreshed because they depend on it.
        /// </summary>
        public RotationDisplacementDirection SelectedDisplacement
        {
            get
            {
                return this.Model.DisplacementDirection;
            }
            set
            {
                if (this.Model.DisplacementDirection != value)
                {
                    this.Model.DisplacementDirection = value;

                    var script = BoundaryConditionEditCommand.Instance.ToScript(
                            new System.Tuple<AmCondition, string, object>(this.Model, "DisplacementDirection", value));
                    ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

                    this.RaisePropertyChanged(() => this.SelectedDisplacement);
                    this.RaisePropertyChanged(() => this.uxSlaveVisibility);
                    this.RaisePropertyChanged(() => this.uySlaveVisibility);
                    this.RaisePropertyChanged(() => this.uzSlaveVisibility);
                    this.RaisePropertyChanged(() => this.uxMasterVisibility);
                    this.RaisePropertyChanged(() => this.uyMasterVisibility);
                    this.RaisePropertyChanged(() => this.uzMasterVisibility);
                }
            }
        }

        /// <summary>
        /// Reads the project-wide analysis type each time. Only Static gives Visible; any other
        /// type gives Collapsed.
        /// </summary>
        public Visibility SubincremetVisibility
        {
            get
            {
                if (PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Static &&
                     PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Static)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Slave fields belong to the inclined-plane system. Each one is visible only when that
        /// system is chosen and the selected direction matches its own axis, so at most one of the
        /// three slave fields shows.
        /// </summary>
        public Visibility uxSlaveVisibility
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane ||
                     this.SelectedDisplacement != RotationDisplacementDirection.ux)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible only for the inclined plane with direction uy.
        /// </summary>
        public Visibility uySlaveVisibility
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane ||
                     this.SelectedDisplacement != RotationDisplacementDirection.uy)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible only for the inclined plane with direction uz.
        /// </summary>
        public Visibility uzSlaveVisibility
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane ||
                     this.SelectedDisplacement != RotationDisplacementDirection.uz)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Master fields mirror the slave ones but need the inclined-line system. For example,
        /// InclinedLine with direction ux shows only this field.
        /// </summary>
        public Visibility uxMasterVisibility
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.InclinedLine ||
                     this.SelectedDisplacement != RotationDisplacementDirection.ux)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible only for the inclined line with direction uy.
        /// </summary>
        public Visibility uyMasterVisibility
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.InclinedLine ||
                     this.SelectedDisplacement != RotationDisplacementDirection.uy)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible only for the inclined line with direction uz.
        /// </summary>
        public Visibility uzMasterVisibility
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.InclinedLine ||
                     this.SelectedDisplacement != RotationDisplacementDirection.uz)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Visible for either inclined system (plane or line), and collapsed for any other
        /// coordinate system.
        /// </summary>
        public Visibility InclinedVisibility
        {
            get
            {
                if (BcCoordinateSystem.InclinedPlane != this.SelectedCoordinateSystem && BcCoordinateSystem.InclinedLine != this.SelectedCoordinateSystem)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// The X and Y axis flags are shown only in the global system.
        /// </summary>
        public Visibility ConstraintXYVisibility
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.Global)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Needs both a 3D project and the global system. In a 2D project the Z flag stays
        /// collapsed whatever system is chosen.
        /// </summary>
        public Visibility ConstraintZVisibility
        {
            get
            {
                if (PreProject.Instance.SpaceType != SpaceType.Atena3D ||
                    this.SelectedCoordinateSystem != BcCoordinateSystem.Global)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Inclined plane gives the normal-vector caption. Every other system, including Global,
        /// gives the line-vector caption; both come from the localized Analysis resources.
        /// </summary>
        public string VectorLabel
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane)
                {
                    return Analysis.LineVector;
                }
                else
                {
                    return Analysis.NormalVector;
                }
            }
        }

        /// <summary>
        /// Uses the same test as VectorLabel: inclined plane gives "Slave DoF", and anything else
        /// gives "Master DoF".
        /// </summary>
        public string LabelEquation
        {
            get
            {
                if (this.SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane)
                {
                    return "Master DoF";
                }
                else
                {
                    return "Slave DoF";
                }
            }
        }

        public ImageSource ImageSource
        {
            get
            {
                // Only InclinedLine picks the line drawing. Every other system, including Global,
                // picks the plane drawing.
                var imageSourceName = (this.SelectedCoordinateSystem == BcCoordinateSystem.InclinedLine) ? "inclined_lineDrawingImage" : "inclined_planeDrawingImage";
                // FindResource throws if the key is missing from the application resources, so
                // both drawing keys must be defined there.
                return (ImageSource)Application.Current.FindResource(imageSourceName);
            }
        }

        /// <summary>
        /// Derives the displacement direction from the X and Y components. Setting through the
        /// SelectedDisplacement property records a script and raises notifications whenever the
        /// value changes.
        /// </summary>
        private void SetSelectedDisplacement()
        {
            // Worked cases: (0,0,1) gives uz, (0,2,5) gives uy and (3,0,0) gives ux. When both X
            // and Y are non-zero, such as (1,1,0), no branch assigns anything and the earlier
            // direction is kept.
            if (this.Vector_X == 0)
            {
                if (this.Vector_Y == 0)
                {
                    this.SelectedDisplacement = RotationDisplacementDirection.uz;
                }
                else
                {
                    this.SelectedDisplacement = RotationDisplacementDirection.uy;
                }
            }
            else
            {
                if (this.Vector_Y == 0)
                {
                    if (this.Vector_X == 0)
                    {
                        this.SelectedDisplacement = RotationDisplacementDirection.uz;
                    }
                    else
                    {
                        this.SelectedDisplacement = RotationDisplacementDirection.ux;
                    }
                }
            }
            // These notifications are raised even when the selection did not change, so the view
            // reads the visibilities again after every vector edit.
            this.RaisePropertyChanged(() => this.SelectedDisplacement);
            this.RaisePropertyChanged(() => this.uxSlaveVisibility);
            this.RaisePropertyChanged(() => this.uySlaveVisibility);
            this.RaisePropertyChanged(() => this.uzSlaveVisibility);
            this.RaisePropertyChanged(() => this.uxMasterVisibility);
            this.RaisePropertyChanged(() => this.uyMasterVisibility);
            this.RaisePropertyChanged(() => this.uzMasterVisibility);
        }

        /// <summary>
        /// Runs once from the constructor. The space type is read only here, so the coordinate
        /// system list is not rebuilt if the project's space type changes later.
        /// </summary>
        private void PrepareEnums()
        {
            if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
            {
                // GetLocalized turns the enum into localized display items, keeping only those
                // selected by the 3D constraint filter.
                this.CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized(AmConditionConstants.CoordinateSystemFilterConstraint3D).ToList();
            }
            else
            {
                // Any space type other than Atena3D uses the 2D constraint filter.
                this.CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized(AmConditionConstants.CoordinateSystemFilterConstraint2D).ToList();
            }
            // The raise lets a view that is already bound pick up the array; CoordinateSystems is
            // set without a notification.
            this.AvailableDisplacement = HelperFunctions.GetValuesOfEnum<RotationDisplacementDirection>();
            this.RaisePropertyChanged(() => this.AvailableDisplacement);
        }
    }
}
