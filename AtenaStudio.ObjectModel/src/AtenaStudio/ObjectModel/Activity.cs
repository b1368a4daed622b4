/*
 * Models an activity with a title, a fixed changeable flag and three lists: groups, selections and
 * layers. Each instance takes the next number from a static counter as its ID. Replacing the title
 * or any list reference raises PropertyChanged. The copy constructor builds a new instance and
 * fills it with new lists holding the source's elements.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AtenaStudio.ObjectModel {
    public class Activity : INotifyPropertyChanged {
        private static int instanceCounter;

        private int id;
        private string title;
        private bool canChange;
        private List<ActivityGroup> groups;
        private List<Selection> selections;
        private List<Selection> layers;

        /// <summary>
        /// Plain fields with no change notification; the copy constructor does not copy them, so a
        /// copy starts with empty lists.
        /// </summary>
        public List<int> SelectionLinkIds = new List<int>();
        public List<int> LayerLinkIds = new List<int>();

        public Activity(bool canChange) {
            // Pre-increments the counter shared by all instances, so the first Activity gets ID 1
            // and the second 2. Copies also pass through here and get a new ID.
            this.id = Activity.instanceCounter = Activity.instanceCounter + 1;
            this.canChange = canChange;
            this.groups = new List<ActivityGroup>();
            this.selections = new List<Selection>();
            this.layers = new List<Selection>();
            this.Title = "<Untitled activity>";
        }

        public Activity(Activity activity, bool canChange) : this(canChange) {
            if (activity != null) {
                // ToList makes new lists holding the same element references. Adding to a copy's
                // list leaves the source unchanged, but the elements themselves are shared. A null
                // source keeps the empty lists, and Title keeps its default.
                this.groups = activity.Groups.ToList<ActivityGroup>();
                this.selections = activity.Selections.ToList<Selection>();
                this.layers = activity.Layers.ToList<Selection>();
            }
        }

        public int ID {
            get {
                return this.id;
            }
        }

        /// <summary>
        /// Returns or sets the title string
        /// </summary>
        public string Title {
            get {
                return this.title;
            }
            set {
                if (this.title != value) {
                    this.title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Returns the changeable flag
        /// </summary>
        public bool CanChange {
            get {
                return this.canChange;
            }
        }

        /// <summary>
        /// Returns collection of group pairs
        /// </summary>
        public List<ActivityGroup> Groups {
            get {
                return this.groups;
            }
            set {
                // Compares references only, so adding to the current list in place raises no
                // notification. Assigning a new list with equal contents does raise one.
                if (this.groups != value) {
                    this.groups = value;
                    this.OnPropertyChanged("Groups");
                }
            }
        }

        /// <summary>
        /// Returns collection of selections
        /// </summary>
        public List<Selection> Selections {
            get {
                return this.selections;
            }
            set {
                if (this.selections != value) {
                    this.selections = value;
                    this.OnPropertyChanged("Selections");
                }
            }
        }

        /// <summary>
        /// Returns collection of layer selections
        /// </summary>
        public List<Selection> Layers {
            get {
                return this.layers;
            }
            set {
                if (this.layers != value) {
                    this.layers = value;
                    this.OnPropertyChanged("Layers");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Public, so code that changes a list in place can raise the notification itself. Nothing
        /// is raised while no handler is attached.
        /// </summary>
        public void OnPropertyChanged(string propertyName) {
            if (this.PropertyChanged != null) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
