/*
 * Adds three bindable display properties to the delegate-based command. Each setter stores a new
 * value and announces it through OnPropertyChanged, so bound controls refresh, while CanExecute
 * and Execute stay with the base class.
 */
using System;
using System.ComponentModel;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Relay command that also carries what its toolbar button or menu item shows: a name, a
    /// title (tool tip) and a checked state for toggle buttons.
    /// </summary>
    public class RichCommand : RelayCommand, INotifyPropertyChanged
    {
        private string _name;
        private string _title;
        private bool _isChecked;

        public RichCommand(Action<object> execute)
            : base(execute)
        {
        }

        public RichCommand(Action<object> execute, Predicate<object> canExecute)
            : base(execute, canExecute)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return _name; }
            set
            {
                // Setting equal text again raises nothing; string inequality compares by value, so
                // an equal copy also counts as unchanged.
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                // Writing back the current state, as a two-way binding may, raises no event.
                if (_isChecked != value)
                {
                    _isChecked = value;
                    OnPropertyChanged(nameof(IsChecked));
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
