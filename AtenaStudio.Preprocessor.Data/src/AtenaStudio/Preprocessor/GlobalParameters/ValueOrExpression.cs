/*
 * Models numbers that can instead be given by an expression. ValueOrExpression holds a plain
 * double and an optional ExpressionObject, and Result uses the expression's result whenever one is
 * present. A sentinel constant marks an unset number: display text shows it as empty, and it does
 * not count toward IsValid on its own. LocationValuesOrExpressions groups three of these as x, y
 * and z and builds a point from their results. The + and * operators do plain arithmetic when no
 * expression is involved; otherwise they build new expression text instead of computing a number.
 */
using System;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.GlobalParameters
{
    public class LocationValuesOrExpressions
    {
        /// <summary>
        /// Each access builds new objects, so calling SetAsUnset on one location never changes
        /// another.
        /// </summary>
        public static LocationValuesOrExpressions Unset => new LocationValuesOrExpressions(ValueOrExpression.Unset, ValueOrExpression.Unset, ValueOrExpression.Unset);

        public LocationValuesOrExpressions(ValueOrExpression expressionX, ValueOrExpression expressionY, ValueOrExpression expressionZ)
        {
            ValueOrExpressionX = expressionX;
            ValueOrExpressionY = expressionY;
            ValueOrExpressionZ = expressionZ;
        }

        public CcPoint3d Location
        {
            get
            {
                // Uses each coordinate's Result, so coordinates driven by expressions give their
                // current computed values.
                return new CcPoint3d(ValueOrExpressionX.Result, ValueOrExpressionY.Result, ValueOrExpressionZ.Result);
            }
        }
        public ValueOrExpression ValueOrExpressionX { get; private set; }
        public ValueOrExpression ValueOrExpressionY { get; private set; }
        public ValueOrExpression ValueOrExpressionZ { get; private set; }


        public ValueOrExpression[] ValuesOrExpressions => new ValueOrExpression[] { ValueOrExpressionX, ValueOrExpressionY, ValueOrExpressionZ };

        public bool IsUnset
        {
            get
            {
                // True when any one of the three coordinates holds the unset sentinel, not only
                // when all three do.
                return ValueOrExpressionX.Result == ValueOrExpression.Unset.Result ||
                    ValueOrExpressionY.Result == ValueOrExpression.Unset.Result ||
                    ValueOrExpressionZ.Result == ValueOrExpression.Unset.Result;
            }
        }

        /// <summary>
        /// Calls SetUnset on each coordinate, which clears its expression without raising change
        /// events.
        /// </summary>
        public void SetAsUnset()
        {
            ValueOrExpressionX.SetUnset();
            ValueOrExpressionY.SetUnset();
            ValueOrExpressionZ.SetUnset();
        }

        public static LocationValuesOrExpressions operator +(LocationValuesOrExpressions exp1, LocationValuesOrExpressions exp2)
        {
            // Each axis is added separately with ValueOrExpression's + operator, so an axis that
            // has an expression gives an expression result.
            ValueOrExpression valX = exp1.ValueOrExpressionX + exp2.ValueOrExpressionX;
            ValueOrExpression valY = exp1.ValueOrExpressionY + exp2.ValueOrExpressionY;
            ValueOrExpression valZ = exp1.ValueOrExpressionZ + exp2.ValueOrExpressionZ;

            return new LocationValuesOrExpressions(valX, valY, valZ);
        }
    }

    public class ValueOrExpression
    {
        private double _value;
        private ExpressionObject _expressionObject;

        /// <summary>
        /// A new instance on every access, with the sentinel value and no expression;
        /// ValueOrExpressionText and IsValid compare against this sentinel.
        /// </summary>
        public static ValueOrExpression Unset => new ValueOrExpression(-1.23432101234321E308, null);
        public static ValueOrExpression Zero => new ValueOrExpression(0, null);

        public event Action ValueWasChanged;
        public event Action ExpressionWasChanged;

        public ValueOrExpression(double value, ExpressionObject expression)
        {
            _value = value;
            _expressionObject = expression;
        }

        /// <summary>
        /// Expressions are copied through the ExpressionObject copy constructor with the same clone
        /// type; event subscribers are not carried over.
        /// </summary>
        public ValueOrExpression(ValueOrExpression data, CloneTypes cloneType)
        {
            this._value = data.Value;
            if (data.ExpressionObject != null)
            {
                this._expressionObject = new ExpressionObject(data.ExpressionObject, cloneType);
            }
            else
            {
                _expressionObject = null;
            }
        }

        public double Value
        {
            get
            {
                return _value;
            }

            set
            {
                // Assigning an equal value raises no event.
                if(_value != value)
                {
                    _value = value;
                    ValueWasChanged?.Invoke();
                }
            }
        }

        public ExpressionObject ExpressionObject
        {
            get
            {
                return _expressionObject;
            }
            set
            {
                // The event fires only when a different object is assigned; SetUnset, SetZero and
                // DeserializeFrom set the field directly and raise nothing.
                if (_expressionObject != value)
                {
                    _expressionObject = value;
                    ExpressionWasChanged?.Invoke();
                }
            }
        }

        public bool IsDefinedExpression { get { return _expressionObject != null; } }

        public double Result
        {
            get
            {
                // With an expression present, the stored number is ignored.
                if (!IsDefinedExpression)
                {
                    return _value;
                }
                else
                {
                    return _expressionObject.Result;
                }
            }
        }

        public string ValueOrExpressionText
        {
            get
            {
                if (IsDefinedExpression)
                {
                    return _expressionObject.Expression;
                }
                else
                {
                    // The unset sentinel shows as empty text; other numbers use the project's view
                    // coordinate format, while Serialize and GetAttributeString use the plain
                    // invariant form.
                    if (_value == -1.23432101234321E308)
                        return string.Empty;

                    return _value.ToInvariantString(ProjectSettings.Instance.ViewCoordinatesFormat);
                }
            }
        }

        public void SetUnset()
        {
            _value = Unset.Value;
            _expressionObject = null;
        }

        public void SetZero()
        {
            _value = 0;
            _expressionObject = null;
        }

        /// <summary>
        /// The same attribute name holds either expression text or a number, and DeserializeFrom
        /// tells the two apart by trying a numeric parse first.
        /// </summary>
        public void Serialize(XmlWriter writer, string attribName)
        {
            if (IsDefinedExpression)
            {
                ExpressionObject.Serialize(writer, attribName);
            }
            else
            {
                writer.WriteAttributeString(attribName, Value.ToInvariantString());
            }
        }

        public string GetAttributeString()
        {
            if (IsDefinedExpression)
            {
                return ExpressionObject.Expression;
            }
            else
            {
                return Value.ToInvariantString();
            }
        }

        public void DeserializeFrom(XElement element, string coordinate)
        {
            // Text such as "2.5" becomes a plain value; anything that fails to parse is treated as
            // expression text, and the value is reset to the sentinel.
            if(ParserHelper.TryParse(coordinate, out double value, MessageDisplayType.Box, false))
            {
                _value = value;
                _expressionObject = null;
            }
            else
            {
                _value = Unset.Value;
                _expressionObject = ExpressionObject.DeserializeFromProject(element, coordinate);
            }
        }
      
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, this is valid when a valid expression is
        /// present or when the stored number is not the unset sentinel.
        /// </summary>
        public bool IsValid => _expressionObject != null && _expressionObject.IsValid || _value != Unset.Value;
        public void Link()
        {
            if(_expressionObject != null)
            {
                _expressionObject.Link();
            }
        }
        public void UpdateLinkIds()
        {
            if (_expressionObject != null)
            {
                _expressionObject.UpdateLinkIds();
            }
        }

        public static ValueOrExpression operator +(ValueOrExpression exp1, ValueOrExpression exp2)
        { 
            // For two plain numbers such as 2 and 3, the result is the plain value 5.
            if(!exp1.IsDefinedExpression && !exp2.IsDefinedExpression)
            {
                return new ValueOrExpression(exp1.Value + exp2.Value,null);
            }
            else
            {
                // For value 2.5 plus expression "h", the text is "2.5+h"; the new object stores
                // value 0 and takes its Result from the new expression.
                string exp = string.Empty;
                if(exp1.IsDefinedExpression)
                {
                    exp = exp1.ExpressionObject.Expression;
                }
                else
                {
                    exp = exp1.Value.ToInvariantString();
                }
                exp += "+";
                if (exp2.IsDefinedExpression)
                {
                    exp += exp2.ExpressionObject.Expression;
                }
                else
                {
                    exp += exp2.Value.ToInvariantString();
                }

                return new ValueOrExpression( 0, new ExpressionObject(exp, MessageDisplayType.Box));
            }
        }
        public static LocationValuesOrExpressions operator *(ValueOrExpression exp1, CcVector3d direction)
        {
            // A plain value is scaled per axis: 2 times (1, 0, 3) gives plain values (2, 0, 6).
            if(!exp1.IsDefinedExpression)
            {
                return new LocationValuesOrExpressions(new ValueOrExpression(exp1.Value * direction.X, null), new ValueOrExpression(exp1.Value * direction.Y, null), new ValueOrExpression(exp1.Value * direction.Z, null));
            }
            else
            {
                string exp = exp1.ExpressionObject.Expression;
                
                // For expression "h" and direction X equal to 1, this builds "(h)*(1)". A zero
                // component gets no expression and value 0, so that axis's Result is 0.
                ValueOrExpression X = new ValueOrExpression(0, direction.X == 0 ? null : new ExpressionObject("(" + exp + ")*(" + direction.X.ToInvariantString() + ")",MessageDisplayType.Box));
                ValueOrExpression Y = new ValueOrExpression(0, direction.Y == 0 ? null : new ExpressionObject("(" + exp + ")*(" + direction.Y.ToInvariantString() + ")", MessageDisplayType.Box));
                ValueOrExpression Z = new ValueOrExpression(0, direction.Z == 0 ? null : new ExpressionObject("(" + exp + ")*(" + direction.Z.ToInvariantString() + ")", MessageDisplayType.Box));

                return new LocationValuesOrExpressions(X, Y, Z);
            }
        }
    }
}
