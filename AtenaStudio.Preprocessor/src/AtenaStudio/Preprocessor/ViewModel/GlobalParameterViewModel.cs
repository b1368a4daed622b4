/*
 * Wraps one global parameter for display in a list of search suggestions. It passes through the
 * parameter's name, expression and computed result. It adds a copy of the name with marker strings
 * around the part that matched the search text given at construction.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Windows;
using CheckBox = System.Windows.Controls.CheckBox;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class GlobalParameterViewModel : ObservableObject
    {
        private GlobalParameter _parameter;
        /// <summary>
        /// Search text this item was found by; it only affects NameSnippet.
        /// </summary>
        private String _subText;

        public GlobalParameterViewModel(GlobalParameter parameter, String subText)
        {
            this._parameter = parameter;
            this._subText = subText;
        }

        public String Name
        {
            get
            {
                return this._parameter.Name;
            }
        }

        /// <summary>
        /// Matching ignores case, but the markers go into the original name. For "Width" and
        /// sub-text "id", startIndex is 1, so "|~S~|" goes in at 1 and endIndex is 1 + 5 + 2 = 8.
        /// The result is "W|~S~|id|~E~|th".
        /// </summary>
        public String NameSnippet
        {
            get
            {
                if (String.IsNullOrWhiteSpace(this._subText))
                    return this.Name;

                var text = this.Name;
                var textLower = text.ToLower();
                var subTextLower = this._subText.ToLower();

                int startIndex = textLower.IndexOf(subTextLower);
                // The end marker's position is shifted by the length of the start marker inserted
                // just before it.
                int endIndex = (startIndex + "|~S~|".Length) + this._subText.Length;

                return text.Insert(startIndex, "|~S~|").Insert(endIndex, "|~E~|");
            }
        }

        public String Expression
        {
            get
            {
                return this._parameter.ExpressionObject.Expression;
            }
        }

        public double ExpressionResult { get { return this._parameter.ExpressionObject.Result; } }

        public GlobalParameter Parameter
        {
            get
            {
                return _parameter;
            }
        }

        /// <summary>
        /// Collapsed when the expression is already a plain number, since the result would only
        /// repeat it.
        /// </summary>
        public Visibility ExpressionResultVisibility
        {
            get
            {
                double value;

                var isValue = ParserHelper.TryParse(this.Expression, out value, MessageDisplayType.None, true);
                if (isValue)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }
    }
}
