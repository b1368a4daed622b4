/*
 * Converts between a set of project entities and a comma-separated text of their names for two-way
 * binding. Convert collects each entity's Name, optionally sorted, and joins the names with
 * ConvertHelper. ConvertBack splits the edited text with ParserHelper and resolves each name back
 * to an entity through DataHelper.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using System.Windows.Markup;

using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public sealed class IProjectEntitiesToNamesStringConverter : MarkupExtension, IValueConverter
    {
        private IProjectEntitiesToNamesStringConverter _instance;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var entities = value as IEnumerable<IProjectEntity>;
            if (entities != null && entities.Count() > 0)
            {
                List<string> nameList = new List<string>();
                foreach (var entity in entities)
                {
                    nameList.Add(entity.Name);
                }

                // Any non-null parameter turns on sorting by name with the default string
                // comparer. Without a parameter, names keep their enumeration order.
                return ConvertHelper.ToStringSeparatedByComma(parameter != null ? nameList.OrderBy(i => i).ToArray() : nameList.ToArray());
            }
            else if (entities == null || entities.Count() == 0)
            {
                // A null value, a value that is not an entity sequence, or an empty sequence shows
                // as null.
                return null;
            }
            else
            {
                return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IProjectEntity entity;
            // Names that DataHelper cannot find are dropped without notice. If the text cannot be
            // parsed at all, an empty array is returned instead.
            if (ParserHelper.TryParseArraySeparatedByComma(value.ToString(), out string[] entityArray, MessageDisplayType.MLCenter))
            {
                var entities = new List<IProjectEntity>();
                foreach (var item in entityArray)
                {
                    if (DataHelper.TryFindEntity(item, out entity))
                    {
                        entities.Add(entity);
                    }
                }

                return entities.ToArray();
            }
            else
            {
                return new IProjectEntity[] { };
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (_instance == null)
                _instance = new IProjectEntitiesToNamesStringConverter();

            return _instance;
        }
    }
}
