/*
 * Adds to the element-type base a helper for a button that toggles display of FE segments. When
 * shown, the button offers RestoreViewContent and carries false. Otherwise it shows the fixed
 * label and carries true.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    public abstract class RETypesControl : ElementTypesControl
    {
        public const string ShowApproximatedReinfsContent = "Show FE segments";

        public RETypesControl(EntityDataTypes type) : base(type)
        {
        }

        protected void ApproximatedReinfsShowAll_Raised(bool shown, Button button)
        {
            if (shown)
            {
                button.Content = RestoreViewContent;
                button.CommandParameter = false;
            }
            else
            {
                button.Content = ShowApproximatedReinfsContent;
                button.CommandParameter = true;
            }
        }


        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
