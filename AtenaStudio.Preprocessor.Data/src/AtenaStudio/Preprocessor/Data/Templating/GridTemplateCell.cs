/*
 * Represents one row cell of a grid-valued template parameter, bound in the UI with its value,
 * enabled state and visibility. A cell finds its row from its position in the parent column's
 * GridValues list, so it stores no index and its row moves when rows are inserted or removed.
 * Writes to Value go through the parent's SetValue for that row, which in CommentTemplateParameter
 * calls this cell's SetValue. That method stores the value, notifies, and reports the change to
 * the parent in display form. Validation through IDataErrorInfo asks the parent whether the row is
 * valid.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace AtenaStudio.Preprocessor.Data.Templating
{
    public sealed class GridTemplateCell<T> : ObservableObject, IDataErrorInfo where T : IProjectEntity, ITemplated<T>
    {
        #region Attributes

        private object _value;
        private bool _isEnabled;
        private Visibility _visibility;

        #endregion

        #region Constructors

        public GridTemplateCell(TemplateParameter<T> columnParent, object value)
        {
            ParentColumnParameter = columnParent;
            _value = value;
            IsEnabled = true;
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Copies the value reference, enabled state and visibility, but attaches the copy to the
        /// new parent column.
        /// </summary>
        public GridTemplateCell(GridTemplateCell<T> originValue, TemplateParameter<T> newParent)
        {
            ParentColumnParameter = newParent;
            _value = originValue.Value;
            IsEnabled = originValue.IsEnabled;
            Visibility = originValue.Visibility;
        }

        #endregion

        #region Properties

        public TemplateParameter<T> ParentColumnParameter { get; private set; }

        public int RowIndex
        {
            // A linear search; it returns -1 once the cell is no longer in the parent's list.
            get => ParentColumnParameter.GridValues.IndexOf(this);
        }

        #endregion

        #region Methods

        public void SetValue(object value)
        {
            _value = value;
            RaisePropertyChanged(() => Value);
            // A detached cell, with RowIndex -1, still stores its value and notifies but triggers
            // no parent hooks.
            if (RowIndex >= 0)
            {
                ParentColumnParameter.ExecuteOnChangeFunction(RowIndex, ParentColumnParameter.GridColumnIndex);
                // The parent receives a display form: an entity's name, a bracketed
                // comma-separated list of names for an entity array, or otherwise the raw value.
                IProjectEntity entity = value as IProjectEntity;
                if (entity != null)
                {
                    ParentColumnParameter.OnGridRowParameterChanged(RowIndex, entity.Name, null);
                }
                else
                {
                    IProjectEntity[] entities = value as IProjectEntity[];
                    if (entities != null)
                    {
                        ParentColumnParameter.OnGridRowParameterChanged(RowIndex,
                            "[" + ConvertHelper.ToStringSeparatedByComma((from e in entities select e.Name).ToArray()) + "]", null);
                    }
                    else
                    {
                        ParentColumnParameter.OnGridRowParameterChanged(RowIndex, value, null);
                    }
                }
            }
        }

        #region IDataErrorInfo

        public string this[string columnName]
        {
            get
            {
                // Only Value is validated, and the row must pass both the parent's limit check and
                // its standard check.
                if (columnName == nameof(Value))
                {
                    if (!ParentColumnParameter.IsValidAt(RowIndex) || !ParentColumnParameter.IsStandardValidAt(RowIndex))
                    {
                        return AtenaStudio.Common.Validation.Validator.ErrorMessageExt;
                    }
                    return null;
                }
                return null;
            }
        }

        public string Error => null;

        #endregion

        #endregion

        #region Properties

        public object Value
        {
            get => _value;
            set
            {
                // On object this is a reference comparison, so two separately boxed equal numbers
                // still count as a change.
                if (_value != value)
                {
                    ParentColumnParameter.SetValue(value, RowIndex);
                }
            }
        }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;

                    RaisePropertyChanged(() => IsEnabled);
                    // Value is raised too, so bindings on Value query it again and revalidate.
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        public Visibility Visibility
        {
            get => _visibility;
            set
            {
                if (_visibility != value)
                {
                    _visibility = value;

                    RaisePropertyChanged(() => Visibility);
                    RaisePropertyChanged(() => Value);
                }
            }
        }

        public bool CanBeValidated
        {
            // Disabled cells and Hidden or Collapsed cells are excluded.
            get => IsEnabled && Visibility == Visibility.Visible;
        }
        #endregion
    }
}
