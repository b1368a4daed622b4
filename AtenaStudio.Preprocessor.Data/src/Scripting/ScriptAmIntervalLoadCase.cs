/*
 * Wraps an AmIntervalLoadCase for scripting, exposing its interval, its editable multiplier and
 * its final multiplier. Every read goes to the model except Interval, which builds a new wrapper
 * each time.
 */
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptAmIntervalLoadCase : ScriptObject
    {
        public ScriptAmIntervalLoadCase(AmIntervalLoadCase ilc) : base(ilc) { }

        private AmIntervalLoadCase IntervalLoadCase => Entity as AmIntervalLoadCase;

        /// <summary>
        /// Each read constructs a ScriptAmInterval, which wraps again all of that interval's load
        /// cases, processes and definitions.
        /// </summary>
        public ScriptAmInterval Interval => new ScriptAmInterval(IntervalLoadCase.Interval);

        /// <summary>
        /// The setter writes straight to the model, so a script change takes effect at once.
        /// FinalMultiplier is only read here.
        /// </summary>
        public double Multiplier { get { return IntervalLoadCase.Multiplier; } set { IntervalLoadCase.Multiplier = value; } }

        public double FinalMultiplier => IntervalLoadCase.FinalMultiplier;

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Interval load case:");
            ret.Append(base.ToString());
            ret.FormatAppendLine("Multiplier: {0}", Multiplier);
            ret.FormatAppendLine("Final multiplier: {0}", FinalMultiplier);
            return ret.ToString();
        }
    }
}
