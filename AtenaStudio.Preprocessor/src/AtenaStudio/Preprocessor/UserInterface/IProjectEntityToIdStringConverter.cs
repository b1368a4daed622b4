/*
 * Formats a single project entity as its Id text for display bindings; reverse conversion throws
 * NotImplementedException.
 */
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public sealed class IProjectEntityToIdStringConverter : MarkupExtension, IValueConverter
    {
        private IProjectEntityToIdStringConverter _instance = null;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var entity = value as IProjectEntity;
            // Anything that is not an IProjectEntity, null included, converts to null instead of
            // an empty string.
            if (entity != null)
            {
                return entity.Id.ToString();
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lazily creates one converter per extension object and reuses it on later calls.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
            {
                _instance = new IProjectEntityToIdStringConverter();
            }

            return _instance;
        }
    }
}
