/*
 * Runs the dialog shelf for the shared SurfacesNormalChangeCommand instance. Its selection
 * template offers only surfaces. OK, Apply and Cancel call the command's Apply and Exit, and
 * Dispose releases the template.
 */
using System.Windows;
using AtenaStudio.Preprocessor.Commands;

namespace AtenaStudio.Preprocessor.ViewModel;

/// <summary>
/// Command shelf view model which lets user select surfaces whose normals are changed.
/// </summary>
public class SurfacesNormalChangeCSViewModel : PreDialogViewModel
{
    #region Private members
    /// <summary>
    /// Instance of interactive command this shelf is shown for
    /// </summary>
    private SurfacesNormalChangeCommand _cadCommand;
    /// <summary>
    /// Template view model for geometry select user control
    /// </summary>
    private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;
    #endregion

    public SurfacesNormalChangeCSViewModel()
    {
        _cadCommand = SurfacesNormalChangeCommand.Instance;

        // The template is bound to the same command instance that the buttons commit or exit.
        // Surfaces is the only Visible selector.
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
    /// OK commits with Apply, then closes with Exit, then runs the base handling. Cancel below
    /// exits without applying.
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
    /// With no event subscriptions in this class, disposing the template it created is the only
    /// cleanup before the base Dispose.
    /// </summary>
    protected override void Dispose(bool dispose)
    {
        _geometrySelectTemplateViewModel.Dispose();

        base.Dispose(dispose);
    }
}
