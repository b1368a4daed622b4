/*
 * Holds a group id that is fixed after construction and a changeable flag, set from
 * showOnlyOutline.
 */
namespace AtenaStudio.ObjectModel {
    public class ActivityGroup {
        public ActivityGroup(int id, bool showOnlyOutline) {
            this.Id = id;
            this.ShowOnlyLines = showOnlyOutline;
        }

        public int Id { get; private set; }

        public bool ShowOnlyLines { get; set; }
    }
}
