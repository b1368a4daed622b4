/*
 * Wraps a post-processing scene as a named view in a bindable view model, with a flag for default
 * views, the groups chosen for it and activity counts captured at import. Views are made empty,
 * read from an XML view element, or copied from another view, either sharing or duplicating its
 * scene; XML reading and writing go straight to the scene.
 */
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.UserInterface;
using RennoVex;
using AtenaStudio.ObjectModel;
using AtenaStudio.ViewModel;
using System.Linq;

namespace AtenaStudio.Graphics
{
    public class SceneView : ViewModelBase
    {
        private PostProcessScene scene;
        private SceneViewGroups checkedGroups;
        private bool isDefault;
        private string title;
        private int defaultActivities;
        private int previousTotalActivities;
        private bool canImportActivities;

        public SceneView(string title, bool isDefault)  
        {
            Title = title;
            this.isDefault = isDefault;
            this.scene = null;
            this.checkedGroups = SceneViewGroups.All;
            this.defaultActivities = 0;
            this.previousTotalActivities = 0;
            this.canImportActivities = true;
        }

        /// <summary>
        /// The scene always gets a fresh PostProcess, even when element is null; it is filled from
        /// XML only when groups includes ALL_OLD. CheckedGroups, title and default flag are not set
        /// here, so they keep their defaults unless the scene's deserialization sets them through
        /// this view.
        /// </summary>
        public SceneView(XElement element, SceneViewGroups groups, int defaultActivities, int previousTotalActivities)
        {            
            this.defaultActivities = defaultActivities;
            this.previousTotalActivities = previousTotalActivities;
            this.canImportActivities = groups.HasFlag(SceneViewGroups.Activities);
            this.scene = new PostProcessScene(null, false)
            {
                PostProcessObject = PostProcess.CreateNew(false)
            };

            if (element == null)
                return;

            if (groups.HasFlag(SceneViewGroups.ALL_OLD))            
                scene.DeserializeFrom(element, this);            
        }

        /// <summary>
        /// Without deepCopy both views share one scene object, so edits through either show in
        /// both; with it, the scene is copied with all groups.
        /// </summary>
        public SceneView(SceneView view, bool deepCopy)
        {
            Title = view.Title;
            this.checkedGroups = view.CheckedGroups;
            this.isDefault = view.IsDefault;
            this.defaultActivities = view.DefaultActivities;
            this.previousTotalActivities = view.PreviousTotalActivities;
            this.canImportActivities = view.CanImportActivities;
            
            if (deepCopy)
                this.scene = new PostProcessScene(view.Scene, SceneViewGroups.All);
            else
                this.scene = view.Scene;
        }

        /// <summary>
        /// Needs Scene to be set; a view from the title constructor has none until one is assigned.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            scene.Serialize(writer, this, Title);            
        }

        public void DeserializeFrom(XElement viewElement)
        {
            scene.DeserializeFrom(viewElement, this);
        }
        
        /// <summary>
        /// Only Title raises PropertyChanged, and only when it changes; the other setters notify
        /// nothing.
        /// </summary>
        public string Title { get { return title; } set { if (title != value) { title = value; OnPropertyChanged(nameof(Title)); } } }
        public PostProcessScene Scene { get { return scene; } set { scene = value; } }
        public SceneViewGroups CheckedGroups { get { return checkedGroups; } set { checkedGroups = value; } }
        public bool IsDefault { get { return isDefault; } set { isDefault = value; } }
        public int DefaultActivities { get { return defaultActivities; } }
        public int PreviousTotalActivities { get { return previousTotalActivities; } }
        public bool CanImportActivities { get { return canImportActivities; } }
    }
}
