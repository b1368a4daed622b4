/*
 * Holds a named element's visibility and enabled state as an observable object, built from
 * explicit values, copied from another instance or parsed from text through ParserHelper. The
 * property setters notify only on real changes via SetProperty, while SetVisibility writes both
 * fields straight from the parser and then notifies for both.
 */
using System.Windows;
using System.Windows.Controls;

using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Base
{
    public sealed class RichVisibility : ObservableObject
    {
        public RichVisibility(string elementName,  MessageDisplayType errorDisplay)
        {
            _elementName = elementName;
            // The element name itself is the parsed text, and the parser writes into the backing
            // fields through out parameters, so no notification is raised during construction.
            ParserHelper.TryParseVisibility(elementName, out _visibility, out _isEnabled, errorDisplay);
        }
        public RichVisibility(string elementName, Visibility visibility, bool isEnabled)
        {
            _elementName = elementName;
            _visibility = visibility;
            _isEnabled = isEnabled;
        }
        /// <summary>
        /// Copies all three values, so later changes to either instance leave the other untouched.
        /// </summary>
        public RichVisibility(RichVisibility visibility)
        {
            _elementName = visibility.ElementName;
            _visibility = visibility.Visibility;
            _isEnabled = visibility.IsEnabled;
        }

        // Fields...
        private string _elementName;
        private Visibility _visibility;
        private bool _isEnabled;

        #region Properties
        public string ElementName
        {
            get { return _elementName; }
        }
        public Visibility Visibility
        {
            get { return _visibility; }
            set { SetProperty(ref _visibility, value); }
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }
        #endregion
       
        public void SetVisibility(string keyText, MessageDisplayType errorDisplay = MessageDisplayType.MLCenter)
        {
            // Because the fields are written through out parameters, SetProperty's equality check
            // is bypassed, so both notifications below fire even when nothing changed.
            ParserHelper.TryParseVisibility(keyText, out _visibility, out _isEnabled, errorDisplay);
            RaisePropertyChanged("Visibility", true);
            RaisePropertyChanged("IsEnabled", true);
        }
    }
}
