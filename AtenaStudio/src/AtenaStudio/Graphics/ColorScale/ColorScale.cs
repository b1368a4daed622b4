/*
 * Holds an editable color scale: an ordered list of threshold items, each with a value, a color
 * and flags marking which values and colors are fixed, plus one color for values above the top
 * threshold and one for values below the bottom. The scale is built from a ColorScaleSettings
 * object, whose per-threshold arrays run in the reverse order of the item list, and
 * ConvertColorScaleItemsToSettings writes the items back into it. Unchecked values and colors are
 * filled by linear interpolation between checked neighbours. After a change the value labels, the
 * display list with its two out-of-range rows and the picker palette are rebuilt, and the palette
 * rebuild raises ColorChanged. In iso-areas mode the last item carries no color, so color ranges
 * count one item fewer; the scale can also be read from and written to XML, including an older
 * attribute-only layout.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using System.Xml;
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;
using RennoVex;
using System.Xml.Linq;
using Xceed.Wpf.Toolkit;

namespace AtenaStudio.Graphics.ColorScale
{
    /// <summary>
    /// The ColorScaleItems list is the working state; most properties read and write the settings
    /// object directly, while item edits reach the settings only through
    /// ConvertColorScaleItemsToSettings.
    /// </summary>
    public class ColorScale
    {
        /// <summary>
        /// Twenty named colors, built on first use and shared by all instances.
        /// </summary>
        static ObservableCollection<ColorItem> standardColors;
        /// <summary>
        /// Five colors taken from the default threshold arrays, built on the first construction and
        /// used by ToDefaultColors to spread defaults over the items.
        /// </summary>
        static ObservableCollection<Color> defaultColors;
        static Color defaultAbsMaxColor;
        static Color defaultAbsMinColor;
        /// <summary>
        /// Backing settings; the property setters store into it immediately.
        /// </summary>
        ColorScaleSettings settings;

        /// <summary>
        /// Public delegate field invoked at the end of UpdateColorsInColorPickers; assigning it
        /// replaces any earlier handler, while += adds one.
        /// </summary>
        public Action ColorChanged;
        /// <summary>
        /// Relative positions, from 0 to 1, of the checked colors across the colored items;
        /// distributeColors uses them to place colors again after the item count changes.
        /// </summary>
        ObservableCollection<double> savedColorRelPositions;
        /// <summary>
        /// Relative positions, from 0 to 1, of the checked values, always including both ends;
        /// distributeValues uses them after the item count changes.
        /// </summary>
        ObservableCollection<double> savedValueRelPositions;
        /// <summary>
        /// ColorItem wrappers of actualColors, exposed as ActualColors for the color pickers.
        /// </summary>
        ObservableCollection<ColorItem> actualColorItems;
        List<Color> actualColors;
        /// <summary>
        /// Working item count; it can differ from settings.NumberOfThresholds until
        /// ConvertColorScaleItemsToSettings copies it across.
        /// </summary>
        int thresholdNumber;
        /// <summary>
        /// Color and color-check state of the second-to-last item, saved by toIsoAreasMode(true) so
        /// that toLinearMode(true) can put them back; null when nothing is saved.
        /// </summary>
        Tuple<Color, bool> savedRemovedColor;

        /// <summary>
        /// Standard scale color items
        /// </summary>
        static void setupStandardColors()
        {
            // Each ColorItem is named with the color's string form, which for a WPF Color is its
            // #AARRGGBB hex text.
            standardColors = new ObservableCollection<ColorItem>
            (
                new List<Color>()
                {
                    Colors.SaddleBrown, Colors.Red, Colors.Pink, Colors.Orange, Colors.Gold, Colors.Yellow,
                    Colors.GreenYellow, Colors.Lime, Colors.Green, Colors.DarkKhaki, Colors.DarkTurquoise,
                    Colors.Cyan, Colors.DodgerBlue, Colors.Blue, Colors.DarkBlue, Colors.MediumVioletRed,
                    Colors.Magenta, Colors.White, Colors.LightGray, Colors.Gray,
                }.Select(c => new ColorItem(c, c.ToString()))
            );
        }

        static void setupDefaultColors()
        {
            // The null check makes this run once per process; later scales reuse the same default
            // colors.
            if (defaultColors == null)
            {
                // Entries 8, 6, 4, 2 and 0 are taken, highest index first, to match the item
                // order, which runs opposite to the settings arrays; the default arrays must hold
                // at least nine entries.
                defaultColors = new ObservableCollection<Color>()
                {
                    HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedThresholds[8], ColorScaleSettings.DefaultGreenThresholds[8], ColorScaleSettings.DefaultBlueThresholds[8]),
                    HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedThresholds[6], ColorScaleSettings.DefaultGreenThresholds[6], ColorScaleSettings.DefaultBlueThresholds[6]),
                    HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedThresholds[4], ColorScaleSettings.DefaultGreenThresholds[4], ColorScaleSettings.DefaultBlueThresholds[4]),
                    HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedThresholds[2], ColorScaleSettings.DefaultGreenThresholds[2], ColorScaleSettings.DefaultBlueThresholds[2]),
                    HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedThresholds[0], ColorScaleSettings.DefaultGreenThresholds[0], ColorScaleSettings.DefaultBlueThresholds[0]),
                };

                defaultAbsMinColor = HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedAbsMin, ColorScaleSettings.DefaultGreenAbsMin, ColorScaleSettings.DefaultBlueAbsMin);
                defaultAbsMaxColor = HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedAbsMax, ColorScaleSettings.DefaultGreenAbsMax, ColorScaleSettings.DefaultBlueAbsMax);
            }
        }

        /// <summary>
        /// Compares element names by their trimmed, lower-case text, so "ColorScaleItem" matches
        /// "colorscaleitem"; an element in an XML namespace has the namespace in braces in
        /// Name.ToString() and so does not match.
        /// </summary>
        static string getSafeNameOfXElement(XElement element)
        {
            return getSafeName(element.Name.ToString());
        }

        static string getSafeName(string name)
        {
            return name.Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Standard scale color items
        /// </summary>
        public static ObservableCollection<ColorItem> StandardColors
        {
            get
            {
                // Lazy creation on the first read of the property.
                if (standardColors == null)
                {
                    setupStandardColors();
                }
                return standardColors;
            }
        }

        /// <summary>
        /// convertToIsoAreas lets DeserializeFrom pass false and decide on the iso conversion
        /// itself, based on the file version.
        /// </summary>
        public ColorScale(ColorScaleSettings settings, bool convertToIsoAreas = true)
        {
            this.settings = settings;

            ColorScaleItems = new ObservableCollection<ColorScaleItem>();
            RichColorScaleItems = new ObservableCollection<ColorScaleItem>();

            savedColorRelPositions = new ObservableCollection<double>();
            savedValueRelPositions = new ObservableCollection<double>();

            actualColors = new List<Color>();
            actualColorItems = new ObservableCollection<ColorItem>();

            setupDefaultColors();

            // A user-defined scale starts out marked as changed; the editing methods below set
            // this flag, and nothing in this class clears it.
            WasChanged = settings.ColorScaleType == ColorScaleTypes.User_defined;

            thresholdNumber = settings.NumberOfThresholds;

            // Settings index i becomes item N-1-i, and each item's Id equals its position in the
            // list, which later code relies on when it uses Id as an index; with N = 3, settings
            // entries 2, 1, 0 become items 0, 1, 2.
            for (var i = settings.NumberOfThresholds - 1; i >= 0; i--)
            {
                var isValueChecked = settings.ValueThresholdsCheck[i];
                var isColorChecked = settings.ColorThresholdsCheck[i];
                var color = HelperFunctions.RgbToColor(settings.RedThresholds[i], settings.GreenThresholds[i], settings.BlueThresholds[i]);
                double value = settings.ValueThresholds[i];

                ColorScaleItems.Add(new ColorScaleItem(settings.NumberOfThresholds - 1 - i, value, color, isValueChecked, isColorChecked, this));
            }

            // The second-to-last item's color is saved here, so switching iso areas off later can
            // restore it.
            if (convertToIsoAreas && DrawIsoAreas)
            {
                toIsoAreasMode(true);
            }

            // Positions are recorded before any threshold-count change can use them; labels must
            // exist before the display list copies the first and last labels; the palette rebuild
            // comes last because it raises ColorChanged.
            UpdateValueRelativePositions();
            UpdateColorRelativePositions();

            UpdateValuesAsText();
            UpdateRichColorScaleItems();
            UpdateColorsInColorPickers();
        }

        #region PROPERTIES

        public int VersionId => settings.VersionId;

        public ColorScaleSettings Settings => settings;

        public ObservableCollection<ColorScaleItem> ColorScaleItems { get; private set; }

        /// <summary>
        /// ColorScaleItems in phases, plus high and low null phases
        /// </summary>
        public ObservableCollection<ColorScaleItem> RichColorScaleItems { get; private set; }

        public string ActualColorsHeader => "Actual colors";

        public ObservableCollection<ColorItem> ActualColors => actualColorItems;

        /// <summary>
        /// Set to true by the editing methods and by ThresholdNumber and DrawIsoAreas.
        /// </summary>
        public bool WasChanged { get; set; }

        public bool Deserializing { get; set; }

        /// <summary>
        /// Index into RichColorScaleItems, not ColorScaleItems; a display row index is the item
        /// index plus one, because the above-maximum row comes first.
        /// </summary>
        public int SelectedItemIndex { get; set; }

        public bool DrawIsoAreas
        {
            get => settings.DrawIsoAreas;

            // Only user-defined scales move colors between the last two items; other types just
            // store the flag. False is passed, so turning iso areas on saves nothing, and turning
            // them off leaves the second-to-last color unchecked for interpolation to refill.
            set
            {
                if (settings.DrawIsoAreas != value)
                {
                    settings.DrawIsoAreas = value;

                    if (ColorScaleType == ColorScaleTypes.User_defined)
                    {
                        if (value)
                        {
                            toIsoAreasMode(false);
                        }
                        else
                        {
                            toLinearMode(false);
                        }

                        WasChanged = true;
                    }

                    UpdateRichColorScaleItems();
                    UpdateColorsInColorPickers();
                }
            }
        }

        /// <summary>
        /// Number of trailing items that carry no color: 1 in iso-areas mode, so a scale of nine
        /// items has eight colored items.
        /// </summary>
        public int IsoAreasReduction => settings.DrawIsoAreas ? 1 : 0;

        public ColorScaleTypes ColorScaleType
        {
            get => settings.ColorScaleType;

            // Only stored; changing the type rebuilds nothing here.
            set
            {
                if (settings.ColorScaleType != value)
                {
                    settings.ColorScaleType = value;
                }
            }
        }

        public Color AbsMaxColor
        {
            get => HelperFunctions.RgbToColor(settings.RedAbsMax, settings.GreenAbsMax, settings.BlueAbsMax);

            // The components are compared first, so assigning the same color neither writes the
            // settings nor rebuilds the palette, and ColorChanged is not raised.
            set
            {
                double[] rgb = HelperFunctions.ColorToRgb(value);
                if (rgb[0] != settings.RedAbsMax || rgb[1] != settings.GreenAbsMax || rgb[2] != settings.BlueAbsMax)
                {
                    settings.RedAbsMax = rgb[0];
                    settings.GreenAbsMax = rgb[1];
                    settings.BlueAbsMax = rgb[2];

                    UpdateColorsInColorPickers();
                }
            }
        }

        public Color AbsMinColor
        {
            get => HelperFunctions.RgbToColor(settings.RedAbsMin, settings.GreenAbsMin, settings.BlueAbsMin);

            set
            {
                double[] rgb = HelperFunctions.ColorToRgb(value);
                if (rgb[0] != settings.RedAbsMin || rgb[1] != settings.GreenAbsMin || rgb[2] != settings.BlueAbsMin)
                {
                    settings.RedAbsMin = rgb[0];
                    settings.GreenAbsMin = rgb[1];
                    settings.BlueAbsMin = rgb[2];

                    UpdateColorsInColorPickers();
                }
            }
        }

        /// <summary>
        /// Recomputed from the default settings on every read.
        /// </summary>
        public Color DefaultAbsMaxColor => HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedAbsMax, ColorScaleSettings.DefaultGreenAbsMax, ColorScaleSettings.DefaultBlueAbsMax);

        public Color DefaultAbsMinColor => HelperFunctions.RgbToColor(ColorScaleSettings.DefaultRedAbsMin, ColorScaleSettings.DefaultGreenAbsMin, ColorScaleSettings.DefaultBlueAbsMin);

        public int ThresholdNumber
        {
            get => thresholdNumber;

            // A new count rebuilds the items through setupColorScale, keeping checked values and
            // colors near their former relative positions; assigning the current count does
            // nothing.
            set
            {
                if (thresholdNumber != value)
                {
                    thresholdNumber = value;
                    setupColorScale(value);

                    WasChanged = true;
                }
            }
        }

        public ValueFormatTypes ValueFormatType
        {
            get => settings.ValueFormatType;

            set
            {
                if (settings.ValueFormatType != value)
                {
                    // Labels are regenerated before the display list, because its end rows copy
                    // the first and last labels.
                    settings.ValueFormatType = value;
                    UpdateValuesAsText();
                    UpdateRichColorScaleItems();
                }
            }
        }

        public ValueAlignTypes ValueAlignType
        {
            get => settings.ValueAlignType;

            set
            {
                // Only stored; no label or list rebuild follows.
                if (settings.ValueAlignType != value)
                {
                    settings.ValueAlignType = value;
                }
            }
        }

        public int Precision
        {
            get => settings.Precision;

            set
            {
                if (settings.Precision != value)
                {
                    settings.Precision = value;
                    UpdateValuesAsText();
                    UpdateRichColorScaleItems();
                }
            }
        }

        public Color HighlightColor
        {
            get => HelperFunctions.RgbToColor(settings.RedHighlightValue, settings.GreenHighlightValue, settings.BlueHighlightValue);

            // The highlight color is part of the picker palette, so the palette is rebuilt when it
            // changes.
            set
            {
                double[] rgb = HelperFunctions.ColorToRgb(value);
                if (rgb[0] != settings.RedHighlightValue || rgb[1] != settings.GreenHighlightValue || rgb[2] != settings.BlueHighlightValue)
                {
                    settings.RedHighlightValue = rgb[0];
                    settings.GreenHighlightValue = rgb[1];
                    settings.BlueHighlightValue = rgb[2];

                    UpdateColorsInColorPickers();
                }
            }
        }

        public bool HighlightControlValues
        {
            get => settings.HighlightControlValues;

            set
            {
                if (settings.HighlightControlValues != value)
                {
                    settings.HighlightControlValues = value;
                }
            }
        }

        public bool AutoPrecision
        {
            get => settings.AutoPrecision;

            // When this is on, UpdateValuesAsText overwrites Precision with the precision it
            // computes.
            set
            {
                if (settings.AutoPrecision != value)
                {
                    settings.AutoPrecision = value;
                    UpdateValuesAsText();
                    UpdateRichColorScaleItems();
                }
            }
        }

        #endregion

        #region SERIALIZATION

        /// <summary>
        /// Writes an indented document whose root is named ColorScale, the name LoadFromFile looks
        /// for; the using block flushes and closes the file, and I/O exceptions reach the caller.
        /// </summary>
        public void SaveToFile(string filename)
        {
            // This local hides the settings field, so inside this method settings means the writer
            // options.
            var settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "  ";

            using (XmlWriter writer = XmlWriter.Create(filename, settings))
            {
                writer.WriteStartDocument();
                Serialize(writer, "ColorScale");
                writer.WriteEndDocument();
            }

            return;
        }

        /// <summary>
        /// Save color scale to file
        /// </summary>
        public void Serialize(XmlWriter writer, string elementName)
        {
            // Writes one element with the scale-wide values as attributes; colors use
            // Color.ToString hex text, which DeserializeFrom reads back with ColorConverter.
            writer.WriteStartElement(elementName);
            writer.WriteAttributeString("VersionId", VersionId.ToString());
            writer.WriteAttributeString("ColorScaleType", ColorScaleType.ToString());

            // The working count is written, which can differ from settings.NumberOfThresholds
            // until ConvertColorScaleItemsToSettings runs.
            writer.WriteAttributeString("ThresholdNumber", ThresholdNumber.ToString());
            writer.WriteAttributeString("AutoPrecision", AutoPrecision.ToString());
            writer.WriteAttributeString("Precision", Precision.ToString());
            writer.WriteAttributeString("ValueFormatType", ValueFormatType.ToString());  // text format
            writer.WriteAttributeString("ValueAlignType", ValueAlignType.ToString());    // text alignment

            writer.WriteAttributeString("HighlightControlValues", HighlightControlValues.ToString());
            writer.WriteAttributeString("HighlightColor", HighlightColor.ToString());
            writer.WriteAttributeString("DrawIsoAreas", DrawIsoAreas.ToString());

            writer.WriteAttributeString("AbsMinColor", AbsMinColor.ToString());
            writer.WriteAttributeString("AbsMaxColor", AbsMaxColor.ToString());

            // XmlConvert writes the doubles independently of the current culture, matching the
            // double casts used when reading.
            writer.WriteAttributeString("TrueMaxValue", XmlConvert.ToString(settings.ValueTrueMax));
            writer.WriteAttributeString("TrueMinValue", XmlConvert.ToString(settings.ValueTrueMin));

            // Only user-defined scales store their items, in list order with item 0 first; on
            // reading, the other types keep the threshold arrays as the new ColorScaleSettings
            // sets them up.
            if (ColorScaleType == ColorScaleTypes.User_defined)
            {
                foreach (var colorItem in ColorScaleItems)
                {
                    writer.WriteStartElement("ColorScaleItem");
                    // The formatted label is stored, not the raw value, so the saved value keeps
                    // only the displayed precision and must parse as an XML double when read back.
                    writer.WriteAttributeString("Value", colorItem.ScaleValueString);
                    writer.WriteAttributeString("IsCheckedValue", colorItem.IsCheckedValue.ToString());
                    writer.WriteAttributeString("IsCheckedColor", colorItem.IsCheckedColor.ToString());
                    writer.WriteAttributeString("Color", colorItem.ScaleColor.ToString());
                    writer.WriteEndElement();
                }
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Load color scale from file
        /// </summary>
        public static bool LoadFromFile(string filePath, out ColorScale colorScale, ResultType resultType = ResultType.XY_ChartType)
        {
            colorScale = null;
            try
            {
                XElement xElement = XDocument.Load(filePath).Element("ColorScale");
                colorScale = DeserializeFrom(xElement, null, resultType);
                return true;
            }
            catch (XmlException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Load from XML Element
        /// </summary>
        public static ColorScale DeserializeFrom(XElement element, bool? drawIsoAreas = null, ResultType resultType = ResultType.XY_ChartType)
        {
            XAttribute xAttribute = null;
            ColorScaleSettings settings = null;

            // A missing VersionId counts as zero and selects the legacy layout.
            int versionId = 0;
            xAttribute = element.Attribute("VersionId");
            if (xAttribute != null)
            {
                versionId = (int)xAttribute;
            }

            if (versionId > 0)
            {
                // Defaults are 9 thresholds and 1 subinterval; for each pair of attribute names,
                // the first one present wins.
                var thresholdNumber = 9;
                xAttribute = element.Attribute("ThresholdNumber") ?? element.Attribute("NumberOfThresholds");
                if (xAttribute != null)
                {
                    thresholdNumber = (int)xAttribute;
                }

                var numberOfSubIntervals = 1;
                xAttribute = element.Attribute("SubIntervalNumber") ?? element.Attribute("NumberOfSubIntervals");
                if (xAttribute != null)
                {
                    numberOfSubIntervals = (int)xAttribute;
                }

                // The settings are created first, so every attribute read below overwrites a value
                // the constructor set.
                settings = new ColorScaleSettings(thresholdNumber, numberOfSubIntervals, resultType);

                xAttribute = element.Attribute("ColorScaleType");
                // Parsing ignores case, and an unknown name leaves the constructor's value instead
                // of failing.
                if (xAttribute != null && Enum.TryParse(xAttribute.Value, true, out ColorScaleTypes type)) 
                {
                    settings.ColorScaleType = type;
                }

                xAttribute = element.Attribute("NumberOfDecimals") ?? element.Attribute("Precision");
                if (xAttribute != null)
                {
                    settings.Precision = (int)xAttribute;
                }

                xAttribute = element.Attribute("AutoPrecision");
                if (xAttribute != null)
                {
                    settings.AutoPrecision = (bool)xAttribute;
                }

                xAttribute = element.Attribute("ValueFormatType");
                if (xAttribute != null && Enum.TryParse(xAttribute.Value, true, out ValueFormatTypes format))
                {
                    settings.ValueFormatType = format;
                }

                xAttribute = element.Attribute("ValueAlignType");
                if (xAttribute != null && Enum.TryParse(xAttribute.Value, true, out ValueAlignTypes align))
                {
                    settings.ValueAlignType = align;
                }

                // A hex color attribute takes precedence over separate channel attributes;
                // channels are stored as fractions, so a channel byte of 255 becomes 1.0 and 128
                // becomes about 0.502.
                xAttribute = element.Attribute("HighlightColor");
                if (xAttribute != null)
                {
                    var highlightColor = (Color)ColorConverter.ConvertFromString(xAttribute.Value);
                    settings.RedHighlightValue = highlightColor.R / 255.0;
                    settings.GreenHighlightValue = highlightColor.G / 255.0;
                    settings.BlueHighlightValue = highlightColor.B / 255.0;
                }
                else
                {
                    xAttribute = element.Attribute("RedHighlightValue");
                    if (xAttribute != null)
                    {
                        settings.RedHighlightValue = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenHighlightValue");
                    if (xAttribute != null)
                    {
                        settings.GreenHighlightValue = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueHighlightValue");
                    if (xAttribute != null)
                    {
                        settings.BlueHighlightValue = (double)xAttribute;
                    }
                }

                xAttribute = element.Attribute("HighlightControlValues");
                if (xAttribute != null)
                {
                    settings.HighlightControlValues = (bool)xAttribute;
                }

                // The file's own flag wins; the drawIsoAreas argument applies only when the
                // attribute is absent, and otherwise the constructor default stays.
                xAttribute = element.Attribute("DrawIsoAreas");
                if (xAttribute != null)
                {
                    settings.DrawIsoAreas = (bool)xAttribute;
                }
                else if (drawIsoAreas.HasValue)
                {
                    settings.DrawIsoAreas = drawIsoAreas.Value;
                }

                xAttribute = element.Attribute("AbsMaxColor");
                if (xAttribute != null)
                {
                    var absMaxColor = (Color)ColorConverter.ConvertFromString(xAttribute.Value);
                    settings.RedAbsMax = absMaxColor.R / 255.0;
                    settings.GreenAbsMax = absMaxColor.G / 255.0;
                    settings.BlueAbsMax = absMaxColor.B / 255.0;
                }
                else
                {
                    xAttribute = element.Attribute("RedAbsMax");
                    if (xAttribute != null)
                    {
                        settings.RedAbsMax = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenAbsMax");
                    if (xAttribute != null)
                    {
                        settings.GreenAbsMax = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueAbsMax");
                    if (xAttribute != null)
                    {
                        settings.BlueAbsMax = (double)xAttribute;
                    }
                }

                xAttribute = element.Attribute("AbsMinColor");
                if (xAttribute != null)
                {
                    var absMinColor = (Color)ColorConverter.ConvertFromString(xAttribute.Value);
                    settings.RedAbsMin = absMinColor.R / 255.0;
                    settings.GreenAbsMin = absMinColor.G / 255.0;
                    settings.BlueAbsMin = absMinColor.B / 255.0;
                }
                else
                {
                    xAttribute = element.Attribute("RedAbsMin");
                    if (xAttribute != null)
                    {
                        settings.RedAbsMin = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenAbsMin");
                    if (xAttribute != null)
                    {
                        settings.GreenAbsMin = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueAbsMin");
                    if (xAttribute != null)
                    {
                        settings.BlueAbsMin = (double)xAttribute;
                    }
                }

                xAttribute = element.Attribute("TrueMaxValue");
                if (xAttribute != null)
                {
                    settings.ValueTrueMax = (double)xAttribute;
                }

                xAttribute = element.Attribute("TrueMinValue");
                if (xAttribute != null)
                {
                    settings.ValueTrueMin = (double)xAttribute;
                }

                // Item elements fill the arrays from the highest index downward, because Serialize
                // writes item 0 first and the constructor maps settings index N-1 to item 0; with
                // 9 thresholds and 2 subintervals, successive elements land at 8, 6, 4, 2 and 0,
                // and interpolation fills the rest.
                var threshIndex = settings.NumberOfThresholds - 1;
                foreach (XElement e in element.Elements())
                {
                    // Other child elements are skipped.
                    if (getSafeNameOfXElement(e) == "colorscaleitem")
                    {
                        xAttribute = e.Attribute("Value");
                        if (xAttribute != null)
                        {
                            settings.ValueThresholds[threshIndex] = (double)xAttribute;
                        }

                        xAttribute = e.Attribute("IsCheckedValue");
                        if (xAttribute != null)
                        {
                            settings.ValueThresholdsCheck[threshIndex] = (bool)xAttribute;
                        }

                        xAttribute = e.Attribute("IsCheckedColor");
                        if (xAttribute != null)
                        {
                            settings.ColorThresholdsCheck[threshIndex] = (bool)xAttribute;
                        }

                        xAttribute = e.Attribute("Color");
                        if (xAttribute != null)
                        {
                            var color = (Color)ColorConverter.ConvertFromString(xAttribute.Value);
                            settings.RedThresholds[threshIndex] = color.R / 255.0;
                            settings.GreenThresholds[threshIndex] = color.G / 255.0;
                            settings.BlueThresholds[threshIndex] = color.B / 255.0;
                        }
                        else
                        {
                            xAttribute = e.Attribute("Red");
                            if (xAttribute != null)
                            {
                                settings.RedThresholds[threshIndex] = (double)xAttribute;
                            }

                            xAttribute = e.Attribute("Green");
                            if (xAttribute != null)
                            {
                                settings.GreenThresholds[threshIndex] = (double)xAttribute;
                            }

                            xAttribute = e.Attribute("Blue");
                            if (xAttribute != null)
                            {
                                settings.BlueThresholds[threshIndex] = (double)xAttribute;
                            }
                        }

                        threshIndex -= numberOfSubIntervals;
                    }
                }
            }
            else
            {
                // Without this attribute the legacy element is not recognised, settings stays null
                // and the method returns null.
                xAttribute = element.Attribute("IsoAreasSubintervalNumber");
                if (xAttribute != null)
                {
                    var numberOfSubintervals = (int)xAttribute;

                    settings = new ColorScaleSettings(5, numberOfSubintervals, ResultType.XY_ChartType);

                    xAttribute = element.Attribute("ColorScaleType");
                    if (xAttribute != null && Enum.TryParse(xAttribute.Value, true, out ColorScaleTypes type)) 
                    {
                        settings.ColorScaleType = type;
                    }

                    int maxIndex, midMaxIndex, midIndex, minMidIndex, minIndex;
                    maxIndex = 0;
                    // The five anchors lie numberOfSubintervals apart at k times that count: with
                    // 3 subintervals they are indices 0, 3, 6, 9 and 12.
                    midMaxIndex = maxIndex + numberOfSubintervals;
                    midIndex = 2 * (numberOfSubintervals - 1) + 2;
                    minMidIndex = 3 * (numberOfSubintervals - 1) + 3;
                    minIndex = 4 * (numberOfSubintervals - 1) + 4;

                    xAttribute = element.Attribute("MaxValueCheck");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholdsCheck[maxIndex] = (bool)xAttribute;
                    }

                    xAttribute = element.Attribute("MidMaxValueCheck");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholdsCheck[midMaxIndex] = (bool)xAttribute;
                    }

                    xAttribute = element.Attribute("MidValueCheck");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholdsCheck[midIndex] = (bool)xAttribute;
                    }

                    xAttribute = element.Attribute("MinMidValueCheck");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholdsCheck[minMidIndex] = (bool)xAttribute;
                    }

                    xAttribute = element.Attribute("MinValueCheck");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholdsCheck[minIndex] = (bool)xAttribute;
                    }

                    xAttribute = element.Attribute("ValueMax");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholds[maxIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("ValueMidMax");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholds[midMaxIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("ValueMid");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholds[midIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("ValueMinMid");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholds[minMidIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("ValueMin");
                    if (xAttribute != null)
                    {
                        settings.ValueThresholds[minIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("RedMax");
                    if (xAttribute != null)
                    {
                        settings.RedThresholds[maxIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenMax");
                    if (xAttribute != null)
                    {
                        settings.GreenThresholds[maxIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueMax");
                    if (xAttribute != null)
                    {
                        settings.BlueThresholds[maxIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("RedMidMax");
                    if (xAttribute != null)
                    {
                        settings.RedThresholds[midMaxIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenMidMax");
                    if (xAttribute != null)
                    {
                        settings.GreenThresholds[midMaxIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueMidMax");
                    if (xAttribute != null)
                    {
                        settings.BlueThresholds[midMaxIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("RedMid");
                    if (xAttribute != null)
                    {
                        settings.RedThresholds[midIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenMid");
                    if (xAttribute != null)
                    {
                        settings.GreenThresholds[midIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueMid");
                    if (xAttribute != null)
                    {
                        settings.BlueThresholds[midIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("RedMinMid");
                    if (xAttribute != null)
                    {
                        settings.RedThresholds[minMidIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenMinMid");
                    if (xAttribute != null)
                    {
                        settings.GreenThresholds[minMidIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueMinMid");
                    if (xAttribute != null)
                    {
                        settings.BlueThresholds[minMidIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("RedMin");
                    if (xAttribute != null)
                    {
                        settings.RedThresholds[minIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenMin");
                    if (xAttribute != null)
                    {
                        settings.GreenThresholds[minIndex] = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueMin");
                    if (xAttribute != null)
                    {
                        settings.BlueThresholds[minIndex] = (double)xAttribute;
                    }

                    // In the legacy layout, the above-maximum and below-minimum colors map to the
                    // AbsMax and AbsMin channels.
                    xAttribute = element.Attribute("RedAboveMax");
                    if (xAttribute != null)
                    {
                        settings.RedAbsMax = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenAboveMax");
                    if (xAttribute != null)
                    {
                        settings.GreenAbsMax = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueAboveMax");
                    if (xAttribute != null)
                    {
                        settings.BlueAbsMax = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("RedBelowMin");
                    if (xAttribute != null)
                    {
                        settings.RedAbsMin = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("GreenBelowMin");
                    if (xAttribute != null)
                    {
                        settings.GreenAbsMin = (double)xAttribute;
                    }

                    xAttribute = element.Attribute("BlueBelowMin");
                    if (xAttribute != null)
                    {
                        settings.BlueAbsMin = (double)xAttribute;
                    }
                }
            }

            if (settings != null)
            {
                // Conversion is left to the check below, which converts only files with VersionId
                // below 3; scales from newer files are used as stored.
                var cs = new ColorScale(settings, false);

                if (cs.DrawIsoAreas && cs.ColorScaleType == ColorScaleTypes.User_defined && versionId < 3)
                {
                    cs.toIsoAreasMode(true);
                }

                // Items skipped while reading are filled by interpolation, and their labels made
                // again, before the rich list is built.
                cs.InterpolateColorsBetweenChecked();
                cs.InterpolateValuesBetweenChecked();
                cs.UpdateValuesAsText();
                cs.UpdateRichColorScaleItems();

                return cs;
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Update ColorScaleItem list that graphically renders colors
        /// </summary>
        public void UpdateRichColorScaleItems()
        {
            RichColorScaleItems.Clear();

            // add max absolute value
            RichColorScaleItems.Add(new ColorScaleItem(">" + ColorScaleItems.First().ScaleValueString, AbsMaxColor, this, false));

            foreach (var colorItem in ColorScaleItems)
            {
                RichColorScaleItems.Add(colorItem);
            }

            // add min absolute value
            RichColorScaleItems.Add(new ColorScaleItem("<" + ColorScaleItems.Last().ScaleValueString, AbsMinColor, this, true));
        }

        /// <summary>
        /// Callers set DrawIsoAreas first, so IsoAreasReduction is already 1 here. With five items,
        /// item 3 takes item 4's color and color check, item 4 becomes fully transparent, unchecked
        /// and uncheckable, and interpolation then covers items 0 to 3 only; at least two items are
        /// needed.
        /// </summary>
        public void toIsoAreasMode(bool saveColorBeRemoved)
        {
            var penult = ColorScaleItems[ColorScaleItems.Count - 2];

            if (saveColorBeRemoved)
            {
                savedRemovedColor = new Tuple<Color, bool>(penult.ScaleColor, penult.IsCheckedColor);
            }
            else
            {
                savedRemovedColor = null;
            }

            var last = ColorScaleItems.Last();
            penult.SetColor(last.ScaleColor);
            penult.SetIsCheckedColor(last.IsCheckedColor);
            last.SetColor(HelperFunctions.ArgbToColor(0, 0, 0, 0));
            last.SetIsCheckedColor(false);
            last.CanColorCheck = false;

            InterpolateColorsBetweenChecked();
            UpdateColorRelativePositions();
        }

        /// <summary>
        /// The reverse of toIsoAreasMode, called after DrawIsoAreas is cleared so that
        /// interpolation again covers the last item. The last item takes the second-to-last color
        /// and becomes checkable again; the second-to-last gets its saved color back when asked,
        /// and is otherwise unchecked so interpolation refills it between its neighbours.
        /// </summary>
        public void toLinearMode(bool restoreRemovedColor)
        {
            var last = ColorScaleItems.Last();

            last.SetColor(ColorScaleItems[ColorScaleItems.Count - 2].ScaleColor);
            last.SetIsCheckedColor(ColorScaleItems[ColorScaleItems.Count - 2].IsCheckedColor);
            last.CanColorCheck = true;

            var penult = ColorScaleItems[ColorScaleItems.Count - 2];

            if (restoreRemovedColor && savedRemovedColor != null)
            {
                penult.SetIsCheckedColor(savedRemovedColor.Item2);
                penult.SetColor(savedRemovedColor.Item1);
                savedRemovedColor = null;
            }
            else
            {
                penult.SetIsCheckedColor(false);
            }

            InterpolateColorsBetweenChecked();
            UpdateColorRelativePositions();
        }

        /// <summary>
        /// With every value unchecked, interpolation places ValueTrueMax on the first item and
        /// ValueTrueMin on the last and spaces the rest evenly, e.g. 100 and 0 over five items give
        /// 100, 75, 50, 25, 0; the ends end up unchecked again, so the recorded positions hold only
        /// the two ends.
        /// </summary>
        public void ToDefaultValues()
        {
            for (var i = 0; i < ColorScaleItems.Count; i++)
            {
                ColorScaleItems[i].SetIsCheckedValue(false);
            }

            InterpolateValuesBetweenChecked();
            UpdateRichColorScaleItems();
            UpdateValueRelativePositions();

            WasChanged = true;
        }

        /// <summary>
        /// Resets the out-of-range colors, then spreads the five default colors over the colored
        /// items and interpolates between them.
        /// </summary>
        public void ToDefaultColors()
        {
            settings.RedAbsMin = ColorScaleSettings.DefaultRedAbsMin;
            settings.GreenAbsMin = ColorScaleSettings.DefaultGreenAbsMin;
            settings.BlueAbsMin = ColorScaleSettings.DefaultBlueAbsMin;

            settings.RedAbsMax = ColorScaleSettings.DefaultRedAbsMax;
            settings.GreenAbsMax = ColorScaleSettings.DefaultGreenAbsMax;
            settings.BlueAbsMax = ColorScaleSettings.DefaultBlueAbsMax;

            for (var i = 0; i < ColorScaleItems.Count; i++)
            {
                ColorScaleItems[i].SetIsCheckedColor(false);
            }

            // Gaps between colored items, divided by the four gaps between default colors: nine
            // items without iso areas give 8 gaps and a step of 2.
            var intervalsNumber = ColorScaleItems.Count - IsoAreasReduction - 1;
            var step = intervalsNumber / (double)(defaultColors.Count - 1);
            var fstep = 0.0;
            var i1 = 0;
            var i2 = 0;

            // A step below 1 means at most four colored items; each takes the next default color
            // in order, then the last colored item is set to the last default color so the scale
            // still ends on it.
            if (step < 1)
            {
                for (var i = 0; i < ColorScaleItems.Count - IsoAreasReduction; i++)
                {
                    ColorScaleItems[i].SetColor(defaultColors[i2++]);
                    ColorScaleItems[i].SetIsCheckedColor(true);
                }

                ColorScaleItems[ColorScaleItems.Count - 1 - IsoAreasReduction].SetColor(defaultColors.Last());
                ColorScaleItems[ColorScaleItems.Count - 1 - IsoAreasReduction].SetIsCheckedColor(true);
            }
            else
            {
                // Default colors go to the items at the rounded multiples of step; nine items with
                // iso areas give step 1.75 and, since Math.Round rounds halves to even, items 0,
                // 2, 4, 5 and 7.
                for (var i = 0; i < ColorScaleItems.Count - IsoAreasReduction; i++)
                {
                    i1 = (int)Math.Round(fstep);
                    if (i == i1)
                    {
                        ColorScaleItems[i].SetColor(defaultColors[i2++]);
                        ColorScaleItems[i].SetIsCheckedColor(true);
                        fstep += step;
                    }
                    else
                    {
                        ColorScaleItems[i].SetIsCheckedColor(false);
                    }
                }
            }

            InterpolateColorsBetweenChecked();
            UpdateRichColorScaleItems();
            UpdateColorRelativePositions();

            WasChanged = true;
        }

        /// <summary>
        /// Records i/(n-1) for each checked colored item, where n counts only the colored items;
        /// with iso areas on nine items, checks at 0, 4 and 7 give 0, 4/7 and 1.
        /// </summary>
        public void UpdateColorRelativePositions()
        {
            var intervalsNumber = ColorScaleItems.Count - IsoAreasReduction;
            savedColorRelPositions.Clear();
            double relPos;

            for (var i = 0; i < intervalsNumber; i++)
            {
                if (ColorScaleItems[i].IsCheckedColor)
                {
                    relPos = i / (double)(intervalsNumber - 1);
                    savedColorRelPositions.Add(relPos);
                }
            }
        }

        /// <summary>
        /// Both ends are always recorded, matching setupColorScale, which always puts both end
        /// values into its list so that the two lists line up; five items with only item 2 checked
        /// give 0, 0.5 and 1.
        /// </summary>
        public void UpdateValueRelativePositions()
        {
            savedValueRelPositions.Clear();
            double relPos;

            for (var i = 0; i < ColorScaleItems.Count; i++)
            {
                if (ColorScaleItems[i].IsCheckedValue || i == 0 || i == ColorScaleItems.Count - 1)
                {
                    relPos = i / (double)(ColorScaleItems.Count - 1);
                    savedValueRelPositions.Add(relPos);
                }
            }
        }

        /// <summary>
        /// Items before the first checked color copy it, items after the last checked color copy
        /// that color, and items between two checked colors get linear RGB steps. Item Id is used
        /// as the list index, so Ids must equal positions. When every color or none is checked,
        /// nothing changes.
        /// </summary>
        public void InterpolateColorsBetweenChecked()
        {
            var all = ColorScaleItems.All(c => c.IsCheckedColor);
            var allOff = ColorScaleItems.All(c => c.IsCheckedColor == false);

            if (all || allOff)
            {
                return;
            }

            ColorScaleItem firstChecked = ColorScaleItems.FirstOrDefault(i => i.IsCheckedColor);
            ColorScaleItem lastChecked = ColorScaleItems.LastOrDefault(i => i.IsCheckedColor);

            if (firstChecked.Id > 0)
            {
                for (var i = 0; i < firstChecked.Id; i++)
                {
                    ColorScaleItems[i].SetColor(firstChecked.ScaleColor);
                }
            }

            // The loop also starts at the checked item itself, which just rewrites its own color;
            // the colorless last item in iso mode is left alone.
            if (lastChecked.Id < ColorScaleItems.Count - 1 - IsoAreasReduction)
            {
                for (var i = lastChecked.Id; i < ColorScaleItems.Count - IsoAreasReduction; i++)
                {
                    ColorScaleItems[i].SetColor(lastChecked.ScaleColor);
                }
            }

            // The walk starts from the first checked item, whatever the variable name suggests.
            ColorScaleItem lastCheckedItem = ColorScaleItems.FirstOrDefault(i => i.IsCheckedColor);
            int lastCheckedId = lastCheckedItem.Id;

            for (var i = 1; i < ColorScaleItems.Count - IsoAreasReduction; i++)
            {
                if (ColorScaleItems[i].IsCheckedColor)
                {
                    var item = ColorScaleItems[i];

                    // A gap of more than one index is filled in equal channel steps: a channel
                    // going from 1 at index 0 to 0 at index 3 gives 2/3 and 1/3 at indices 1 and
                    // 2.
                    if (lastCheckedId + 1 != i)
                    {
                        var startColor = HelperFunctions.ColorToRgb(lastCheckedItem.ScaleColor);
                        var endColor = HelperFunctions.ColorToRgb(item.ScaleColor);
                        var stepR = (endColor[0] - startColor[0]) / (i - lastCheckedId);
                        var stepG = (endColor[1] - startColor[1]) / (i - lastCheckedId);
                        var stepB = (endColor[2] - startColor[2]) / (i - lastCheckedId);
                        var k = 1;
                        for (var j = lastCheckedId + 1; j < i; j++)
                        {
                            var actualR = startColor[0] + stepR * (k);
                            var actualG = startColor[1] + stepG * (k);
                            var actualB = startColor[2] + stepB * (k);
                            ColorScaleItems[j].SetColor(HelperFunctions.RgbToColor(actualR, actualG, actualB));
                            k++;
                        }
                    }

                    lastCheckedItem = ColorScaleItems[i];
                    lastCheckedId = i;
                }
            }
        }

        /// <summary>
        /// Unchecked end items are temporarily pinned to ValueTrueMax and ValueTrueMin, then every
        /// gap between checked values is filled linearly. With ValueTrueMax 100, only the last of
        /// five items checked at 20 gives 80, 60, 40 for items 1 to 3.
        /// </summary>
        public void InterpolateValuesBetweenChecked()
        {
            var all = ColorScaleItems.All(i => i.IsCheckedValue);

            if (all)
            {
                return;
            }

            // The end flags are saved so they can be restored at the end; the ends keep their
            // pinned values even when they return to unchecked.
            var fc = ColorScaleItems.First().IsCheckedValue;
            var lc = ColorScaleItems.Last().IsCheckedValue;

            if (!fc)
            {
                ColorScaleItems.First().SetValue(settings.ValueTrueMax);
                ColorScaleItems.First().SetIsCheckedValue(true);
            }

            if (!lc)
            {
                ColorScaleItems.Last().SetValue(settings.ValueTrueMin);
                ColorScaleItems.Last().SetIsCheckedValue(true);
            }

            // After pinning, the first checked item is always item 0.
            var lcItem = ColorScaleItems.First(i => i.IsCheckedValue);
            var fcItem = ColorScaleItems.Last(i => i.IsCheckedValue);

            var lastCheckedItem = lcItem;
            var lastCheckedId = lastCheckedItem.Id;

            for (var i = 1; i < ColorScaleItems.Count; i++)
            {
                if (ColorScaleItems[i].IsCheckedValue)
                {
                    var item = ColorScaleItems[i];

                    if (lastCheckedId + 1 != i)
                    {
                        var stepValue = (item.ScaleValue - lastCheckedItem.ScaleValue) / (i - lastCheckedId);
                        var k = 1;

                        for (var j = lastCheckedId + 1; j < i; j++)
                        {
                            var actualValue = lastCheckedItem.ScaleValue + stepValue * (k);
                            ColorScaleItems[j].SetValue(actualValue);
                            k++;
                        }
                    }

                    lastCheckedItem = ColorScaleItems[i];
                    lastCheckedId = i;
                }
            }

            ColorScaleItems.First().SetIsCheckedValue(fc);
            ColorScaleItems.Last().SetIsCheckedValue(lc);
        }

        /// <summary>
        /// Copies the count and, only for user-defined scales, every item into freshly allocated
        /// arrays in reversed order: with five items, item 0 goes to index 4 and item 4 to index 0.
        /// </summary>
        public void ConvertColorScaleItemsToSettings()
        {
            settings.NumberOfThresholds = thresholdNumber;

            if (ColorScaleType == ColorScaleTypes.User_defined)
            {
                settings.AllocateArrays();

                var rgb = new double[3];

                for (var i = 0; i < ThresholdNumber; i++)
                {
                    var item = ColorScaleItems[i];
                    settings.ValueThresholds[ThresholdNumber - i - 1] = item.ScaleValue;
                    settings.ValueThresholdsCheck[ThresholdNumber - i - 1] = item.IsCheckedValue;

                    rgb = HelperFunctions.ColorToRgb(item.ScaleColor);

                    settings.RedThresholds[ThresholdNumber - i - 1] = rgb[0];
                    settings.GreenThresholds[ThresholdNumber - i - 1] = rgb[1];
                    settings.BlueThresholds[ThresholdNumber - i - 1] = rgb[2];
                    settings.ColorThresholdsCheck[ThresholdNumber - i - 1] = item.IsCheckedColor;
                }
            }
        }

        /// <summary>
        /// Copies each item bound to this scale and takes the count from the list without calling
        /// setupColorScale; recorded positions and labels are not refreshed here. The AbsMinColor
        /// and AbsMaxColor setters rebuild the palette, and raise ColorChanged, only when the
        /// colors differ.
        /// </summary>
        public void ReplaceColorScaleItems(ObservableCollection<ColorScaleItem> items, Color absMinColor, Color absMaxColor)
        {
            thresholdNumber = items.Count;
            ColorScaleItems.Clear();

            foreach (var i in items)
            {
                ColorScaleItems.Add(new ColorScaleItem(i, this));
            }

            AbsMinColor = absMinColor;
            AbsMaxColor = absMaxColor;

            UpdateRichColorScaleItems();
        }

        /// <summary>
        /// The palette is the colors of the checkable items, in order, followed by the
        /// above-maximum, below-minimum and highlight colors; duplicates are kept, and the
        /// colorless last item in iso mode is left out. ColorChanged is raised on every call.
        /// </summary>
        public void UpdateColorsInColorPickers()
        {
            actualColors.Clear();
            actualColors.AddRange(ColorScaleItems.Where(item => item.CanColorCheck).Select(item => item.ScaleColor));
            actualColors.Add(AbsMaxColor);
            actualColors.Add(AbsMinColor);
            actualColors.Add(HighlightColor);

            actualColorItems.Clear();

            foreach (var i in actualColors)
            {
                actualColorItems.Add(new ColorItem(i, i.ToString()));
            }

            foreach (var i in ColorScaleItems)
            {
                if (i.CanColorCheck)
                {
                    i.UpdateActualColors();
                }
            }

            onColorChanged();
        }

        /// <summary>
        /// Limits a value typed for the selected display row so that it stays between the nearest
        /// checked values above and below it. For example, with item values 100, 80, 60, 40, 20,
        /// display row 3 selected and items 1 and 3 checked, 90 becomes 80 and 30 becomes 40.
        /// </summary>
        public void KeepValueInCheckedRange(double inValue, out double outValue)
        {
            var left = -1;
            var right = -1;

            // Display row 0, the above-maximum row, is never examined; when no checked row lies
            // above, the loop ends with left at 0.
            for (left = SelectedItemIndex - 1; left > 0; left--)
            {
                if (RichColorScaleItems[left].IsCheckedValue)
                {
                    break;
                }
            }

            // The last display row, the below-minimum row, is never examined; when no checked row
            // lies below, the loop ends at Count - 1.
            for (right = SelectedItemIndex + 1; right < RichColorScaleItems.Count - 1; right++)
            {
                if (RichColorScaleItems[right].IsCheckedValue)
                {
                    break;
                }
            }

            outValue = inValue;

            if (left > 0)
            {
                if (inValue > RichColorScaleItems[left].ScaleValue)
                {
                    outValue = RichColorScaleItems[left].ScaleValue;
                }
            }
            else if (inValue > ColorScaleItems.First().ScaleValue && SelectedItemIndex != 1)
            {
                outValue = ColorScaleItems.First().ScaleValue;
            }

            // When the checked row found is the last item, right equals Count - 2, and the else
            // branch clamps to that same item's value.
            if (right < RichColorScaleItems.Count - 2)
            {
                if (inValue < RichColorScaleItems[right].ScaleValue)
                {
                    outValue = RichColorScaleItems[right].ScaleValue;
                }
            }
            else if (inValue < ColorScaleItems.Last().ScaleValue && SelectedItemIndex != RichColorScaleItems.Count - 2)
            {
                outValue = ColorScaleItems.Last().ScaleValue;
            }
        }

        /// <summary>
        /// Reverses the order of the checked colors only, e.g. A, B, C become C, B, A, and swaps
        /// the two out-of-range colors. The query is evaluated again by each Count and ElementAt
        /// call; it keeps selecting the same items because SetColor does not change the check
        /// flags.
        /// </summary>
        public void ReverseColorsOrder()
        {
            var checkedColors = ColorScaleItems.Where(i => i.IsCheckedColor);
            Color tmp;

            for (int i = 0, j = checkedColors.Count() - 1; i < j; i++, j--)
            {
                tmp = checkedColors.ElementAt(i).ScaleColor;
                checkedColors.ElementAt(i).SetColor(checkedColors.ElementAt(j).ScaleColor);
                checkedColors.ElementAt(j).SetColor(tmp);
            }

            // Each setter rebuilds the palette and can raise ColorChanged when its color changes.
            tmp = AbsMinColor;
            AbsMinColor = AbsMaxColor;
            AbsMaxColor = tmp;

            InterpolateColorsBetweenChecked();
            UpdateColorRelativePositions();
            UpdateRichColorScaleItems();

            WasChanged = true;
        }

        /// <summary>
        /// The formatter returns one label per item in list order, along with the computed
        /// precision and the label lengths that go into MaxValueLength.
        /// </summary>
        public void UpdateValuesAsText()
        {
            double[] values = ColorScaleItems.Select(i => i.ScaleValue).ToArray();
            var autoPrecision = 0;
            var valueLength = 0;
            var forcedValueLength = 0;

            // FORMATTING ACCORDING TO THE SETTINGS
            var s = PostProcess.valueThresholdsToStrings(ColorScaleItems.Count, values, (int)ValueFormatType, AutoPrecision, Precision, out autoPrecision, out valueLength, out forcedValueLength);

            if (AutoPrecision)
            {
                // Writing settings directly, instead of through Precision, avoids re-entering this
                // method and rebuilding the display list.
                settings.Precision = autoPrecision;
                settings.MaxValueLength = valueLength;
            }
            else
            {
                settings.MaxValueLength = forcedValueLength;
            }

            for (var i = 0; i < ColorScaleItems.Count; i++)
            {
                // Spaces are stripped from each label; the labels line up with the items by index.
                ColorScaleItems[i].SetValueString(s[i].Replace(" ", ""));
            }
        }

        void onColorChanged()
        {
            ColorChanged?.Invoke();
        }

        /// <summary>
        /// Frees a slot at or next to actIndex inside a run of checked items and returns it.
        /// Checked items at 1, 2 and 3 of six, with actIndex 2, give left 0 and right 4; the tie
        /// goes left, items 0 to 2 are rotated so that item 2 is free, and 2 is returned.
        /// </summary>
        int resolveConflict(bool valueMode, int actIndex)
        {
            // LEFT-RIGHT SHIFTING
            var left = -1;
            var right = -1;
            left = actIndex;

            for (; left >= 0; left--)
            {
                if (valueMode && !ColorScaleItems[left].IsCheckedValue || !valueMode && !ColorScaleItems[left].IsCheckedColor)
                {
                    break;
                }
            }

            right = actIndex;

            for (; right < ColorScaleItems.Count; right++)
            {
                if (valueMode && !ColorScaleItems[right].IsCheckedValue || !valueMode && !ColorScaleItems[right].IsCheckedColor)
                {
                    break;
                }
            }

            var doShift = false;
            // Shifting goes left when the run reaches the end of the list or, for colors, the
            // colorless last item; it goes right when the run reaches the start; otherwise the
            // nearer free slot wins, and ties go left.
            if (right >= ColorScaleItems.Count || (!valueMode && right >= ColorScaleItems.Count - IsoAreasReduction))
            {
                doShift = true; // IT SHIFTS LEFT
            }
            else if (left < 0)
            {
                // Shifting right moves nothing; the free slot to the right is returned as it is.
                actIndex = right;  // IT SHIFTS RIGHT
            }
            else if (actIndex - left <= right - actIndex)
            {
                doShift = true;  // IT SHIFTS LEFT
            }
            else
            {
                actIndex = right; // IT SHIFTS RIGHT
            }

            // Adjacent swaps carry the free slot at left up to actIndex, moving each checked entry
            // one place down while keeping its order.
            if (doShift)
            {
                if (valueMode)
                {
                    for (var j = left; j < actIndex; j++)
                    {
                        var label = ColorScaleItems[j + 1].ScaleValueString;
                        double value = ColorScaleItems[j + 1].ScaleValue;
                        bool isChecked = ColorScaleItems[j + 1].IsCheckedValue;

                        ColorScaleItems[j + 1].SetValue(ColorScaleItems[j].ScaleValue);
                        ColorScaleItems[j + 1].SetIsCheckedValue(ColorScaleItems[j].IsCheckedValue);

                        ColorScaleItems[j].SetValue(value);
                        ColorScaleItems[j].SetIsCheckedValue(isChecked);
                    }
                }
                else
                {
                    for (var j = left; j < actIndex; j++)
                    {
                        var tmp = ColorScaleItems[j + 1].ScaleColor;
                        bool isChecked = ColorScaleItems[j + 1].IsCheckedColor;

                        ColorScaleItems[j + 1].SetColor(ColorScaleItems[j].ScaleColor);
                        ColorScaleItems[j + 1].SetIsCheckedColor(ColorScaleItems[j].IsCheckedColor);

                        ColorScaleItems[j].SetColor(tmp);
                        ColorScaleItems[j].SetIsCheckedColor(isChecked);
                    }
                }
            }

            return actIndex;
        }

        /// <summary>
        /// Places the previously checked values, ends included, onto the new items. For example,
        /// positions 0, 0.5 and 1 on four items, whose positions are 0, 1/3, 2/3 and 1, land on
        /// items 0, 1 and 3; the middle position is equally far from items 1 and 2 and goes to 1.
        /// </summary>
        void distributeValues(int intervalSize, List<double> prevCheckedValues)
        {
            double nextMin;
            int dx;
            double dist;

            // if there are more checked values than the size, remove the middle ones
            if (prevCheckedValues.Count > intervalSize)
            {
                // repeat until the size  matches
                while (prevCheckedValues.Count != intervalSize)
                {
                    nextMin = 1.0E30;
                    dx = -1;

                    // The candidate whose two neighbours are closest together is removed, since it
                    // adds the least spread; the ends are never removed. With values 100, 90, 85,
                    // 50, 0 trimmed to four, the gaps are 15, 40 and 85, so 90 goes.
                    for (var i = 1; i < prevCheckedValues.Count - 1; i++)
                    {
                        dist = prevCheckedValues[i - 1] - prevCheckedValues[i + 1];

                        if (nextMin > dist)
                        {
                            nextMin = dist;
                            dx = i;
                        }
                    }

                    prevCheckedValues.RemoveAt(dx);
                }

                // After trimming, there is exactly one value per new item, placed in order and all
                // checked.
                for (var i = 0; i < prevCheckedValues.Count; i++)
                {
                    ColorScaleItems[i].SetValue(prevCheckedValues[i]);
                    ColorScaleItems[i].SetIsCheckedValue(true);
                }

                return;
            }

            var actIndex = 0;

            for (var i = 0; i < savedValueRelPositions.Count; i++)
            {
                var actRelPos = savedValueRelPositions[i];
                for (var j = 0; j < ColorScaleItems.Count - 1; j++)
                {
                    var itemRelPos = j / (double)(ColorScaleItems.Count - 1);
                    var actNextPos = (j + 1) / (double)(ColorScaleItems.Count - 1);

                    // Finds the pair of new items bracketing the old position; an unchecked one is
                    // taken if its partner is checked, resolveConflict makes room if both are
                    // checked, and otherwise the nearer item wins, with ties going to the lower
                    // index.
                    if (itemRelPos <= actRelPos && actRelPos <= actNextPos)
                    {
                        var isChecked = ColorScaleItems[j].IsCheckedValue;
                        var isNextChecked = ColorScaleItems[j + 1].IsCheckedValue;

                        if (!isChecked & isNextChecked)
                        {
                            actIndex = j;
                        }
                        else if (isChecked && !isNextChecked)
                        {
                            actIndex = j + 1;
                        }
                        else if (isChecked && isNextChecked)
                        {
                            actIndex = resolveConflict(true, j);
                        }
                        else if (actRelPos - itemRelPos <= actNextPos - actRelPos)
                        {
                            actIndex = j;
                        }
                        else
                        {
                            actIndex = j + 1;
                        }

                        ColorScaleItems[actIndex].SetValue(prevCheckedValues[i]);
                        ColorScaleItems[actIndex].SetIsCheckedValue(true);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Places the previously checked colors onto the colored items of the new list, in the same
        /// way distributeValues places values.
        /// </summary>
        void distributeColors(int intervalSize, List<Color> prevCheckedColors)
        {
            // if there are more checked values than the size, remove the middle ones
            if (prevCheckedColors.Count > intervalSize - IsoAreasReduction)
            {
                var list = new ObservableCollection<Color>();
                // When the colors outnumber the colored items, they are sampled at rounded
                // multiples of step; five colors into three items give step 2 and indices 0, 2 and
                // 4, and into four items give step 4/3 and indices 0, 1, 3 and 4.
                var step = (prevCheckedColors.Count - 1) / (double)(intervalSize - IsoAreasReduction - 1);
                var fstep = 0.0;

                for (var i = 0; i < prevCheckedColors.Count;)
                {
                    list.Add(prevCheckedColors[i]);
                    fstep += step;
                    i = (int)Math.Round(fstep);
                }

                for (var i = 0; i < list.Count; i++)
                {
                    ColorScaleItems[i].SetColor(list[i]);
                    ColorScaleItems[i].SetIsCheckedColor(true);
                }

                return;
            }

            var actIndex = 0;
            // Placement uses only the colored items, so the colorless last item in iso mode is
            // never chosen.
            var intervalsNumber = ColorScaleItems.Count - IsoAreasReduction;

            for (var i = 0; i < savedColorRelPositions.Count; i++)
            {
                var actRelPos = savedColorRelPositions[i];
                for (var j = 0; j < intervalsNumber - 1; j++)
                {
                    var itemRelPos = j / (double)(intervalsNumber - 1);
                    var actNextPos = (j + 1) / (double)(intervalsNumber - 1);

                    if (itemRelPos <= actRelPos && actRelPos <= actNextPos)
                    {
                        var isChecked = ColorScaleItems[j].IsCheckedColor;
                        var isNextChecked = ColorScaleItems[j + 1].IsCheckedColor;

                        if (!isChecked & isNextChecked)
                        {
                            actIndex = j;
                        }
                        else if (isChecked && !isNextChecked)
                        {
                            actIndex = j + 1;
                        }
                        else if (isChecked && isNextChecked)
                        {
                            actIndex = resolveConflict(false, j);
                        }
                        else if (actRelPos - itemRelPos <= actNextPos - actRelPos)
                        {
                            actIndex = j;
                        }
                        else
                        {
                            actIndex = j + 1;
                        }

                        ColorScaleItems[actIndex].SetColor(prevCheckedColors[i]);
                        ColorScaleItems[actIndex].SetIsCheckedColor(true);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the items for a new count: it gathers the checked values, always including both
        /// ends, and the checked colors, creates blank items, places the gathered entries near
        /// their old relative positions, interpolates the rest, and then refreshes the labels, the
        /// display list and the palette.
        /// </summary>
        void setupColorScale(int numberOfThresholds)
        {
            var first_value_checked = ColorScaleItems.First().IsCheckedValue;
            var last_value_checked = ColorScaleItems.Last().IsCheckedValue;
            var prevCheckedValues = ColorScaleItems
                .Where(i => i.IsCheckedValue)
                .Select(i => i.ScaleValue)
                .ToList();

            // The ends are added even when unchecked so this list matches savedValueRelPositions,
            // which always records both ends; the two stay aligned only if the positions were
            // recorded after the last check change.
            if (!first_value_checked)
            {
                prevCheckedValues.Insert(0, ColorScaleItems.First().ScaleValue);
            }

            if (!last_value_checked) 
            {
                prevCheckedValues.Add(ColorScaleItems.Last().ScaleValue);
            }

            var prevCheckedColors = ColorScaleItems.Where(i => i.IsCheckedColor).Select(i => i.ScaleColor).ToList();

            // A new collection object replaces the list, so code still holding the previous
            // collection sees only the old items.
            ColorScaleItems = new ObservableCollection<ColorScaleItem>();
            for (var i = 0; i < numberOfThresholds; i++)
            {
                // Id is set to the position, which the interpolation code uses as an index.
                ColorScaleItems.Add(new ColorScaleItem(i, 0, Colors.Black, false, false, this));
            }

            distributeValues(numberOfThresholds, prevCheckedValues);
            distributeColors(numberOfThresholds, prevCheckedColors);

            InterpolateColorsBetweenChecked();
            InterpolateValuesBetweenChecked();

            // In iso mode the last item is emptied only after interpolation, so it cannot take
            // part as a color source.
            if (DrawIsoAreas)
            {
                ColorScaleItems.Last().SetColor(HelperFunctions.ArgbToColor(0, 0, 0, 0));
                ColorScaleItems.Last().SetIsCheckedColor(false);
                ColorScaleItems.Last().CanColorCheck = false;
            }
            else
            {
                ColorScaleItems.Last().CanColorCheck = true;
            }

            // The original end flags are restored, so an end the user had not checked becomes
            // unchecked again while keeping its carried-over value.
            ColorScaleItems.First().SetIsCheckedValue(first_value_checked);
            ColorScaleItems.Last().SetIsCheckedValue(last_value_checked);

            UpdateValuesAsText();
            UpdateRichColorScaleItems();
            UpdateColorsInColorPickers();
        }
    }
}
