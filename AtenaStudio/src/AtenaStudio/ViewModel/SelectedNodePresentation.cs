/*
 * Holds a node identifier fixed at construction alongside a writable selection flag.
 */
namespace AtenaStudio.ViewModel
{
    // Klasa do zaznaczania węzłów
    public class SelectedNodePresentation
    {
        public SelectedNodePresentation(int id)
        {            
            ID = id;
        }
        
        public int ID { get; private set; }
        public bool IsSelected { get; set; }
    }
}
