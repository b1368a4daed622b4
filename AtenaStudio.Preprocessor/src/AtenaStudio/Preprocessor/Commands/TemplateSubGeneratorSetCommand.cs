/*
 * Generic singleton command that sets the generator name of a template parameter, given a tuple of
 * the parameter and the new name. Each closed type T has its own static instance. When a
 * script-execute command stamp is active and the parameter's parent object has a positive Id, the
 * parent is first saved under that stamp through the DataCenter collection that matches T. The
 * name is assigned afterwards.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Settings;
using System;

namespace AtenaStudio.Preprocessor.Commands
{
    public sealed class TemplateSubGeneratorSetCommand<T> : BaseCommand where T : IProjectEntity, ITemplated<T>
    {
        private static readonly TemplateSubGeneratorSetCommand<T> _instance;
        
        static TemplateSubGeneratorSetCommand()
        {
            _instance = new TemplateSubGeneratorSetCommand<T>();
        }

        public static TemplateSubGeneratorSetCommand<T> Instance
        {
            get { return _instance; }
        }

        private TemplateSubGeneratorSetCommand()
            : base()
        {
        }

        protected override void DoExecute(object parameter)
        {
            if (parameter is Tuple<GeneratorTemplateParameter<T>, string>)
            {
                Tuple<GeneratorTemplateParameter<T>, string> paramTuple = parameter as Tuple<GeneratorTemplateParameter<T>, string>;
                GeneratorTemplateParameter<T> parameterToChange = paramTuple.Item1;
                string parameterValue = paramTuple.Item2;

                // With no active stamp the save is skipped and only the name changes.
                CommandStamp commandStamp = ActiveState.StampOfScriptExecuteCommand;
                if (commandStamp != null)
                {
                    // Parents with an Id of zero or below are renamed but not saved.
                    if (parameterToChange.ParentObject.Id > 0)
                    {
                        // IsAssignableFrom(typeof(Material)) holds when T is Material or a type
                        // Material derives from or implements. The branches are tried in order, so
                        // the first match picks the collection, and a T that matches none throws.
                        if (typeof(T).IsAssignableFrom(typeof(Material)))
                            DataCenter.Instance.Materials.Save(parameterToChange.ParentObject as Material, commandStamp, true);
                        else if (typeof(T).IsAssignableFrom(typeof(ElementType)))
                            DataCenter.Instance.ElementTypes.Save(parameterToChange.ParentObject as ElementType, commandStamp, true);
                        else if (typeof(T).IsAssignableFrom(typeof(AmCondition)))
                            DataCenter.Instance.AmConditions.Save(parameterToChange.ParentObject as AmCondition, commandStamp, true);
                        else if (typeof(T).IsAssignableFrom(typeof(Data.Plugin)))
                            DataCenter.Instance.Plugins.Save(parameterToChange.ParentObject as Data.Plugin, commandStamp, true);
                        else
                            throw new NotImplementedException();
                    }
                }

                // Any save happens before this assignment. A T that matches no branch throws
                // before reaching here, so the name stays unchanged.
                parameterToChange.GeneratorName = parameterValue;
            }
            else
                throw new NotImplementedException();
        }
    }
}
