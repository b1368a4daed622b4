/*
 * Holds the state that the docking layout binds for each panel: title, layout id, visibility,
 * selection, activity and the tab-icon flag. Every setter raises a change notification only when
 * the value actually changes. Closing is delegated to PreWindowManager, which owns the panel's
 * removal.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.UserInterface;
using System.Windows.Media;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// Base of the view models shown as docked panels and documents (PreWindowManager.Anchorables).
    /// ContentId names the panel in the saved dock layout: the AnchorableWindows name, to which
    /// viewports add "_id".
    /// </summary>
    public abstract class AnchorableViewModel : ObservableObject
    {
        /// <summary>
        /// Protected so derived view models can change the title or id directly; such writes raise
        /// no change notification.
        /// </summary>
        protected string title;
        protected string contentId;
        /// <summary>
        /// New panels start visible.
        /// </summary>
        private bool isVisible = true;
        private bool isSelected;
        private bool isActive;
        private bool hasActiveIcon;

        /// <summary>
        /// The layout id starts as the window type's name. A derived class that needs a unique id,
        /// such as a viewport, replaces it through ContentId.
        /// </summary>
        protected AnchorableViewModel(string title, AnchorableWindows type)
        {
            this.title = title;
            Type = type;
            contentId = type.ToString();
            CloseCommand = new RelayCommand(closeExecute);
        }

        public AnchorableWindows Type { get; }

        public string Title
        {
            get { return title; }
            set
            {
                if (title != value)
                {
                    title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public string ContentId
        {
            get { return contentId; }
            set
            {
                if (contentId != value)
                {
                    contentId = value;
                    RaisePropertyChanged(() => ContentId);
                }
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                if (isVisible != value)
                {
                    isVisible = value;
                    RaisePropertyChanged(() => IsVisible);
                }
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        /// <summary>
        /// Virtual so derived panels can react to becoming active or inactive; an override should
        /// keep the change-only notification.
        /// </summary>
        public virtual bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    RaisePropertyChanged(() => IsActive);
                }
            }
        }

        public virtual bool HasActiveIcon
        {
            get { return hasActiveIcon; }
            set
            {
                if (hasActiveIcon != value)
                {
                    hasActiveIcon = value;
                    RaisePropertyChanged(() => HasActiveIcon);
                }
            }
        }

        /// <summary>
        /// Icon shown on the panel's tab; none by default.
        /// </summary>
        public virtual ImageSource IconSource => null;

        /// <summary>
        /// Closes the panel: the view model is disposed and removed from the anchorables.
        /// </summary>
        public RelayCommand CloseCommand { get; }

        private void closeExecute(object parameter)
        {
            // The command parameter is ignored; the manager is handed this view model itself.
            PreWindowManager.Instance.CloseAnchorableWindow(this);
        }
    }
}
