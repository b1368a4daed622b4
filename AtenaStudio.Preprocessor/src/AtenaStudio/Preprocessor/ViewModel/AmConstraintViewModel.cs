/*
 * Exposes one constraint boundary condition to a WPF view, turning each edit into a model change,
 * a recorded script and change notifications. Every setter follows the same path: it compares with
 * the model, writes the new value, builds a script through a command singleton, adds it to
 * ScriptManager's history, and then notifies the properties that depend on it. The coordinate
 * system, the displacement direction and the project's space type decide which getters show or
 * hide the per-axis checkboxes and the inclined-plane and inclined-line fields. They also choose
 * the vector label, the equation text and the drawing. Editing a vector component also re-derives
 * the displacement direction from which components are zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using AtenaStudio.Localization;
using AtenaStudio.Utils;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.ViewModel;

[ClassVersion(0.1)]
public sealed class AmConstraintViewModel : AmConditionSubViewModel
{
	#region constructors

	/// <summary>
	/// PrepareEnums fills both choice lists from the project's space type before any binding reads
	/// them, and the editable vector is then taken from the model so the component setters start
	/// from its current values.
	/// </summary>
	public AmConstraintViewModel(AmConstraint constraint, AmConditionsViewModel parentViewModel)
	: base(constraint, parentViewModel)
	{
		PrepareEnums();

		_vector = Model.Vector;
	}

	#endregion

	#region properties

	/// <summary>
	/// Casts the condition held by the base class. The cast yields null for a condition that is not
	/// an AmConstraint, and every getter and setter here reads through it.
	/// </summary>
	public AmConstraint Model => Condition as AmConstraint;
	/// <summary>
	/// Filled only by PrepareEnums, so the offered systems follow the space type at construction
	/// and are not rebuilt later.
	/// </summary>
	public List<LocalizedEnumItem> CoordinateSystems { get; private set; }


	public BcCoordinateSystem SelectedCoordinateSystem
	{
		get => Model.CoordinateSystem;
		set
		{
			// Assigning the current value again does nothing, so no script is recorded and no
			// notification fires; every setter in this class uses the same guard.
			if (Model.CoordinateSystem != value)
			{
				Model.CoordinateSystem = value;
				// The script names the condition, the model property and the new value, and adding
				// it to the history records the edit that has just been applied to the model.
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.CoordinateSystem), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				// The coordinate system feeds every layout getter below (checkbox and
				// inclined-field visibility, vector label, equation text and image), so all of
				// them are re-announced.
				RaisePropertyChanged(() => SelectedCoordinateSystem);
				RaisePropertyChanged(() => ConstraintXYVisibility);
				RaisePropertyChanged(() => ConstraintZVisibility);
				RaisePropertyChanged(() => ImageSource);
				RaisePropertyChanged(() => VectorLabel);
				RaisePropertyChanged(() => LabelEquation);
				RaisePropertyChanged(() => InclinedVisibility);
				RaisePropertyChanged(() => uxSlaveVisibility);
				RaisePropertyChanged(() => uySlaveVisibility);
				RaisePropertyChanged(() => uzSlaveVisibility);
				RaisePropertyChanged(() => uxMasterVisibility);
				RaisePropertyChanged(() => uyMasterVisibility);
				RaisePropertyChanged(() => uzMasterVisibility);
			}
		}
	}

	public bool ActivateConstraintX
	{
		get => Model.ActivateConstraintX;
		set
		{
			if (Model.ActivateConstraintX != value)
			{
				Model.ActivateConstraintX = value;
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateConstraintX), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				// All three flags are re-announced after any one changes, so bindings re-read X, Y
				// and Z from the model together; the Y and Z setters do the same.
				RaisePropertyChanged(() => ActivateConstraintX);
				RaisePropertyChanged(() => ActivateConstraintY);
				RaisePropertyChanged(() => ActivateConstraintZ);
			}
		}
	}

	public bool ActivateConstraintY
	{
		get => Model.ActivateConstraintY;
		set
		{
			if (Model.ActivateConstraintY != value)
			{
				Model.ActivateConstraintY = value;
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateConstraintY), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				RaisePropertyChanged(() => ActivateConstraintX);
				RaisePropertyChanged(() => ActivateConstraintY);
				RaisePropertyChanged(() => ActivateConstraintZ);
			}
		}
	}

	public bool ActivateConstraintZ
	{
		get => Model.ActivateConstraintZ;
		set
		{
			if (Model.ActivateConstraintZ != value)
			{
				Model.ActivateConstraintZ = value;
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.ActivateConstraintZ), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				RaisePropertyChanged(() => ActivateConstraintX);
				RaisePropertyChanged(() => ActivateConstraintY);
				RaisePropertyChanged(() => ActivateConstraintZ);
			}
		}
	}

	public bool DefinitionByVector
	{
		get => Model.DefinitionByVector;
		set
		{
			if (Model.DefinitionByVector != value)
			{
				Model.DefinitionByVector = value;
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.DefinitionByVector), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				RaisePropertyChanged(() => DefinitionByVector);
			}
		}
	}

	public double Vector_X
	{
		// Reads from Model.Vector, while the setter compares against and edits the _vector field
		// and then assigns that field back to the model.
		get => Model.Vector.X;
		set
		{
			if (_vector.X != value)
			{
				_vector.X = value;
				Model.Vector = _vector;
				// Vector edits use their own command, recording the component letter and the new
				// number rather than a whole value.
				var script = BoundaryConditionVectorSetCommand.Instance.ToScript(new Tuple<AmCondition, string, string, double>(Model, nameof(Model.Vector), "x", value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				// Runs after the vector is written so the direction is derived from the new
				// components. If the direction changes, the SelectedDisplacement setter records a
				// second script after this one.
				SetSelectedDisplacement();
				RaisePropertyChanged(() => Vector_X);
				RaisePropertyChanged(() => Vector_Y);
				RaisePropertyChanged(() => Vector_Z);
				// The three coefficient fields are re-announced after every component edit so
				// their bindings read the model again.
				RaisePropertyChanged(() => F1Coefficient);
				RaisePropertyChanged(() => F2Coefficient);
				RaisePropertyChanged(() => F3Coefficient);
			}
		}
	}

	public double Vector_Y
	{
		get => Model.Vector.Y;
		set
		{
			if (_vector.Y != value)
			{
				_vector.Y = value;
				Model.Vector = _vector;
				var script = BoundaryConditionVectorSetCommand.Instance.ToScript(new Tuple<AmCondition, string, string, double>(Model, nameof(Model.Vector), "y", value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				SetSelectedDisplacement();
				RaisePropertyChanged(() => Vector_X);
				RaisePropertyChanged(() => Vector_Y);
				RaisePropertyChanged(() => Vector_Z);
				RaisePropertyChanged(() => F1Coefficient);
				RaisePropertyChanged(() => F2Coefficient);
				RaisePropertyChanged(() => F3Coefficient);
			}
		}
	}

	public double Vector_Z
	{
		get => Model.Vector.Z;
		set
		{
			if (_vector.Z != value)
			{
				_vector.Z = value;
				Model.Vector = _vector;
				var script = BoundaryConditionVectorSetCommand.Instance.ToScript(new Tuple<AmCondition, string, string, double>(Model, nameof(Model.Vector), "z", value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				SetSelectedDisplacement();
				RaisePropertyChanged(() => Vector_X);
				RaisePropertyChanged(() => Vector_Y);
				RaisePropertyChanged(() => Vector_Z);
				RaisePropertyChanged(() => F1Coefficient);
				RaisePropertyChanged(() => F2Coefficient);
				RaisePropertyChanged(() => F3Coefficient);
			}
		}
	}

	public double F1Coefficient
	{
		get => Model.F1Coefficient;
		set
		{
			if (Model.F1Coefficient != value)
			{
				Model.F1Coefficient = value;
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F1Coefficient), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				RaisePropertyChanged(() => F1Coefficient);
			}
		}
	}

	public double F2Coefficient
	{
		get => Model.F2Coefficient;
		set
		{
			if (Model.F2Coefficient != value)
			{
				Model.F2Coefficient = value;
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F2Coefficient), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				RaisePropertyChanged(() => F2Coefficient);
			}
		}
	}

	public double F3Coefficient
	{
		get => Model.F3Coefficient;
		set
		{
			if (Model.F3Coefficient != value)
			{
				Model.F3Coefficient = value;
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.F3Coefficient), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				RaisePropertyChanged(() => F3Coefficient);
			}
		}
	}

	/// <summary>
	/// Set only by PrepareEnums: the 3D branch takes the whole enum, and the 2D branch passes uz to
	/// the helper.
	/// </summary>
	public DisplacementDirection[] AvailableDisplacement { get; private set; }
	public DisplacementDirection SelectedDisplacement
	{
		get => Model.DisplacementDirection;
		set
		{
			if (Model.DisplacementDirection != value)
			{
				Model.DisplacementDirection = value;
				var script = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(Model.DisplacementDirection), value));
				ScriptManager.Instance.ScriptHistory.AddScript(script);
				// The direction only affects the six slave and master field visibilities, so the
				// coordinate-system layout is not re-announced here.
				RaisePropertyChanged(() => SelectedDisplacement);
				RaisePropertyChanged(() => uxSlaveVisibility);
				RaisePropertyChanged(() => uySlaveVisibility);
				RaisePropertyChanged(() => uzSlaveVisibility);
				RaisePropertyChanged(() => uxMasterVisibility);
				RaisePropertyChanged(() => uyMasterVisibility);
				RaisePropertyChanged(() => uzMasterVisibility);
			}
		}
	}

    public Visibility SubincremetVisibility
	{
		get
		{
			if (((PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Transport) && (PreProject.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Transport))
				)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

    /// <summary>
    /// Slave fields belong to the inclined plane. A field shows only when the plane is selected and
    /// the direction matches, for example InclinedPlane with uy shows just the uy slave field.
    /// </summary>
    public Visibility uxSlaveVisibility
	{
		get
		{
			if ((SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane) || (SelectedDisplacement != DisplacementDirection.ux))
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

    public Visibility uySlaveVisibility
	{
		get
		{
			if ((SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane) || (SelectedDisplacement != DisplacementDirection.uy))
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

    /// <summary>
    /// The z field also requires a 3D project, so in 2D both uz getters return Collapsed whatever
    /// the other choices are.
    /// </summary>
    public Visibility uzSlaveVisibility
	{
		get
		{
			if ((PreProject.Instance.SpaceType != SpaceType.Atena3D) || (SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane) || (SelectedDisplacement != DisplacementDirection.uz))
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

    /// <summary>
    /// Master fields mirror the slave ones for the inclined line, for example InclinedLine with ux
    /// shows just the ux master field.
    /// </summary>
    public Visibility uxMasterVisibility
	{
		get
		{
			if ((SelectedCoordinateSystem != BcCoordinateSystem.InclinedLine) || (SelectedDisplacement != DisplacementDirection.ux))
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

    public Visibility uyMasterVisibility
	{
		get
		{
			if ((SelectedCoordinateSystem != BcCoordinateSystem.InclinedLine) || (SelectedDisplacement != DisplacementDirection.uy))
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

    public Visibility uzMasterVisibility
	{
		get
		{
			if ((PreProject.Instance.SpaceType != SpaceType.Atena3D) || (SelectedCoordinateSystem != BcCoordinateSystem.InclinedLine) || (SelectedDisplacement != DisplacementDirection.uz))
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

	/// <summary>
	/// Visible for either inclined system and hidden for any other, such as Local.
	/// </summary>
	public Visibility InclinedVisibility
	{
		get
		{
			if (BcCoordinateSystem.InclinedLine != SelectedCoordinateSystem &&
				BcCoordinateSystem.InclinedPlane != SelectedCoordinateSystem)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

	/// <summary>
	/// Per-axis constraint checkboxes apply only to the Local system, and the Z checkbox
	/// additionally needs a 3D project.
	/// </summary>
	public Visibility ConstraintXYVisibility
	{
		get
		{
			if (SelectedCoordinateSystem != BcCoordinateSystem.Local)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

	public Visibility ConstraintZVisibility
	{
		get
		{
			if ((SelectedCoordinateSystem != BcCoordinateSystem.Local) ||
					(PreProject.Instance.SpaceType != SpaceType.Atena3D))
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}
	}

	public string VectorLabel
	{
		get
		{
			// A plane is described by its normal, so NormalVector appears only for InclinedPlane
			// and LineVector for every other system.
			if (SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane)
			{
				return Analysis.LineVector;
			}
			return Analysis.NormalVector;
		}
	}

	public string LabelEquation
	{
		get
		{
			if (SelectedCoordinateSystem != BcCoordinateSystem.InclinedPlane)
			{
				return "Master DoF";
			}
			return "Slave DoF";
		}
	}

	public ImageSource ImageSource
	{
		get
		{
			// Any system other than InclinedLine, Local included, selects the plane drawing. WPF's
			// FindResource throws if the application has no resource with that key.
			string drawingImage = (SelectedCoordinateSystem == BcCoordinateSystem.InclinedLine ? "inclined_lineDrawingImage" : "inclined_planeDrawingImage");
			return (ImageSource)Application.Current.FindResource(drawingImage);
		}
	}

	#endregion

	/// <summary>
	/// Picks the direction from the zero components, for example (0, 0, 4) and (0, 0, 0) give uz,
	/// (0, 3, 5) gives uy, and (2, 0, 1) gives ux. A vector such as (1, 1, 0) leaves the direction
	/// unchanged, and Z is never tested. Each assignment goes through the SelectedDisplacement
	/// setter, so the usual guard and script recording apply.
	/// </summary>
	private void SetSelectedDisplacement()
	{
		//сначала определяет, лежит ли вектор в одной плоскости
		if (Vector_X == 0.0)
		{
			if (Vector_Y == 0.0)
			{
				// Reached when X and Y are both zero, including the all-zero vector.
				SelectedDisplacement = DisplacementDirection.uz;
			}
			else
			{
				SelectedDisplacement = DisplacementDirection.uy;
			}
		}
		else if (Vector_Y == 0.0)
		{
			if (Vector_X == 0.0)
			{
				SelectedDisplacement = DisplacementDirection.uz;
			}
			else
			{
				SelectedDisplacement = DisplacementDirection.ux;
			}
		}
		
		// These notifications fire even when no branch assigned a direction, so the visibilities
		// are re-read after every vector edit. When the setter did change the direction, they fire
		// twice.
		RaisePropertyChanged(() => SelectedDisplacement);
		RaisePropertyChanged(() => uxSlaveVisibility);
		RaisePropertyChanged(() => uySlaveVisibility);
		RaisePropertyChanged(() => uzSlaveVisibility);
		RaisePropertyChanged(() => uxMasterVisibility);
		RaisePropertyChanged(() => uyMasterVisibility);
		RaisePropertyChanged(() => uzMasterVisibility);
	}

	/// <summary>
	/// Called only from the constructor, so the space type read here fixes both lists for the life
	/// of this view model.
	/// </summary>
	private void PrepareEnums()
	{
		if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
		{
			CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized<int>(AmConditionConstants.CoordinateSystemFilterConstraint3D).ToList();
			AvailableDisplacement = HelperFunctions.GetValuesOfEnum<DisplacementDirection>();
		}
		else
		{
			CoordinateSystems = typeof(BcCoordinateSystem).GetLocalized<int>(AmConditionConstants.CoordinateSystemFilterConstraint2D).ToList();
			AvailableDisplacement = HelperFunctions.GetValuesOfEnum<DisplacementDirection>(DisplacementDirection.uz);
		}
	}

	#region editable vectors
	/// <summary>
	/// Working copy of the model's vector that the component setters edit and then assign back to
	/// Model.Vector.
	/// </summary>
	private CcVector3d _vector;
	#endregion editable vectors
}
