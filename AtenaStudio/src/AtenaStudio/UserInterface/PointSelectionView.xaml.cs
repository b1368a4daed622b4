/*
 * Panel showing a node's label and its X, Y and Z coordinates, each editable in a NumberUpDownView
 * that a hyperlink opens and that hides again when the edit ends. Clicking a link hides all three
 * editors and shows the chosen one. Return or losing focus keeps the entered value, and Escape
 * restores the value held when the editor opened. A mouse wheel over an editor steps its
 * coordinate by that axis's delta, and the control is its own DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.UserInterface
{
    public partial class PointSelectionView : UserControl
    {
        public static readonly DependencyProperty NodeLabelProperty = DependencyProperty.Register("NodeLabel", typeof(string), typeof(PointSelectionView), new PropertyMetadata("<none>"));
        public string NodeLabel
        {
            get { return (string)GetValue(NodeLabelProperty); }
            set { SetValue(NodeLabelProperty, value); }
        }

        public static readonly DependencyProperty NodeXProperty = DependencyProperty.Register("NodeX", typeof(double), typeof(PointSelectionView), new PropertyMetadata(0.0));
        public double NodeX
        {
            get { return (double)GetValue(NodeXProperty); }
            set { SetValue(NodeXProperty, value); }
        }

        public static readonly DependencyProperty NodeYProperty = DependencyProperty.Register("NodeY", typeof(double), typeof(PointSelectionView), new PropertyMetadata(0.0));
        public double NodeY
        {
            get { return (double)GetValue(NodeYProperty); }
            set { SetValue(NodeYProperty, value); }
        }

        public static readonly DependencyProperty NodeZProperty = DependencyProperty.Register("NodeZ", typeof(double), typeof(PointSelectionView), new PropertyMetadata(0.0));
        public double NodeZ
        {
            get { return (double)GetValue(NodeZProperty); }
            set { SetValue(NodeZProperty, value); }
        }

        public static readonly DependencyProperty NodeZVisibilityProperty = DependencyProperty.Register("NodeZVisibility", typeof(Visibility), typeof(PointSelectionView), new PropertyMetadata(Visibility.Visible));
        public Visibility NodeZVisibility
        {
            get { return (Visibility)GetValue(NodeZVisibilityProperty); }
            set { SetValue(NodeZVisibilityProperty, value); }
        }

        public static readonly DependencyProperty CursorToolTipProperty = DependencyProperty.Register("CursorToolTip", typeof(string), typeof(PointSelectionView), new PropertyMetadata(string.Empty));
        public string CursorToolTip
        {
            get { return (string)GetValue(CursorToolTipProperty); }
            set { SetValue(CursorToolTipProperty, value); }
        }

        public static readonly DependencyProperty ErrorToolTipProperty = DependencyProperty.Register("ErrorToolTip", typeof(string), typeof(PointSelectionView), new PropertyMetadata(string.Empty));
        public string ErrorToolTip
        {
            get { return (string)GetValue(ErrorToolTipProperty); }
            set { SetValue(ErrorToolTipProperty, value); }
        }

        public static readonly DependencyProperty SelectNodeCommandProperty = DependencyProperty.Register("SelectNodeCommand", typeof(ICommand), typeof(PointSelectionView), new FrameworkPropertyMetadata(null));
        public ICommand SelectNodeCommand
        {
            get { return (ICommand)GetValue(SelectNodeCommandProperty); }
            set { SetValue(SelectNodeCommandProperty, value); }
        }

        /// <summary>
        /// Amount added or subtracted per wheel event over the X editor; DeltaY and DeltaZ do the
        /// same for Y and Z, and all three default to 0.1.
        /// </summary>
        public static readonly DependencyProperty DeltaXProperty = DependencyProperty.Register("DeltaX", typeof(double), typeof(PointSelectionView), new PropertyMetadata(0.1));
        public double DeltaX
        {
            get { return (double)GetValue(DeltaXProperty); }
            set { SetValue(DeltaXProperty, value); }
        }

        public static readonly DependencyProperty DeltaYProperty = DependencyProperty.Register("DeltaY", typeof(double), typeof(PointSelectionView), new PropertyMetadata(0.1));
        public double DeltaY
        {
            get { return (double)GetValue(DeltaYProperty); }
            set { SetValue(DeltaYProperty, value); }
        }

        public static readonly DependencyProperty DeltaZProperty = DependencyProperty.Register("DeltaZ", typeof(double), typeof(PointSelectionView), new PropertyMetadata(0.1));
        public double DeltaZ
        {
            get { return (double)GetValue(DeltaZProperty); }
            set { SetValue(DeltaZProperty, value); }
        }

        public PointSelectionView()
        {
            InitializeComponent();
            // The control binds to its own dependency properties, so a parent's DataContext does
            // not reach its XAML.
            this.DataContext = this;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // If the sender matches none of the three links, target stays null, so every editor is
            // hidden and showTextBox does nothing.
            NumberUpDownView target = null;
            NumberUpDownView[] numberUpDowns = new NumberUpDownView[] { textboxPointX, textboxPointY, textboxPointZ };
            if (sender == hyperlinkPointX)
            {
                target = textboxPointX;
            }
            else if (sender == hyperlinkPointY)
            {
                target = textboxPointY;
            }
            else if (sender == hyperlinkPointZ)
            {
                target = textboxPointZ;
            }
            // Hiding every editor before showing the target keeps at most one open, which matters
            // because savedValue holds only a single snapshot.
            foreach (var temp in numberUpDowns)
            {
                hideTextBox(temp);
            }
            showTextBox(target);
        }

        private void showTextBox(NumberUpDownView targetTextbox)
        {
            if (targetTextbox != null)
            {
                // In WPF a hidden element cannot take keyboard focus, so the editor is made
                // visible and laid out before the Focus calls.
                targetTextbox.Visibility = Visibility.Visible;
                targetTextbox.UpdateLayout();
                // Snapshot that Escape restores, taken each time an editor opens.
                savedValue = targetTextbox.Value;
                targetTextbox.Focus();
                // Focusing the inner textBox and selecting all its text lets a typed number
                // replace the old one at once.
                targetTextbox.textBox.Focus();
                targetTextbox.textBox.SelectAll();
            }
        }

        private void hideTextBox(NumberUpDownView targetTextbox)
        {
            if (targetTextbox != null)
            {
                // Hidden rather than Collapsed, so the editor keeps its layout space and the items
                // around it do not shift.
                targetTextbox.Visibility = Visibility.Hidden;
            }
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only NumberUpDownView senders are handled; any key other than Return or Escape
            // passes through and leaves the editor open.
            NumberUpDownView textBox = sender as NumberUpDownView;
            if (textBox == null) { return; }
            switch (e.Key)
            {
                case Key.Return:
                    // Return commits: the current value becomes the new snapshot and the editor
                    // closes.
                    savedValue = textBox.Value;
                    hideTextBox(textBox);
                    return;
                case Key.Escape:
                    // Escape rolls back: with 1.5 saved and 2.0 entered, Value returns to 1.5.
                    textBox.Value = savedValue;
                    hideTextBox(textBox);
                    return;
            }
        }
        /// <summary>
        /// Losing focus commits in the same way as Return, so clicking elsewhere keeps the edit.
        /// </summary>
        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            NumberUpDownView textBox = sender as NumberUpDownView;
            if (textBox != null)
            {
                savedValue = textBox.Value;
                hideTextBox(textBox);
            }
        }

        /// <summary>
        /// A single snapshot shared by all three editors, written when an editor opens, on Return
        /// and on focus loss.
        /// </summary>
        double savedValue;

        /// <summary>
        /// Applies the wheel step to the X editor and copies the result into NodeX; the Y and Z
        /// handlers do the same with their own delta and property.
        /// </summary>
        private void NodeX_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double outputValue;
            if (getNewValueAccordingMouseWheelDirection(sender, e, DeltaX, out outputValue))
            {
                NodeX = outputValue;
            }
        }

        private void NodeY_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double outputValue;
            if (getNewValueAccordingMouseWheelDirection(sender, e, DeltaY, out outputValue))
            {
                NodeY = outputValue;
            }
        }

        private void NodeZ_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            double outputValue;
            if (getNewValueAccordingMouseWheelDirection(sender, e, DeltaZ, out outputValue))
            {
                NodeZ = outputValue;
            }
        }

        /// <summary>
        /// Only the sign of e.Delta counts, so a Delta of 120 and a Delta of 240 both move the
        /// value by one step. With Value 2.0 and delta 0.1, scrolling up gives 2.1, which is
        /// written to the control and returned. The control's Min and Max do not limit the result.
        /// When the wheel delta is zero or the sender is not a NumberUpDownView, the method returns
        /// false with an output of 0, and the caller leaves its node property unchanged.
        /// </summary>
        private bool getNewValueAccordingMouseWheelDirection(object sender, MouseWheelEventArgs e, double delta, out double outputValue)
        {
            outputValue = 0;
            if (e.Delta == 0) { return false; }
            NumberUpDownView numberControl = sender as NumberUpDownView;
            if (numberControl != null)
            {
                double value = numberControl.Value;
                if (e.Delta > 0)
                {
                    outputValue = value + delta;
                }
                else
                {
                    outputValue = value - delta;
                }
                numberControl.Value = outputValue;
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
