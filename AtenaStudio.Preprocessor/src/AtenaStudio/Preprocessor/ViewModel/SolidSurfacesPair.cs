/*
 * Holds one row that pairs a solid with a front surface and a top surface, shown as id text. Solid
 * is set only by the constructor. The two text setters parse an id, look the surface up in
 * DataCenter's surfaces and refuse a surface already flagged for the other role on a beam. On a
 * parse error, an unknown id or a refused surface, a message is shown and the stored surface is
 * left unchanged.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.GeometricModel;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class SolidSurfacesPair : ObservableObject
    {
        public SolidSurfacesPair(GmSolid solid, GmSurface frontSurface, GmSurface topSurface)
        {
            Solid = solid;
            FrontSurface = frontSurface;
            TopSurface = topSurface;
        }

        public GmSolid Solid { get; private set; }
        public string SolidText
        {
            // Gives an empty string rather than an id when no solid is set.
            get { return (Solid == null) ? string.Empty : Solid.Id.ToString(); }
        }

        public GmSurface FrontSurface { get; private set; }
        public GmSurface TopSurface { get; private set; }

        public string FrontSurfaceText
        {
            get { return (FrontSurface == null) ? string.Empty : FrontSurface.Id.ToString(); }
            set
            {
                int itemId;
                // Parse failure is reported through the given display flags, and the setter
                // returns without changing FrontSurface.
                if (!value.TryParse(out itemId, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                    return;

                GmSurface foundObject;
                if (!FindHelper.TryFindEntity(itemId, DataCenter.Instance.GmSurfaces, out foundObject, errorDisplay: (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                    return;

                // Reads the flag on the found surface, not this pair's TopSurface, so a surface
                // marked as any beam's top surface is refused.
                if (foundObject.IsSelectedBeamTopSurface)
                {
                    MessageBoxStd.Error("Cannot select surface because it is already top surface of beam");
                    return;
                }

                FrontSurface = foundObject;

                // Only the text property is raised, and the FrontSurface property itself is not.
                RaisePropertyChanged(() => FrontSurfaceText);
            }
        }

        public string TopSurfaceText
        {
            get { return (TopSurface == null) ? string.Empty : TopSurface.Id.ToString(); }
            set
            {
                int itemId;
                if (!value.TryParse(out itemId, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                    return;

                GmSurface foundObject;
                if (!FindHelper.TryFindEntity(itemId, DataCenter.Instance.GmSurfaces, out foundObject, errorDisplay: (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                    return;

                // Mirrors the front-surface check: a surface flagged as a beam's front surface
                // cannot become the top surface.
                if (foundObject.IsSelectedBeamFrontSurface)
                {
                    MessageBoxStd.Error("Cannot select surface because it is already front surface of beam");
                    return;
                }

                TopSurface = foundObject;

                RaisePropertyChanged(() => TopSurfaceText);
            }
        }
    }
}
