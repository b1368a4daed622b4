/*
 * Applies one edit to a template parameter of an entity of type T as an undoable command. The
 * parameter is a tuple of the template parameter, the text from the control and a unit string.
 * Text equal to the activate or deactivate keyword toggles the parameter, a real parameter with a
 * unit parses the text as a number, and anything else goes to SetValue as text. During a script
 * command the parent material is first saved under that command's stamp. Undo and redo delegate to
 * the base class, linking against the functions and materials collections.
 */
using System;

using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Commands
{
    /// <summary>
    /// Static fields belong to each closed generic type, so every T has its own singleton instance.
    /// </summary>
    public sealed class TemplateGeneratorEditCommand<T> : UndoableCommand where T : IProjectEntity, ITemplated<T>
    {
        #region Singleton

        private static readonly TemplateGeneratorEditCommand<T> _instance;

        static TemplateGeneratorEditCommand()
        {
            _instance = new TemplateGeneratorEditCommand<T>();
        }

        public static TemplateGeneratorEditCommand<T> Instance
        {
            get
            {
                return _instance;
            }
        }

        private TemplateGeneratorEditCommand() : base(String.Empty) { }

        #endregion Singleton

        protected override void DoExecute(Object parameter)
        {
            // Parameters of any other type leave the command doing nothing.
            if(parameter is Tuple<TemplateParameter<T>, String, String>)
            {
                Tuple<TemplateParameter<T>, String, String> t = parameter as Tuple<TemplateParameter<T>, String, String>;
                TemplateParameter<T> templateParameter = t.Item1;
                String textFromControl = t.Item2;
                String unitString = t.Item3;

                if(ActiveState.StampOfScriptExecuteCommand != null)
                {
                    // True when T is Material or a class or interface that Material derives from
                    // or implements.
                    if(typeof(T).IsAssignableFrom(typeof(Material)))
                    {
                        DataCenter.Instance.Materials.Save(templateParameter.ParentObject as Material, ActiveState.StampOfScriptExecuteCommand);
                    }
                }

                // Keywords are matched exactly, with case-sensitive ordinal comparison.
                if(textFromControl == TemplateParameter<T>.ActivateKeyword || textFromControl == TemplateParameter<T>.DeactivateKeyword)
                {
                    if(textFromControl == TemplateParameter<T>.ActivateKeyword)
                    {
                        templateParameter.Activate();
                    }
                    else if(textFromControl == TemplateParameter<T>.DeactivateKeyword)
                    {
                        templateParameter.Deactivate();
                    }
                }
                else
                {
                    // The unit route needs a real parameter and a non-empty unit string; the unit
                    // is set first and the parsed number is then assigned as ConvertedValue.
                    if(templateParameter is RealTemplateParameter<T> && !String.IsNullOrEmpty(unitString))
                    {
                        // If the text does not parse as a Double, the error is shown in a message
                        // box and the command returns with the parameter unchanged.
                        if(!ParserHelper.TryParse<Double>(textFromControl, out Double valueInDefaultUnit, MessageDisplayType.Box, true))
                        {
                            return;
                        }

                        (templateParameter as RealTemplateParameter<T>).Unit = unitString;
                        (templateParameter as RealTemplateParameter<T>).ConvertedValue = valueInDefaultUnit;
                    }
                    else
                    {
                        templateParameter.SetValue(textFromControl);
                    }    
                }
            }

        }

        public override void Undo(CommandStamp stamp)
        {           
            base.UndoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials);
        }

        public override void Redo(CommandStamp stamp)
        {
            base.RedoAndLink(stamp, DataCenter.Instance.AmFunctions, DataCenter.Instance.Materials);
        }
    }
}
