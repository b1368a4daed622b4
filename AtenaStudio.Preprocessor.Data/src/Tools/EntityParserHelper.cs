/*
 * Turns user-entered text into parsed entities: a plain expression, a global-parameter equation of
 * the form name=expression, or a number that may also be given as an expression or equation.
 * TryParseGlobalParameter and TryParseValueOrExpression strip spaces, split on '=' and pass the
 * right-hand part to TryParseExpression, which reports failures through RegularMessages using the
 * caller's display type. Each method resets its out values first, so a false result leaves them
 * null or at the marker value.
 */
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Tools
{
    public static class EntityParserHelper
    {
        public static bool TryParseExpression(string text, out ExpressionObject expression, MessageDisplayType errorDisplay)
        {
            expression = null;
            text = text.Replace(" ", "");
            // Commas become dots so decimal commas are read as points, e.g. "1,5*x" becomes
            // "1.5*x".
            text = text.Replace(",", ".");
            if (text.Length == 0)
            {
                RegularMessages.ErrorCannotParseEmptyExpression(errorDisplay);
                return false;
            }
            if (text.Contains("="))
            {
                RegularMessages.ErrorCannotParseExpressionWithEqualSign(text, errorDisplay);
                return false;
            }
            expression = new ExpressionObject(text, errorDisplay);
            // ExpressionObject decides validity itself, and the out expression stays assigned even
            // when it is invalid.
            return expression.IsValid;
        }

        public static bool TryParseGlobalParameter(string text, bool crossLink, CommandStamp stamp, out GlobalParameter parameter, MessageDisplayType errorDisplay)
        {
            parameter = null;
            text = text.Replace(" ", "");
            if (text.Length == 0)
            {
                RegularMessages.ErrorCannotParseEmptyEquation(errorDisplay);
                return false;
            }
            if (!text.Contains('='))
            {
                RegularMessages.ErrorCannotParseEquationWithoutEqualSign(text, errorDisplay);
                return false;
            }
            // RemoveEmptyEntries drops empty sides, so "=5" yields one token and is rejected, as
            // is "a=b=c" with three tokens.
            string[] tokens = text.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length != 2)
            {
                RegularMessages.ErrorInvalidFormatOfEquation(text, errorDisplay);
                return false;
            }
            ExpressionObject expression;
            var badExp = !TryParseExpression(tokens[1], out expression, errorDisplay);
            if (badExp)
            {
                return false;
            }
            // The left token is passed to GlobalParameter unchanged as the name, and the new
            // parameter's IsValid decides the result.
            parameter = new GlobalParameter(tokens[0], expression, null, crossLink, stamp);
            return parameter.IsValid;
        }

        public static bool TryParseValueOrExpression(string text, out double value, out ExpressionObject expression, out string parameterName, MessageDisplayType errorDisplay)
        {
            expression = null;
            parameterName = null;
            // value keeps this marker whenever no plain number comes out, including a successful
            // parse that returns an expression or parameter name.
            value = -1.23432101234321e+308;
            if (string.IsNullOrWhiteSpace(text))
            {
                // Empty or whitespace input fails here without any message, unlike
                // TryParseExpression.
                return false;
            }
            text = text.Replace(" ", "");
            //try as straight forward value
            if (ParserHelper.TryParse<double>(text, out value, MessageDisplayType.None, true))
            {
                // The numeric attempt uses MessageDisplayType.None, so text that is not a plain
                // number falls through silently to expression parsing.
                return true;
            }
            //try as an expression
            value = -1.23432101234321e+308;
            //string may be in either a form of "value_or_expression" or "global_parameter_name = value_or_expression"
            string[] tokens = text.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 1)
            {
                var wrongExp = !TryParseExpression(tokens[0], out expression, errorDisplay);
                // A parameter-free expression is constant and is folded into value: "2*3" gives
                // value 6 and a null expression, while "2*h" keeps the expression and the marker.
                if (!wrongExp && expression.IncludedParameters.Count() == 0)
                {
                    value = expression.Result;
                    expression = null;
                }
                return !wrongExp;
            }
            else
            {
                // "w=2*h" gives parameterName "w" and the expression "2*h"; unlike the
                // single-token case, a constant right side is still returned as an expression, not
                // folded into value.
                parameterName = tokens[0];
                var wrongExp = !TryParseExpression(tokens[1], out expression, errorDisplay);
                return !wrongExp;
            }
        }
    }
}
