/*
 * Extends the toolkit range slider so the tint can switch between the selected span and the two
 * spans outside it. When the control loads, it builds a Style in code with three triggers keyed on
 * IsEnabled and IsInversed, and at most one of them applies at a time. When enabled and not
 * inversed, the middle range and both thumbs are tinted green. When enabled and inversed, the
 * lower and higher ranges are tinted instead. When disabled, all three range backgrounds are
 * cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.UserInterface
{
  public class RangeSliderWithInverse : RangeSlider
  {
    /// <summary>
    /// Defaults to false, so a slider that never sets it tints the selected middle range rather
    /// than the outer ranges.
    /// </summary>
    public static readonly DependencyProperty IsInversedProperty = DependencyProperty.Register("IsInversed", typeof(bool), typeof(RangeSliderWithInverse), new PropertyMetadata(false));
    public static readonly DependencyProperty IsHighlightedRangeProperty = DependencyProperty.Register("IsHighlightedRange", typeof(bool), typeof(RangeSliderWithInverse), new PropertyMetadata(false));
    /// <summary>
    /// Alpha 0x3C is 60 of 255, so range tints are about 24% opaque and the track shows through;
    /// the thumb colour is fully opaque.
    /// </summary>
    private readonly Color rangeHighlightColor = Color.FromArgb(0x3C, 0, 200, 0);
    private readonly Color thumbHighlightColor = Color.FromArgb(0xFF, 125, 200, 125);

    public RangeSliderWithInverse() : base()
    {
      // The style is built on Loaded, not in the constructor; Loaded can fire again when the
      // control re-enters the visual tree, and each time a fresh style replaces the previous one.
      Loaded += RangeSliderWithInverse_Loaded;
    }

    private void RangeSliderWithInverse_Loaded(object sender, RoutedEventArgs e)
    {
      // RelativeSource Self inside a style trigger resolves to the styled slider itself, so both
      // bindings read this control's own properties.
      var _IsEnabled = new Binding("IsEnabled") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged, RelativeSource = new RelativeSource(RelativeSourceMode.Self) };
      var _isInverse = new Binding("IsInversed") { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };

      var invertedSoButNotEnabled = new MultiDataTrigger();
      var isEnabledActive = new Condition(_IsEnabled, true);
      var isInversedActive = new Condition(_isInverse, true);
      var invertedSoButNotHighlightedRange_lowerRangeBrush = new Setter(LowerRangeBackgroundProperty, new SolidColorBrush(rangeHighlightColor));
      var invertedSoButNotHighlightedRange_higherRangeBrush = new Setter(HigherRangeBackgroundProperty, new SolidColorBrush(rangeHighlightColor));
      var invertedSoButNotHighlightedRange_rangeBrush = new Setter(RangeBackgroundProperty, new SolidColorBrush(Colors.Transparent));
      invertedSoButNotEnabled.Conditions.Add(isEnabledActive); invertedSoButNotEnabled.Conditions.Add(isInversedActive);
      invertedSoButNotEnabled.Setters.Add(invertedSoButNotHighlightedRange_lowerRangeBrush);
      invertedSoButNotEnabled.Setters.Add(invertedSoButNotHighlightedRange_higherRangeBrush);
      invertedSoButNotEnabled.Setters.Add(invertedSoButNotHighlightedRange_rangeBrush);

      var invertedhightlightButNotEnabled = new MultiDataTrigger();
      var isInversedNotActive = new Condition(_isInverse, false);
      var invertedHighlightedEnabled_lowerRangeBrush = new Setter(LowerRangeBackgroundProperty, new SolidColorBrush(Colors.Transparent));
      var invertedHighlightedEnabled_higherRangeBrush = new Setter(HigherRangeBackgroundProperty, new SolidColorBrush(Colors.Transparent));
      var invertedHighlightedEnabled_rangeBrush = new Setter(RangeBackgroundProperty, new SolidColorBrush(rangeHighlightColor));
      var invertedHighlightedEnabled_LowerThumbBrush = new Setter(LowerThumbBackgroundProperty, new SolidColorBrush(thumbHighlightColor));
      var invertedHighlightedEnabled_HigherThumbBrush = new Setter(HigherThumbBackgroundProperty, new SolidColorBrush(thumbHighlightColor));
      invertedhightlightButNotEnabled.Conditions.Add(isEnabledActive); invertedhightlightButNotEnabled.Conditions.Add(isInversedNotActive);
      invertedhightlightButNotEnabled.Setters.Add(invertedHighlightedEnabled_lowerRangeBrush);
      invertedhightlightButNotEnabled.Setters.Add(invertedHighlightedEnabled_higherRangeBrush);
      invertedhightlightButNotEnabled.Setters.Add(invertedHighlightedEnabled_rangeBrush);
      invertedhightlightButNotEnabled.Setters.Add(invertedHighlightedEnabled_LowerThumbBrush);
      invertedhightlightButNotEnabled.Setters.Add(invertedHighlightedEnabled_HigherThumbBrush);

      // When disabled, only the range brushes are set, so the thumbs fall back to their values
      // from outside these triggers.
      var isDisabled = new DataTrigger();
      isDisabled.Binding = _IsEnabled; isDisabled.Value = false;
      isDisabled.Setters.Add(invertedHighlightedEnabled_lowerRangeBrush);
      isDisabled.Setters.Add(invertedHighlightedEnabled_higherRangeBrush);
      isDisabled.Setters.Add(invertedSoButNotHighlightedRange_rangeBrush);
      var style = new Style();
      style.Triggers.Add(invertedSoButNotEnabled);
      style.Triggers.Add(invertedhightlightButNotEnabled);
      style.Triggers.Add(isDisabled);
      // A locally assigned Style replaces any style given in resources or markup, and trigger
      // setters lose to brushes set directly on the slider, which would hide that part of the
      // highlighting.
      this.Style = style;
    }


    public bool IsInversed
    {
      get => (bool)GetValue(IsInversedProperty);
      set => SetValue(IsInversedProperty, value);
    }
    public bool IsHighlightedRange
    {
      get => (bool)GetValue(IsHighlightedRangeProperty);
      set => SetValue(IsHighlightedRangeProperty, value);
    }



  }
}
