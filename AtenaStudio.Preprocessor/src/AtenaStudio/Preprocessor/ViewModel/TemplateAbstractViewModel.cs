/*
 * Base for dialogs that edit a templated project entity of type T, and decides whether an OK click
 * may close the dialog. Derived classes supply the error and warning checks. ResponseOnOKClick
 * runs the error check first and stops on any error with a message box. It then runs the warning
 * check and lets the user confirm or cancel. The Is... flags let derived code branch on which
 * entity kind T is.
 */
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Interfaces;
using System.Collections.Generic;
using System.Text;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public abstract class TemplateAbstractViewModel<T> : ObservableObject where T : IProjectEntity, ITemplated<T>
    {
        /// <summary>
        /// IsAssignableFrom tests whether a Material can be stored in a T. It is true when T is
        /// Material itself or a type Material derives from or implements, so a broad T can make
        /// more than one flag true.
        /// </summary>
        protected bool IsMaterial => typeof(T).IsAssignableFrom(typeof(Material));
        protected bool IsPlugin => typeof(T).IsAssignableFrom(typeof(Plugin));
        protected bool IsElementType => typeof(T).IsAssignableFrom(typeof(ElementType));
        protected bool IsREType => typeof(T).IsAssignableFrom(typeof(REType));
        protected bool IsBEType => typeof(T).IsAssignableFrom(typeof(BEType));
        protected bool IsAmCondition => typeof(T).IsAssignableFrom(typeof(AmCondition));
        protected bool IsAmInterval => typeof(T).IsAssignableFrom(typeof(AmInterval));
        protected bool IsAmTask => typeof(T).IsAssignableFrom(typeof(AmTask));

        /// <summary>
        /// Each returns true when at least one parameter fails, and hands the failing parameters
        /// back through the out argument for the message text.
        /// </summary>
        protected abstract bool HasValidationErrors(out IEnumerable<TemplateParameter<T>> parameters);
        protected abstract bool HasValidationWarnings(out IEnumerable<TemplateParameter<T>> parameters);

        public TemplateAbstractViewModel()
        {

        }

        public virtual bool ResponseOnOKClick()
        {
            IEnumerable<TemplateParameter<T>> parameters;
            // Errors are checked before warnings, so an invalid value blocks OK without the user
            // ever being asked to confirm a warning.
            if (HasValidationErrors(out parameters))
            {
                var message = new StringBuilder();
                message.AppendLine("These parameters have invalid values:");
                foreach (var item in TemplateParameter<T>.GetErrorResponse(parameters, AtenaStudio.Common.Validation.ErrorType.Error))
                    message.AppendLine(item);

                // The box offers only OK, so this branch always returns false and the user must
                // correct the values first.
                MessageBoxStd.Show(MessageType.Error, "Unacceptable values", message.ToString(), MessageBoxButton.OK);

                return false;
            }

            if (HasValidationWarnings(out parameters))
            {
                var message = new StringBuilder();
                message.AppendLine("These parameters have non-standard values:");
                foreach (var item in TemplateParameter<T>.GetErrorResponse(parameters, AtenaStudio.Common.Validation.ErrorType.Warning))
                    message.AppendLine(item);

                message.AppendLine("\nAre you sure that they are correct?");

                // Any result other than OK keeps the dialog open.
                if (MessageBoxStd.Show(MessageType.Question, "Non-standard values", message.ToString(), MessageBoxButton.OKCancel, MessageBoxDefaultButton.No) != MessageBoxResult.OK)
                    return false;
            }
                
            // Reached when there are no errors, and either no warnings or warnings the user
            // accepted.
            return true;
        }
    }
}
