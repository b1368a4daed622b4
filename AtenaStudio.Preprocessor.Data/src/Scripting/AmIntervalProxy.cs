/*
 * Lets a script drive the AmInterval held in ActiveState.TemplatedObject through dynamic member
 * calls. A member lookup such as RemoveAllRecords does no work by itself: TryGetMember records
 * which action was named and returns the proxy. Invoking that result reaches TryInvoke on the same
 * instance, which dispatches to a private handler based on the recorded action. The recorded
 * action and the captured sub-generator dictionary are shared state between the two overrides, so
 * a lookup must come before each invocation. Names or calls that the base proxy handles take
 * precedence over both overrides.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Reflection;

using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class AmIntervalProxy : AbstractCommonProxy
    {
        private enum ActionToInvokeEnum
        {
            None,
            RemoveAllRecords,
            AddRecord,
            SetFatigueCycles,
            SubGeneratorParameters,
        }

        /// <summary>
        /// Sub-generators of the interval, captured by a SubGeneratorParameters lookup and set to
        /// null by every other lookup that reaches the switch; getSubGeneratorParameter reads it.
        /// </summary>
        private Dictionary<string, TemplateGenerator<AmInterval>> _subGenerators;

        /// <summary>
        /// Action chosen by the latest member lookup; TryInvoke dispatches on it, and None makes
        /// the invocation return false.
        /// </summary>
        private ActionToInvokeEnum _actionToInvoke;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // Members the base proxy resolves are returned as they are, so the names below are
            // consulted only when the base lookup fails.
            var superResult = base.TryGetMember(binder, out result);
            if (superResult) return superResult;

            // Returning the proxy itself lets the invocation that follows land in TryInvoke on
            // this same instance.
            result = this;
            var interval = ActiveState.TemplatedObject as AmInterval;

            // Reset before the switch so an unknown name leaves no action from an earlier lookup
            // waiting to be invoked.
            _subGenerators = null;
            _actionToInvoke = ActionToInvokeEnum.None;


            switch (binder.Name)
            {
                case "RemoveAllRecords":
                    {
                        _actionToInvoke = ActionToInvokeEnum.RemoveAllRecords;
                        return true;
                    }

                case "AddRecord":
                    {
                        _actionToInvoke = ActionToInvokeEnum.AddRecord;
                        return true;
                    }

                case "SetFatigueCycles":
                    {
                        _actionToInvoke = ActionToInvokeEnum.SetFatigueCycles;
                        return true;
                    }
                case "SubGeneratorParameters":
                    // The dictionary is taken at lookup time from the active interval and used
                    // later by getSubGeneratorParameter.
                    _subGenerators = interval.SubGenerators;
                    _actionToInvoke = ActionToInvokeEnum.SubGeneratorParameters;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Reports failure by returning false, both for a None action and when a handler rejects
        /// its arguments; only the SubGeneratorParameters handler sets a non-null result.
        /// </summary>
        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            var superResult = base.TryInvoke(binder, args, out result);
            if (superResult) return superResult;

            result = null;

            switch (_actionToInvoke)
            {
                case ActionToInvokeEnum.RemoveAllRecords:
                    return removeAllRecords(args);

                case ActionToInvokeEnum.AddRecord:
                    return addRecord(args);

                case ActionToInvokeEnum.SetFatigueCycles:
                    return setFatigueCycles(args);

                case ActionToInvokeEnum.SubGeneratorParameters:
                    return getSubGeneratorParameter(args, out result);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Expects exactly one argument, the name of a property on the interval, and succeeds only
        /// when that property exists and currently holds an AmFunction, whose records are then all
        /// removed.
        /// </summary>
        private bool removeAllRecords(object[] args)
        {
            if (args.Length != 1)
                return false;

            var interval = ActiveState.TemplatedObject as AmInterval;

            if (interval == null)
                return false;

            var propName = args[0].ToString();
            // GetProperty with only a name searches public instance and static members, unlike
            // tryGetProperty, which leaves static ones out.
            var prop = interval.GetType().GetProperty(propName);

            if (prop == null)
                return false;

            if (prop != null)
            {
                var value = prop.GetValue(interval);

                if (value is AmFunction)
                {
                    (value as AmFunction).RemoveAllRecords();
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Expects a property name, an argument value and a result value; for example ("P", "1.5",
        /// 2) parses 1.5 and 2.0 and calls AddRecord(1.5, [2.0]) on the AmFunction held by property
        /// P.
        /// </summary>
        private bool addRecord(object[] args)
        {
            // Fewer than three arguments are rejected here and more than three at the AmFunction
            // check below, so only exactly three add a record.
            if (args.Length < 3)
                return false;

            var interval = ActiveState.TemplatedObject as AmInterval;

            if (interval == null)
                return false;

            var propName = args[0].ToString();
            var prop = tryGetProperty(interval, propName);

            if (prop != null)
            {
                var value = prop.GetValue(interval);

                if (value is AmFunction && args.Length == 3)
                {
                    var aFunction = value as AmFunction;

                    double arg;
                    // Both values are converted with ToInvariantString and then parsed; if either
                    // parse fails, the method returns before any record is added.
                    if (!ParserHelper.TryParse(args[1].ToInvariantString(), out arg, MessageDisplayType.Box, true))
                        return false;

                    double res;
                    if (!ParserHelper.TryParse(args[2].ToInvariantString(), out res, MessageDisplayType.Box, true))
                        return false;

                    // The result is wrapped in a one-element array, so each record added from a
                    // script carries a single value.
                    aFunction.AddRecord(arg, new[] { res });

                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Parses args[0] with int.TryParse under the current culture, so "12" sets 12 cycles,
        /// while "12.5" or a non-number returns false and leaves the interval unchanged.
        /// </summary>
        private bool setFatigueCycles(object[] args)
        {
            int noOfCycles;
            if (!int.TryParse(args[0].ToString(), out noOfCycles))
                return false;

            var interval = ActiveState.TemplatedObject as AmInterval;

            if (interval == null)
                return false;

            interval.NumberOfFatigueCycles = noOfCycles;
            return true;
        }

        /// <summary>
        /// args[0] names the sub-generator and args[1] the parameter; the value is returned only
        /// when the key is in the dictionary captured by the last lookup, the generator is non-null
        /// and it has that parameter, and otherwise result stays null and false is returned.
        /// </summary>
        private bool getSubGeneratorParameter(object[] args, out object result)
        {
            result = null;
            string subGenName = args[0] as string;
            var parName = args[1] as string;
            var interval = ActiveState.TemplatedObject as AmInterval;

            if (interval == null)
                return false;

            // The dictionary is keyed by the key TemplatesManager derives from the interval's
            // prototype and the sub-generator name, not by the bare name.
            string gKey = TemplatesManager.GetGenOrSubGenKey(interval.Prototype, subGenName);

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
        /// Finds public instance properties, including inherited ones; FlattenHierarchy affects
        /// only static members, so without Static it changes nothing and static properties are not
        /// found.
        /// </summary>
        private PropertyInfo tryGetProperty(AmInterval interval, string propertyName)
        {
            PropertyInfo prop = interval.GetType().GetProperty(propertyName,
                    BindingFlags.FlattenHierarchy |
                    BindingFlags.Instance |
                    BindingFlags.Public);
            return prop;
        }
    }
}
