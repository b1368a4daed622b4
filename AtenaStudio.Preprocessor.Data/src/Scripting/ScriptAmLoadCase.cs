/*
 * Wraps an AmLoadCase for scripting, exposing its multiplier and all of its conditions. Unlike
 * wrappers that cache lists in the constructor, Conditions is built on demand, so it reflects the
 * load case's current conditions.
 */
using System.Text;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using IronPython.Runtime;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptAmLoadCase : ScriptObject
    {
        public ScriptAmLoadCase(AmLoadCase lc) : base(lc) { }

        private AmLoadCase LoadCase => Entity as AmLoadCase;

        public double Multiplier => LoadCase.Multiplier;

        /// <summary>
        /// Every read builds a new list of new ScriptAmCondition wrappers. Two reads give different
        /// objects, and each condition copies its geometry again.
        /// </summary>
        public PythonList Conditions
        {
            get 
            {
                var conditions = new PythonList();
                foreach (var condition in LoadCase.AllConditions)
                {
                    conditions.Add(new ScriptAmCondition(condition));
                }
                return conditions;
            }
        }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Load case:");
            ret.Append(base.ToString());
            ret.FormatAppendLine("Multiplier: {0}", Multiplier);
            return ret.ToString();
        }
    }
}
