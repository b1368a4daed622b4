/*
 * Represents one row of a function table: a single horizontal value plus one vertical value per
 * vertical series. Only the vertical series currently selected in the parent AmFunctionViewModel
 * is exposed, through VerticalValue. Editing either value first runs the on-change functions of
 * the material parameters attached to the parent function, then raises ValueChanged with a column
 * number, then PropertyChanged. The column number is 1 for horizontal and the selected series
 * index + 2 for vertical. The IDataErrorInfo indexer checks each edited value against the previous
 * row and the series' range rules, recording the outcome in the four Is...Valid flags.
 */
using System;
using System.ComponentModel;
using System.Linq;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class AmFunctionRecord : ObservableObject, IDataErrorInfo
    {
        /// <summary>
        /// A value has been changed
        /// </summary>
        public event Action<double, int, int> ValueChanged;
        #region Fields

        /// <summary>
        /// Owner of this record; it supplies the function definition, the selected vertical series
        /// and the FunctionRecords list used by the monotonicity check.
        /// </summary>
        AmFunctionViewModel parentFunctionVM;
        double horizontalValue;
        /// <summary>
        /// Holds one entry per vertical series of the parent function, in the same order as
        /// Function.VerticalSeries.
        /// </summary>
        double[] verticalValues;
        int recordNumber;

        #endregion

        #region Constructors

        /// <summary>
        /// Keeps the given array reference rather than a copy, so the caller's array and this
        /// record see the same element edits; all validity flags start true until the indexer runs.
        /// </summary>
        public AmFunctionRecord(double horizontalValue, double[] verticalValues, AmFunctionViewModel parentFunctionVM)
        {
            this.horizontalValue = horizontalValue;
            this.verticalValues = verticalValues;
            this.parentFunctionVM = parentFunctionVM;
            IsHorizontalStandardValid = true;
            IsHorizontalLimitValid = true;
            IsVerticalStandardValid = true;
            IsVerticalLimitValid = true;
        }

        /// <summary>
        /// Duplicates the vertical array with ToArray so edits to the copy leave the source
        /// untouched, while the parent view model is shared; RecordNumber keeps its default of
        /// zero.
        /// </summary>
        public AmFunctionRecord(AmFunctionRecord record)
        {
            this.horizontalValue = record.HorizontalValue;
            this.verticalValues = record.VerticalValues.ToArray();
            this.parentFunctionVM = record.ParentVM;
            this.IsHorizontalLimitValid = record.IsHorizontalLimitValid;
            this.IsHorizontalStandardValid = record.IsHorizontalStandardValid;
            this.IsVerticalStandardValid = record.IsVerticalStandardValid;
            this.IsVerticalLimitValid = record.IsVerticalLimitValid;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Parent View Model
        /// </summary>
        public AmFunctionViewModel ParentVM
        {
            get { return parentFunctionVM; }
        }

        /// <summary>
        /// Vertical values index from value arrays
        /// </summary>
        public int VerticalValueIndex
        {
            // Looked up on every access, so changing the parent's SelectedVerticalSeries
            // immediately changes which array element VerticalValue reads and writes; with series
            // [A, B, C] and B selected the index is 1.
            get { return ParentVM.Function.VerticalSeries.IndexOf(ParentVM.SelectedVerticalSeries); }
        }

        /// <summary>
        /// Record number
        /// </summary>
        public int RecordNumber
        {
            get { return recordNumber; }
            set
            {
                if (recordNumber != value)
                {
                    recordNumber = value;
                    RaisePropertyChanged(nameof(RecordNumber));
                }
            }
        }

        /// <summary>
        /// Vertical values
        /// </summary>
        public double[] VerticalValues
        {
            get { return verticalValues; }
            set
            {
                // Compares array references, not contents, so edits made inside the same array
                // raise no notification here.
                if (verticalValues != value)
                {
                    verticalValues = value;
                    RaisePropertyChanged(nameof(VerticalValues));
                }
            }
        }

        /// <summary>
        /// Vertical value
        /// </summary>
        public double VerticalValue
        {
            get { return VerticalValues[this.VerticalValueIndex]; }
            set
            {
                // Writes into the shared array in place; the index is offset by 2 so vertical
                // columns follow horizontal column 1, e.g. with the second series selected (index
                // 1) the reported column is 3.
                if (VerticalValues[this.VerticalValueIndex] != value)
                {
                    VerticalValues[this.VerticalValueIndex] = value;
                    // Dependent on-change functions run to completion before ValueChanged and
                    // PropertyChanged fire.
                    this.executeOnChangeFunctions(this.VerticalValueIndex+2);
                    ValueChanged?.Invoke(this.VerticalValue, this.recordNumber, this.VerticalValueIndex + 2);                    
                    RaisePropertyChanged(nameof(VerticalValue));
                }
            }
        }

        /// <summary>
        /// Horizontal value
        /// </summary>
        public double HorizontalValue
        {
            get { return horizontalValue; }
            set
            {
                if (horizontalValue != value)
                {
                    horizontalValue = value;
                    this.executeOnChangeFunctions(1);
                    ValueChanged?.Invoke(this.HorizontalValue, this.recordNumber, 1);
                    RaisePropertyChanged(nameof(HorizontalValue));
                }
            }
        }

        /// <summary>
        /// Is horizontal value standard
        /// </summary>
        public bool IsHorizontalStandardValid { get; private set; }

        /// <summary>
        /// Is horizontal value within limits
        /// </summary>
        public bool IsHorizontalLimitValid { get; private set; }

        /// <summary>
        /// Is vertical value standard
        /// </summary>
        public bool IsVerticalStandardValid { get; private set; }

        /// <summary>
        /// Is vertical value within limits
        /// </summary>
        public bool IsVerticalLimitValid { get; private set; }

        #endregion

        #region IDataErrorInfo Members

        public string Error
        {
            // No object-level error is reported; all validation is per property through the
            // indexer.
            get { return string.Empty; }
        }

        public string this[string columnName]
        {
            get
            {
                string result = string.Empty;

                // Only HorizontalValue and VerticalValue are checked; any other column name yields
                // an empty string, meaning no error.
                switch (columnName)
                {
                    case "HorizontalValue":

                        // Flags are reset first so a value that failed earlier becomes valid again
                        // once it passes every check.
                        IsHorizontalLimitValid = true;
                        IsHorizontalStandardValid = true;

                        // Checks run in a fixed order: monotonicity, then limit range (checked as
                        // Error), then standard range (checked as Warning). The first failure
                        // breaks out, so only one message is returned and a monotonicity failure
                        // leaves both flags true.
                        if (parentFunctionVM.Function.HorizontalSeries.MustBeMonotone && !isMonotone(HorizontalValue, true))
                        {
                            result = "ErrorType=SimplicityError;; ErrorContent=Value " + HorizontalValue.ToString() + " is not in decreasing or increasing order.";
                            break;
                        }

                        Rule horizontalLimitRule = parentFunctionVM.Function.HorizontalSeries.LimitRangesRule;

                        // A null rule skips the check, so a series without ranges accepts any
                        // value.
                        if (horizontalLimitRule != null && !Validator.IsContained<double>(horizontalLimitRule, HorizontalValue, ErrorType.Error))
                        {
                            result = Validator.ErrorMessageExt;
                            IsHorizontalLimitValid = false;
                            break;
                        }

                        Rule horizontalStandardRule = parentFunctionVM.Function.HorizontalSeries.StandardRangesRule;

                        if (horizontalStandardRule != null && !Validator.IsContained<double>(horizontalStandardRule, HorizontalValue, ErrorType.Warning))
                        {
                            result = Validator.ErrorMessageExt;
                            IsHorizontalStandardValid = false;
                            break;
                        }

                        break;

                    case "VerticalValue":

                        IsVerticalLimitValid = true;
                        IsVerticalStandardValid = true;

                        // Same sequence as the horizontal case, applied to the selected vertical
                        // series.
                        if (parentFunctionVM.SelectedVerticalSeries.MustBeMonotone && !isMonotone(VerticalValue, false))
                        {
                            result = "ErrorType=SimplicityError;; ErrorContent=Value " + VerticalValue.ToString() + " is not in decreasing or increasing order.";
                            break;
                        }

                        Rule verticalLimitRule = parentFunctionVM.SelectedVerticalSeries.LimitRangesRule;

                        if (verticalLimitRule != null && !Validator.IsContained<double>(verticalLimitRule, VerticalValue, ErrorType.Error))
                        {
                            result = Validator.ErrorMessageExt;
                            IsVerticalLimitValid = false;
                            break;
                        }

                        Rule verticalStandardRule = parentFunctionVM.SelectedVerticalSeries.StandardRangesRule;

                        if (verticalStandardRule != null && !Validator.IsContained<double>(verticalStandardRule, VerticalValue, ErrorType.Warning))
                        {
                            result = Validator.ErrorMessageExt;
                            IsVerticalStandardValid = false;
                            break;
                        }

                        break;
                    default:
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// The direction is fixed by the first two records: if the second is greater than the
        /// first, each record must be strictly greater than its predecessor, otherwise strictly
        /// smaller. For horizontal values 0, 2, 5 the step 2 − 0 is positive, so 5 passes because 5
        /// − 2 &gt; 0, while 1 would fail. Equal neighbours always fail.
        /// </summary>
        private bool isMonotone(double value, bool checkHorizontalValue)
        {
            var index = this.parentFunctionVM.FunctionRecords.IndexOf(this);
            // The first record has no predecessor and is accepted; this also keeps
            // FunctionRecords[1] below from being read when the list holds a single record.
            if (index == 0)
                return true;

            var prev = this.parentFunctionVM.FunctionRecords[index - 1];
            var first = this.parentFunctionVM.FunctionRecords[0];
            var second = this.parentFunctionVM.FunctionRecords[1];

            // Vertical comparisons use each record's VerticalValue, which reads the same selected
            // series index for every record.
            if (checkHorizontalValue)
                if (second.HorizontalValue - first.HorizontalValue > 0d)
                    return (HorizontalValue - prev.HorizontalValue > 0d);
                else
                    return (HorizontalValue - prev.HorizontalValue < 0d);
            else
            if (second.VerticalValue - first.VerticalValue > 0d)
                return (VerticalValue - prev.VerticalValue > 0d);
            else
                return (VerticalValue - prev.VerticalValue < 0d);
        }

        /// <summary>
        /// Executes all Onchange Functions from undefined paramenters, which uses variable
        /// of this material. This function is executed when a value of the function has been changed by user.
        /// </summary>
        /// <param name="columnNumber">Number of the changed column</param>
        private void executeOnChangeFunctions(int columnNumber)
        {
            // Nothing runs when the parent function has no attached material parameters.
            var materialParams = this.parentFunctionVM.Function.ParentMaterialParameters;
            if (materialParams == null || materialParams.Count() <= 0)
                return;

            foreach (var param in materialParams)
            {
                // ActiveState.TemplatedObject is set to each parameter's owner before its
                // on-change function runs, and stays on the last owner after the loop.
                ActiveState.TemplatedObject = param.ParentObject;
                param.ParentObject.ExecuteOnChangeFunction(param, this.recordNumber, columnNumber);
            }
        }


        #endregion

        #region Operators

        /// <summary>
        /// Adds component-wise; r1 (1, [2, 4]) plus r2 (3, [1, 1]) gives (4, [3, 5]). When the
        /// vertical arrays differ in length, r1 itself is returned instead of a new record.
        /// </summary>
        public static AmFunctionRecord operator +(AmFunctionRecord r1, AmFunctionRecord r2)
        {
            if (r1.VerticalValues.Length != r2.VerticalValues.Length)
                return r1;

            double hValue = r1.HorizontalValue + r2.HorizontalValue;
            double[] vValues = new double[r1.VerticalValues.Length];

            for (int i = 0; i < vValues.Length; i++)
                vValues[i] = r1.VerticalValues[i] + r2.VerticalValues[i];

            // The new record belongs to r1's parent, with all flags true and RecordNumber zero.
            return new AmFunctionRecord(hValue, vValues, r1.parentFunctionVM);
        }

        /// <summary>
        /// Subtracts component-wise under the same length rule as addition.
        /// </summary>
        public static AmFunctionRecord operator -(AmFunctionRecord r1, AmFunctionRecord r2)
        {
            if (r1.VerticalValues.Length != r2.VerticalValues.Length)
                return r1;

            double hValue = r1.HorizontalValue - r2.HorizontalValue;
            double[] vValues = new double[r1.VerticalValues.Length];

            for (int i = 0; i < vValues.Length; i++)
                vValues[i] = r1.VerticalValues[i] - r2.VerticalValues[i];

            return new AmFunctionRecord(hValue, vValues, r1.parentFunctionVM);
        }

        /// <summary>
        /// Divides every value using double arithmetic, so a zero divisor gives infinities or NaN
        /// instead of throwing; with + it yields midpoints, e.g. (r1 + r2) / 2 on the example above
        /// is (2, [1.5, 2.5]). Unlike + and −, the row number is carried over.
        /// </summary>
        public static AmFunctionRecord operator /(AmFunctionRecord r1, double div)
        {
            double hValue = r1.HorizontalValue / div;
            double[] vValues = new double[r1.VerticalValues.Length];

            for (int i = 0; i < vValues.Length; i++)
                vValues[i] = r1.VerticalValues[i] / div;

            return new AmFunctionRecord(hValue, vValues, r1.parentFunctionVM)
            {
                RecordNumber = r1.RecordNumber
            };
        }
        #endregion
    }
}
