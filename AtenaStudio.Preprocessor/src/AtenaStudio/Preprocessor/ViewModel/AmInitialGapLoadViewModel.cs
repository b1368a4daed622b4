/*
 * Exposes an initial-gap load's initial step number to the view, so that each real change updates
 * the model, records a matching edit script in the shared script history and then notifies the
 * view.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using System;
using System.Linq.Expressions;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// [Quick-Preprocessor]
    /// INITIAL_GAP プロパティのViewModelです
    /// </summary>
    public sealed class AmInitialGapLoadViewModel : AmConditionSubViewModel
    {
        public AmInitialGapLoadViewModel(AmInitialGapLoad load, AmConditionsViewModel parentViewModel)
            : base(load, parentViewModel)
        { }

        /// <summary>
        /// The "as" cast yields null when the condition is another type, so the property accessors
        /// would then throw.
        /// </summary>
        public AmInitialGapLoad Model =>
            Condition as AmInitialGapLoad;

        public int InitialStepNumber
        {
            get { return Model.InitialStepNumber; }
            // Assigning the current value does nothing: no model write, script or notification.
            set
            {
                //modified model.
                if (Model.InitialStepNumber != value)
                {
                    Model.InitialStepNumber = value;

                    //add script.
                    var scr = BoundaryConditionEditCommand.Instance.ToScript(new Tuple<AmCondition, string, object>(Model, nameof(InitialStepNumber), value));
                    ScriptManager.Instance.ScriptHistory.AddScript(scr, true, true);

                    //update view.
                    RaisePropertyChanged((Expression<Func<int>>)(() => InitialStepNumber));
                }
            }
        }
    }
}
