/*
 * A behaviour for a UserControl that, once the control has loaded, appends the keyboard gesture of
 * each contained button to that button's tooltip. The gesture is looked up from the button's
 * command and command parameter. If nothing matches and the parameter is one of several tuples
 * whose last item is a bool, the lookup is tried again with that bool removed. Buttons whose
 * parameter has no gesture and fits none of those tuples keep their tooltip unchanged.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using Microsoft.Xaml.Behaviors;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Button behaviour that shows gesture in tooltip, optionally adding to existing one.
    /// </summary>
    public sealed class GestureButtonBehaviour : Behavior<UserControl>
    {
        public GestureButtonBehaviour()
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // Buttons are searched when the control raises Loaded, once its visual tree has been
            // built.
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // Collects the ButtonBase descendants that exist at load time; buttons added later get
            // no gesture.
            var buttons = WpfHelper.GetVisualChildCollection<ButtonBase>(AssociatedObject);

            foreach (ButtonBase button in buttons)
            {
                var commandParameter = button.CommandParameter;

                // Skip if found
                if (setToolTip(button, commandParameter))
                {
                    continue;
                }

                // The trailing bool is dropped and the lookup is tried again, so
                // Tuple<MaterialType, bool>(m, true) is retried as just m.
                if (commandParameter is Tuple<MaterialType, bool>)
                {
                    commandParameter = (commandParameter as Tuple<MaterialType, bool>).Item1;
                }
                else if (commandParameter is Tuple<ElementMainType, bool>)
                {
                    commandParameter = (commandParameter as Tuple<ElementMainType, bool>).Item1;
                }
                else if (commandParameter is Tuple<BEMainType, bool>)
                {
                    commandParameter = (commandParameter as Tuple<BEMainType, bool>).Item1;
                }
                else if (commandParameter is Tuple<REMainType, bool>)
                {
                    commandParameter = (commandParameter as Tuple<REMainType, bool>).Item1;
                }
                else if (commandParameter is Tuple<SpringMainType, bool>)
                {
                    commandParameter = (commandParameter as Tuple<SpringMainType, bool>).Item1;
                }
                else if (commandParameter is Tuple<InterfaceMainType, bool>)
                {
                    commandParameter = (commandParameter as Tuple<InterfaceMainType, bool>).Item1;
                }
                else if (commandParameter is Tuple<GmObjectType, FEMeshParamsType, bool> tuple)
                {
                    // This three-item tuple is reduced to a new two-item tuple of its first two
                    // items, not to a single value.
                    commandParameter = new Tuple<GmObjectType, FEMeshParamsType>(tuple.Item1, tuple.Item2);
                }
                else if (commandParameter is Tuple<ConditionSubject, bool>)
                {
                    commandParameter = (commandParameter as Tuple<ConditionSubject, bool>).Item1;
                }
                else if (commandParameter is Tuple<MonitorSubject, bool>)
                {
                    commandParameter = (commandParameter as Tuple<MonitorSubject, bool>).Item1;
                }
                else
                {
                    // Any other parameter shape gets no second lookup.
                    continue;
                }

                // The result is not needed here; a miss leaves the tooltip as it was.
                setToolTip(button, commandParameter);
            }
        }

        private bool setToolTip(ButtonBase button, object commandParameter)
        {
            string gesture = CommandGestures.GetGesture(button.Command, commandParameter);

            if (!string.IsNullOrEmpty(gesture))
            {
                // An existing tooltip is turned into text and extended. With no tooltip, the
                // button's Content is used as the name, so Content "Add" with gesture "G" gives
                // "Add [G]".
                if (button.ToolTip != null)
                {
                    // adding gesture to the existing tooltip
                    if (!button.ToolTip.ToString().Contains(gesture))
                    {
                        // The Contains check prevents a second append when Loaded runs again; for
                        // example, "Add [G]" stays "Add [G]".
                        button.ToolTip = string.Format("{0} [{1}]", button.ToolTip, gesture);
                    }
                }
                else
                {
                    // there is no tooltip, add name and gesture
                    button.ToolTip = string.Format("{0} [{1}]", button.Content, gesture);
                }

                // Returns true whenever a gesture was found, even if the tooltip already contained
                // it.
                return true;
            }

            return false;
        }
    }
}
