/*
 * Exposes the material being templated (ActiveState.TemplatedObject) to scripts through dynamic
 * members. Simple properties such as Name or Id return their value directly from TryGetMember.
 * Collection and method members work in two steps: TryGetMember remembers which parameter
 * dictionary, sub-generator map, tab-section map or method name was named, and the following
 * TryInvoke uses that choice to look up a key or run the method. The base proxy is asked first in
 * both steps. The remembered choice is cleared on every access, so an earlier one never carries
 * into a later call.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class MaterialProxy : AbstractCommonProxy
    {
        private Dictionary<string, TemplateParameter<Material>> _parameters;
        private Dictionary<string, TemplateGenerator<Material>> _subGenerators;
        private Dictionary<string, RichVisibility> _tabSections;

        public MaterialProxy()
        {
        }

        /// <summary>
        /// Reads a material library file as text from the Materials\Libraries folder under the
        /// roaming templates folder; fileName is appended as given.
        /// </summary>
        public string LoadJSONFile(string fileName)
        {
            return File.ReadAllText(AppFoldersHelper.PreprocessorTemplatesRoamingFolder + "Materials\\Libraries\\" + fileName);
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            if (base.TryGetMember(binder, out result))
            {
                return true;
            }

            // Returning the proxy itself lets a following call such as Parameters("key") reach
            // TryInvoke.
            result = this;

            var material = ActiveState.TemplatedObject as Material;

            _parameters = null;
            _subGenerators = null;
            _tabSections = null;
            _memberName = null;

            switch (binder.Name)
            {
                case "Parameters":
                    _parameters = material.Parameters;

                    return true;

                case "GeneratorParameters":
                    _parameters = material.Generator.Parameters;

                    return true;

                case "SubGeneratorParameters":
                    _subGenerators = material.SubGenerators;

                    return true;

                case "TabSections":
                    _tabSections = material.TabSections;

                    return true;

                case "MaterialId":
                    result = material.Id;

                    return true;

                case "Id":
                    // With no idealisation set, the inp id is taken for IdealisationType.None.
                    var idealisation = ActiveState.Idealisation == null ? IdealisationType.None : (IdealisationType)ActiveState.Idealisation;

                    result = material.GetInpId(idealisation);

                    return true;

                case "Name":
                    result = material.Name;

                    return true;

                case "Prototype":
                    result = material.Prototype;

                    return true;

                case "IsUsedInBeamOrShell":
                case "SetInput":
                case "InitMaterial":
                case "GetInpValuesFormat":
                case "GetIdealisation":
                    // These members are methods: only the name is stored here, and the work
                    // happens when the script calls them in TryInvoke.
                    _memberName = binder.Name;
                    return true;

                default:
                    return false;
            }
        }

        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            if (base.TryInvoke(binder, args, out result))
            {
                return true;
            }

            result = null;

            // A single string key is first looked up as a dictionary key and then matched against
            // each parameter's own Key; when neither matches, the call still succeeds with a null
            // result.
            if (_parameters != null &&
                _parameters.Count > 0 &&
                args.Length == 1)
            {
                var parameterKey = args[0] as string;

                if (_parameters.ContainsKey(parameterKey))
                {
                    result = _parameters[parameterKey];

                    return true;
                }
                else
                {
                    result = _parameters.Values.FirstOrDefault(param => param.Key == parameterKey);

                    return true;
                }
            }

            if (_subGenerators != null &&
                                args.Length == 2)
            {
                var subGeneratorKey = args[0] as string;
                var genSubGenParameterKey = args[1] as string;
                var material = ActiveState.TemplatedObject as Material;

                if (material == null)
                {
                    return false;
                }

                // The script passes only the short sub-generator key; the dictionary key is built
                // from it together with the material's Prototype.
                var subGeneratorFullKey = TemplatesManager.GetGenOrSubGenKey(material.Prototype, subGeneratorKey);

                var subGenerator = _subGenerators[subGeneratorFullKey];

                if (subGenerator != null &&
                    subGenerator.Parameters.Count > 0)
                {
                    result = subGenerator.Parameters[genSubGenParameterKey];

                    return true;
                }
            }

            if (_tabSections != null &&
                                    _tabSections.Count > 0 &&
                                    args.Length == 1)
            {
                var tabKey = args[0] as string;

                result = _tabSections[tabKey];

                return true;
            }

            // SetInput stores the script's string as the material's InputResult; a non-string
            // argument becomes null through the as cast.
            if (args.Length == 1 &&
                _memberName == "SetInput")
            {
                var input = args[0] as string;

                (ActiveState.TemplatedObject as Material).InputResult = input;

                return true;
            }

            if (args.Length == 0 &&
                _memberName == "InitMaterial")
            {
                (ActiveState.TemplatedObject as Material).LoadParametersFromTemplate();

                return true;
            }

            if (args.Length == 0 &&
                _memberName == "IsUsedInBeamOrShell")
            {
                // True when any element type using this material has beam or shell geometry; false
                // when the material has no element types.
                var material = ActiveState.TemplatedObject as Material;

                result = material.ElementTypes.Any(e => e.Geometry is GeometryBeam || e.Geometry is GeometryShell);

                return true;
            }

            if (args.Length == 0 &&
                _memberName == "GetInpValuesFormat")
            {
                result = ProjectSettings.Instance.InpValuesFormat;

                return true;
            }

            if (args.Length == 0 &&
                _memberName == "GetIdealisation")
            {
                // A script gets "?" while no idealisation is active, and otherwise the inp name of
                // the active one.
                if (ActiveState.Idealisation == null)
                {
                    result = "?";
                }
                else
                {
                    var idealisation = (IdealisationType)ActiveState.Idealisation;

                    result = idealisation.GetInpName();
                }

                return true;
            }

            // Reached when nothing was remembered, the chosen dictionary was empty, or the
            // argument count did not fit the remembered member.
            return false;
        }
    }
}
