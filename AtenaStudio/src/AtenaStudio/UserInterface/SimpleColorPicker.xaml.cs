/*
 * A color picker whose list holds 5 grays and 75 colors built by HsvToColor. SelectedColor and
 * SelectedBrush keep each other in step through their change callbacks. Setting the color sets a
 * new brush. The brush callback then finds the colors equal and stops, so the pair does not loop.
 * Each real color change raises the bubbling ColorChanged routed event after the brush has been
 * updated.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AtenaStudio.UserInterface
{
	/// <summary>
	/// Interaction logic for SimpleColorPicker.xaml
	/// </summary>
	public partial class SimpleColorPicker : UserControl
	{
		public Color SelectedColor
		{
			get { return (Color)GetValue(SelectedColorProperty); }
			set { SetValue(SelectedColorProperty, value); }
		}

		public static readonly DependencyProperty SelectedColorProperty =
			DependencyProperty.Register("SelectedColor", typeof(Color),
				typeof(SimpleColorPicker),
				new FrameworkPropertyMetadata(OnSelectedColorChanged));
		
		private static void OnSelectedColorChanged(DependencyObject obj,
			DependencyPropertyChangedEventArgs args)
		{
			SimpleColorPicker picker = obj as SimpleColorPicker;
			var newColor = (Color)args.NewValue;
			var oldColor = (Color)args.OldValue;

			if (newColor == oldColor)
				return;

			// A color set from code that is not in the list is appended, so the list can show it.
			// Nothing is added when the list already has that color selected.
			if (picker.Picker.SelectedValue == null || (Color) picker.Picker.SelectedValue != newColor)
			{
				if (!picker.Picker.Items.Contains(newColor))
					picker.Picker.Items.Add(newColor);
			}
			picker.SelectedBrush = new SolidColorBrush(newColor);
			picker.OnColorChanged(oldColor, newColor);
		}

		public Brush SelectedBrush
		{
			get { return (Brush)GetValue(SelectedBrushProperty); }
			set { SetValue(SelectedBrushProperty, value); }
		}

		public static readonly DependencyProperty SelectedBrushProperty =
			DependencyProperty.Register("SelectedBrush", typeof(Brush),
				typeof(SimpleColorPicker),
				new FrameworkPropertyMetadata(OnSelectedBrushChanged));

		private static void OnSelectedBrushChanged(DependencyObject obj,
			DependencyPropertyChangedEventArgs args)
		{
			SimpleColorPicker ThisColorPicker = (SimpleColorPicker)obj;
			// Brushes are expected to be SolidColorBrush; any other brush type fails this cast.
			SolidColorBrush NewBrush = (SolidColorBrush)args.NewValue;

			if (ThisColorPicker.SelectedColor != NewBrush.Color)
				ThisColorPicker.SelectedColor = NewBrush.Color;
		}

		public SimpleColorPicker()
		{
			InitializeComponent();
			InitializeColors();

		}

		public void InitializeColors()
		{
			Picker.Items.Clear();

			AddColor(Colors.White);
			AddColor(Color.FromRgb(192, 192, 192));
			AddColor(Color.FromRgb(128, 128, 128));
			AddColor(Color.FromRgb(64, 64, 64));
			AddColor(Color.FromRgb(0, 0, 0));

			// Add a row of colors for each saturation/value pair
			int NumberOfColumns = 25;
			// Hue runs from 0 to 0.9 in 24 equal steps: column 0 gives 0 and column 24 gives 0.9
			// (324 degrees), so red is not repeated at the end of the row. The three loops give
			// rows of full saturation, half saturation and half value.
			for (int V = 0; V < NumberOfColumns; V++)
			{
				// S = 1.0, V = 1.0
				Color Color1 = HsvToColor(0.9 * V / (NumberOfColumns - 1), 1, 1);
				AddColor(Color1);
			}

			for (int V = 0; V < NumberOfColumns; V++)
			{
				// S = 0.5, V = 1.0
				Color Color2 = HsvToColor(0.9 * V / (NumberOfColumns - 1), 0.5, 1);
				AddColor(Color2);
			}

			for (int V = 0; V < NumberOfColumns; V++)
			{
				// S = 1.0, V = 0.5
				Color Color3 = HsvToColor(0.9 * V / (NumberOfColumns - 1), 1, 0.5);
				AddColor(Color3);
			}
		}

		private void AddColor(Color c)
		{
			Picker.Items.Add(c);
		}

		// Convert an HSV triple to an RGB Color.
		public static Color HsvToColor(double hue, double sat, double val)
		{
			double red;
			double green;
			double blue;
			if (sat == 0)
			{
				// MmakE it gray.
				red = val;
				green = val;
				blue = val;
			}
			else
			{
				// Hue 1.0 is folded to 0 so that the sector index stays within 0 to 5. The index
				// is floor(hue × 6) and f is the fraction within that sector. For example, hue 0.5
				// with full saturation and value gives i = 3, f = 0, aa = 0 and bb = 1, which is
				// RGB (0, 1, 1), cyan.
				if (hue == 1.0) hue = 0;
				hue *= 6.0;
				int i = (int)Math.Floor(hue);
				double f = hue - i;
				double aa = val * (1 - sat);
				double bb = val * (1 - sat * f);
				double cc = val * (1 - sat * (1 - f));
				switch (i)
				{
					case 0:
						red = val;
						green = cc;
						blue = aa;
						break;
					case 1:
						red = bb;
						green = val;
						blue = aa;
						break;
					case 2:
						red = aa;
						green = val;
						blue = cc;
						break;
					case 3:
						red = aa;
						green = bb;
						blue = val;
						break;
					case 4:
						red = cc;
						green = aa;
						blue = val;
						break;
					case 5:
						red = val;
						green = aa;
						blue = bb;
						break;
					// Hues outside 0 to 1 give a sector index outside 0 to 5 and produce black.
					default:
						red = 0;
						green = 0;
						blue = 0;
						break;
				}
			}
			// The byte cast truncates, so a channel of 0.5 becomes 127, not 128.
			return Color.FromRgb(
				(byte)(red * 255),
				(byte)(green * 255),
				(byte)(blue * 255));
		}

		public static readonly RoutedEvent ColorChangedEvent =
		EventManager.RegisterRoutedEvent("ColorChanged",
			 RoutingStrategy.Bubble,
			 typeof(RoutedPropertyChangedEventHandler<Color>),
			 typeof(SimpleColorPicker));

		public event RoutedPropertyChangedEventHandler<Color> ColorChanged
		{
			add { AddHandler(ColorChangedEvent, value); }
			remove { RemoveHandler(ColorChangedEvent, value); }
		}

		protected virtual void OnColorChanged(Color oldValue, Color newValue)
		{
			RoutedPropertyChangedEventArgs<Color> args = new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue);
			args.RoutedEvent = ColorChangedEvent;
			RaiseEvent(args);
		}
	}
}
