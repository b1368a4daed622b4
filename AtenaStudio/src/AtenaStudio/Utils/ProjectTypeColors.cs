using System.Windows.Media;
using AtenaStudio.ObjectModel;

namespace AtenaStudio.Utils
{
    /// <summary>
    /// Tints of the project dialogs, one per project type, so that the type chosen shows in the
    /// dialog's background: the gradient runs from the type's colour at the top to white.
    /// </summary>
    public static class ProjectTypeColors
    {
        public static Color GetDialogTopColorFromProjectType(AtenaModule projectType)
        {
            switch (projectType)
            {
                case AtenaModule.Dynamics:
                    return Color.FromRgb(255, 214, 170);
                case AtenaModule.Transport:
                    return Color.FromRgb(255, 190, 190);
                case AtenaModule.Creep:
                    return Color.FromRgb(200, 235, 190);
                default:
                    return Color.FromRgb(190, 215, 245);
            }
        }

        public static Color GetDialogBottomColorFromProjectType(AtenaModule projectType)
        {
            return Colors.White;
        }
    }
}
