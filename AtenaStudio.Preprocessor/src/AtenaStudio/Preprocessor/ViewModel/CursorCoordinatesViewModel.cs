/*
 * Supplies the cursor position for display. Each axis reads the point under the cursor from
 * ActiveState, in world coordinates or in the working plane depending on IsWorldCoordinates. Its
 * text form applies the project's ViewCoordinatesFormat with the invariant culture. The values are
 * read live and raise no notification of their own, so UpdateCoordinates must be called when the
 * cursor moves for bound text to refresh. The Z field is hidden for 2D projects and re-evaluated
 * when the shared space type changes.
 */
using System;
using System.Globalization;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class CursorCoordinatesViewModel : Base.ObservableObject
    {
        bool isWorldCoordinates;

        public CursorCoordinatesViewModel()
        {
            isWorldCoordinates = true; // default value           

            Settings.SharedSettingsObject.SpaceTypeChanged += new EventHandler(SpaceTypeChanged_Execute);
        }

        private string getStringFormatExpression()
        {
            // Wraps the project's format string in a composite format item; for example, a setting
            // of F3 gives {0:F3}, which renders 1.5 as 1.500.
            return "{0:" + Settings.ProjectSettings.Instance.ViewCoordinatesFormat + "}";
        }

        public double XCoord
        {
            get
            {
                if (IsWorldCoordinates)
                {
                    return Settings.ActiveState.PointUnderCursor.X;
                }
                else
                {
                    return Settings.ActiveState.PointUnderCursorInWorkingPlane.X;
                }
            }
        }

        public string XCoordText
        {
            get
            {
                // The invariant culture keeps a dot as the decimal separator, whatever the user's
                // regional settings.
                return String.Format(CultureInfo.InvariantCulture, getStringFormatExpression(), XCoord);
            }
        }

        public double YCoord
        {
            get
            {
                if (IsWorldCoordinates)
                {
                    return Settings.ActiveState.PointUnderCursor.Y;
                }
                else
                {
                    return Settings.ActiveState.PointUnderCursorInWorkingPlane.Y;
                }
            }
        }

        public string YCoordText
        {
            get
            {
                return String.Format(CultureInfo.InvariantCulture, getStringFormatExpression(), YCoord);
            }
        }

        public double ZCoord
        {
            get
            {
                if (IsWorldCoordinates)
                {
                    return Settings.ActiveState.PointUnderCursor.Z;
                }
                else
                {
                    return Settings.ActiveState.PointUnderCursorInWorkingPlane.Z;
                }
            }
        }

        public string ZCoordText
        {
            get
            {
                return String.Format(CultureInfo.InvariantCulture, getStringFormatExpression(), ZCoord);
            }
        }


        public Visibility ZCoordVisibility
        {
            get
            {
                // Only the Atena2D space type hides Z; every other space type shows it.
                if (Settings.PreProject.Instance.SpaceType == Settings.SpaceType.Atena2D)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public bool IsWorldCoordinates
        {
            get => isWorldCoordinates;
            set
            {
                if (isWorldCoordinates != value)
                {
                    // Switching the coordinate system changes all three values, so every text
                    // property is announced again.
                    isWorldCoordinates = value;
                    RaisePropertyChanged(nameof(IsWorldCoordinates));
                    RaisePropertyChanged(nameof(XCoordText));
                    RaisePropertyChanged(nameof(YCoordText));
                    RaisePropertyChanged(nameof(ZCoordText));
                }
            }
        }

        private void SpaceTypeChanged_Execute(object sender, EventArgs e)
        {
            // Only the Z visibility depends on the space type, so it is the only property
            // refreshed here.
            RaisePropertyChanged(() => ZCoordVisibility);
        }

        public void UpdateCoordinates()
        {
            RaisePropertyChanged(nameof(XCoordText));
            RaisePropertyChanged(nameof(YCoordText));
            RaisePropertyChanged(nameof(ZCoordText));
        }

        protected override void Dispose(bool disposing)
        {
            // A new delegate for the same instance method compares equal to the one added in the
            // constructor, so this removes that subscription.
            Settings.SharedSettingsObject.SpaceTypeChanged -= new EventHandler(SpaceTypeChanged_Execute);
            base.Dispose(disposing);
        }
    }
}
