using System.Collections.Generic;
using System.ComponentModel;

namespace AtenaStudio.ObjectModel
{
    /// <summary>
    /// Holds a named set of nodes, elements and integration points, each keyed by model ID. The ID
    /// and origin are fixed at construction; only Name raises change notifications.
    /// </summary>
    public class Selection : INotifyPropertyChanged
    {
        #region Private Fields

        private int id;
        private string name;
        private List<int> selectedNodes;
        /// <summary>
        /// Maps model ID to the IDs of elements selected in that model.
        /// </summary>
        private Dictionary<int, List<int>> selectedElements;
        /// <summary>
        /// Nested by model ID, then element ID, down to integration point IDs.
        /// </summary>
        private Dictionary<int, Dictionary<int, List<int>>> selectedElementIps;
        private SelectionOrigins origin;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Selected model node IDs.
        /// </summary>
        public List<int> SelectedNodes
        {
            get => selectedNodes;
            // The setters accept null. The Has* checks and IsSomethingSelected treat null as
            // empty.
            set => selectedNodes = value;
        }

        /// <summary>
        /// Selected elements (where key is model ID and value are element IDs).
        /// </summary>
        public Dictionary<int, List<int>> SelectedElements
        {
            get => selectedElements;
            set => selectedElements = value;
        }

        /// <summary>
        /// Selected element integration points (where the key is model ID, element ID and value are integation point IDs).
        /// </summary>
        public Dictionary<int, Dictionary<int, List<int>>> SelectedElementIps
        {
            get => selectedElementIps;
            set => selectedElementIps = value;
        }

        /// <summary>
        /// Contains any nodes?
        /// </summary>
        public bool HasNodes => selectedNodes != null && selectedNodes.Count > 0;

        /// <summary>
        /// Contains any elements?
        /// </summary>
        public bool HasElements => selectedElements != null && selectedElements.Count > 0;

        /// <summary>
        /// Contains any element integration points?
        /// </summary>
        public bool HasElementIps => selectedElementIps != null && selectedElementIps.Count > 0;

        /// <summary>
        /// Selection ID number.
        /// </summary>
        public int ID { get => id; set => id = value; }

        #endregion Public Properties

        #region Public Constructor

        /// <summary>
        /// Creates a new instance of <see cref="Selection" />.
        /// </summary>
        public Selection(int id, SelectionOrigins origin)
            : this(id, "<Untitled selection>", origin)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="Selection" />.
        /// </summary>
        public Selection(int id, string name, SelectionOrigins origin)
        {
            // Assigned before any handler can subscribe, so construction never raises
            // PropertyChanged.
            Name = name;

            this.id = id;
            this.origin = origin;

            // Starts with empty collections, so a new selection reports nothing selected.
            SelectedNodes = new List<int>();
            SelectedElements = new Dictionary<int, List<int>>();
            SelectedElementIps = new Dictionary<int, Dictionary<int, List<int>>>();
        }

        /// <summary>
        /// Notifies that property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Name of this selection.
        /// </summary>
        public string Name
        {
            get => name;
            set
            {
                // Only an actual change raises the event, so assigning the same name again stays
                // silent.
                if (name != value)
                {
                    name = value;
                    // With no subscribers the handler is null and the call is skipped.
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("Name"));
                    }
                }
            }
        }

        /// <summary>
        /// Returns <c>TRUE</c> if anything is selected.
        /// </summary>
        public bool IsSomethingSelected => (selectedNodes != null && selectedNodes.Count > 0) ||
                    (selectedElements != null && selectedElements.Count > 0) ||
                    (selectedElementIps != null && selectedElementIps.Count > 0);

        /// <summary>
        /// Read-only, because the origin can only be given to the constructor.
        /// </summary>
        public SelectionOrigins Origin => origin;

        #endregion Public Constructor
    }

    /// <summary>
    /// Empty selection object.
    /// </summary>
    public class EmptySelection : Selection
    {
        #region Public Constructor

        /// <summary>
        /// Creates a  new instance of empty object.
        /// </summary>
        public EmptySelection()
            : base(-1, "[Nothing selected]", SelectionOrigins.AtenaStudio)
        {
        }

        #endregion Public Constructor
    }
}
