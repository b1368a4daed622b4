/*
 * Base for the element-type list controls, with two helpers that flip a show button between a show
 * label and RestoreViewContent. Each helper takes the shown flag raised by a show command and sets
 * the button's content to match. It also stores the opposite flag in CommandParameter, so the next
 * click asks for the reverse action.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using System;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public abstract class ElementTypesControl : CollectionUserControl
    {
        protected readonly string ShowAllElementTypesContent = ElementTypes.ShowAllElTypes;

        public ElementTypesControl(EntityDataTypes type) : base(type)
        {
        }

        protected void ElementTypesShowAll_Raised(bool shown, Button button)
        {
            if (shown)
            {
                button.Content = RestoreViewContent;
                button.CommandParameter = false;
            }
            else
            {
                button.Content = ShowAllElementTypesContent;
                button.CommandParameter = true;
            }
        }

        protected void ElementTypesShowMainType_Raised(ElementMainType mainType, bool shown, Button button, string showContent)
        {
            if (shown)
            {
                button.Content = RestoreViewContent;
                // The tuple keeps the main type beside the inverted flag, so the parameter names
                // both the group and the direction the next click asks for.
                button.CommandParameter = new Tuple<ElementMainType, bool>(mainType, false);
            }
            else
            {
                button.Content = showContent;
                button.CommandParameter = new Tuple<ElementMainType, bool>(mainType, true);
            }
        }
    }
}
