/*
 * Two plain selection holders: one identified by group and ID, the other by group, element and id.
 * Identity values are set only through the constructors, while IsSelected stays publicly writable
 * for toggling.
 */
namespace AtenaStudio.ViewModel
{
    public class SelectedElementPresentation
    {
        /// <summary>
        /// Leaves Group and ID at 0.
        /// </summary>
        public SelectedElementPresentation()
        {

        }

        public SelectedElementPresentation(int group, int id)
        {
            Group = group;
            ID = id;
        }
        public int Group { get; private set; }
        public int ID { get; private set; }
        public bool IsSelected { get; set; }
    }


    public class SelectedElementIpPresentation
    {
        /// <summary>
        /// Leaves Group, Element and Id at 0.
        /// </summary>
        public SelectedElementIpPresentation()
        {

        }

        public SelectedElementIpPresentation(int group, int element, int id)
        {
            Group = group;
            Element = element;
            Id = id;
        }
        public int Group { get; private set; }
        public int Element { get; private set; }
        public int Id { get; private set; }
        public bool IsSelected { get; set; }
    }
}
