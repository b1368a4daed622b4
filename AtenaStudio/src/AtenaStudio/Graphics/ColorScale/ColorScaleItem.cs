/*
 * A single row of a color scale, holding a numeric value, its text, a color and two check flags,
 * and tied to an owning ColorScale. The public setters for value text, color and check flags store
 * the change and then have the owner re-interpolate unchecked rows, refresh texts, pickers or
 * relative positions, and set WasChanged. The Set* methods change only the field and raise
 * PropertyChanged, so the owner can update a row without starting that recalculation again.
 * Boundary items, built by the third constructor, carry no number and send their color to the
 * owner's AbsMinColor or AbsMaxColor.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Media;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.Graphics.ColorScale
{
    public class ColorScaleItem : INotifyPropertyChanged
    {
        private int               id;
        private Color             scaleColor;
        private ColorScale        colorScale;
        private bool              isCheckedColor;
        private bool              isCheckedValue;
        private bool              canColorCheck;
        private string            scaleValueString;
        /// <summary>
        /// Only read for boundary items: true routes color edits to AbsMinColor, false to
        /// AbsMaxColor.
        /// </summary>
        private bool              isBelowMin;
        /// <summary>
        /// Set only by the boundary constructor; the other two constructors leave it false.
        /// </summary>
        public  bool              IsBoundaryItem   { get; private set; }

        /// <summary>
        /// Leaves scaleValueString null; only SetValueString or the copy constructor fill it.
        /// </summary>
        public ColorScaleItem(int id, double scaleValue, Color color, bool isCheckedValue, bool isCheckedColor, ColorScale colorScale)
        {
            this.id           = id;
            ScaleValue        = scaleValue;
            scaleColor        = color;
            this.isCheckedValue  = isCheckedValue;
            this.isCheckedColor  = isCheckedColor;
            this.colorScale   = colorScale;
            canColorCheck     = true;
        }

        /// <summary>
        /// Copies the row's state but binds it to the given scale; IsBoundaryItem and isBelowMin
        /// are not copied, so the copy is always a regular row.
        /// </summary>
        public ColorScaleItem(ColorScaleItem item, ColorScale colorScale)
        {
            id               = item.Id;
            ScaleValue       = item.ScaleValue;
            scaleValueString = item.ScaleValueString;
            scaleColor       = item.ScaleColor;
            isCheckedValue   = item.IsCheckedValue;
            isCheckedColor   = item.IsCheckedColor;
            this.colorScale  = colorScale;
            canColorCheck    = item.CanColorCheck;
        }

        /// <summary>
        /// ScaleValue and id stay 0 here; the color starts checked and the value unchecked.
        /// </summary>
        public ColorScaleItem(string scaleValueString, Color color, ColorScale colorScale, bool isBelowMin)
        {
            this.scaleValueString = scaleValueString;
            scaleColor            = color;
            canColorCheck         = true;
            isCheckedColor        = true;
            isCheckedValue        = false;
            this.colorScale       = colorScale;
            IsBoundaryItem        = true;
            this.isBelowMin       = isBelowMin;
        }

        public int Id
        {
            get { return id; }
        }

        public double ScaleValue  { get; set; }

        /// <summary>
        /// Read through the type, so every item of every scale shares the same list.
        /// </summary>
        public ObservableCollection<ColorItem> StandardColors
        {
            get { return ColorScale.StandardColors; }
        }

        public ObservableCollection<ColorItem> ActualColors
        {
            get { return colorScale.ActualColors; }
        }

        public string ActualColorsHeader
        {
            get { return colorScale.ActualColorsHeader; }
        }

        public string ScaleValueString
        {
            get
            {
                return scaleValueString;
            }
            set
            {
                // Text that fails to parse, or parses to the current value, is ignored and raises
                // no event. Example: with ScaleValue 3, typing "3.0" parses to 3 and nothing
                // happens.
                if (double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out double newVal) && newVal != ScaleValue)
                {
                    // The stored value is the clamped value2, so it can differ from the typed
                    // number. This setter never assigns scaleValueString itself; the event at the
                    // end only tells the view to read the text back.
                    colorScale.KeepValueInCheckedRange(newVal, out double value2);

                    ScaleValue = value2;
                    colorScale.InterpolateValuesBetweenChecked();
                    colorScale.UpdateValuesAsText();

                    // Only the first and last rows by id trigger this. With 5 rows, those are ids
                    // 0 and 4.
                    if (id == 0 || id == colorScale.ColorScaleItems.Count - 1)
                    {
                        colorScale.UpdateRichColorScaleItems();
                    }

                    colorScale.WasChanged = true;

                    OnPropertyChanged("ScaleValueString");
                }
            }
        }

        public Color ScaleColor
        {
            get
            {
                return scaleColor;
            }
            set
            {
                if (scaleColor != value)
                {
                    scaleColor = value;
                    // A boundary row only forwards its color; it takes no part in interpolation.
                    if (IsBoundaryItem)
                    {
                        if (isBelowMin)
                        {
                            colorScale.AbsMinColor = value;
                        }
                        else
                        {
                            colorScale.AbsMaxColor = value;
                        }
                    }
                    else
                    {
                        // Interpolation runs before the pickers are refreshed, so the pickers show
                        // the newly computed colors.
                        colorScale.InterpolateColorsBetweenChecked();
                        colorScale.UpdateColorsInColorPickers();
                    }
                    colorScale.WasChanged = true;
                    OnPropertyChanged("ScaleColor");
                }
            }
        }

        public bool IsCheckedColor
        {
            get
            {
                return isCheckedColor;
            }
            set
            {
                if (isCheckedColor != value)
                {
                    isCheckedColor = value;
                    // Unchecking turns this row's color into an interpolated one, so colors are
                    // recomputed. Checking keeps the current color as a fixed point, with no
                    // recompute.
                    if (!isCheckedColor)
                    {
                        colorScale.InterpolateColorsBetweenChecked();
                        colorScale.UpdateColorsInColorPickers();
                    }
                    // Runs on both check and uncheck, since either changes which rows are fixed
                    // points.
                    colorScale.UpdateColorRelativePositions();
                    colorScale.WasChanged = true;

                    OnPropertyChanged("IsCheckedColor");
                }
            }
        }

        public bool IsCheckedValue
        {
            get
            {
                return isCheckedValue;
            }
            set
            {
                if (isCheckedValue != value)
                {
                    isCheckedValue = value;
                    // Mirrors IsCheckedColor for values: unchecking lets this row's value be
                    // interpolated and its text refreshed.
                    if (!isCheckedValue)
                    {   
                        colorScale.InterpolateValuesBetweenChecked();
                        colorScale.UpdateValuesAsText();

                        if (id == 0 || id == colorScale.ColorScaleItems.Count - 1)
                        {
                            colorScale.UpdateRichColorScaleItems();
                        }
                    }

                    colorScale.UpdateValueRelativePositions();
                    colorScale.WasChanged = true;
                    OnPropertyChanged("IsCheckedValue");
                }
            }
        }

        /// <summary>
        /// Changing it raises only its own event and touches neither the owner nor WasChanged.
        /// </summary>
        public bool CanColorCheck
        {
            get
            {
                return canColorCheck;
            }
            set
            {
                if (canColorCheck != value)
                {
                    canColorCheck = value;
                    OnPropertyChanged("CanColorCheck");
                }
            }
        }

        /// <summary>
        /// These Set* methods skip all owner calls and WasChanged. They raise an event only when
        /// the stored value actually changes.
        /// </summary>
        public void SetValue(double value)
        {
            if (ScaleValue != value)
            {
                ScaleValue = value;
                // ScaleValue has no event of its own, so the text property's event is raised.
                // scaleValueString itself is left as it was.
                OnPropertyChanged("ScaleValueString");
            }
        }

        public void SetIsCheckedColor(bool value)
        {
            if (isCheckedColor != value)
            {
                isCheckedColor = value;
                OnPropertyChanged("IsCheckedColor");
            }
        }

        public void SetIsCheckedValue(bool value)
        {
            if (isCheckedValue != value)
            {
                isCheckedValue = value;
                OnPropertyChanged("IsCheckedValue");
            }
        }

        public void SetColor(Color value)
        {
            if (scaleColor != value)
            {
                scaleColor = value;
                OnPropertyChanged("ScaleColor");
            }
        }

        public void SetValueString(string value)
        {
            if (scaleValueString != value)
            {
                scaleValueString = value;
                OnPropertyChanged("ScaleValueString");
            }
        }

        /// <summary>
        /// Raises the event without changing anything, so bindings read the owner's ActualColors
        /// list again.
        /// </summary>
        public void UpdateActualColors()
        {
            OnPropertyChanged("ActualColors");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
