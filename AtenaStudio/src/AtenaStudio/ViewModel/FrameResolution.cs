/*
 * Holds a titled width and height pair; the title is fixed while width and height can be changed,
 * the title-only constructor starts both at 0, and the copy constructor copies all three values.
 */
namespace AtenaStudio.ViewModel
{
    public class FrameResolution
    {
        string title;
        int width;
        int height;
        
        public FrameResolution(string title, int width, int height) : this(title)
        {
            this.width = width;
            this.height = height;
        }

        public FrameResolution(string title)
        {
            this.title = title;
            this.width = 0;
            this.height = 0;
        }

        public FrameResolution(FrameResolution resolution)
        {
            this.title = resolution.Title;
            this.width = resolution.Width;
            this.height = resolution.Height;
        }

        public string Title { get { return title; } }

        public int Width { get { return width; } set { width = value; } }

        public int Height { get { return height; } set { height = value; } }

    }
}
