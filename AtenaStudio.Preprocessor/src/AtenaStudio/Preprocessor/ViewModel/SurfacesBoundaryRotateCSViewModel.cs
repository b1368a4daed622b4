/*
 * Runs the dialog shelf for the shared SurfacesBoundaryRotateCommand instance, with a selection
 * template that offers only surfaces. RotationShift is passed straight through to the command
 * without a local copy. The buttons map to the command's Apply and Exit. No events are subscribed,
 * so Dispose only disposes the template.
 */
using System.Linq.Expressions;
using System.Windows;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.ViewModel;

/// <summary>
/// Command shelf view model which lets user select surfaces and set the shift
/// their boundary is rotated by.
/// </summary>
public class SurfacesBoundaryRotateCSViewModel : PreDialogViewModel
{
    #region Private members
    /// <summary>
    /// Instance of interactive command this shelf is shown for
    /// </summary>
    private SurfacesBoundaryRotateCommand _cadCommand;
    /// <summary>
    /// Template view model for geometry select user control
    /// </summary>
    private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;
    #endregion

    public SurfacesBoundaryRotateCSViewModel()
    {
        _cadCommand = SurfacesBoundaryRotateCommand.Instance;

        // The template shares the command instance with the buttons below. Only the surfaces
        // selector is made Visible; the other five are Collapsed.
        _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand);
        _geometrySelectTemplateViewModel.SelectPointsVisibility = Visibility.Collapsed;
        _geometrySelectTemplateViewModel.SelectCurvesVisibility = Visibility.Collapsed;
        _geometrySelectTemplateViewModel.SelectSurfacesVisibility = Visibility.Visible;
        _geometrySelectTemplateViewModel.SelectSolidsVisibility = Visibility.Collapsed;
        _geometrySelectTemplateViewModel.SelectInterfaces2dVisibility = Visibility.Collapsed;
        _geometrySelectTemplateViewModel.SelectInterfaces3dVisibility = Visibility.Collapsed;
    }

    #region View model data part
    /// <summary>
    /// OK applies and then exits the command before the base handling, whereas Apply keeps the
    /// command open for further changes.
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

    /// <summary>
    /// The value lives only on the command, so the getter always shows the command's current shift,
    /// including changes made elsewhere.
    /// </summary>
    public int RotationShift
    {
        get { return _cadCommand.RotationShift; }
        set
        {
            // Writing an equal value, for example 2 over 2, changes nothing and raises no
            // notification, which stops the binding from echoing its own write.
            if (_cadCommand.RotationShift != value)
            {
                _cadCommand.RotationShift = value;
                RaisePropertyChanged(() => RotationShift);
            }
        }
    }
    #endregion

    /// <summary>
    /// Only the owned template needs disposing here, because this class attaches no event handlers.
    /// </summary>
    protected override void Dispose(bool dispose)
    {
        _geometrySelectTemplateViewModel.Dispose();

        base.Dispose(dispose);
    }
}
