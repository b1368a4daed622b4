/*
 * Collects the 1D evolution definitions of one structure window's cut planes for display, each
 * wrapped in an Evolution1dDefinition that refers back to this object. The title is copied once
 * from the window at construction, so later title changes are not reflected, and the entry starts
 * enabled.
 */
using System.Collections.ObjectModel;
using AtenaStudio.UserInterface;
using AtenaStudio.ObjectModel;
using RennoVex;
using AvalonDock;

namespace AtenaStudio.ViewModel
{
    public class StructureEvolutions1dDefinition : ViewModelBase
    {
        private StructureWindow window;
        private bool isEnabled;

        public StructureEvolutions1dDefinition(StructureWindow window)
        {
            this.window = window;
            // Set through the setter; the field starts false, so this raises a change notification
            // before any listener can be attached.
            this.IsEnabled = true;
            this.Title = window.Title;
            this.AvailableEvolution1dDefinitions = new ObservableCollection<Evolution1dDefinition>();
            var definitions = window.Scene.PostProcessObject.GetCutPlanes1DEvolutions();
            // Each key and value pair becomes one item, added in the order the returned collection
            // enumerates. The item receives the value, then the key, then this object as its
            // owner.
            foreach (var item in definitions)
            {
                this.AvailableEvolution1dDefinitions.Add(new Evolution1dDefinition(item.Value, item.Key, this));
            }
        }

        public StructureWindow StructureWindow
        {
            get { return this.window; }
        }

        public ObservableCollection<Evolution1dDefinition> AvailableEvolution1dDefinitions
        {
            get;
            private set;
        }

        public string Title
        {
            get;
            private set;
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
    }
}
