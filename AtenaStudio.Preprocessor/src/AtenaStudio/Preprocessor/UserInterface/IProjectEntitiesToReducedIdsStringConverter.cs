/*
 * Turns a set of project entities into a comma-separated string of their Ids through
 * ConvertHelper, with an optional limit read from the binding's ConverterParameter.
 */
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public sealed class IProjectEntitiesToReducedIdsStringConverter : MarkupExtension, IValueConverter
    {
        private IProjectEntitiesToReducedIdsStringConverter _instance = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var entities = value as IEnumerable<IProjectEntity>;
            // An empty value or one that is not an entity sequence returns null, so the bound
            // target receives no text.
            if (entities != null && entities.Count() > 0)
            {
                int stringsLimit;
                int parsedLimit;
                // Any parameter whose text parses as an integer sets the limit, for example "5"
                // passes 5; a missing or non-numeric parameter passes -1.
                if (parameter != null && int.TryParse(parameter.ToString(), out parsedLimit) == true)
                {
                    stringsLimit = parsedLimit;
                }
                else
                {
                    stringsLimit = -1;
                }
                // The Ids are copied to an array in the sequence's order before being joined.
                return ConvertHelper.ToStringSeparatedByComma(entities.Select(i => i.Id).ToArray(), maxValuesLength: stringsLimit);
            }
            else if (entities == null || entities.Count() == 0)
            {
                return null;
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Creates its converter on the first call and returns that same object afterwards.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
            {
                _instance = new IProjectEntitiesToReducedIdsStringConverter();
            }

            return _instance;
        }
    }
}
