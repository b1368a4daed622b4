/*
 * Backs a numeric input field whose content may be a literal value, an expression or a new global
 * parameter definition. Edits go through the ValueOrExpression setter. It parses the text and
 * checks the sign, then creates a parameter if needed, stores value and expression in the shared
 * ValueOrExpressionCmdData, locks the field and redraws the viewports. As the user types,
 * UpdateAvailableParameters fills a popup list of matching global parameters. SelectNextParameter
 * and SelectPreviousParameter then cycle through that list. The last non-null selection is kept in
 * a static field shared by all instances.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Tools;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using TextBox = System.Windows.Controls.TextBox;
using ContextMenu = System.Windows.Controls.ContextMenu;
using Button = System.Windows.Controls.Button;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ParametricInputViewModel : ObservableObject
    {
        /// <summary>
        /// Raised only after a successfully parsed value has been stored.
        /// </summary>
        public event Action ValueOrExpressionWasChanged;

        /// <summary>
        /// Static, so a selection made in one input field is preferred in the next popup of any
        /// field.
        /// </summary>
        private static GlobalParameterViewModel _prevSelectedItem;

        private Boolean _acceptOnlyNotNegativeValues;

        private ValueOrExpressionCmdData _valueOrExpressionData;
        private Boolean _isOpenPopup;
        private GlobalParameterViewModel _selectedParameter;
        private RelayCommand _applySelectedParameterCommand;

        /// <summary>
        /// The popup starts closed and the suggestion list empty; acceptOnlyNotNegativeValues
        /// defaults to allowing negatives.
        /// </summary>
        public ParametricInputViewModel(ValueOrExpressionCmdData valueOrExpressionObject, Boolean acceptOnlyNotNegativeValues = false)
        {
            this._valueOrExpressionData = valueOrExpressionObject;
            this._isOpenPopup = false;
            this._applySelectedParameterCommand = new RelayCommand(this.applySelectedParameterExecute);
            this._acceptOnlyNotNegativeValues = acceptOnlyNotNegativeValues;

            this.AvailableParameters = new ObservableCollection<GlobalParameterViewModel>();

            this.SelectedParameter = null;
        }

        public ValueOrExpressionCmdData ValueOrExpressionData
        {
            get
            {
                return this._valueOrExpressionData;
            }
        }

        public String ValueOrExpression
        {
            get
            {
                return this._valueOrExpressionData.ValueOrExpressionText;
            }
            // Setting the same text does nothing. On a parse failure, a negative value in a
            // non-negative field, or a duplicate name, nothing is stored. A parse failure still
            // raises the change notifications at the end, but the two rejections return before
            // them.
            set
            {
                if (this._valueOrExpressionData.ValueOrExpressionText != value)
                {
                    string parameterName;
                    double valueResult;
                    ExpressionObject expressionObject;

                    var isValue = EntityParserHelper.TryParseValueOrExpression(value, out valueResult, out expressionObject, out parameterName, MessageDisplayType.MLCenter);
                    if (isValue)
                    {
                        if (this._acceptOnlyNotNegativeValues)
                        {
                            // For an expression the sign check uses its evaluated Result, for a
                            // literal the parsed valueResult.
                            if ((expressionObject != null && expressionObject.Result < 0) || (expressionObject == null && valueResult < 0))
                            {
                                RegularMessages.ErrorCannotBeNegativeValue(valueResult, MessageDisplayType.MLCenter);
                                return;
                            }
                        }

                        // A parameter name from the parser means the text defines a new global
                        // parameter. A name already in use is rejected.
                        if (parameterName != null)
                        {
                            GlobalParameter theSameExistingParameter = DataCenter.Instance.GlobalParameters.FirstOrDefault(g => g.Name == parameterName);
                            if (theSameExistingParameter == null)
                            {
                                // After creating the parameter, the field stores an expression
                                // built from the parameter name rather than the original
                                // expression. The field then refers to the new parameter.
                                GlobalParameterCreateCommand.Instance.Execute(new Tuple<String, ExpressionObject>(parameterName, expressionObject));
                                this._valueOrExpressionData.Value = valueResult;
                                this._valueOrExpressionData.ExpressionObject = new ExpressionObject(parameterName, MessageDisplayType.MLCenter);
                            }
                            else
                            {
                                RegularMessages.ErrorNameAlreadyExists(parameterName, theSameExistingParameter.Id, MessageDisplayType.MLCenter);
                                return;
                            }
                        }
                        else
                        {
                            this._valueOrExpressionData.Value = valueResult;
                            this._valueOrExpressionData.ExpressionObject = expressionObject;
                        }

                        // Any accepted entry locks the field before listeners are told and
                        // viewports are redrawn.
                        this.IsLocked = true;
                        this.ValueOrExpressionWasChanged?.Invoke();
                        PreWindowManager.Instance.RedrawAllViewports(false, true);
                    }

                    this.RaisePropertyChanged("ValueOrExpression", true);
                    this.RaisePropertyChanged("ExpressionToolTip", true);
                    this.RaisePropertyChanged("ExpressionIconVisibility", true);
                }
            }
        }

        /// <summary>
        /// Null unless an expression is defined. When the expression names a global parameter whose
        /// expression differs from its result, three parts are shown, e.g. "w = 2*h = 10".
        /// Otherwise it is "expression = result".
        /// </summary>
        public String ExpressionToolTip
        {
            get
            {
                if (this.ValueOrExpressionData.IsDefinedExpression)
                {
                    GlobalParameter globalParameter;
                    if (DataCenter.Instance.GlobalParameters.Parameters.TryGetValue(this.ValueOrExpressionData.ExpressionObject.Expression, out globalParameter))
                    {
                        if (!globalParameter.ExpressionObject.IsSameExpressionAsResult)
                        {
                            return String.Format("{0} = {1} = {2}", globalParameter.Name, globalParameter.Expression, globalParameter.ExpressionResult);
                        }
                    }

                    return String.Format("{0} = {1}", this.ValueOrExpressionData.ExpressionObject.Expression, this.ValueOrExpressionData.ExpressionObject.Result);
                }

                return null;
            }
        }

        public Boolean IsOpenPopup
        {
            get
            {
                return this._isOpenPopup;
            }
            set
            {
                if (this._isOpenPopup != value)
                {
                    this._isOpenPopup = value;
                    this.RaisePropertyChanged("IsOpenPopup", true);
                }
            }
        }

        public Visibility ExpressionIconVisibility
        {
            get
            {
                if (!this._valueOrExpressionData.IsDefinedExpression)
                {
                    return Visibility.Collapsed;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// Unlocking drops the stored expression, so the field keeps only its plain value.
        /// </summary>
        public Boolean IsLocked
        {
            get { return this._valueOrExpressionData.IsLocked; }
            set
            {
                if (this._valueOrExpressionData.IsLocked != value)
                {
                    this._valueOrExpressionData.IsLocked = value;
                    if (!this._valueOrExpressionData.IsLocked)
                    {
                        this._valueOrExpressionData.ExpressionObject = null;
                        this.RaisePropertyChanged("ExpressionIconVisibility", true);
                    }

                    this.RaisePropertyChanged("ExpressionToolTip", true);
                    this.RaisePropertyChanged("IsLocked", true);
                }
            }
        }

        public ObservableCollection<GlobalParameterViewModel> AvailableParameters { get; private set; }

        public GlobalParameterViewModel SelectedParameter
        {
            get { return this._selectedParameter; }
            set
            {
                if (this._selectedParameter != value)
                {
                    this._selectedParameter = value;
                    if (this._selectedParameter != null)
                    {
                        _prevSelectedItem = value;
                    }
                    this.RaisePropertyChanged("SelectedParameter", true);
                }
            }
        }

        public ICommand ApplySelectedParameterCommand
        {
            get { return this._applySelectedParameterCommand; }
        }

        /// <summary>
        /// A plain number closes the popup and clears the selection. Otherwise the regex takes the
        /// identifier at the end of the text, e.g. "2*wid" gives "wid", and the popup lists every
        /// parameter whose name contains it, ignoring case. With no trailing identifier, e.g.
        /// "2*(", or no matches, the popup closes.
        /// </summary>
        public void UpdateAvailableParameters(string text)
        {
            double valueResult;
            var isValue = ParserHelper.TryParse(text, out valueResult, MessageDisplayType.None, true);
            if (isValue)
            {
                this.SelectedParameter = null;
                this.IsOpenPopup = false;
                return;
            }

            string pattern = @"([a-zA-z]+[a-zA-z0-9_]*)$";
            Match match = Regex.Match(text, pattern);

            if (match.Success)
            {
                var subText = match.Value;
                this.setupAvailableParameters(subText);

                if (this.AvailableParameters.Count > 0)
                {
                    // Prefer the remembered selection when it is in the new list; otherwise take
                    // the first entry.
                    if (_prevSelectedItem != null && this.AvailableParameters.Contains(_prevSelectedItem))
                    {
                        this.SelectedParameter = _prevSelectedItem;
                    }
                    else
                    {
                        this.SelectedParameter = this.AvailableParameters.FirstOrDefault();
                    }
                    this.IsOpenPopup = true;
                }
                else
                {
                    this.IsOpenPopup = false;
                }
            }
            else
            {
                this.SelectedParameter = null;
                this.IsOpenPopup = false;
            }
        }

        /// <summary>
        /// Does nothing with fewer than two entries. Wraps from the last entry to the first: with 3
        /// entries, index 2 becomes 0. With no current selection it starts at 0.
        /// </summary>
        public void SelectNextParameter()
        {
            if (this.AvailableParameters.Count > 1)
            {
                int index;
                if (this.SelectedParameter != null)
                {
                    index = this.AvailableParameters.IndexOf(this.SelectedParameter);
                    if (index == this.AvailableParameters.Count - 1)
                    {
                        index = 0;
                    }
                    else
                    {
                        index++;
                    }
                }
                else
                {
                    index = 0;
                }

                this.SelectedParameter = this.AvailableParameters[index];
            }
        }

        /// <summary>
        /// Mirror of SelectNextParameter: wraps from index 0 to the last entry. With no current
        /// selection it also starts at 0.
        /// </summary>
        public void SelectPreviousParameter()
        {
            if (this.AvailableParameters.Count > 1)
            {
                int index;
                if (this.SelectedParameter != null)
                {
                    index = this.AvailableParameters.IndexOf(this.SelectedParameter);
                    if (index == 0)
                    {
                        index = this.AvailableParameters.Count - 1;
                    }
                    else
                    {
                        index--;
                    }
                }
                else
                {
                    index = 0;
                }

                this.SelectedParameter = this.AvailableParameters[index];
            }
        }

        /// <summary>
        /// ValueOrExpression is re-announced only when the field is unlocked or when forced. Every
        /// other bound property is always re-announced.
        /// </summary>
        public void UpdateProperties(Boolean forceUpdateValueOrExpression = false)
        {
            if (!this.IsLocked | forceUpdateValueOrExpression)
                this.RaisePropertyChanged("ValueOrExpression", true);
            this.RaisePropertyChanged("IsLocked", true);
            this.RaisePropertyChanged("IsOpenPopup", true);
            this.RaisePropertyChanged("ExpressionIconVisibility", true);
            this.RaisePropertyChanged("ExpressionToolTip", true);
        }

        /// <summary>
        /// Writes directly to the data, bypassing parsing, locking and the change event, and then
        /// refreshes the bindings.
        /// </summary>
        public void SetValueAndExpression(double value, ExpressionObject expression)
        {
            this.ValueOrExpressionData.Value = value;
            this.ValueOrExpressionData.ExpressionObject = expression;

            this.UpdateProperties();
        }

        /// <summary>
        /// Rebuilt from scratch on each call, so every entry is a new view model carrying the
        /// current sub-text.
        /// </summary>
        private void setupAvailableParameters(string subText)
        {
            this.AvailableParameters.Clear();

            foreach (var param in DataCenter.Instance.GlobalParameters.Parameters.Where(p => p.Key.ToLower().Contains(subText.ToLower())).Select(p => p.Value))
            {
                this.AvailableParameters.Add(new GlobalParameterViewModel(param, subText));
            }

            this.RaisePropertyChanged("AvailableParameters", true);
        }

        #region Commands

        void applySelectedParameterExecute(object param)
        {
        }

        #endregion
    }
}
