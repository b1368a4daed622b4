/*
 * Converts a set of project entities into its element count for one-way bindings; ConvertBack is
 * not supported and throws.
 */
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public sealed class IProjectEntitiesToCountConverter : MarkupExtension, IValueConverter
    {
        private IProjectEntitiesToCountConverter _instance = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var entities = value as IEnumerable<IProjectEntity>;
            // Any value that is not an entity sequence, including null, yields 0; Count enumerates
            // the sequence on every conversion.
            return entities != null ? entities.Count() : 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each extension object creates one converter on first use and returns that same converter
        /// on later calls.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
            {
                _instance = new IProjectEntitiesToCountConverter();
            }

            return _instance;
        }
    }
}
