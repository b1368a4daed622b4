// Stand-in for Xceed.Wpf.Toolkit ColorItem, ColorPicker, ColorMode and ColorSortingMode: a drop-down that lists
// the standard and available colours and takes a typed colour (#RRGGBB or a name) in canvas mode.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

namespace Xceed.Wpf.Toolkit
{
    public class ColorItem
    {
        public ColorItem(Color? color, string name)
        {
            Color = color;
            Name = name;
        }

        public Color? Color { get; set; }

        public string Name { get; set; }
    }

    public enum ColorMode
    {
        ColorPalette,
        ColorCanvas
    }

    public enum ColorSortingMode
    {
        Alphabetical,
        HueSaturationBrightness
    }

    [TemplatePart(Name = "PART_StandardColors", Type = typeof(ListBox))]
    [TemplatePart(Name = "PART_AvailableColors", Type = typeof(ListBox))]
    [TemplatePart(Name = "PART_ColorText", Type = typeof(TextBox))]
    public class ColorPicker : Control
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).OnSelectedColorChanged((Color?)e.OldValue, (Color?)e.NewValue)));
        public static readonly DependencyProperty SelectedColorTextProperty = DependencyProperty.Register("SelectedColorText", typeof(string), typeof(ColorPicker), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(ColorPicker),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).OnIsOpenChanged((bool)e.NewValue)));
        public static readonly DependencyProperty ColorModeProperty = DependencyProperty.Register("ColorMode", typeof(ColorMode), typeof(ColorPicker), new PropertyMetadata(ColorMode.ColorPalette));
        public static readonly DependencyProperty StandardColorsProperty = DependencyProperty.Register("StandardColors", typeof(ObservableCollection<ColorItem>), typeof(ColorPicker),
            new PropertyMetadata(null));
        public static readonly DependencyProperty AvailableColorsProperty = DependencyProperty.Register("AvailableColors", typeof(ObservableCollection<ColorItem>), typeof(ColorPicker),
            new PropertyMetadata(null));
        /// <summary>
        /// ShowRecentColors is only stored: no list of recently picked colours is kept, unlike
        /// Xceed.
        /// </summary>
        public static readonly DependencyProperty ShowRecentColorsProperty = DependencyProperty.Register("ShowRecentColors", typeof(bool), typeof(ColorPicker), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowStandardColorsProperty = DependencyProperty.Register("ShowStandardColors", typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));
        public static readonly DependencyProperty ShowAvailableColorsProperty = DependencyProperty.Register("ShowAvailableColors", typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));
        public static readonly DependencyProperty DisplayColorAndNameProperty = DependencyProperty.Register("DisplayColorAndName", typeof(bool), typeof(ColorPicker), new PropertyMetadata(false));
        public static readonly DependencyProperty UsingAlphaChannelProperty = DependencyProperty.Register("UsingAlphaChannel", typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));
        /// <summary>
        /// AvailableColorsSortingMode is stored but never applied, so AvailableColors keep the
        /// order they were added in, whereas Xceed sorts them by this mode.
        /// </summary>
        public static readonly DependencyProperty AvailableColorsSortingModeProperty = DependencyProperty.Register("AvailableColorsSortingMode", typeof(ColorSortingMode), typeof(ColorPicker), new PropertyMetadata(ColorSortingMode.Alphabetical));
        public static readonly DependencyProperty AdvancedTabHeaderProperty = DependencyProperty.Register("AdvancedTabHeader", typeof(string), typeof(ColorPicker), new PropertyMetadata("Advanced"));
        public static readonly DependencyProperty StandardTabHeaderProperty = DependencyProperty.Register("StandardTabHeader", typeof(string), typeof(ColorPicker), new PropertyMetadata("Standard"));
        public static readonly DependencyProperty AvailableColorsHeaderProperty = DependencyProperty.Register("AvailableColorsHeader", typeof(string), typeof(ColorPicker), new PropertyMetadata("Available Colors"));
        public static readonly DependencyProperty StandardColorsHeaderProperty = DependencyProperty.Register("StandardColorsHeader", typeof(string), typeof(ColorPicker), new PropertyMetadata("Standard Colors"));
        public static readonly DependencyProperty ShowDropDownButtonProperty = DependencyProperty.Register("ShowDropDownButton", typeof(bool), typeof(ColorPicker), new PropertyMetadata(true));

        public static readonly RoutedEvent SelectedColorChangedEvent = EventManager.RegisterRoutedEvent("SelectedColorChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<Color?>), typeof(ColorPicker));
        public static readonly RoutedEvent OpenedEvent = EventManager.RegisterRoutedEvent("Opened", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorPicker));
        public static readonly RoutedEvent ClosedEvent = EventManager.RegisterRoutedEvent("Closed", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(ColorPicker));

        private ListBox standardList;
        private ListBox availableList;
        private TextBox colorText;

        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }

        public ColorPicker()
        {
            // StandardColors gets every named colour of the WPF Colors class and AvailableColors
            // starts empty, whereas Xceed puts a short fixed palette in StandardColors and the
            // named colours in AvailableColors.
            StandardColors = new ObservableCollection<ColorItem>(typeof(Colors).GetProperties()
                .Select(p => new ColorItem((Color)p.GetValue(null), p.Name)));
            AvailableColors = new ObservableCollection<ColorItem>();
        }

        public Color? SelectedColor { get => (Color?)GetValue(SelectedColorProperty); set => SetValue(SelectedColorProperty, value); }
        public string SelectedColorText { get => (string)GetValue(SelectedColorTextProperty); protected set => SetValue(SelectedColorTextProperty, value); }
        public bool IsOpen { get => (bool)GetValue(IsOpenProperty); set => SetValue(IsOpenProperty, value); }
        public ColorMode ColorMode { get => (ColorMode)GetValue(ColorModeProperty); set => SetValue(ColorModeProperty, value); }
        public ObservableCollection<ColorItem> StandardColors { get => (ObservableCollection<ColorItem>)GetValue(StandardColorsProperty); set => SetValue(StandardColorsProperty, value); }
        public ObservableCollection<ColorItem> AvailableColors { get => (ObservableCollection<ColorItem>)GetValue(AvailableColorsProperty); set => SetValue(AvailableColorsProperty, value); }
        public bool ShowRecentColors { get => (bool)GetValue(ShowRecentColorsProperty); set => SetValue(ShowRecentColorsProperty, value); }
        public bool ShowStandardColors { get => (bool)GetValue(ShowStandardColorsProperty); set => SetValue(ShowStandardColorsProperty, value); }
        public bool ShowAvailableColors { get => (bool)GetValue(ShowAvailableColorsProperty); set => SetValue(ShowAvailableColorsProperty, value); }
        public bool DisplayColorAndName { get => (bool)GetValue(DisplayColorAndNameProperty); set => SetValue(DisplayColorAndNameProperty, value); }
        public bool UsingAlphaChannel { get => (bool)GetValue(UsingAlphaChannelProperty); set => SetValue(UsingAlphaChannelProperty, value); }
        public ColorSortingMode AvailableColorsSortingMode { get => (ColorSortingMode)GetValue(AvailableColorsSortingModeProperty); set => SetValue(AvailableColorsSortingModeProperty, value); }
        public string AdvancedTabHeader { get => (string)GetValue(AdvancedTabHeaderProperty); set => SetValue(AdvancedTabHeaderProperty, value); }
        public string StandardTabHeader { get => (string)GetValue(StandardTabHeaderProperty); set => SetValue(StandardTabHeaderProperty, value); }
        public string AvailableColorsHeader { get => (string)GetValue(AvailableColorsHeaderProperty); set => SetValue(AvailableColorsHeaderProperty, value); }
        public string StandardColorsHeader { get => (string)GetValue(StandardColorsHeaderProperty); set => SetValue(StandardColorsHeaderProperty, value); }
        public bool ShowDropDownButton { get => (bool)GetValue(ShowDropDownButtonProperty); set => SetValue(ShowDropDownButtonProperty, value); }

        public event RoutedPropertyChangedEventHandler<Color?> SelectedColorChanged
        {
            add => AddHandler(SelectedColorChangedEvent, value);
            remove => RemoveHandler(SelectedColorChangedEvent, value);
        }

        public event RoutedEventHandler Opened
        {
            add => AddHandler(OpenedEvent, value);
            remove => RemoveHandler(OpenedEvent, value);
        }

        public event RoutedEventHandler Closed
        {
            add => AddHandler(ClosedEvent, value);
            remove => RemoveHandler(ClosedEvent, value);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (standardList != null) standardList.SelectionChanged -= List_SelectionChanged;
            if (availableList != null) availableList.SelectionChanged -= List_SelectionChanged;
            if (colorText != null) colorText.KeyDown -= ColorText_KeyDown;
            standardList = GetTemplateChild("PART_StandardColors") as ListBox;
            availableList = GetTemplateChild("PART_AvailableColors") as ListBox;
            colorText = GetTemplateChild("PART_ColorText") as TextBox;
            if (standardList != null) standardList.SelectionChanged += List_SelectionChanged;
            if (availableList != null) availableList.SelectionChanged += List_SelectionChanged;
            if (colorText != null) colorText.KeyDown += ColorText_KeyDown;
        }

        private void List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if ((sender as ListBox)?.SelectedItem is ColorItem item && item.Color.HasValue)
            {
                SelectedColor = item.Color;
                ((ListBox)sender).SelectedItem = null;
                IsOpen = false;
            }
        }

        /// <summary>Canvas mode: a typed colour is taken on Enter.</summary>
        private void ColorText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            try
            {
                // Parsing the text box with ColorConverter stands in for Xceed's colour canvas and
                // its sliders; text the converter rejects with a FormatException leaves
                // SelectedColor unchanged and the drop-down open.
                var color = (Color)ColorConverter.ConvertFromString(colorText.Text);
                if (!UsingAlphaChannel) color.A = 255;
                SelectedColor = color;
                IsOpen = false;
            }
            catch (FormatException)
            {
            }
        }

        protected virtual void OnSelectedColorChanged(Color? oldValue, Color? newValue)
        {
            SelectedColorText = GetColorText(newValue);
            RaiseEvent(new RoutedPropertyChangedEventArgs<Color?>(oldValue, newValue, SelectedColorChangedEvent));
        }

        private string GetColorText(Color? color)
        {
            if (!color.HasValue) return string.Empty;
            var known = (StandardColors ?? Enumerable.Empty<ColorItem>()).Concat(AvailableColors ?? Enumerable.Empty<ColorItem>())
                .FirstOrDefault(c => c.Color == color);
            return known?.Name ?? color.Value.ToString();
        }

        private void OnIsOpenChanged(bool isOpen)
        {
            RaiseEvent(new RoutedEventArgs(isOpen ? OpenedEvent : ClosedEvent, this));
        }
    }
}
