/*
 * Builds a diagram series whose values come from an arithmetic expression over the labels of other
 * series in a parent Diagram. Create pulls identifier words out of the expression, resolves each
 * one to a DiagramSeries of the diagram by its Label, and then builds the instance. It picks a
 * numbered title and a cached color, and evaluates the expression through
 * PostProcess.EvaluateExpression. Evaluation runs twice, once over the full value lists and once
 * over the per-step lists, each cut to the shortest list among the included series. The color
 * cache is static, so every instance shares it.
 */
using RennoVex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace AtenaStudio.ObjectModel
{
    public class DiagramComplexSeries : INotifyPropertyChanged
    {
        // Domain members ------------------------------------------------------

        private static Dictionary<string, Color> colorCache = new Dictionary<string, Color>();

        private string title;
        private Color color;
        private string expression;
        private bool show;
        private bool autoUpdateLabels;

        /// <summary>
        /// Result over the full value lists, and below it the result over the per-step lists; each
        /// is null until its evaluation succeeds.
        /// </summary>
        private double[] values;
        private double[] valuesPerSteps;

        private Diagram diagram;
        /// <summary>
        /// Resolved series, in order of first appearance in the expression, with no duplicates.
        /// </summary>
        private List<DiagramSeries> includedSeries;

        // Static members ----------------------------------------------------

        public static bool TryFindLabelsInExpression(
            string expression,
            out List<string> includedLabels,
            out string error)
        {
            includedLabels = null;
            error = null;

            if (string.IsNullOrWhiteSpace(expression))
            {
                error = "Expression is empty";
                return false;
            }

            // Example: "C + (B * 0.5) + math.sqrt(A)" matches C, B, math, sqrt and A; "0.5" starts
            // with a digit and matches nothing.
            string keywordPattern = @"[a-zA-Z_]+[a-zA-Z0-9]*";

            try
            {
                MatchCollection founds = Regex.Matches(expression, keywordPattern);

                includedLabels = new List<string>();
                foreach (Match m in founds)
                {
                    string matchString = m.ToString();
                    // Words followed by "(" are function calls, such as "sqrt", and "math" is the
                    // function prefix; none of them is returned as a label.
                    int next = m.Index + m.Length;
                    // Whitespace is skipped so that "sqrt (A)" is also treated as a function call.
                    while (next < expression.Length && char.IsWhiteSpace(expression[next]))
                        next++;
                    // "cos" and "sin" are skipped even without a following "(", so a series cannot
                    // be labelled with them. For the example above the labels left are C, B and A.
                    if (matchString == "math" || matchString == "cos" || matchString == "sin"
                        || (next < expression.Length && expression[next] == '('))
                        continue;

                    // add labels that are not known keywords
                    includedLabels.Add(m.ToString());
                }
                // Distinct keeps the first occurrence of each label, which fixes the order of the
                // series and of the rows passed to the evaluator.
                includedLabels = includedLabels.Distinct().ToList();

                return true;
            }
            catch (Exception ex)
            {
                // A regex failure is reported through error, with a false result.
                error = ex.Message;
                return false;
            }
        }

        private static bool tryFindIncludedSeries(string expression, Diagram diagram, out List<DiagramSeries> includedSeries, out string error)
        {
            includedSeries = null;
            error = null;

            // A null diagram fails with error left null, so Create then returns null with no
            // message.
            if (diagram == null)
                return false;

            // find labels which are included in expression for example "C + (B * 0.5) + math.sqrt(A)"
            List<string> includedLabels;
            if (!TryFindLabelsInExpression(expression, out includedLabels, out error))
                return false;

            // find included series which dependence on labels which are included in expression
            includedSeries = new List<DiagramSeries>();

            foreach (string label in includedLabels)
            {
                // Labels are compared case-sensitively, and the first series with a matching label
                // wins. One unknown label fails the whole expression.
                var foundSeries = diagram.DiagramSeries.FirstOrDefault(s => s.Label == label);
                if (foundSeries == null)
                {
                    error = $"Not found series label: \"{label}\"";
                    return false;
                }

                includedSeries.Add(foundSeries);
            }

            return true;
        }

        /// <summary>
        /// Returns null only when the labels cannot be resolved. An instance whose evaluation
        /// failed is still returned, with the evaluator's message in error.
        /// </summary>
        public static DiagramComplexSeries Create(string expression, Diagram diagram, out string error)
        {
            if (!tryFindIncludedSeries(expression, diagram, out List<DiagramSeries> includedSeries, out error))
                return null;

            return new DiagramComplexSeries(expression, includedSeries, diagram, out error);
        }

        // Construction and destruction ----------------------------------------

        /// <summary>
        /// Creates default constructor for deserialization.
        /// </summary>
        public DiagramComplexSeries()
        {
            // A deserialized instance has no diagram and no included series. Setting Expression
            // fails until SetDiagram has been called.
            initDefaultValues();
        }

        /// <summary>
        /// The fields are assigned before setup because setup reads diagram to number the title.
        /// The out error comes from the last UpdateValues.
        /// </summary>
        private DiagramComplexSeries(string expression, List<DiagramSeries> includedSeries, Diagram parentDiagram, out string error)
        {
            this.expression = expression;
            this.diagram = parentDiagram;
            this.includedSeries = includedSeries;

            initDefaultValues();

            setupPropertiesDependingOnMonitorData();

            UpdateValues(out error);
        }

        // Public properties ---------------------------------------------------

        public Diagram Diagram { get { return diagram; } }

        public string Expression
        {
            get => expression;
            set
            {
                if (expression != value)
                {
                    // update only it is necesarry (to vain performance reasons)

                    // try parse expression, keep the current one if value is invalid
                    if (tryFindIncludedSeries(value, diagram,
                        out List<DiagramSeries> includedSeries,
                        out string error))
                    {
                        expression = value;
                        this.includedSeries = includedSeries;
                        // Evaluation errors are dropped here, so an expression that resolves but
                        // fails to evaluate still becomes current, with null values.
                        UpdateValues(out _);
                        OnPropertyChanged(nameof(Expression));
                    }
                }
            }
        }

        public IEnumerable<DiagramSeries> IncludedSeries { get { return includedSeries; } }

        public bool Show
        {
            get { return show; }
            set { if (show != value) { show = value; OnPropertyChanged(nameof(Show)); } }
        }

        public string Title
        {
            get => title;
            set
            {
                if (title != value) { title = value; OnPropertyChanged(nameof(Title)); }
            }
        }

        public IEnumerable<double> Values { get { return values; } }

        public IEnumerable<double> ValuesPerSteps { get { return valuesPerSteps; } }

        public Color Color
        {
            get { return color; }
            set { if (color != value) { color = value; OnPropertyChanged(nameof(Color)); } }
        }

        public bool AutoUpdateLabels
        {
            get { return autoUpdateLabels; }
            set { if (autoUpdateLabels != value) { autoUpdateLabels = value; OnPropertyChanged(nameof(AutoUpdateLabels)); } }
        }

        // MVC pattern members -------------------------------------------------

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        // Public members ------------------------------------------------------
        /// <summary>
        /// Remove event listener to this object when this object is no longer in use (at Diagram Form close event)
        /// </summary>
        public void ResetEvents()
        {
            // Drops every subscriber at once, not just one handler.
            PropertyChanged = null;
        }

        public void SetDiagram(Diagram diagram)
        {
            // Only stores the reference; the included series and values are not recomputed.
            this.diagram = diagram;
        }

        /// <summary>
        /// Try to evaluate monitor expression from last values of included diagram series
        /// </summary>
        public bool UpdateValues(out string error)
        {
            error = null;
            // Both results are reset first, so a failure leaves null instead of stale data. If the
            // second evaluation fails, values stays set and valuesPerSteps stays null.
            values = null;
            valuesPerSteps = null;

            // With no included series, or if any series lacks Data, both results stay null and the
            // method still returns true.
            if (IncludedSeries != null && IncludedSeries.Count() > 0)
            {
                if (IncludedSeries.All(s => s.Data != null))
                {
                    // synchronize source data length to minimal
                    int minValues = IncludedSeries.Min(s => s.Data.GetValues().Count);
                    // Example: A has 10 values and B has 7, so each row is cut to its first 7
                    // values. The per-step lists are cut the same way, independently.
                    int minValuesPerStep = IncludedSeries.Min(s => s.Data.GetValuesPerStep().Count);

                    // Row i holds the data of the series whose label is at position i of the label
                    // array passed below.
                    double[][] stepValues = new double[IncludedSeries.Count()][];
                    double[][] valuesStep = new double[IncludedSeries.Count()][];
                    int si = 0;
                    foreach (var s in IncludedSeries)
                    {
                        stepValues[si] = s.Data.GetValues().GetRange(0, minValues).ToArray();
                        valuesStep[si] = s.Data.GetValuesPerStep().GetRange(0, minValuesPerStep).ToArray();
                        si++;
                    }

                    // evaluate expression
                    double[] newValues = null;
                    if (PostProcess.EvaluateExpression(Expression,
                        IncludedSeries
                            .Select(s => s.Label).ToArray(),
                        stepValues,
                        ref newValues,
                            ref error
                        ))
                        values = newValues;
                    else
                        return false;

                    double[] newValuesPerSteps = null;
                    if (PostProcess.EvaluateExpression(Expression,
                        IncludedSeries
                            .Select(s => s.Label).ToArray(),
                        valuesStep,
                        ref newValuesPerSteps,
                            ref error
                        ))
                        valuesPerSteps = newValuesPerSteps;
                    else
                        return false;
                }
            }

            return true;
        }

        // Other private  members background ---------------------------------------------


        private void initDefaultValues()
        {
            show = true;
            // show is set on its field directly, while AutoUpdateLabels goes through its setter.
            // No subscriber can exist yet during construction.
            AutoUpdateLabels = true;
        }

        private void setupPropertiesDependingOnMonitorData()
        {
            if (AutoUpdateLabels)
            {
                // When this series is not yet in the list, it takes the next number. With two
                // complex series already present the title is "Complex monitor #3".
                int index = diagram.DiagramComplexSeries.IndexOf(this);
                Title = string.Format("Complex monitor #{0}", index < 0 ? diagram.DiagramComplexSeries.Count + 1 : index + 1);
            }

            if (AutoUpdateLabels && !string.IsNullOrEmpty(Title))
            {
                string s = Title;

                // The first time a title is seen, it takes the palette entry at the cache size
                // modulo the palette length. With 8 colors and 9 cached titles it takes entry 1.
                // Because the cache is static, the same title gets the same color in every
                // diagram.
                if (!colorCache.TryGetValue(s, out Color c))
                    c = colorCache[s] = Diagram.DefaultColorsOfSeries[colorCache.Count % Diagram.DefaultColorsOfSeries.Length];

                Color = c;
            }

            // Errors are discarded here; the constructor evaluates again right after and reports
            // its own error.
            UpdateValues(out _);
        }
    }
}
