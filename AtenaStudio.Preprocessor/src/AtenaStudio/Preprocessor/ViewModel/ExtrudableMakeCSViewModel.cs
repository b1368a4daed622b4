/*
 * Runs the dialog shelf for the extrudable-making command. It takes the command's shared Instance
 * and builds a selection template that shows either solids or interfaces 3d, depending on the
 * command's MakeSolidsExtrudable flag. OK, Apply and Cancel are routed to the command's Apply and
 * Exit. Event handlers attached in the constructor are detached in Dispose, which also disposes
 * the template.
 */
using System.Windows;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.ViewModel;

/// <summary>
/// Command shelf view model which lets user select solids or interfaces 3d to make extrudable.
/// </summary>
public class ExtrudableMakeCSViewModel : PreDialogViewModel
{
    #region Private members
    /// <summary>
    /// Instance of interactive command this shelf is shown for
    /// </summary>
    private ExtrudableMakeCommand _cadCommand;
    /// <summary>
    /// Template view model for geometry select user control
    /// </summary>
    private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;
    #endregion

    public ExtrudableMakeCSViewModel()
    {
        _cadCommand = ExtrudableMakeCommand.Instance;

        // The flag is read once here, so exactly one selector is visible: true makes solids
        // Visible and interfaces 3d Collapsed, and false does the reverse. A later change of the
        // flag leaves these visibilities as they were.
        _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand)
        {
            SelectPointsVisibility = Visibility.Collapsed,
            SelectCurvesVisibility = Visibility.Collapsed,
            SelectSurfacesVisibility = Visibility.Collapsed,
            SelectSolidsVisibility = _cadCommand.MakeSolidsExtrudable ? Visibility.Visible : Visibility.Collapsed,
            SelectInterfaces2dVisibility = Visibility.Collapsed,
            SelectInterfaces3dVisibility = _cadCommand.MakeSolidsExtrudable ? Visibility.Collapsed : Visibility.Visible
        };

        InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
        InteractiveCommand.WasApplied += CADCommand_WasApplied;
    }

    private void CADCommand_WasApplied(object sender, System.EventArgs e)
    {
    }

    private void CADCommand_GeometrySelectionWasChanged(object sender, System.EventArgs e)
    {
    }

    public void UpdateCandidates()
    {
    }

    #region View model data part
    /// <summary>
    /// OK commits with Apply, then ends the command with Exit, and only then runs the base
    /// handling. Apply alone leaves the command running, and Cancel exits without applying.
    /// </summary>
    protected override void OKExecute()
    {
        _cadCommand.Apply();
        _cadCommand.Exit();
        base.OKExecute();
    }

    protected override void ApplyExecute()
    {
        _cadCommand.Apply();
        base.ApplyExecute();
    }

    protected override void CancelExecute()
    {
        _cadCommand.Exit();
        base.CancelExecute();
    }

    /// <summary>
    /// The header reads the flag on every get, so it can differ from the selector visibilities if
    /// the flag changes after construction.
    /// </summary>
    public string GeometryHeader
    {
        get
        {
            if (!_cadCommand.MakeSolidsExtrudable)
                return "Interfaces 3d to make extrudable";
            else
                return "Solids to make extrudable";
        }
    }

    public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel => _geometrySelectTemplateViewModel;
    #endregion

    /// <summary>
    /// Removes the same handlers added in the constructor so the event source stops referencing
    /// this view model, then disposes the template created there.
    /// </summary>
    protected override void Dispose(bool dispose)
    {
        InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
        InteractiveCommand.WasApplied -= CADCommand_WasApplied;

        _geometrySelectTemplateViewModel.Dispose();

        base.Dispose(dispose);
    }
}
