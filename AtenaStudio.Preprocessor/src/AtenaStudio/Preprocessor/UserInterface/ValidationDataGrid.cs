using System.Reflection;
using System.Windows.Controls;
using System.Windows.Input;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Defines a DataGrid that is capable of cell/row validation.
    /// </summary>
    public class ValidationDataGrid : DataGrid
    {
        /// <summary>
        /// The grid's private validation flags are read by reflection. If a property is not found,
        /// its flag stays false and the override leaves the base result unchanged.
        /// </summary>
        protected override void OnCanExecuteBeginEdit(CanExecuteRoutedEventArgs e)
        {
            bool hasCellValidationError = false;
            bool hasRowValidationError = false;

            const BindingFlags bindingFlagsUseReflection =
                BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy;

            PropertyInfo pi_HasCellValidationError =
                this.GetType().BaseType.GetProperty("HasCellValidationError", bindingFlagsUseReflection);

            PropertyInfo pi_HasRowValidationError =
                this.GetType().BaseType.GetProperty("HasRowValidationError", bindingFlagsUseReflection);

            if (pi_HasCellValidationError != null)
            {
                hasCellValidationError = ((bool)pi_HasCellValidationError.GetValue(this, null));
            }

            if (pi_HasRowValidationError != null)
            {
                hasRowValidationError = ((bool)pi_HasRowValidationError.GetValue(this, null));
            }

            // Let the base call set CanExecute to true
            base.OnCanExecuteBeginEdit(e);

            // Now, let us decide if we need to override and set it to false
            if (!e.CanExecute && !hasCellValidationError && hasRowValidationError)
            {
                // At this point, the base call returned false, but we have determined that
                // it did so only because of a row validation error. In other words,
                // the cell itself has no validation errors, and we should allow editing
                // as long as the Validation.ErrorTemplate on this cell is not a visual
                // indication of the row validation error.
                e.CanExecute = true;
                // CanExecute is forced back to true only when the block comes from a row error
                // alone. A cell error still prevents editing.
                e.Handled = true;
            }
        }
    }
}
