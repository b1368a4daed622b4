// Stand-in for Xceed.Wpf.Toolkit RangeSlider: two thumbs (lower and higher value) over one range, with the brushes the code styles.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    public class RangeSlider : Control
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(RangeSlider), new PropertyMetadata(0d));
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(RangeSlider), new PropertyMetadata(100d));
        /// <summary>
        /// Coercion keeps LowerValue at or below HigherValue, but neither value is clamped to
        /// Minimum or Maximum, unlike Xceed. The other value is not coerced again, so with the
        /// defaults, setting LowerValue to 150 before HigherValue to 200 leaves LowerValue at 100.
        /// Nothing here reads Step.
        /// </summary>
        public static readonly DependencyProperty LowerValueProperty = DependencyProperty.Register("LowerValue", typeof(double), typeof(RangeSlider),
            new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, (d, v) => Math.Min((double)v, ((RangeSlider)d).HigherValue)));
        public static readonly DependencyProperty HigherValueProperty = DependencyProperty.Register("HigherValue", typeof(double), typeof(RangeSlider),
            new FrameworkPropertyMetadata(100d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged, (d, v) => Math.Max((double)v, ((RangeSlider)d).LowerValue)));
        public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(double), typeof(RangeSlider), new PropertyMetadata(1d));
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(RangeSlider), new PropertyMetadata(Orientation.Horizontal));
        public static readonly DependencyProperty LowerRangeBackgroundProperty = DependencyProperty.Register("LowerRangeBackground", typeof(Brush), typeof(RangeSlider), new PropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty RangeBackgroundProperty = DependencyProperty.Register("RangeBackground", typeof(Brush), typeof(RangeSlider), new PropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty HigherRangeBackgroundProperty = DependencyProperty.Register("HigherRangeBackground", typeof(Brush), typeof(RangeSlider), new PropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty LowerThumbBackgroundProperty = DependencyProperty.Register("LowerThumbBackground", typeof(Brush), typeof(RangeSlider));
        public static readonly DependencyProperty HigherThumbBackgroundProperty = DependencyProperty.Register("HigherThumbBackground", typeof(Brush), typeof(RangeSlider));
        public static readonly RoutedEvent LowerValueChangedEvent = EventManager.RegisterRoutedEvent("LowerValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RangeSlider));
        public static readonly RoutedEvent HigherValueChangedEvent = EventManager.RegisterRoutedEvent("HigherValueChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(RangeSlider));

        static RangeSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RangeSlider), new FrameworkPropertyMetadata(typeof(RangeSlider)));
        }

        public double Minimum { get => (double)GetValue(MinimumProperty); set => SetValue(MinimumProperty, value); }
        public double Maximum { get => (double)GetValue(MaximumProperty); set => SetValue(MaximumProperty, value); }
        public double LowerValue { get => (double)GetValue(LowerValueProperty); set => SetValue(LowerValueProperty, value); }
        public double HigherValue { get => (double)GetValue(HigherValueProperty); set => SetValue(HigherValueProperty, value); }
        public double Step { get => (double)GetValue(StepProperty); set => SetValue(StepProperty, value); }
        public Orientation Orientation { get => (Orientation)GetValue(OrientationProperty); set => SetValue(OrientationProperty, value); }
        public Brush LowerRangeBackground { get => (Brush)GetValue(LowerRangeBackgroundProperty); set => SetValue(LowerRangeBackgroundProperty, value); }
        public Brush RangeBackground { get => (Brush)GetValue(RangeBackgroundProperty); set => SetValue(RangeBackgroundProperty, value); }
        public Brush HigherRangeBackground { get => (Brush)GetValue(HigherRangeBackgroundProperty); set => SetValue(HigherRangeBackgroundProperty, value); }
        public Brush LowerThumbBackground { get => (Brush)GetValue(LowerThumbBackgroundProperty); set => SetValue(LowerThumbBackgroundProperty, value); }
        public Brush HigherThumbBackground { get => (Brush)GetValue(HigherThumbBackgroundProperty); set => SetValue(HigherThumbBackgroundProperty, value); }

        public event RoutedEventHandler LowerValueChanged { add => AddHandler(LowerValueChangedEvent, value); remove => RemoveHandler(LowerValueChangedEvent, value); }
        public event RoutedEventHandler HigherValueChanged { add => AddHandler(HigherValueChangedEvent, value); remove => RemoveHandler(HigherValueChangedEvent, value); }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var slider = (RangeSlider)d;
            slider.RaiseEvent(new RoutedEventArgs(e.Property == LowerValueProperty ? LowerValueChangedEvent : HigherValueChangedEvent, slider));
        }
    }
}
