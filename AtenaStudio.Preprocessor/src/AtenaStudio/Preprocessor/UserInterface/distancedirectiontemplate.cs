/*
 * A WPF user control for entering a distance and an X/Y/Z direction, each through a
 * ParametricInputViewModel supplied by dependency properties. The constructor hides the Z input
 * when the current project is 2D or axisymmetric. It also records the last focused text box in
 * ActiveElement and wires six axis buttons to set a unit direction. The axis buttons, reset and
 * lock-all all write into the three direction view models, so those must be assigned before the
 * buttons are used. The Focus* methods let a host step focus through the text boxes in
 * FocusableElements order and report when it runs off either end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.UserInterface;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.UserInterface {
	/// <summary>
	/// DistanceDirectionTemplate.xaml の相互作用ロジック
	/// </summary>
	public partial class DistanceDirectionTemplate : UserControl, IDisposable {

		#region DependencyProperty

		public static readonly DependencyProperty DistanceVisibilityProperty =
		DependencyProperty.Register(
			nameof(DistanceVisibility),
			typeof(Visibility),
			typeof(DistanceDirectionTemplate),
			new FrameworkPropertyMetadata(Visibility.Visible));

		public static readonly DependencyProperty DirectionVisibilityProperty =
		DependencyProperty.Register(
			nameof(DirectionVisibility),
			typeof(Visibility),
			typeof(DistanceDirectionTemplate),
			new FrameworkPropertyMetadata(Visibility.Visible));


		/// <summary>
		/// The four view-model properties default to null. setValue, resetExecute and
		/// lockAllExecute read the three direction ones directly, so those have to be set before
		/// any of those commands run.
		/// </summary>
		public static readonly DependencyProperty DistanceViewModelProperty =
		DependencyProperty.Register("DistanceViewModel", typeof(ParametricInputViewModel), typeof(DistanceDirectionTemplate), new PropertyMetadata(null));

		public static readonly DependencyProperty DirectionXViewModelProperty =
		DependencyProperty.Register("DirectionXViewModel", typeof(ParametricInputViewModel), typeof(DistanceDirectionTemplate), new PropertyMetadata(null));

		public static readonly DependencyProperty DirectionYViewModelProperty =
		DependencyProperty.Register("DirectionYViewModel", typeof(ParametricInputViewModel), typeof(DistanceDirectionTemplate), new PropertyMetadata(null));

		public static readonly DependencyProperty DirectionZViewModelProperty =
		DependencyProperty.Register("DirectionZViewModel", typeof(ParametricInputViewModel), typeof(DistanceDirectionTemplate), new PropertyMetadata(null));


		#endregion

		#region properties

		public Visibility DistanceVisibility
		{
			get { return (Visibility)GetValue(DistanceVisibilityProperty); }
			set { SetValue(DistanceVisibilityProperty, value); }
		}

		public Visibility DirectionVisibility
		{
			get { return (Visibility)GetValue(DirectionVisibilityProperty); }
			set { SetValue(DirectionVisibilityProperty, value); }
		}

		public ParametricInputViewModel DistanceViewModel
		{
			get { return (ParametricInputViewModel)GetValue(DistanceViewModelProperty); }
			set { SetValue(DistanceViewModelProperty, value); }
		}

		public ParametricInputViewModel DirectionXViewModel
		{
			get { return (ParametricInputViewModel)GetValue(DirectionXViewModelProperty); }
			set { SetValue(DirectionXViewModelProperty, value); }
		}

		public ParametricInputViewModel DirectionYViewModel
		{
			get { return (ParametricInputViewModel)GetValue(DirectionYViewModelProperty); }
			set { SetValue(DirectionYViewModelProperty, value); }
		}

		public ParametricInputViewModel DirectionZViewModel
		{
			get { return (ParametricInputViewModel)GetValue(DirectionZViewModelProperty); }
			set { SetValue(DirectionZViewModelProperty, value); }
		}

		/// <summary>
		/// The last text box that received focus, set by TextBoxName_GotFocus. It keeps its value
		/// after focus leaves, which is what lets FocusActiveOfFirstElement return to it.
		/// </summary>
		public UIElement ActiveElement { get; private set; }

		public bool IsFocusedAnyElement
		{
			get
			{
				return this.FocusedElement != null;
			}
		}

		public UIElement FocusedElement
		{
			get
			{
				// A box counts as focused if it has either logical or keyboard focus; the result
				// is null when none of the listed boxes does.
				return this.FocusableElements.FirstOrDefault(f => f.IsFocused || f.IsKeyboardFocused);
			}
		}

		/// <summary>
		/// Built fresh on each read, in the fixed order distance, X, Y, then Z. Z is added only
		/// while its input is visible, so in 2D or axisymmetric projects the list has three entries
		/// and the focus methods never reach Z.
		/// </summary>
		public List<UIElement> FocusableElements
		{
			get
			{
				List<UIElement> list = new List<UIElement>();
				list.Add(parametricInputDistanceName.textBoxName);
				list.Add(parametricInputXName.textBoxName);
				list.Add(parametricInputYName.textBoxName);

				if (parametricInputZName.Visibility == Visibility.Visible)
				{
					list.Add(parametricInputZName.textBoxName);
				}
				return list;
			}
		}

		#endregion

		public DistanceDirectionTemplate()
		{
			InitializeComponent();
			resetCommand.Command = new RelayCommand(resetExecute);
			lockAllCommand.Command = new RelayCommand(lockAllExecute);
			// Skipped when there is no current project, which leaves the Z input visible.
			if (PreProject.Instance != null)
            {
				if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
                {
                    this.parametricInputZName.Visibility = Visibility.Collapsed;
				}
			}

			// All four boxes get the handler, including a hidden Z box; Dispose removes the same
			// four.
			this.parametricInputDistanceName.textBoxName.GotFocus += TextBoxName_GotFocus;
			this.parametricInputXName.textBoxName.GotFocus += TextBoxName_GotFocus;
			this.parametricInputYName.textBoxName.GotFocus += TextBoxName_GotFocus;
			this.parametricInputZName.textBoxName.GotFocus += TextBoxName_GotFocus;

			// コマンドの設定
			this.xPlusCommand.Click += (s, e) => setValue(1.0, 0.0, 0.0);
			this.xMinusCommand.Click += (s, e) => setValue(-1.0, 0.0, 0.0);
			this.yPlusCommand.Click += (s, e) => setValue(0.0, 1.0, 0.0);
			this.yMinusCommand.Click += (s, e) => setValue(0.0, -1.0, 0.0);
			this.zPlusCommand.Click += (s, e) => setValue(0.0, 0.0, 1.0);
			this.zMinusCommand.Click += (s, e) => setValue(0.0, 0.0, -1.0);
		}
		/// <summary>
		/// Sets the direction to the given components; for example, the X-minus button gives (-1,
		/// 0, 0). Passing null clears each expression. All three components are left locked
		/// afterwards, including Z in 2D projects.
		/// </summary>
		private void setValue(double x, double y, double z)
		{
			// 値変更を反映させないように、全てロックさせる
			this.DirectionXViewModel.IsLocked = true;
			this.DirectionYViewModel.IsLocked = true;
			this.DirectionZViewModel.IsLocked = true;

			// 値を設定
			this.DirectionXViewModel.SetValueAndExpression(x, null);
			this.DirectionYViewModel.SetValueAndExpression(y, null);
			this.DirectionZViewModel.SetValueAndExpression(z, null);

			// 再描画
			PreWindowManager.Instance.RedrawAllViewports();

			// 値を更新
			this.DirectionXViewModel.RaisePropertyChanged(() => this.DirectionXViewModel.ValueOrExpression);
			this.DirectionYViewModel.RaisePropertyChanged(() => this.DirectionYViewModel.ValueOrExpression);
			this.DirectionZViewModel.RaisePropertyChanged(() => this.DirectionZViewModel.ValueOrExpression);
		}

		private void TextBoxName_GotFocus(object sender, RoutedEventArgs e)
		{
			// The as-cast yields null for a sender that is not a TextBox, which would clear
			// ActiveElement; every subscribed sender is a text box.
			this.ActiveElement = sender as TextBox;
		}

		/// <summary>
		/// Toggles locking: if every relevant direction component is already locked, all are
		/// unlocked; otherwise all are locked. Z counts only when the project settings say 3D.
		/// Example: in 3D with X locked and Y unlocked, isLockAll is true and X, Y and Z are
		/// locked; pressing again with all three locked gives false and unlocks them.
		/// </summary>
		private void lockAllExecute(object param)
        {
			bool isLockAll = !(this.DirectionXViewModel.IsLocked && this.DirectionYViewModel.IsLocked
                                && (ProjectSettings.Instance.SpaceType != SpaceType.Atena3D || this.DirectionZViewModel.IsLocked));
			this.DirectionXViewModel.IsLocked = isLockAll;
			this.DirectionYViewModel.IsLocked = isLockAll;
			if (ProjectSettings.Instance.SpaceType == SpaceType.Atena3D)
            {
				this.DirectionZViewModel.IsLocked = isLockAll;
            }
		}

		/// <summary>
		/// Same sequence as setValue, but with (0, 0, 0): the direction becomes a zero vector and
		/// stays locked.
		/// </summary>
		private void resetExecute(object param)
		{
			// 値変更を反映させないように、全てロックさせる
			this.DirectionXViewModel.IsLocked = true;
			this.DirectionYViewModel.IsLocked = true;
			this.DirectionZViewModel.IsLocked = true;

			// 値を設定
			this.DirectionXViewModel.SetValueAndExpression(0.0, null);
			this.DirectionYViewModel.SetValueAndExpression(0.0, null);
			this.DirectionZViewModel.SetValueAndExpression(0.0, null);

			// 再描画
			PreWindowManager.Instance.RedrawAllViewports();

			// 値を更新
			this.DirectionXViewModel.RaisePropertyChanged(() => this.DirectionXViewModel.ValueOrExpression);
			this.DirectionYViewModel.RaisePropertyChanged(() => this.DirectionYViewModel.ValueOrExpression);
			this.DirectionZViewModel.RaisePropertyChanged(() => this.DirectionZViewModel.ValueOrExpression);
		}

		/// <summary>
		/// Returns the focused box only when it is one of the four parametric text boxes, and null
		/// otherwise. A hidden Z box is never returned, because FocusedElement searches
		/// FocusableElements.
		/// </summary>
		public TextBox GetFocusedParametricTextBox()
		{
			var focusedElement = this.FocusedElement;

			if (focusedElement != null)
			{
				if (focusedElement == this.parametricInputDistanceName.textBoxName
					|| focusedElement == this.parametricInputXName.textBoxName
					|| focusedElement == this.parametricInputYName.textBoxName
					|| focusedElement == this.parametricInputZName.textBoxName)
				{
					return focusedElement as TextBox;
				}
			}
			return null;
		}

		/// <summary>
		/// Focuses ActiveElement, or the distance box when nothing has been focused yet. It does so
		/// only if the box's DataContext is a ParametricInputViewModel that is not locked;
		/// otherwise it does nothing.
		/// </summary>
		public void FocusActiveOfFirstElement()
		{
			UIElement element = this.ActiveElement ?? this.FocusableElements.First();
			if (element is TextBox)
			{
				var viewModel = (element as TextBox).DataContext as ParametricInputViewModel;
				if (viewModel != null && !viewModel.IsLocked)
				{
					element.Focus();
					// SelectAll is queued on the dispatcher instead of being called now, so it
					// runs after the current Focus call has returned.
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						(element as TextBox).SelectAll();
					}));
				}
			}
		}

		/// <summary>
		/// Same as FocusActiveOfFirstElement, but it always starts from the distance box and
		/// ignores ActiveElement.
		/// </summary>
		public void FocusFirstElement()
		{
			UIElement element = this.FocusableElements.First();
			if (element is TextBox)
			{
				var textBox = element as TextBox;
				var viewModel = (element as TextBox).DataContext as ParametricInputViewModel;
				if (viewModel != null && !viewModel.IsLocked)
				{
					element.Focus();
					this.Dispatcher.BeginInvoke(new Action(() =>
					{
						textBox.SelectAll();
					}));
				}
			}
		}

		/// <summary>
		/// Focuses Z when it is visible and Y otherwise, without the lock check the other two focus
		/// methods make.
		/// </summary>
		public void FocusLastElement()
		{
			UIElement element = this.FocusableElements.Last();
            element.Focus();
        }

		/// <summary>
		/// Returns false when focus is already on the last box. With nothing focused, index stays
		/// -1 and becomes 0, so focus goes to the distance box. Example: with Y focused in a
		/// three-entry list, index 2 equals Count - 1 and the method returns false.
		/// </summary>
		public bool FocusNextElement()
		{
			UIElement element = this.FocusedElement;
			List<UIElement> elements = this.FocusableElements;
			int index = -1;
			if (element != null)
            {
                index = elements.IndexOf(element);
            }

			if (index == elements.Count() - 1)
            {
				return false;
            }
			index++;
			elements[index].Focus();
			return true;
		}

        /// <summary>
        /// Returns false both when the first box is focused and when none is, since index stays -1
        /// in the latter case; otherwise it moves focus back one entry.
        /// </summary>
        public bool FocusPrevElement()
        {
            UIElement element = this.FocusedElement;
            List<UIElement> elements = this.FocusableElements;
            int index = -1;
            if (element != null)
            {
                index = elements.IndexOf(element);
            }

            if (index <= 0)
            {
                return false;
            }
            index--;
            elements[index].Focus();
            return true;
        }

        /// <summary>
        /// Detaches only the GotFocus handlers attached in the constructor; the axis button and
        /// command wiring stays in place.
        /// </summary>
        public void Dispose()
		{
			this.parametricInputDistanceName.textBoxName.GotFocus -= TextBoxName_GotFocus;
			this.parametricInputXName.textBoxName.GotFocus -= TextBoxName_GotFocus;
			this.parametricInputYName.textBoxName.GotFocus -= TextBoxName_GotFocus;
			this.parametricInputZName.textBoxName.GotFocus -= TextBoxName_GotFocus;
		}
	}
}
