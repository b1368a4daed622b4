/*
 * Wraps an optional AmFunction for display in a list and gives a Name that falls back to a
 * placeholder when no function is set. The creator flag, fixed at construction, chooses which
 * placeholder is shown.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public sealed class AmFunctionILCViewModel: ObservableObject
    {
        #region Constructors

        public AmFunctionILCViewModel(AmFunction function, bool isFunctionCreator)
        {
            _function = function;
            IsFunctionCreator = isFunctionCreator;
        }

        #endregion
        #region Properties

        /// <summary>
        /// The setter also raises Name because Name is computed from the function. Without that, a
        /// binding on Name would keep showing the old text.
        /// </summary>
        public AmFunction Function 
        {
            get { return _function; }
            set
            {
                if (_function != value)
                {
                    _function = value;
                    RaisePropertyChanged(() => Name);
                    RaisePropertyChanged(() => Function);
                }
            }
        }

        public string Name
        {
            get 
            {
                if (_function != null)
                    return _function.Name;

                if (IsFunctionCreator)
                    return "[Create new]";

                else return "[Empty]"; 
            }
        }

        public bool IsFunctionCreator { get; private set; }

        #endregion
        #region Fields

        private AmFunction _function;

        #endregion
    }
}
