/*
 * Wraps one ValueOrExpression together with an IsLocked flag for command input. Value,
 * ExpressionObject, Result, SetUnset and SetZero forward to the wrapped object, so changes made
 * here show up wherever the same ValueOrExpression is held. Unset and Zero build a new unlocked
 * wrapper on each access. The cloning constructor copies the inner value according to CloneTypes
 * and keeps the lock.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.GlobalParameters;

namespace AtenaStudio.Preprocessor.Commands
{
    public class ValueOrExpressionCmdData
    {
        public static ValueOrExpressionCmdData Unset
        {
            get { return new ValueOrExpressionCmdData(ValueOrExpression.Unset); }
        }

        public static ValueOrExpressionCmdData Zero
        {
            get { return new ValueOrExpressionCmdData(ValueOrExpression.Zero); }
        }
        /// <summary>
        /// Assigned only in the constructors; the wrapper never swaps its inner object afterwards.
        /// </summary>
        private ValueOrExpression _valueOrExpression;
        public ValueOrExpressionCmdData(ValueOrExpression valueOrExpression)
        {
            _valueOrExpression = valueOrExpression;
            IsLocked = false;
        }

        public ValueOrExpressionCmdData(ValueOrExpressionCmdData data, CloneTypes cloneType)
        {
            _valueOrExpression = new ValueOrExpression(data.ValueOrExpression, cloneType);
            IsLocked = data.IsLocked;
        }

        public ValueOrExpression ValueOrExpression { get { return _valueOrExpression; } }
        public double Value
        {
            get { return _valueOrExpression.Value; }
            set { _valueOrExpression.Value = value; }
        }

        public ExpressionObject ExpressionObject
        {
            get { return _valueOrExpression.ExpressionObject; }
            set { _valueOrExpression.ExpressionObject = value; }
        }

        public string ValueOrExpressionText { get { return _valueOrExpression.ValueOrExpressionText; } }
        public bool IsDefinedExpression { get { return _valueOrExpression.IsDefinedExpression; } }
        /// <summary>
        /// Not read by this class. PointExpressionsCmdData uses it to decide which axes its reset
        /// and lock operations touch.
        /// </summary>
        public bool IsLocked { get; set; }
        public double Result
        {
            get { return ValueOrExpression.Result; }
        }

        public void SetUnset()
        {
            ValueOrExpression.SetUnset();
        }

        public void SetZero()
        {
            ValueOrExpression.SetZero();
        }
    }
}
