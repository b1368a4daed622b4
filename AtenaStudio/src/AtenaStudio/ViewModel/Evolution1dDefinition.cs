/*
 * Wraps one plane's 1D evolution of forces and moments together with the planes generator whose
 * reference plane it belongs to, as an entry of a parent StructureEvolutions1dDefinition. The
 * title and enabled state are taken from the reference plane and the evolution when the object is
 * built. UpdateEvolution1dText turns the evolution into semicolon-separated spreadsheet text
 * headed by the parent window's title.
 */
using System.IO.Pipes;
using System.Windows.Threading;
using System.Windows.Markup;

using RennoVex;
using AtenaStudio.UserInterface;
using AtenaStudio.ObjectModel;
using System.Windows;
using AvalonDock.Layout;
using System.Windows.Controls;
using AvalonDock;
using System.Runtime;

namespace AtenaStudio.ViewModel
{
    public class Evolution1dDefinition : ViewModelBase
    {
        private Planes1DEvolution evolution1d;
        private PlanesGenerator generator;
        private StructureEvolutions1dDefinition parent;

        public Evolution1dDefinition(Planes1DEvolution evolution1d, PlanesGenerator generator, StructureEvolutions1dDefinition parent)
        {
            this.evolution1d = evolution1d;
            this.generator = generator;
            this.parent = parent;
            this.Title = string.Format("Plane {0}", generator.ReferencePlane.ID);
            // Enabled only when both the plane and the evolution are enabled. This is a snapshot
            // taken here and is not recomputed when either one changes later.
            this.IsEnabled = generator.ReferencePlane.IsEnabled && evolution1d.IsEnabled;
        }
        public Planes1DEvolution Evolution1d { get { return evolution1d; } }
        public PlanesGenerator Generator { get { return generator; } }
        /// <summary>
        /// Filled by UpdateEvolution1dText or by callers. It raises no change notification, so
        /// bindings are not told of updates.
        /// </summary>
        public string Evolution1dOfForcesMomentsText_CSV { get; set; }
        private bool isEnabled = false;
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }
        }
        public string Title { get; private set; }
        public void UpdateEvolution1dText() 
        { 
            Evolution1dOfForcesMomentsText_CSV = CutPlanesEditorViewModel.ConvertEvolution1DToSpreadsheetText(parent.StructureWindow.Title, ";", Evolution1d, Generator.ReferencePlane);
        }
    }
}
