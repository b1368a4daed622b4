/*
 * Holds one StructureWindow together with its report state: an enabled flag that starts false, a
 * top screenshot, and a dictionary of bitmaps keyed by an integer. The title is read live from the
 * window on every access. Unlike ReportDiagramDisplay, changing IsEnabled notifies only this
 * object's own listeners, not a parent view model.
 */
using System.Collections.Generic;
using AtenaStudio.UserInterface;
using AtenaStudio.ObjectModel;
using AvalonDock;
using CALMENO.GeometryLibrary;
using System.Drawing;
using RLO = RennoVex;

namespace AtenaStudio.ViewModel
{
    public class ReportStructureDisplay : ViewModelBase
    {
        private StructureWindow structureWindow;
        private bool isEnabled;

        public ReportStructureDisplay(StructureWindow structureWindow)
        {
            this.structureWindow = structureWindow;
            this.isEnabled = false;
            this.ScreenShots = new Dictionary<int, Bitmap>();
        }

        /// <summary>
        /// Gets whether the structure is enabled (i.e., it shall be rendered
        /// or not).
        /// </summary>
        public bool IsEnabled
        {
            get { return this.isEnabled; }
            set
            {
                if (this.isEnabled != value)
                {
                    this.isEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }

        public Bitmap TopScreenShot
        {
            get;
            set;
        }

        /// <summary>
        /// Has a public setter, so the dictionary can be replaced outright as well as filled.
        /// </summary>
        public Dictionary<int, Bitmap> ScreenShots
        {
            get; set;
        }
 

        public string Title
        {
            get
            {
                return this.StructureWindow.Title;
            }
        }

        public StructureWindow StructureWindow
        {
            get
            {
                return this.structureWindow;
            }
        }

    }
}
