/*
 * Lets a script manage the AmTask held in ActiveState.TemplatedObject: clear, add and list its
 * intervals, attach load cases to an interval, create solution parameters, and read generator or
 * sub-generator parameter values. It uses a two-step dynamic pattern. TryGetMember maps the member
 * name to an action, stores it together with any generator state it needs, and returns the proxy.
 * The invocation that follows then reaches TryInvoke, which dispatches on the stored action, so
 * each invocation depends on the lookup just before it. Names that the base proxy resolves take
 * precedence.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;

using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class AmTaskProxy : AbstractCommonProxy
    {
        private enum ActionToInvokeEnum
        {
            None,
            RemoveAllIntervals,
            AddInterval,
            GetAllIntervals,
            CreateSolutionParameters,
            AddIntervalLoadCase,
            Generator,
            SubGeneratorParameters
        }

        /// <summary>
        /// Captured by a SubGeneratorParameters lookup and set to null by every other lookup that
        /// reaches the switch.
        /// </summary>
        private Dictionary<string, TemplateGenerator<AmTask>> _subGenerators;
        /// <summary>
        /// Captured by a GeneratorParameters lookup; no other lookup resets it, so it holds the
        /// generator from the last such lookup.
        /// </summary>
        private TemplateGenerator<AmTask> _generator = null;

        private ActionToInvokeEnum _actionToInvoke;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            var superResult = base.TryGetMember(binder, out result);
            if (superResult) return superResult;


            // The proxy is returned as the member, so the invocation that follows comes back to
            // TryInvoke on this instance.
            result = this;
            var task = ActiveState.TemplatedObject as AmTask;

            _subGenerators = null;
            _actionToInvoke = ActionToInvokeEnum.None;


            switch (binder.Name)
            {
                case "RemoveAllIntervals":
                    {
                        _actionToInvoke = ActionToInvokeEnum.RemoveAllIntervals;
                        return true;
                    }
                case "AddInterval":
                    {
                        _actionToInvoke = ActionToInvokeEnum.AddInterval;
                        return true;
                    }

                case "GetAllIntervals":
                    {
                        _actionToInvoke = ActionToInvokeEnum.GetAllIntervals;
                        return true;
                    }

                case "CreateSolutionParameters":
                    {
                        _actionToInvoke = ActionToInvokeEnum.CreateSolutionParameters;
                        return true;
                    }


                case "AddIntervalLoadCase":
                    {
                        _actionToInvoke = ActionToInvokeEnum.AddIntervalLoadCase;
                        return true;
                    }
                
                case "SubGeneratorParameters":
                    _subGenerators = task.SubGenerators;
                    _actionToInvoke = ActionToInvokeEnum.SubGeneratorParameters;
                    return true;

                // The script name GeneratorParameters maps to the Generator action, which reads
                // parameters of the task's own generator rather than of a sub-generator.
                case "GeneratorParameters":
                    _generator = task.Generator;
                    _actionToInvoke = ActionToInvokeEnum.Generator;
                    return true;
                default:
                    return false;
            }
        }



        /// <summary>
        /// A None action or a rejected argument list returns false with a null result;
        /// RemoveAllIntervals is the only successful action that leaves the result null.
        /// </summary>
        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            var superResult = base.TryInvoke(binder, args, out result);
            if (superResult) return superResult;

            result = null;

            switch (_actionToInvoke)
            {
                case ActionToInvokeEnum.RemoveAllIntervals:
                    return removeAllIntervals(args);

                case ActionToInvokeEnum.AddInterval:
                    return addInterval(args, out result);

                case ActionToInvokeEnum.GetAllIntervals:
                    return getAllIntervals(args, out result);

                case ActionToInvokeEnum.SubGeneratorParameters:
                    return getSubGeneratorParameter(args, out result);
                
                case ActionToInvokeEnum.Generator:
                    return getGeneratorParameter(args, out result);

                case ActionToInvokeEnum.CreateSolutionParameters:
                    return createSolutionParameters(args, out result);

                case ActionToInvokeEnum.AddIntervalLoadCase:
                    return addIntervalLoadCase(args, out result);

                default:
                    return false;
            }
        }

        /// <summary>
        /// Ignores its arguments and returns a new AmParameters on each call; nothing is attached
        /// to the task.
        /// </summary>
        private bool createSolutionParameters(object[] args, out object result)
        {
            result = new AmParameters();
            return true;
        }

        /// <summary>
        /// Expects an interval and an IProjectEntity[]; each AmLoadCase in the array is wrapped in
        /// a new AmIntervalLoadCase, which is added to the interval and also returned. For example,
        /// two load cases plus one other entity add two entries and return a two-element array,
        /// while an empty array returns an empty array and true. The active task is not used.
        /// </summary>
        private bool addIntervalLoadCase(object[] args, out object result)
        {
            result = null;

            if (args.Length != 2)
                return false;



            var interval = args[0] as AmInterval;
            var loadCases = args[1] as IProjectEntity[];

            if ((interval == null) || (loadCases == null))
                return false;

            var loadCaseIntervals = new List<AmIntervalLoadCase>();

            // OfType skips entries of other types as well as null entries, so they are ignored
            // rather than making the call fail.
            foreach (var loadCase in loadCases.OfType<AmLoadCase>())
            {
                var loadCaseInterval = new AmIntervalLoadCase(interval, loadCase);
                interval.IntervalLoadCases.Add(loadCaseInterval);

                loadCaseIntervals.Add(loadCaseInterval);
            }

            result = loadCaseIntervals.ToArray();
            return true;
        }

        /// <summary>
        /// Ignores its arguments and clears the intervals of the active task through
        /// AmTask.RemoveAllIntervals.
        /// </summary>
        private bool removeAllIntervals(object[] args)
        {
            var task = ActiveState.TemplatedObject as AmTask;

            if (task == null)
                return false;

            task.RemoveAllIntervals(true);
            return true;
        }

        private bool addInterval(object[] args, out object result)
        {
            result = null;
            var task = ActiveState.TemplatedObject as AmTask;

            if (task == null)
                return false;

            // The new id is one past the highest existing id, not the count: ids 1, 2 and 5 give
            // 6, and a task without intervals starts at 1, so gaps are not reused.
            var id = task.Intervals.Count > 0 ? task.Intervals.Max(i => i.Id) + 1 : 1;

            var interval = new AmInterval(task, id);

            task.AddInterval(interval, true);

            // The new interval is handed back so the script can work with it after it has been
            // added to the task.
            result = interval;
            return true;
        }

        private bool getAllIntervals(object[] args, out object result)
        {
            result = null;
            var task = ActiveState.TemplatedObject as AmTask;

            if (task == null)
                return false;

            // Returns the task's Intervals collection as the task exposes it, without filtering.
            result = task.Intervals;

            return true;
        }

        /// <summary>
        /// args[0] is the sub-generator name and args[1] the parameter name; a missing key, a null
        /// generator, an empty parameter set or an unknown parameter each give false and a null
        /// result.
        /// </summary>
        private bool getSubGeneratorParameter(object[] args, out object result)
        {
            result = null;
            string subGenName = args[0] as string;
            var parName = args[1] as string;
            var task = ActiveState.TemplatedObject as AmTask;

            if (task == null)
                return false;

            // The key comes from the task's prototype and the sub-generator name, matching how the
            // captured dictionary is keyed.
            string gKey = TemplatesManager.GetGenOrSubGenKey(task.Prototype, subGenName);

            if (!_subGenerators.ContainsKey(gKey))
                return false;

            var templateInstance = _subGenerators[gKey];

            if (templateInstance != null && templateInstance.Parameters.Count > 0)
            {
                if (!templateInstance.Parameters.ContainsKey(parName))
                {
                    return false;
                }
                else
                {
                    result = templateInstance.Parameters[parName];
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Takes one argument, the parameter name, and reads it from the generator captured by the
        /// GeneratorParameters lookup; the active task is only checked for presence and is not used
        /// to find the generator.
        /// </summary>
        private bool getGeneratorParameter(object[] args, out object result)
        {
            result = null;
            var parName = args[0] as string;
            var task = ActiveState.TemplatedObject as AmTask;

            if (task == null)
                return false;

            var templateInstance = _generator;


            // A null generator or one without parameters returns false, the same as an unknown
            // parameter name.
            if (templateInstance != null && templateInstance.Parameters.Count > 0)
            {
                if (!templateInstance.Parameters.ContainsKey(parName))
                {
                    return false;
                }
                else
                {
                    result = templateInstance.Parameters[parName];
                    return true;
                }
            }

            return false;
        }
    }
}
