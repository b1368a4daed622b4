/*
 * Pairs a solid with one of its surfaces and exposes both ids as text for binding; only the
 * surface can be changed. Setting SurfaceText parses the id, finds the surface in the shared data
 * store, requires it on the solid's outer boundary and accepted by the top-surface predicate, then
 * selects it, redraws every viewport and notifies listeners.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using System.Linq.Expressions;

namespace AtenaStudio.Preprocessor.ViewModel;

public class SolidSurfacePair : ObservableObject
{
    public SolidSurfacePair(GmSolid solid, GmSurface surface)
    {
        Solid = solid;
        Surface = surface;
    }

    public GmSolid Solid { get; private set; }

    /// <summary>
    /// Yields empty text when no solid is set.
    /// </summary>
    public string SolidText => Solid?.Id.ToString() ?? string.Empty;

    public GmSurface Surface { get; private set; }

    public string SurfaceText
    {
        get => Surface?.Id.ToString() ?? string.Empty;
        set
        {
            // Any failed check returns early, leaving Surface unchanged and raising no
            // notification.
            if (!ParserHelper.TryParse<int>(value, out int id, MessageDisplayType.Box, true)) return;
            if (!FindHelper.TryFindEntity<GmSurface>(id, DataCenter.Instance.GmSurfaces, out GmSurface newSurface,
                    MessageDisplayType.Box, false)) return;
            if (!Solid.OuterBoundary.Faces.Contains(newSurface))
            {
                MessageBoxStd.Error($"Solid doesn't contain surface id: {newSurface.Id}");
                return;
            }

            if (!GmObjectConstants.Surface_Shell3dTopSurfacePredicate(newSurface)) return;

            Surface = newSurface;
            Surface.Select();
            PreWindowManager.Instance.RedrawAllViewports(false, true);

            RaisePropertyChanged(() => SurfaceText);
        }
    }
}
