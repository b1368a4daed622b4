/*
 * A base class that raises INotifyPropertyChanged. By default the calling member's name is used as
 * the property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SystemIdentifier.FE.ControlHelpers
{
    public abstract class PropertyChangeBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The null-conditional operator skips the call when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
