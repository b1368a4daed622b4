/*
 * Wraps one arithmetic expression over global parameters: it checks the text, finds the parameter
 * names it uses, resolves them against DataCenter.Instance.GlobalParameters and evaluates it by
 * running generated script code through ScriptManager. Evaluation orders the referenced parameters
 * by walking their own included parameters. It writes one assignment per parameter, then a
 * parametersProxy.setExpressionResult call on the expression, and reads the value from
 * ActiveState.ExpressionResult after the run. Objects are built from text, copied with either
 * parameter references or only their names, or read from a project with names only, and Link later
 * turns stored names into references.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.GlobalParameters
{
    public sealed class ExpressionObject : ILinked
    {
        /// <summary>
        /// Sentinel written to the output and to ActiveState.ExpressionResult before each run, so a
        /// run that never reports a value leaves this number rather than a stale one.
        /// </summary>
        private const double NotComputedResult = -1.23432101234321e+308;

        private string _expression;
        private List<GlobalParameter> _includedParameters;
        private bool _canSetResult = false;
        /// <summary>
        /// Stays 0 when the constructor stops early on a failed step.
        /// </summary>
        private double _result;

        /// <summary>
        /// Raised only by the Result setter, after an accepted value is stored.
        /// </summary>
        public event Action ResultWasSet;

        /// <summary>
        /// Parameter names waiting for Link to resolve them; filled by deserialization, the
        /// WithLinkIds copy and UpdateLinkIds.
        /// </summary>
        private string[] _includedParametersLinkNames;

        #region -------------------- static methods --------------------
        /// <summary>
        /// Null, empty or whitespace text counts as valid; every rejection is reported through
        /// RegularMessages before false is returned.
        /// </summary>
        public static bool CheckExpressionValidity(string expression, MessageDisplayType displayType)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return true;
            }
            try
            {
                // The first run of characters outside letters, digits, underscore, + - * / ( ) and
                // . is rejected and reported, e.g. "r^2" reports "^". Spaces fail here too, which
                // is why the constructor removes them first.
                string expressionInvalidCharsPattern = @"[^a-zA-Z0-9_+\-\*()\./]+";
                var matches = Regex.Match(expression, expressionInvalidCharsPattern);
                if (!string.IsNullOrEmpty(matches.ToString()))
                {
                    RegularMessages.ErrorInvalidCharsInExpression(expression, matches.ToString(), displayType);
                    return false;
                }
                // The expression runs as script code, so only the math functions may be called:
                // math.name, cos and sin. A "(" after any other name, a dot or ")" is a call of some
                // other script object and is reported with the text before it.
                string expressionForbiddenCallPattern = @"[a-zA-Z0-9_.]*(?<=[a-zA-Z0-9_.)])(?<!(?<![a-zA-Z0-9_.])(math\.[a-zA-Z][a-zA-Z0-9_]*|cos|sin))\(";
                // For "2*(r+1)" nothing matches because the "(" follows "*"; "math.sqrt(r)" and
                // "cos(r)" pass; "xcos(r)" is reported as "xcos(" because cos must not follow
                // another name character.
                var call = Regex.Match(expression, expressionForbiddenCallPattern);
                if (call.Success)
                {
                    RegularMessages.ErrorInvalidCharsInExpression(expression, call.Value, displayType);
                    return false;
                }
            }
            catch (Exception ex)
            {
                RegularMessages.ErrorWhileParsingParametersInExpression(expression, ex.Message, ex.InnerException.Message, displayType);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false with a null list for blank text; otherwise collects each name-like token
        /// in order with duplicates kept, e.g. "math.pi*r+r" gives ["r", "r"].
        /// </summary>
        public static bool TryFindParameterNamesInExpression(string expression, out List<string> includedParameterNames, MessageDisplayType displayType)
        {
            includedParameterNames = null;
            if (string.IsNullOrWhiteSpace(expression))
            {
                return false;
            }

            string expressionParameterNamesFinderPattern = @"[a-zA-Z_]+[a-zA-Z0-9]*";
            try
            {
                var matches = Regex.Matches(expression, expressionParameterNamesFinderPattern);
                includedParameterNames = new List<string>();
                foreach (Match match in matches)
                {
                    string match_stringValue = match.ToString();
                    // Skips the math module name, cos, sin and any name directly after "math."
                    // unless it starts with "_", which is kept as a parameter; the Index >= 5 test
                    // keeps Substring inside the string.
                    if (match_stringValue == "math" || match_stringValue == "cos" || match_stringValue == "sin"
                        || (match.Index >= 5 && expression.Substring(match.Index - 5, 5) == "math." && !match_stringValue.StartsWith("_")))
                    {
                        continue;
                    }

                    includedParameterNames.Add(match.ToString());
                }

                return true;
            }
            catch (Exception ex)
            {
                RegularMessages.ErrorWhileParsingParametersInExpression(expression, ex.Message, ex.InnerException.Message, displayType);
            }
            return false;
        }

        /// <summary>
        /// Blank text gives false and null; no names gives true with an empty list and no lookup;
        /// otherwise FindHelper resolves the names against DataCenter.Instance.GlobalParameters.
        /// </summary>
        public static bool TryFindParametersInExpression(string expression, out List<GlobalParameter> parameters, MessageDisplayType displayType)
        {
            if (!TryFindParameterNamesInExpression(expression, out var includedParameterNames, displayType))
            {
                parameters = null;
                return false;
            }

            if (includedParameterNames.Count == 0)
            {
                parameters = new List<GlobalParameter>();
                return true;
            }

            return FindHelper.TryFindEntities(includedParameterNames.ToArray(), DataCenter.Instance.GlobalParameters, out parameters, displayType);
        }

        /// <summary>
        /// Without includedParameters the parameters are found from the text; given ones are used
        /// as they are. The return value is the script run's success, while expressionResult is
        /// read from ActiveState even when that run failed.
        /// </summary>
        public static bool TryComputeExpression(string expression, out double expressionResult, MessageDisplayType displayType, IEnumerable<GlobalParameter> includedParameters = null)
        {
            expressionResult = NotComputedResult;

            List<GlobalParameter> parameters = null;
            if (includedParameters == null)
            {
                if (!TryFindParametersInExpression(expression, out parameters, displayType))
                {
                    return false;
                }
            }
            else
            {
                parameters = includedParameters.ToList();
            }

            var list = GetParametersTreeOrderedFromSimplest(parameters);

            // Reset before the run so the value read afterwards comes from this run or stays the
            // sentinel.
            ActiveState.ExpressionResult = NotComputedResult;
            var script = setupScript(expression, list);
            bool success = ScriptManager.Instance.ExecuteScript(script, out object scriptResult, false);

            expressionResult = ActiveState.ExpressionResult;
            return success;
        }
        /// <summary>
        /// Example: expression "2*r" with r defined as "3" gives the lines "import math", "r = 3;"
        /// and "parametersProxy.setExpressionResult(2*r);". Each parameter's own Expression is
        /// inserted verbatim, and a null list yields only the import and the final call.
        /// </summary>
        private static string setupScript(string expression, IEnumerable<GlobalParameter> parameters)
        {
            var sb = new StringBuilder();
            sb.Append("import math");
            sb.AppendLine();
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    sb.Append($"{parameter.Name} = {parameter.ExpressionObject.Expression};");
                    sb.AppendLine();
                }
            }
            sb.Append($"parametersProxy.setExpressionResult({expression});");
            return sb.ToString();
        }

        /// <summary>
        /// Resets WasVisited on every global parameter, then walks from the given parameters
        /// through each one's IncludedParameters with a search stack, adding a parameter to the
        /// result the first time it is popped. A Stack enumerates the last added first, so for a
        /// chain where X uses Y and Y uses Z the script defines Z, then Y, then X. Null input
        /// returns null.
        /// </summary>
        private static Stack<GlobalParameter> GetParametersTreeOrderedFromSimplest(IEnumerable<GlobalParameter> parameters)
        {
            if (parameters == null)
            {
                return null;
            }
            DataCenter.Instance.GlobalParameters.SetAllAsNotVisited();
            var result = new Stack<GlobalParameter>();
            var searchStack = new Stack<GlobalParameter>();
            foreach (var parameter in parameters)
            {
                searchStack.Push(parameter);
            }
            while (searchStack.Count > 0)
            {
                var parameter = searchStack.Pop();
                // The visited flag keeps a parameter reached twice, or through a cycle, from being
                // added again or walked forever.
                if (parameter.WasVisited == false)
                {
                    parameter.WasVisited = true;
                    result.Push(parameter);
                    if (parameter.ExpressionObject.IncludedParameters != null)
                    {
                        foreach (var includedParameter in parameter.ExpressionObject.IncludedParameters)
                        {
                            searchStack.Push(includedParameter);
                        }
                    }
                }
            }
            return result;
        }
        #endregion

        #region -------------------- ctor --------------------
        /// <summary>
        /// Each step runs only if the previous one succeeded; on failure IsValid is false and
        /// Expression, Result and IncludedParameters keep their defaults (null, 0, null). Only
        /// space characters are removed, so tabs still fail the character check.
        /// </summary>
        public ExpressionObject(string expression, MessageDisplayType displayType)
        {
            // remove all spaces
            expression = expression.Replace(" ", "");
            IsValid = CheckExpressionValidity(expression, displayType);
            if (!IsValid)
            {
                return;
            }
            IsValid = TryFindParametersInExpression(expression, out var includedParameters, displayType);
            if (!IsValid)
            {
                return;
            }
            IsValid = TryComputeExpression(expression, out var expressionResult, displayType, includedParameters);
            if (!IsValid)
            {
                return;
            }

            _result = expressionResult;
            _expression = expression;
            _includedParameters = includedParameters;
        }
        #endregion

        #region -------------------- copy ctor --------------------
        private ExpressionObject() { }
        /// <summary>
        /// IsValid, Expression and Result are copied for every clone type. WithLinks copies the
        /// list but shares the GlobalParameter objects, WithLinkIds keeps only names for a later
        /// Link, and other types carry neither; _canSetResult starts false.
        /// </summary>
        public ExpressionObject(ExpressionObject _expressionObject, CloneTypes cloneType)
        {
            this.IsValid = _expressionObject.IsValid;
            _expression = _expressionObject.Expression;
            _result = _expressionObject.Result;
            switch (cloneType)
            {
                case CloneTypes.WithLinks:
                    if (_expressionObject.IncludedParameters != null)
                    {
                        _includedParameters = new List<GlobalParameter>(_expressionObject.IncludedParameters);
                    }
                    break;
                case CloneTypes.WithLinkIds:
                    if (_expressionObject.IncludedParameters != null)
                    {
                        _includedParametersLinkNames = (from p in _expressionObject.IncludedParameters select p.Name).ToArray();
                    }
                    break;
            }
        }
        #endregion


        public string Expression { get { return _expression; } }

        /// <summary>
        /// True when ParserHelper can read the expression text itself as a double, e.g. "2.5".
        /// </summary>
        public bool IsSameExpressionAsResult
        {
            get
            {
                return ParserHelper.TryParse<double>(Expression, out var result, MessageDisplayType.None, true);
            }
        }

        public bool IsValid { get; private set; }

        public IEnumerable<GlobalParameter> IncludedParameters { get { return _includedParameters; } }

        /// <summary>
        /// A set is honored only while _canSetResult is true: it stores the value, raises
        /// ResultWasSet and clears the flag, so one permission allows one value; otherwise the set
        /// is silently ignored.
        /// </summary>
        public double Result
        {
            get
            {
                return _result;
            }
            set
            {
                if (_canSetResult)
                {
                    _result = value;
                    ResultWasSet?.Invoke();
                    _canSetResult = false;
                }
            }
        }

        /// <summary>
        /// Reuses IncludedParameters; when they are null, as after deserialization before Link, the
        /// static overload finds them from the text again. With onlyCheckIfCan the run only tests
        /// the expression and Result keeps its old value.
        /// </summary>
        public bool TryComputeExpression(MessageDisplayType displayType, bool onlyCheckIfCan = false)
        {
            bool result = TryComputeExpression(Expression, out double expressionResult, displayType, this.IncludedParameters);
            if (result && !onlyCheckIfCan)
            {
                _result = expressionResult;
            }
            return result;
        }

        #region -------------------- serialization deserialization --------------------
        /// <summary>
        /// Unlike the constructor, spaces aren't removed, so an expression containing one fails the
        /// character check and null is returned; blank text passes that check but fails the name
        /// search, also giving null. Only names are stored, so the computation resolves them
        /// itself, and its outcome sets IsValid instead of rejecting the object.
        /// </summary>
        public static ExpressionObject DeserializeFromProject(XElement element, string expression)
        {
            if (!CheckExpressionValidity(expression, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
            {
                return null;
            }

            if (!TryFindParameterNamesInExpression(expression, out var includedParameterNames, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
            {
                return null;
            }

            var expressionObject = new ExpressionObject();
            expressionObject._includedParametersLinkNames = includedParameterNames.ToArray();
            expressionObject._expression = expression;
            expressionObject.IsValid = expressionObject.TryComputeExpression((MessageDisplayType.MLCenter | MessageDisplayType.Box));
            return expressionObject;
        }

        /// <summary>
        /// Only the text is written; DeserializeFromProject rebuilds names and result from it.
        /// </summary>
        public void Serialize(XmlWriter writer, string expressionAttribName)
        {
            writer.WriteAttributeString(expressionAttribName, Expression);
        }

        /// <summary>
        /// Clears current references first, then resolves stored names against
        /// DataCenter.Instance.GlobalParameters, marking the object invalid when the lookup fails;
        /// with no stored names the list ends up empty, or null if there was none.
        /// </summary>
        public void Link()
        {
            if (_includedParameters != null)
            {
                _includedParameters.Clear();
            }

            if (_includedParametersLinkNames != null && _includedParametersLinkNames.Count() > 0)
            {
                if (!FindHelper.TryFindEntities(_includedParametersLinkNames,
                    DataCenter.Instance.GlobalParameters, out _includedParameters, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
                {
                    IsValid = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Replaces the stored names with those of the currently linked parameters so a later Link
        /// resolves by their current names; with no linked parameters the names become null.
        /// </summary>
        public void UpdateLinkIds()
        {
            _includedParametersLinkNames = (IncludedParameters != null ? (from p in IncludedParameters select p.Name).ToArray() : null);
        }
        #endregion
    }
}
