using System.ComponentModel;

namespace RennoVex
{
    /// <summary>A result data type as listed for choice; tells when it is selected.</summary>
    public class DataTypeView : INotifyPropertyChanged
    {
        private bool isSelected;

        public DataTypeView(string name)
        {
            Name = name;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; private set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // The event is raised only on a real change, so setting the same value again
                // notifies no one.
                if (isSelected != value)
                {
                    isSelected = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected)));
                }
            }
        }
    }
}
