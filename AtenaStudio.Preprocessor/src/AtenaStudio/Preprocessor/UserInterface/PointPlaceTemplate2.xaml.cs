/*
 * Lays out the coordinate inputs for one point: X, Y and Z parametric inputs, a point id, a
 * select-point toggle, and reset and lock-all buttons. Each axis is driven by a
 * ParametricInputViewModel supplied through a dependency property. The Z input is collapsed when
 * the open project is 2D or axisymmetric. The control remembers which coordinate text box last
 * received focus and offers focus helpers that a hosting settings panel uses to step through the
 * visible coordinate boxes in order. Dispose detaches the focus handlers that the constructor
 * attached.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for PointPlaceTemplate2.xaml
    /// </summary>
    public partial class PointPlaceTemplate2 : UserControl, IDisposable
    {
        #region Constructor

        public PointPlaceTemplate2()
        {
            InitializeComponent();

            // Wires the reset and lock-all buttons to the private handlers below. With no project
            // open, the Z input keeps the visibility declared in XAML.
            resetCommand.Command = new RelayCommand(resetExecute);
            lockAllCommand.Command = new RelayCommand(lockAllExecute);

            // If a project is opened
            if (PreProject.Instance != null)
            {
                // Set visibility of third parametric input (corresponding to position axis Z)
                if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
                {
                    parametricInputZName.Visibility = Visibility.Collapsed;
                }
            }
            // These subscriptions feed ActiveElement and are removed in Dispose.
            parametricInputXName.textBoxName.GotFocus += TextBoxName_GotFocus;
            parametricInputYName.textBoxName.GotFocus += TextBoxName_GotFocus;
            parametricInputZName.textBoxName.GotFocus += TextBoxName_GotFocus;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Collapsed only when both the select-point part and the reset/lock buttons are hidden;
        /// every other combination gives Visible. The value is computed on each read from the two
        /// dependency properties below.
        /// </summary>
        public Visibility SelectPointAndButtonsVisibility
        {
            get
            {
                if (SelectPointVisibility != Visibility.Visible && ResetLockButtonsVisibility != Visibility.Visible)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        public static readonly DependencyProperty SelectPointVisibilityProperty = DependencyProperty.Register(
            "SelectPointVisibility", typeof(Visibility), typeof(PointPlaceTemplate2),
            new FrameworkPropertyMetadata(Visibility.Visible));
        public Visibility SelectPointVisibility
        {
            get { return (Visibility)GetValue(SelectPointVisibilityProperty); }
            set { SetValue(SelectPointVisibilityProperty, value); }
        }
        public static readonly DependencyProperty ResetLockButtonsVisibilityProperty = DependencyProperty.Register(
            "ResetLockButtonsVisibility", typeof(Visibility), typeof(PointPlaceTemplate2),
            new FrameworkPropertyMetadata(Visibility.Visible));
        public Visibility ResetLockButtonsVisibility
        {
            get { return (Visibility)GetValue(ResetLockButtonsVisibilityProperty); }
            set { SetValue(ResetLockButtonsVisibilityProperty, value); }
        }
        public static readonly DependencyProperty SelectPointCommandProperty = DependencyProperty.Register(
            "SelectPointCommand", typeof(RichCommand), typeof(PointPlaceTemplate2),
            new FrameworkPropertyMetadata(null));
        public RichCommand SelectPointCommand
        {
            get { return GetValue(SelectPointCommandProperty) as RichCommand; }
            set { SetValue(SelectPointCommandProperty, value); }
        }
        // PointId
        public static readonly DependencyProperty PointIdProperty =
            DependencyProperty.Register("PointId",
                typeof(string), typeof(PointPlaceTemplate2),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        /// <summary>
        /// Binds two-way by default, so setting it to null on reset flows back to the bound source.
        /// </summary>
        public string PointId
        {
            get { return (string)GetValue(PointIdProperty); }
            set { SetValue(PointIdProperty, value); }
        }

        /// <summary>
        /// The three axis view models default to null; lockAllExecute and resetExecute dereference
        /// them, so they must be set before those buttons are used.
        /// </summary>
        public static readonly DependencyProperty PointXViewModelProperty =
        DependencyProperty.Register("PointXViewModel",
            typeof(ParametricInputViewModel), typeof(PointPlaceTemplate2),
            new PropertyMetadata(null));
        public ParametricInputViewModel PointXViewModel
        {
            get { return (ParametricInputViewModel)GetValue(PointXViewModelProperty); }
            set { SetValue(PointXViewModelProperty, value); }
        }
        // PointYViewModel
        public static readonly DependencyProperty PointYViewModelProperty =
            DependencyProperty.Register("PointYViewModel",
                typeof(ParametricInputViewModel), typeof(PointPlaceTemplate2),
                new PropertyMetadata(null));
        public ParametricInputViewModel PointYViewModel
        {
            get { return (ParametricInputViewModel)GetValue(PointYViewModelProperty); }
            set { SetValue(PointYViewModelProperty, value); }
        }
        // PointZViewModel
        public static readonly DependencyProperty PointZViewModelProperty =
            DependencyProperty.Register("PointZViewModel",
                typeof(ParametricInputViewModel), typeof(PointPlaceTemplate2),
                new PropertyMetadata(null));
        public ParametricInputViewModel PointZViewModel
        {
            get { return (ParametricInputViewModel)GetValue(PointZViewModelProperty); }
            set { SetValue(PointZViewModelProperty, value); }
        }

        /// <summary>
        /// The last coordinate text box to receive focus. TextBoxName_GotFocus sets it and nothing
        /// clears it, so it keeps pointing at that box after focus moves elsewhere.
        /// </summary>
        public UIElement ActiveElement { get; private set; }
        /// <summary>
        /// Also true when the point id box is focused, even though that box is not part of
        /// FocusableElements.
        /// </summary>
        public bool IsFocusedAnyElement
        {
            get
            {
                return FocusedElement != null || pointIdName.IsFocused;
            }
        }
        /// <summary>
        /// The first coordinate box that has logical or keyboard focus, or null if none does.
        /// </summary>
        public UIElement FocusedElement
        {
            get
            {
                return FocusableElements.FirstOrDefault(f => (f.IsFocused || f.IsKeyboardFocused));
            }
        }
        /// <summary>
        /// Built anew on every read: X and Y, plus Z only while its input is visible. The list
        /// therefore has two items when Z is collapsed and three when it is visible.
        /// </summary>
        public List<UIElement> FocusableElements
        {
            get
            {
                var focusableElements = new List<UIElement>()
                {
                    this.parametricInputXName.textBoxName,
                    this.parametricInputYName.textBoxName,
                };
                if (parametricInputZName.Visibility == Visibility.Visible)
                {
                    focusableElements.Add(this.parametricInputZName.textBoxName);
                }
                return focusableElements;
            }
        }
        #endregion

        #region Method

        private void TextBoxName_GotFocus(object sender, RoutedEventArgs e)
        {
            ActiveElement = sender as TextBox;
        }
        /// <summary>
        /// Toggles the axes as a group: if every relevant axis is already locked, all are unlocked;
        /// otherwise all are locked. Z takes part only in Atena3D space. For example, X locked and
        /// Y unlocked gives lockAxes true, so both end up locked. X and Y both locked in 2D gives
        /// false, which unlocks both.
        /// </summary>
        private void lockAllExecute(object param)
        {
            bool lockAxes = (PointXViewModel.IsLocked && PointYViewModel.IsLocked && (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D || PointZViewModel.IsLocked)) == false;
            PointXViewModel.IsLocked = lockAxes;
            PointYViewModel.IsLocked = lockAxes;

            if (ProjectSettings.Instance.SpaceType == SpaceType.Atena3D)
            {
                PointZViewModel.IsLocked = lockAxes;
            }
        }
        /// <summary>
        /// Returns the control to its initial state. An active point selection is switched off
        /// first, by unchecking the toggle and running its command. Then the id is cleared, and all
        /// three axes, Z included whatever the space type, are locked and set to 0 with no
        /// expression.
        /// </summary>
        private void resetExecute(object param)
        {
            if (selectPointCommand.IsChecked.GetValueOrDefault())
            {
                selectPointCommand.IsChecked = false;
                selectPointCommand.Command.Execute(null);
            }
            PointId = null;
            PointXViewModel.IsLocked = true;
            PointYViewModel.IsLocked = true;
            PointZViewModel.IsLocked = true;
            PointXViewModel.SetValueAndExpression(0, null);
            PointYViewModel.SetValueAndExpression(0, null);
            PointZViewModel.SetValueAndExpression(0, null);

            // Viewports are redrawn and ValueOrExpression change notifications are raised only
            // after all values are set, so the bound text boxes show the reset values.
            PreWindowManager.Instance.RedrawAllViewports(false, true);
            PointXViewModel.RaisePropertyChanged(() => PointXViewModel.ValueOrExpression);
            PointYViewModel.RaisePropertyChanged(() => PointYViewModel.ValueOrExpression);
            PointZViewModel.RaisePropertyChanged(() => PointZViewModel.ValueOrExpression);
        }
        /// <summary>
        /// Returns the focused coordinate text box, or null when none of them has focus; the point
        /// id box does not count.
        /// </summary>
        public TextBox GetFocusedParametricTextBox()
        {
            var focusedElement = FocusedElement;
            if (focusedElement != null)
            {
                if (focusedElement == this.parametricInputXName.textBoxName
                || focusedElement == this.parametricInputYName.textBoxName
                || focusedElement == this.parametricInputZName.textBoxName)
                {

                    return focusedElement as TextBox;
                }
            }
            return null;
        }
        /// <summary>
        /// Focuses the box that last had focus, or X if none has. Nothing happens when that box's
        /// view model is locked or missing. Text selection is queued with BeginInvoke so it runs
        /// after the focus change is processed.
        /// </summary>
        public void FocusActiveOfFirstElement()
        {
            var element = ActiveElement ?? FocusableElements.First();
            if (element is TextBox)
            {
                ParametricInputViewModel viewModel = ((element as TextBox).DataContext as ParametricInputViewModel);
                if (viewModel != null && viewModel.IsLocked == false)
                {
                    element.Focus();
                    Dispatcher.BeginInvoke(new Action(() => { (element as TextBox).SelectAll(); }));
                }
            }
        }
        /// <summary>
        /// Works like FocusActiveOfFirstElement but always starts from X and ignores ActiveElement;
        /// a locked X leaves focus unchanged.
        /// </summary>
        public void FocusFirstElement()
        {
            var element = FocusableElements.First();
            if (element is TextBox)
            {
                var textBox = element as TextBox;
                ParametricInputViewModel viewModel = ((element as TextBox).DataContext as ParametricInputViewModel);
                if (viewModel != null && viewModel.IsLocked == false)
                {
                    element.Focus();
                    Dispatcher.BeginInvoke(new Action(() => { textBox.SelectAll(); }));
                }
            }
        }
        /// <summary>
        /// Focuses Z when it is visible, otherwise Y; no lock check is made here.
        /// </summary>
        public void FocusLastElement()
        {
            FocusableElements.Last().Focus();

        }
        /// <summary>
        /// Moves focus one box forward and returns true. It returns false, so the caller can move
        /// focus outside this control, when the point id box has focus or the last box already has
        /// it. With no box focused, the index starts at -1, so X gets focus. In 3D, Y focused
        /// (index 1) moves to Z, and Z focused (index 2, equal to count - 1) returns false.
        /// </summary>
        public bool FocusNextElement()
        {
            if (pointIdName.IsFocused)
            {
                return false;
            }
            var currentFocucusedElement = FocusedElement;
            var focusableElements = FocusableElements;
            int indexOfFocus = -1;
            if (currentFocucusedElement != null)
            {
                indexOfFocus = focusableElements.IndexOf(currentFocucusedElement);
            }
            if (indexOfFocus == focusableElements.Count() - 1)
            {
                return false;
            }
            indexOfFocus++;
            focusableElements[indexOfFocus].Focus();
            return true;
        }
        /// <summary>
        /// Returns false when focus is on the first box. If no coordinate box is focused, the index
        /// starts past the end and the box before it is the last one.
        /// </summary>
        public bool FocusPrevElement()
        {
            // As in FocusNextElement, moving on from the point id box is left to the caller.
            if (pointIdName.IsFocused)
            {
                return false;
            }
            var currentFocucusedElement = FocusedElement;
            var focusableElements = FocusableElements;
            int indexOfFocus = focusableElements.Count();
            if (currentFocucusedElement != null)
            {
                indexOfFocus = focusableElements.IndexOf(currentFocucusedElement);
            }
            if (indexOfFocus == 0)
            {
                return false;
            }
            indexOfFocus--;
            focusableElements[indexOfFocus].Focus();
            return true;
        }
        /// <summary>
        /// Detaches the GotFocus handlers added in the constructor.
        /// </summary>
        public void Dispose()
        {
            parametricInputXName.textBoxName.GotFocus -= TextBoxName_GotFocus;
            parametricInputYName.textBoxName.GotFocus -= TextBoxName_GotFocus;
            parametricInputZName.textBoxName.GotFocus -= TextBoxName_GotFocus;
        }
        #endregion
    }
}
