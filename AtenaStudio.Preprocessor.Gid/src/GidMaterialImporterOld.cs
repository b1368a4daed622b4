/*
 * Reads a text list of tagged material definitions and turns each supported one into a templated
 * Material added to the project's material store. ReadMaterials drives the parsing. ReadLine
 * strips a leading tag, and the matching GidMaterial or Question read method takes the text up to
 * the next tag, so one line may carry several tags. Questions collect in the current GidMaterial
 * until END MATERIAL closes it. AddMaterials then sends each material to an importer chosen by its
 * Material_Prototype answer. The CC3D reader classes convert the answer strings, which carry
 * units, into doubles, and SetValue and SetFunction write them into a material built by
 * CreateMaterial.
 */
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace AtenaStudio.Preprocessor.Gid
{
    public class GidMaterialImporterOld
    {
        #region Static Methods
        /// <summary>
        /// Splits a leading number from its unit suffix. When the match is followed by more text,
        /// value is cut down to the number and the suffix is returned: for "210000MPa", value
        /// becomes "210000" and "MPa" is returned. A bare number, or text that does not start with
        /// a number, returns an empty string and leaves value unchanged.
        /// </summary>
        public static string GetUnit(ref string value)
        {
            Regex regexNum = new Regex("^-?[0-9]+(\\.[0-9]+)?([e,E][+,-][0-9]+)?");
            var mNum = regexNum.Match(value);
            if (mNum.Success)
            {
                if (value == mNum.Value)
                    return "";
                var str = value.Remove(0, mNum.Value.Length);
                value = value.Remove(value.Length - str.Length);
                return str;
            }
            return "";
        }

        /// <summary>
        /// Strips the unit from value and returns the factor that converts the remaining number
        /// into default units, taken as the reciprocal of the converter's ratio. Bare C and F in
        /// inverse-temperature units, whether alone or between slashes, get a degree sign added
        /// before the lookup.
        /// </summary>
        public static double GetUnitMultiplier(ref string value)
        {
            var str = GetUnit(ref value);
            if (str == "C^-1")
                str = "°C^-1";
            if (str == "F^-1")
                str = "°F^-1";
            str = str.Replace("/C/", "/°C/");

            var dRatio = 1.0 / (UnitsConverter.GetRatioBetweenGivenAndDefaultUnits(str));
            return dRatio;
        }

        /// <summary>
        /// Parses a number-with-unit string into default units. The ref call works on a local copy,
        /// so the caller's string is untouched. The numeric part is parsed with invariant culture,
        /// so a dot is the decimal separator. A null str throws from the regex match.
        /// </summary>
        public static double ConvertToDouble(string str)
        {
            var str1 = str;
            var ratio = GetUnitMultiplier(ref str1);
            return Convert.ToDouble(str1, CultureInfo.InvariantCulture) * ratio;
        }

        /// <summary>
        /// Only line is uppercased, so str must already be uppercase for the test to ignore case.
        /// Only on a match is the tag cut from line: "value: 5" becomes " 5".
        /// </summary>
        public static bool StartsWith(string str, ref string line)
        {
            if (!line.ToUpper().StartsWith(str)) return false;
            line = line.Remove(0, str.Length);
            return true;
        }

        /// <summary>
        /// Classifies the leading tag of line and strips it, so callers see only the tag's payload.
        /// Unrecognized text returns None, with line only left-trimmed. END MATERIAL has no colon
        /// and contains a space, so it matches only at the start of the remaining text, never as a
        /// single word split out by Base.Read.
        /// </summary>
        public static ValueType ReadLine(ref string line)
        {
            line = line.TrimStart(' ');
            if (StartsWith("BOOK:", ref line)) return ValueType.Book;
            if (StartsWith("NUMBER:", ref line)) return ValueType.Number;
            if (StartsWith("MATERIAL:", ref line)) return ValueType.Material;
            if (StartsWith("COMMENT:", ref line)) return ValueType.Comment;
            if (StartsWith("TITLE:", ref line)) return ValueType.Title;
            if (StartsWith("QUESTION:", ref line)) return ValueType.Question;
            if (StartsWith("VALUE:", ref line)) return ValueType.Value;
            if (StartsWith("IMAGE:", ref line)) return ValueType.Image;
            if (StartsWith("HELP:", ref line)) return ValueType.Help;
            if (StartsWith("DEPENDENCIES:", ref line)) return ValueType.Dependencies;
            if (StartsWith("TKWIDGET:", ref line)) return ValueType.TKWidget;
            if (StartsWith("STATE:", ref line)) return ValueType.State;
            if (StartsWith("END MATERIAL", ref line)) return ValueType.EndMaterial;
            return ValueType.None;
        }

        /// <summary>
        /// Returns false at the first text that does not start with a known tag, and the materials
        /// completed before it stay in the list. A material that is still open when the stream ends
        /// is never added.
        /// </summary>
        public static bool ReadMaterials(StreamReader sr, List<GidMaterial> materials)
        {
            string line;
            var quMat = new GidMaterial();
            var qu = new Question();
            int lineNumber = 0;

            // Holds the last BOOK seen anywhere. A material with no BOOK of its own inherits it at
            // END MATERIAL, so one BOOK placed before several materials applies to all of them.
            var book = "";
            while ((line = sr.ReadLine()) != null)
            {
                lineNumber++;
                line = line.TrimStart();
                // A line may hold several tags. Each read call consumes text up to the next tag,
                // so this loop runs until the line is used up.
                while (line != "")
                {
                    switch (ReadLine(ref line))
                    {
                        case ValueType.Book:
                            quMat.ReadBook(ref line);
                            book = quMat.book;
                            break;
                        case ValueType.Number:
                            quMat.ReadNumber(ref line);
                            break;
                        case ValueType.Material:
                            quMat.ReadMaterial(ref line);
                            break;
                        case ValueType.Comment:
                            quMat.ReadComment(ref line);
                            break;
                        case ValueType.Title:
                            quMat.ReadTitle(ref line);
                            break;
                        case ValueType.Question:
                            // A new QUESTION closes the previous one. A question whose Read never
                            // succeeded is reused instead of added, so blank questions never enter
                            // the list.
                            if (!qu.isBlank)
                            {
                                quMat.questions.Add(qu);
                                qu = new Question();
                            }
                            qu.ReadQuestion(ref line);
                            break;
                        case ValueType.Value:
                            qu.ReadValue(ref line);
                            break;
                        case ValueType.Image:
                            qu.ReadImage(ref line);
                            break;
                        case ValueType.Help:
                            qu.ReadHelp(ref line);
                            break;
                        case ValueType.Dependencies:
                            qu.ReadDependencies(ref line);
                            break;
                        case ValueType.TKWidget:
                            qu.ReadTKWidget(ref line);
                            break;
                        case ValueType.State:
                            qu.ReadState(ref line);
                            break;
                        case ValueType.EndMaterial:
                            // Closing a material also flushes its pending question before fresh
                            // objects are started. Clearing line drops any text that follows the
                            // tag.
                            if (!qu.isBlank)
                            {
                                quMat.questions.Add(qu);
                                qu = new Question();
                            }
                            if (quMat.book == null)
                                quMat.book = book;
                            materials.Add(quMat);
                            quMat = new GidMaterial();
                            line = "";
                            break;
                        case ValueType.None:
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Each material decides in Add whether its prototype is supported. This method returns
        /// true whatever those calls do.
        /// </summary>
        public static bool AddMaterials(List<GidMaterial> materials)
        {
            foreach (GidMaterial material in materials)
            {
                material.Add();
            }
            return true;
        }

        /// <summary>
        /// The parse result is ignored, so materials completed before an unrecognized line are
        /// still added.
        /// </summary>
        public static bool ImportMaterials(StreamReader sr)
        {
            List<GidMaterial> materials = new List<GidMaterial>();

            ReadMaterials(sr, materials);

            AddMaterials(materials);

            return true;
        }

        /// <summary>
        /// Maps the flag to the visibility names used by the string overload: true gives "normal"
        /// and false gives "hide". Calls with three or four arguments bind here, because the other
        /// overload has no defaults.
        /// </summary>
        private static bool SetValue(Material material, string type, object value, bool visibility = true, bool deserializing = true)
        {
            return SetValue(material, type, value, visibility ? "normal" : "hide", deserializing);
        }

        /// <summary>
        /// Sets function or table from GID according to input string.
        /// </summary>
        private static bool SetFunction(Material material, string type, string value)
        {
            // Returns false without touching the material when the value is null, the parameter is
            // missing, or the parameter is not a function parameter.
            if (value == null)
            {
                return false;
            }
            if (!material.Parameters.TryGetValue(type, out var parameter))
            {
                return false;
            }
            var functionParameter = parameter as FunctionTemplateParameter<Material>;
            if (functionParameter == null)
            {
                return false;
            }

            // Existing records are cleared before any pair is parsed, so a value with no parsable
            // pairs leaves an empty function.
            functionParameter.Function.RemoveAllRecords();

            // Tokens from index 2 onward are read as x,y pairs, and the first two tokens are
            // skipped. For "a b 0 1 2 3" the records (0,1) and (2,3) are added. A trailing odd
            // token falls outside the loop bound, and a pair in which either token fails to parse
            // is skipped.
            var splitValues = value.Split(' ');
            for (int i = 2; i < splitValues.Length - 1; i += 2)
            {
                if (ParserHelper.TryParse(splitValues[i], out double xValue) &&
                    ParserHelper.TryParse(splitValues[i + 1], out double yValue))
                {
                    functionParameter.Function.AddRecord(xValue, new double[] { yValue });
                }
            }
            return true;
        }

        /// <summary>
        /// A value whose text parses as NaN is skipped: the method returns false and leaves the
        /// parameter untouched. Any other value, numeric or not, is set. Unlike SetFunction, this
        /// indexes Parameters directly, so type must name an existing parameter.
        /// </summary>
        private static bool SetValue(Material material, string type, object value, string visibility, bool deserializing)
        {
            if (double.TryParse(value.ToString(), out double doubleVal))
            {
                if (double.IsNaN(doubleVal))
                {
                    return false;
                }
            }

            var parameter = material.Parameters[type];
            parameter.SetValue(value);
            parameter.SetVisibility(visibility);
            return true;
        }

        #region Create Materials
        /// <summary>
        /// Picks a generator that matches both the material type and the project's analysis type,
        /// preferring one named after ActiveState.LastCode. Among matches, the negated sort key
        /// puts the highest DisplayPriority first. If neither query finds a generator, matGenerator
        /// is null when it is dereferenced below.
        /// </summary>
        private static Material CreateMaterial(int ID, string name, MaterialType materialType, string prototype = "")
        {
            TemplatesManager.LoadMaterialTemplates();

            var matGenerator = TemplatesManager.MaterialGenerators.Where(g => g.ParentObject.Type == materialType && g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType) && g.Name == ActiveState.LastCode).OrderBy(g => -g.DisplayPriority).FirstOrDefault();
            if (matGenerator == null)
            {
                matGenerator = TemplatesManager.MaterialGenerators.Where(g => g.ParentObject.Type == materialType && g.ParentObject.AnalysisTypes.Contains(PreProject.Instance.AnalysisType)).OrderBy(g => -g.DisplayPriority).FirstOrDefault();
            }

            // An empty prototype argument means the generator's own prototype is used.
            var code = prototype == "" ? matGenerator.Prototype : prototype;

            var material = TemplatesManager.CreateFromTemplate<Material>(name, code, matGenerator.Name);

            material.ImportedId = ID;

            ActiveState.TemplatedObject = material;

            material.ExecuteOnChangeFunctions();

            return material;
        }


        #endregion
        #endregion

        #region Classes
        /// <summary>
        /// Shared parsing for tagged fields. Read takes text up to the next recognized tag, and
        /// ReadAll takes the rest of the line. isBlank stays true until a Read finds non-empty
        /// text, and ReadMaterials uses it to skip empty questions.
        /// </summary>
        public class Base
        {
            public bool isBlank;

            // set blank on init
            public Base()
            {
                isBlank = true;
            }

            /// <summary>
            /// Stores in str the text before the first space-separated word that begins with a tag,
            /// and leaves that tag and everything after it in line. Trace for " 210000MPa HELP: x":
            /// after trimming, word 0 is no tag and index moves to the space at 9. Word 1 starts
            /// with HELP:, so str is "210000MPa" and line becomes " HELP: x". If no word is a tag,
            /// the whole line is taken.
            /// </summary>
            public bool Read(ref string str, ref string line)
            {

                line = line.TrimStart(' ');
                str = line;

                // Empty text after a tag stores an empty string, returns false and leaves isBlank
                // unchanged.
                if (line == "")
                {
                    return false;
                }

                var index = 0;
                var elements = line.Split(' ');
                for (int i = 0; i < elements.Length; i++)
                {
                    if (ReadLine(ref elements[i]) != ValueType.None)
                    {
                        // If the first word is itself a tag, index is 0, so str is empty and
                        // nothing is consumed. The outer loop then parses that tag.
                        str = line.Remove(index);
                        break;
                    }
                    // index tracks the space before word i+1, so Remove(index) cuts exactly in
                    // front of the tag word.
                    index = line.IndexOf(' ', index + 1);
                }

                line = line.Remove(0, str.Length);

                isBlank = false;
                return true;
            }

            /// <summary>
            /// Takes the rest of the line with any tags in it, so COMMENT and HELP text may contain
            /// tag words. Unlike Read, it does not clear isBlank, so a question holding only help
            /// text stays blank.
            /// </summary>
            public bool ReadAll(ref string str, ref string line)
            {

                line = line.Trim(' ');
                str = line;

                line = "";
                return true;
            }
        }

        /// <summary>
        /// Collects the answers of a SOLID_Steel material by question-name prefix. For any other
        /// book, Read returns false and every field keeps its default of zero or null, and the
        /// caller still writes those defaults to the material. A later question with the same
        /// prefix overwrites an earlier one.
        /// </summary>
        public class CC3DBiLinearSteelVonMises
        {
            public double FE;
            public double FMu;
            public double FYield_Strength_YS;
            public double FHardening_Modulus_HM;
            public int FActivate_Cyclic_Params;

            public double Fcyclic_R;
            public double Fcyclic_K1;
            public double Fcyclic_K2;
            public double FRho;

            public double FAlpha;

            public string FFunction_for_E;
            public string FFunction_for_Yield_Strength_Ys;
            public string FFunction_for_EPS_T;

            public CC3DBiLinearSteelVonMises(GidMaterial material)
            {
                Read(material);
            }

            public bool Read(GidMaterial material)
            {
                if (material.book != "SOLID_Steel") return false;

                foreach (var question in material.questions)
                {
                    if (question.question.StartsWith("Young_s_Modulus-E"))
                    {
                        FE = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Poisson_s_Ratio-MU"))
                    {
                        FMu = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Yield_Strength_YS"))
                    {
                        FYield_Strength_YS = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Hardening_Modulus-HM"))
                    {
                        FHardening_Modulus_HM = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Activate cyclic params"))
                    {
                        // The cast truncates, so "1.0" gives 1 and "0.9" gives 0.
                        FActivate_Cyclic_Params = (int)ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("R_"))
                    {
                        Fcyclic_R = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("K1"))
                    {
                        Fcyclic_K1 = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("K2"))
                    {
                        Fcyclic_K2 = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Rho-Density"))
                    {
                        FRho = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Thermal expansion-Alpha"))
                    {
                        FAlpha = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Function_for_EPS_T"))
                    {
                        // The EPS_T branch has to come before the Function_for_E test, because
                        // that shorter prefix also matches Function_for_EPS_T. Swapping the two
                        // branches would store the EPS_T table in FFunction_for_E.
                        FFunction_for_EPS_T = question.value;
                    }
                    else if (question.question.StartsWith("Function_for_E"))
                    {
                        // Function values are kept as raw text; SetFunction parses them into
                        // records later.
                        FFunction_for_E = question.value;
                    }
                    else if (question.question.StartsWith("Function_for_Yield_Strength"))
                    {
                        FFunction_for_Yield_Strength_Ys = question.value;
                    }
                }

                return true;
            }
        }

        // GID material
        public class CC3DElastIsotropic
        {
            /// <summary>
            /// These fields are filled only for a SOLID_Elastic book. Otherwise all four stay zero,
            /// and AddElastic3D writes those zeros to the material.
            /// </summary>
            public double FE;
            public double FMu;
            public double FRho;
            public double FAlpha;

            public CC3DElastIsotropic(GidMaterial material)
            {
                Read(material);
            }

            public bool Read(GidMaterial material)
            {
                if (material.book != "SOLID_Elastic") return false;

                foreach (var question in material.questions)
                {
                    if (question.question.StartsWith("Young_s_Modulus-E"))
                    {
                        FE = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Poisson_s_Ratio-MU"))
                    {
                        FMu = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Rho-Density"))
                    {
                        FRho = ConvertToDouble(question.value);
                    }
                    else if (question.question.StartsWith("Thermal expansion-Alpha"))
                    {
                        FAlpha = ConvertToDouble(question.value);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// One parsed material: the raw tag texts plus its questions in input order. Add turns it
        /// into a project material.
        /// </summary>
        public class GidMaterial : Base
        {
            public string book;
            public string number;
            public string material;
            public string comment;
            public string title;

            public List<Question> questions;

            public GidMaterial()
            {
                questions = new List<Question>();
            }

            public bool ReadBook(ref string line)
            {
                return Read(ref book, ref line);
            }

            public bool ReadNumber(ref string line)
            {
                return Read(ref number, ref line);
            }

            /// <summary>
            /// int.Parse throws if NUMBER was missing or is not an integer. Because callers pass
            /// this as an argument to CreateMaterial, the throw comes before any material is
            /// created.
            /// </summary>
            public int GetNumber()
            {
                return int.Parse(number);
            }

            public bool ReadMaterial(ref string line)
            {
                return Read(ref material, ref line);
            }

            public bool ReadComment(ref string line)
            {
                return ReadAll(ref comment, ref line);
            }

            public bool ReadTitle(ref string line)
            {
                return Read(ref title, ref line);
            }

            /// <summary>
            /// Creates the material first, then copies in the four elastic answers. Any answer that
            /// is missing is set as zero.
            /// </summary>
            public bool AddElastic3D()
            {
                var materialType = MaterialType.CCElastIsotropic;
                var mat = CreateMaterial(GetNumber(), material, materialType);

                var cC3Delastisotropic = new CC3DElastIsotropic(this);

                SetValue(mat, "Young's modulus", cC3Delastisotropic.FE);
                SetValue(mat, "Poisson's ratio", cC3Delastisotropic.FMu);
                SetValue(mat, "Rho density", cC3Delastisotropic.FRho);
                SetValue(mat, "Thermal expansion", cC3Delastisotropic.FAlpha);

                DataCenter.Instance.Materials.Add(mat, true);

                return true;
            }

            /// <summary>
            /// Sets the prototype before the numeric values, then replaces the three function
            /// tables from their raw text. SetFunction skips any function parameter the template
            /// lacks.
            /// </summary>
            public bool AddBiLinearSteelVonMises()
            {
                var materialType = MaterialType.CCMeFlBiLinearVonMises;
                var mat = CreateMaterial(GetNumber(), material, materialType);

                var cC3DBilinear = new CC3DBiLinearSteelVonMises(this);
                var prototype = GetMaterialPrototype();

                SetValue(mat, "Material_Prototype", prototype);

                SetValue(mat, "Young's modulus", cC3DBilinear.FE);
                SetValue(mat, "Poisson's ratio", cC3DBilinear.FMu);
                SetValue(mat, "Rho density", cC3DBilinear.FRho);
                SetValue(mat, "Thermal expansion", cC3DBilinear.FAlpha);

                SetValue(mat, "Yield strength Ys", cC3DBilinear.FYield_Strength_YS);
                SetValue(mat, "Hardening modulus Hm", cC3DBilinear.FHardening_Modulus_HM);

                SetValue(mat, "Activate cyclic params", cC3DBilinear.FActivate_Cyclic_Params);
                SetValue(mat, "R", cC3DBilinear.Fcyclic_R);
                SetValue(mat, "K1", cC3DBilinear.Fcyclic_K1);
                SetValue(mat, "K2", cC3DBilinear.Fcyclic_K2);

                SetFunction(mat, "Function_for_E", cC3DBilinear.FFunction_for_E);
                SetFunction(mat, "Function_for_Yield_Strength_Ys", cC3DBilinear.FFunction_for_Yield_Strength_Ys);
                SetFunction(mat, "Function_for_EPS_T", cC3DBilinear.FFunction_for_EPS_T);

                MessageLoggingCenter.Instance.SuccessMessage("Material NAME was import sucessfully");

                DataCenter.Instance.Materials.Add(mat, true);
                
                return true;
            }

            /// <summary>
            /// The first question whose name begins with Material_Prototype wins, and "" is
            /// returned when there is none. The value can be null if that question had no VALUE
            /// tag.
            /// </summary>
            public string GetMaterialPrototype()
            {
                foreach (var question in questions)
                {
                    if (question.question.StartsWith("Material_Prototype"))
                    {
                        return question.value;
                    }
                }

                return "";
            }

            /// <summary>
            /// Both bilinear prototypes share one importer. Unlisted prototypes, including the
            /// empty one, add nothing but still return true.
            /// </summary>
            public bool Add()
            {
                switch (GetMaterialPrototype())
                {
                    case "CC3DElastIsotropic":
                        AddElastic3D();
                        break;
                    case "CC3DBiLinearSteelVonMises":
                    case "CC3DBiLinearVonMisesWithTempDepProperties":
                        AddBiLinearSteelVonMises();
                        break;
                }
                return true;
            }
        }

        /// <summary>
        /// One QUESTION block. HELP uses ReadAll, so help text runs to the end of the line, while
        /// every other tag stops at the next tag word.
        /// </summary>
        public class Question : Base
        {
            public string question;
            public string value;
            public string image;
            public string help;
            public string dependencies;
            public string TKWidget;
            public string state;

            public bool ReadQuestion(ref string line) { return Read(ref question, ref line); }
            public bool ReadValue(ref string line) { return Read(ref value, ref line); }
            public bool ReadImage(ref string line) { return Read(ref image, ref line); }
            public bool ReadHelp(ref string line) { return ReadAll(ref help, ref line); }
            public bool ReadDependencies(ref string line) { return Read(ref dependencies, ref line); }
            public bool ReadTKWidget(ref string line) { return Read(ref TKWidget, ref line); }
            public bool ReadState(ref string line) { return Read(ref state, ref line); }
        }

        /// <summary>
        /// Tag kinds returned by ReadLine; None marks text that starts with no known tag and stops
        /// ReadMaterials. Inside this class, this nested enum hides the namespace-level ValueType.
        /// </summary>
        public enum ValueType
        {
            None,
            Book,
            Number,
            Material,
            Comment,
            Title,
            Question,
            Value,
            Image,
            Help,
            Dependencies,
            TKWidget,
            State,
            EndMaterial
        }
        #endregion
    }
}
