/*
 * Runs the dialog shelf for the shared Interfaces2dSwapCommand instance, with a selection template
 * limited to interfaces 2d. The dialog buttons map onto the command: OK applies and exits, Apply
 * only applies, and Cancel only exits. Dispose undoes the constructor's event subscriptions and
 * disposes the template.
 */
using System.Windows;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.ViewModel;

public class Interfaces2dSwapCSViewModel : PreDialogViewModel
{
    #region Private members
    /// <summary>
    /// Instance of interactive command this shelf is shown for
    /// </summary>
    private Interfaces2dSwapCommand _cadCommand;
    /// <summary>
    /// Template view model for geometry select user control
    /// </summary>
    private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;
    #endregion

    public Interfaces2dSwapCSViewModel()
    {
        _cadCommand = Interfaces2dSwapCommand.Instance;

        // Passing the command here ties the template's selection to the same command that the
        // buttons apply. Only interfaces 2d can be selected.
        _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand)
        {
            SelectPointsVisibility = Visibility.Collapsed,
            SelectCurvesVisibility = Visibility.Collapsed,
            SelectSurfacesVisibility = Visibility.Collapsed,
            SelectSolidsVisibility = Visibility.Collapsed,
            SelectInterfaces2dVisibility = Visibility.Visible,
            SelectInterfaces3dVisibility = Visibility.Collapsed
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
    /// OK calls Apply and then Exit on the command, then the base handling. This is the only button
    /// that both commits and closes the command.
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

    public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel => _geometrySelectTemplateViewModel;
    #endregion

    /// <summary>
    /// Detaches both constructor handlers so the event source no longer refers to this object, then
    /// disposes the owned template before the base Dispose.
    /// </summary>
    protected override void Dispose(bool dispose)
    {
        InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
        InteractiveCommand.WasApplied -= CADCommand_WasApplied;

        _geometrySelectTemplateViewModel.Dispose();

        base.Dispose(dispose);
    }
}
