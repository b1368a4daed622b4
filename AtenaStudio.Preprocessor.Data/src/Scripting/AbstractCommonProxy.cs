/*
 * Exposes project data, geometry helpers, dialogs and script execution to scripts as a dynamic
 * object, and keeps a name-to-value table that scripts and host code can share. A call such as
 * proxy.GetMaterial("Concrete") reaches the class in two steps. First TryGetMember recognises the
 * name, stores it in _memberName and returns the proxy itself. Then TryInvoke dispatches on that
 * stored name and the arguments. Property-like names such as NextPointId are answered directly by
 * TryGetMember and clear the stored name. Script files are resolved against a directory chosen
 * from ActiveState and run either through the embedded CPython runtime, with the matching proxy
 * bound into a fresh scope, or through ScriptingEngine for Include.
 */
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Data.Templating;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Scripting;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using Python.Runtime;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    /// <summary>
    /// Dispatch needs the member access and the invocation to happen back to back on the same
    /// instance, because TryGetMember writes _memberName and TryInvoke reads it. Any other member
    /// access in between changes which operation the next invocation performs. Both overrides
    /// return false for names they do not handle, which leaves the failure to the dynamic caller.
    /// </summary>
    public class AbstractCommonProxy : DynamicObject
    {
        /// <summary>
        /// Static, so it is shared by every proxy instance. Once any instance has started a run,
        /// later runs skip assigning Runtime.PythonDLL.
        /// </summary>
        private static bool _initialized = false;
        /// <summary>
        /// Name captured by the most recent TryGetMember. It is null after a property-like name or
        /// an unknown name, and then TryInvoke matches no branch and returns false.
        /// </summary>
        protected string _memberName;
        /// <summary>
        /// Per-instance store of named results. Keys are unique, so a second SetResult for the same
        /// name replaces the first value.
        /// </summary>
        private Dictionary<string, object> _pythonNetResults = new Dictionary<string, object>();
        protected AbstractCommonProxy() { }
        /// <summary>
        /// Null, empty or whitespace-only names are ignored without error. A null result is stored
        /// like any other value.
        /// </summary>
        public void SetResult(string variableName, object result)
        {
            if (string.IsNullOrWhiteSpace(variableName)) return;
            _pythonNetResults[variableName] = result;
        }
        /// <summary>
        /// Returns null both for a missing name and for a name stored with null, so callers cannot
        /// tell those cases apart from the return value alone.
        /// </summary>
        public object GetResult(string variableName)
        {
            if (_pythonNetResults.ContainsKey(variableName)) return _pythonNetResults[variableName];
            return null;
        }
        /// <summary>
        /// Returns a new list of the current names, so later SetResult or ClearResult calls do not
        /// change a list already returned.
        /// </summary>
        public List<string> GetAllResultKeys()
        {
            return _pythonNetResults.Keys.ToList();
        }
        public void ClearResults()
        {
            _pythonNetResults.Clear();
        }
        /// <summary>
        /// Removing a name that is not present does nothing.
        /// </summary>
        public void ClearResult(string variableName)
        {
            if (_pythonNetResults.ContainsKey(variableName)) _pythonNetResults.Remove(variableName);
        }
        /// <summary>
        /// Resolves a script path. A path that already exists is returned as given; otherwise the
        /// name is appended to a directory chosen from the active context, and a running plugin
        /// takes precedence over a templated object. resultFilePath is set in every case, so
        /// callers must check the returned bool before using it. Example: with a plugin active and
        /// "setup.py" absent from the working directory, the result is
        /// GetPluginScriptDirectoryPath(isMine) + "setup.py".
        /// </summary>
        private bool setupScriptFilePath(string filePath, out string resultFilePath)
        {
            resultFilePath = filePath;
            // Stays false whenever no plugin is active, so the templated-object lookups below are
            // always made with isMine false.
            bool isMine = false;
            if (ActiveState.PluginObject != null)
            {
                isMine = (ActiveState.PluginObject as Plugin).IsMine;
            }
            // Context lookup happens only when the given path does not exist, so an existing path
            // relative to the process working directory wins over the context directories.
            if (!File.Exists(filePath))
            {
                // pokud jedeme ze scriptu pluginu, hledam v app dir pluginu
                if (ActiveState.PluginObject != null)
                {
                    // Plain string concatenation: the directory path must already end with a
                    // separator, or the file name is joined onto the last folder name.
                    resultFilePath = TemplatesManager.GetPluginScriptDirectoryPath(isMine) + filePath;
                }
                // pokud je templated object != null, poustime script prirazeny k objektu
                else if (ActiveState.TemplatedObject != null)
                {
                    // Each templated object kind has its own script directory. A templated object
                    // of any other type leaves the path unchanged, so it fails the existence check
                    // below.
                    if (ActiveState.TemplatedObject is AmCondition amCondition)
                    {
                        resultFilePath = TemplatesManager.GetAmConditionScriptDirectoryPath(isMine) + filePath;
                    }
                    else if (ActiveState.TemplatedObject is AmTask amTask)
                    {
                        resultFilePath = TemplatesManager.GetAmTaskScriptDirectoryPath(isMine) + filePath;
                    }
                    else if (ActiveState.TemplatedObject is Material material)
                    {
                        resultFilePath = TemplatesManager.GetMaterialScriptDirectoryPath(isMine) + filePath;
                    }
                    else if (ActiveState.TemplatedObject is ElementType elementType)
                    {
                        resultFilePath = TemplatesManager.GetElementTypeScriptDirectoryPath(isMine) + filePath;
                    }
                }
            }
            // Also reached when no context applied; the original missing path is then checked
            // again and false is returned.
            if (!File.Exists(resultFilePath))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Include path. It resolves the file the same way as RunPythonFile but hands the whole
        /// text to ScriptingEngine.Instance instead of the embedded CPython runtime, and it
        /// discards the engine's result object, returning only the success flag. An unresolved path
        /// returns false without touching the engine.
        /// </summary>
        private bool includeIronPythonFile(string path)
        {
            if (!setupScriptFilePath(path, out string fullScriptPath))
            {
                return false;
            }
            string script_content = File.ReadAllText(fullScriptPath);
            return ScriptingEngine.Instance.Execute(script_content, false, out object result);
        }

        /// <summary>
        /// Spousti Python skript 
        /// </summary>
        /// <param name="script">Script</param>
        /// <returns></returns>
        private bool runPythonScript(string script)
        {
            // Only the first run in the process assigns Runtime.PythonDLL, because _initialized is
            // set before Initialize is called below.
            if (!_initialized)
            {
                Runtime.PythonDLL = "Python\\python311.dll";
            }

            // Thread state token from BeginAllowThreads. It stays zero if an exception occurs
            // before that call, which tells the finally block there is nothing to restore.
            IntPtr gs = IntPtr.Zero;
            try
            {
                // Něco jako virtual environments v Pythonu
                PythonEngine.PythonPath = string.Format("{0}Python\\DLLs\\;{0}Python\\Lib\\;{0}Python\\Lib\\site-packages\\;", AppFoldersHelper.ApplicationFolder);

                // Set before Initialize, so even a failing first initialization marks the flag and
                // the DLL name is not assigned again on later attempts.
                _initialized = true;
                PythonEngine.Initialize();

                // BeginAllowThreads releases the interpreter lock held by this thread. Py.GIL
                // below takes it again for the duration of the script, and EndAllowThreads in the
                // finally block restores the saved state.
                gs = PythonEngine.BeginAllowThreads();

                using (Py.GIL())
                {
                    // A fresh scope for each run, so variables defined by one script are not
                    // visible to the next. Values that must outlive a run have to be kept outside
                    // the scope, for example with SetResult.
                    using (PyModule scope = Py.CreateScope())
                    {
                        // The plugin proxy takes precedence over any templated object. An AmTask
                        // context binds both the interval and the task proxies. With neither
                        // context, or with another templated object type, no proxy variable is set
                        // before the script runs.
                        if (ActiveState.PluginObject != null)
                        {
                            scope.Set(ScriptManager.PluginVariableName, ScriptManager.Instance.PluginProxy.ToPython());
                        }
                        else if (ActiveState.TemplatedObject != null)
                        {
                            if (ActiveState.TemplatedObject is AmCondition)
                            {
                                scope.Set(ScriptManager.AmConditionVariableName, ScriptManager.Instance.AmConditionProxy.ToPython());
                            }
                            else if (ActiveState.TemplatedObject is AmTask)
                            {
                                scope.Set(ScriptManager.AmIntervalVariableName, ScriptManager.Instance.AmIntervalProxy.ToPython());
                                scope.Set(ScriptManager.AmTaskVariableName, ScriptManager.Instance.AmTaskProxy.ToPython());
                            }
                            else if (ActiveState.TemplatedObject is Material)
                            {
                                scope.Set(ScriptManager.MaterialVariableName, ScriptManager.Instance.MaterialProxy.ToPython());
                            }
                            else if (ActiveState.TemplatedObject is ElementType)
                            {
                                scope.Set(ScriptManager.ElTypeVariableName, ScriptManager.Instance.ElementTypeProxy.ToPython());
                            }
                        }

                        // Exceptions raised by the Python code surface here and are handled by the
                        // catch block below.
                        scope.Exec(script);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, whether from initialization or from the script, is logged as a
                // fatal message with the inner exception's message as detail. It is reported to
                // the caller as false rather than rethrown.
                string message = ex.Message;
                string messageDetails = ex.InnerException != null ? ex.InnerException.Message : string.Empty;
                MessageLoggingCenter.Instance.FatalMessage(message, messageDetails);
                return false;
            }
            finally
            {
                // Restores the thread state only when BeginAllowThreads actually ran.
                if (gs != IntPtr.Zero)
                {
                    PythonEngine.EndAllowThreads(gs);
                }
            }
        }

        /// <summary>
        /// Expects a path that has already been resolved. Reading line by line and appending each
        /// line with AppendLine rewrites every line ending to Environment.NewLine and ends the
        /// script with a newline before it is passed to runPythonScript.
        /// </summary>
        private bool runPythonFile(string filePath)
        {
            string path = filePath;
            StringBuilder script = new StringBuilder();
            using (StreamReader sr = new StreamReader(path))
            {
                string line;
                while ((line = sr.ReadLine()) != null)
                {
                    script.AppendLine(line);
                }
            }
            return runPythonScript(script.ToString());
        }

        /// <summary>
        /// Ids in the collection's enumeration order; an empty collection gives an empty list.
        /// </summary>
        private List<int> getIds<T>(PreprocessorCollection<T> collection) where T : IProjectEntity, ISerializableObject, ICreateClone<T>
        {
            return collection.Select(e => e.Id).ToList();
        }

        #region Obecne metody

        /// <summary>
        /// Every call first sets result to this and clears _memberName, so an unrecognised name
        /// returns false with the stored name cleared. Property-like names return a value computed
        /// at the moment of access, such as a collection's NextId or Count, or a setting converted
        /// with ToString. Method names only record the name and return the proxy, and the script
        /// then calls that proxy to reach TryInvoke.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            result = this;
            _memberName = null;
            switch (binder.Name)
            {
                // Settings
                case "NextPointId":
                    // Next ids are read at access time, so they reflect entities created earlier
                    // in the same script.
                    result = DataCenter.Instance.GmPoints.NextId;
                    return true;
                case "NextCurveId":
                    result = DataCenter.Instance.GmCurves.NextId;
                    return true;
                case "NextSurfaceId":
                    result = DataCenter.Instance.GmSurfaces.NextId;
                    return true;
                case "NextSolidId":
                    result = DataCenter.Instance.GmSolids.NextId;
                    return true;
                case "NextInterface2dId":
                    result = DataCenter.Instance.GmInterfaces2d.NextId;
                    return true;
                case "NextInterface3dId":
                    result = DataCenter.Instance.GmInterfaces3d.NextId;
                    return true;
                case "NextMaterialId":
                    result = DataCenter.Instance.Materials.NextId;
                    return true;
                case "NextElementTypeId":
                    result = DataCenter.Instance.ElementTypes.NextId;
                    return true;
                // These are counts, not next ids: PointCount and TaskCount report how many
                // entities exist at the moment of access.
                case "PointCount":
                    result = DataCenter.Instance.GmPoints.Count;
                    return true;
                case "TaskCount":
                    result = DataCenter.Instance.AmTasks.Count;
                    return true;
                case "AnalysisType":
                    // Enum values are returned as member names, for example "Static", which
                    // SetAnalysisType accepts back because it ignores letter case.
                    result = ProjectSettings.Instance.AnalysisType.ToString();
                    return true;
                case "SpaceType":
                    result = ProjectSettings.Instance.SpaceType.ToString();
                    return true;
                // Folder
                case "GetProjectDirectoryPath":
                    // Despite the Get prefix, this name is property-like: it is read without a
                    // call and returns the path string directly.
                    result = ProjectSettings.Instance.ProjectDirectoryPath;
                    return true;

                // These names are only recorded here and the proxy is returned. Their arguments
                // are checked in TryInvoke, and the order of the labels has no effect.
                case "GetMaterial":
                case "GetLoadCase":
                case "GetFunction":
                case "RunPythonFile":
                case "GetAddedItems":
                case "GetMonitorIds":
                case "GetFEMeshSize":
                case "GetFEMeshType":
                case "GetElementTypeIds":
                case "ShowMessageDialog":
                case "GetFEMeshAdvanced":
                case "OrthonormalXYZ":
                case "GetCurvePoints":
                case "GetCurveLength":
                case "GetMaterialIds":
                case "GetLoadCaseIds":
                case "GetFunctionIds":
                case "GetElementType":
                case "GetTaskIds":
                case "GetMonitor":
                case "CrossProduct":
                case "ToUnitVector":
                case "SetSpaceType":
                case "GetCondition":
                case "GetSelection":
                case "GetSolutionParameterIds":
                case "RunPythonScript":
                case "GetEntityCenter":
                case "SetAnalysisType":
                case "GetConditionIds":
                case "GetSelectionIds":
                case "Include":
                case "GetTask":
                case "GetLinesAtEdge2d":
                case "GetFunctionClone":
                case "GetSurfaceBoundaryLineIds":
                case "ConvertFunctionToRelative":
                case "ConvertFunctionToAbsolute":
                case "GetLinesSurfaceIds":
                case "ShowQuestionDialog":
                case "GetFEMeshExtrusion":
                case "IsGeometricallySame":
                case "GetElementTypeNames":
                case "GetExistingCurvesIds":
                case "GetSolutionParameter":
                case "GetFEMeshSizeParamsIds":
                case "GetFEMeshTypeParamsIds":
                case "GetFEMeshAdvancedParamsIds":
                case "GetFEMeshExtrusionParamsIds":
                case "GetMaterialFunctionNames":
                    _memberName = binder.Name;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Dispatches on the _memberName set by the preceding TryGetMember. Each branch checks the
        /// argument count, and most also check argument types, returning false on a mismatch; on
        /// success a branch sets result and returns true. Lookups by name put null in result when
        /// nothing matches but still return true, whereas unsupported option strings return false.
        /// </summary>
        public override bool TryInvoke(InvokeBinder binder, object[] args, out object result)
        {
            result = null;

            // Both arguments must already be CcVector3d instances; any other value, such as a
            // tuple or a list, is rejected with false.
            if (_memberName == "CrossProduct")
            {
                if (args.Length != 2 || args[0] is not CcVector3d || args[1] is not CcVector3d)
                {
                    return false;
                }

                CcVector3d vector1 = (CcVector3d)args[0];
                CcVector3d vector2 = (CcVector3d)args[1];
                result = CcVector3d.CrossProduct(vector1, vector2);
                return true;
            }
            // Returns the ids of curves lying on the infinite 2D line through basePoint along
            // directionVector, using only the X and Y of each curve's start and end points. A
            // curve qualifies when its chord is parallel or antiparallel to the direction and the
            // line through its start point passes through basePoint, both within epsilon.
            if (_memberName == "GetLinesAtEdge2d")
            {
                if (args.Length != 2 || args[0] is not CcPoint2d || args[1] is not CcVector2d)
                {
                    return false;
                }
                // X, Y souradnice souradneho systemu roviny
                CcPoint2d basePoint = (CcPoint2d)args[0];
                CcVector2d directionVector = (CcVector2d)args[1];
                // Absolute tolerance for both tests. The normal below is not normalised, so the
                // distance test becomes stricter as curves get longer.
                double epsilon = 1e-10;
                var allLinesAtPlane = new List<int>();
                var numberOfLines = DataCenter.Instance.GmCurves.Count;
                foreach (GmCurve curve in DataCenter.Instance.GmCurves)
                {
                    // Only the endpoints are used, so an arc is judged by its chord: an arc whose
                    // endpoints lie on the line is accepted even though its body leaves the line.
                    GmPoint startPoint = curve.StartPoint;
                    // The angle below is Atan2(cross, dot) of the chord and the direction, and
                    // values near 0 or ±π mean parallel or antiparallel. A zero-length chord gives
                    // Atan2(0, 0) = 0, so it passes as parallel, and its zero normal then passes
                    // the distance test as well.
                    GmPoint endPoint = curve.EndPoint;
                    // Vektor přímky
                    CcVector2d lineDirection = new CcVector2d(endPoint.X - startPoint.X, endPoint.Y - startPoint.Y);
                    // Úhel mezi vektory přímky a roviny
                    double angle = Math.Atan2(lineDirection.Y * directionVector.X - lineDirection.X * directionVector.Y, lineDirection.X * directionVector.X + lineDirection.Y * directionVector.Y);
                    // Ověření, zda úhel je blízký 0 nebo 180 stupňům (tolerance epsilon)
                    if (Math.Abs(angle) <= epsilon || Math.Abs(Math.Abs(angle) - Math.PI) <= epsilon)
                    {
                        // Normálový vektor přímky (kolmý na vektor přímky)
                        double normalX = -lineDirection.Y;
                        double normalY = lineDirection.X;
                        // Ověření, zda bod P leží na přímce
                        double planeEquation = -normalX * startPoint.X - normalY * startPoint.Y;
                        // signedDistance equals n·(basePoint − startPoint) with the unnormalised
                        // normal n = (−dy, dx), which is the true distance times the chord length.
                        // Example: start (0,0), end (2,0), basePoint (5,0) gives n = (0,2),
                        // planeEquation 0 and signedDistance 0, so the curve is added. With
                        // basePoint (5, 1e-10) the value is 2e-10 and the curve is rejected.
                        double signedDistance = normalX * basePoint.X + normalY * basePoint.Y + planeEquation;
                        if (Math.Abs(signedDistance) <= epsilon)
                        {
                            allLinesAtPlane.Add(curve.Id);
                        }
                    }
                }
                // Ids are in GmCurves enumeration order, and an empty list still counts as
                // success.
                result = allLinesAtPlane;
                return true;
            }
            // Filters the current batch of added items to GmObject entries, then by the exact
            // runtime type of their geometry, so subclasses of the listed types are not matched.
            // The kind string is compared case-sensitively: "surface" matches only
            // CcExtrudedSurface, "line" matches straight lines and circular arcs, and "point"
            // matches CcPoint. Any other string yields an empty list and true.
            if (_memberName == "GetAddedItems")
            {
                if (args.Length != 1 || args[0] is not string)
                {
                    return false;
                }
                var items = new List<int>();
                foreach (var item in DataCenter.Instance.BatchOfAddedItems.OfType<GmObject>())
                {
                    if ((string)args[0] == "surface")
                    {
                        if (item.CcGeometry.GetType() == typeof(CcExtrudedSurface))
                        {
                            items.Add(item.Id);
                        }
                    }
                    else if ((string)args[0] == "line")
                    {
                        if (item.CcGeometry.GetType() == typeof(CcLineCurve)
                            || item.CcGeometry.GetType() == typeof(CcCircularArcCurve))
                        {
                            items.Add(item.Id);
                        }
                    }
                    else if ((string)args[0] == "point")
                    {
                        if (item.CcGeometry.GetType() == typeof(CcPoint))
                        {
                            items.Add(item.Id);
                        }
                    }
                }
                result = items;
                return true;
            }
            // Collects edge ids from every boundary the surface returns, using the argument as the
            // key into GmSurfaces. An edge that occurs in several boundaries appears once per
            // occurrence.
            if (_memberName == "GetSurfaceBoundaryLineIds")
            {
                if (args.Length != 1 || args[0] is not int)
                {
                    return false;
                }
                var items = new List<int>();
                var boundaries = DataCenter.Instance.GmSurfaces[(int)args[0]].GetAllBoundaries();
                foreach (var boundary in boundaries)
                {
                    foreach (var edgeCurve in boundary.Edges)
                    {
                        items.Add(edgeCurve.Id);
                    }
                }
                result = items;
                return true;
            }
            // Returns the ids of the surfaces recorded as parents of the given curve; the curve is
            // read as a GmSimpleCurve, the type that carries ParentSurfaces.
            if (_memberName == "GetLinesSurfaceIds")
            {
                if (args.Length != 1 || args[0] is not int)
                {
                    return false;
                }
                var items = new List<int>();
                var boundaries = (DataCenter.Instance.GmCurves[(int)args[0]] as GmSimpleCurve).ParentSurfaces;
                foreach (var boundary in boundaries)
                {
                    items.Add(boundary.Id);
                }
                result = items;
                return true;
            }
            // Delegates the comparison to IsGeometricallySameAs on the first curve and returns the
            // outcome as a boxed bool.
            if (_memberName == "IsGeometricallySame")
            {
                if (args.Length != 2 || args[0] is not int || args[1] is not int)
                {
                    return false;
                }
                GmCurve curve1 = DataCenter.Instance.GmCurves[(int)args[0]];
                var curve2 = DataCenter.Instance.GmCurves[(int)args[1]];
                if (curve1.IsGeometricallySameAs(curve2))
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
                return true;
            }
            // Takes no arguments and returns every curve id in GmCurves enumeration order.
            if (_memberName == "GetExistingCurvesIds")
            {
                if (args.Length != 0)
                {
                    return false;
                }
                var items = new List<int>();
                foreach (GmCurve curve in DataCenter.Instance.GmCurves)
                {
                    items.Add(curve.Id);
                }
                result = items;
                return true;
            }
            // Only "surface" and "line" are handled, compared case-sensitively. Any other kind
            // string skips both branches and reaches the final return false, as do wrong argument
            // types.
            if (_memberName == "GetEntityCenter")
            {
                if (args.Length != 2 || args[0] is not string || args[1] is not int)
                {
                    return false;
                }
                if ((string)args[0] == "surface")
                {
                    result = DataCenter.Instance.GmSurfaces[(int)args[1]].CenterPoint;
                    return true;
                }
                else if ((string)args[0] == "line")
                {
                    result = DataCenter.Instance.GmCurves[(int)args[1]].CenterPoint;
                    return true;
                }
            }
            else if (_memberName == "GetCurveLength")
            {
                if (args.Length != 1 || args[0] is not int)
                {
                    return false;
                }
                // The argument is used as the key into GmCurves, and the curve's own Length is
                // returned unchanged.
                result = DataCenter.Instance.GmCurves[(int)args[0]].Length;
                return true;
            }
            else if (_memberName == "OrthonormalXYZ")
            {
                if (args.Length != 1 || args[0] is not CcVector3d)
                {
                    return false;
                }
                // Builds a CcOrthonormalXYZ frame from the single vector given; the other axes
                // come from that type's constructor.
                result = new CcOrthonormalXYZ((CcVector3d)args[0]);
                return true;
            }
            else if (_memberName == "RunPythonFile")
            {
                // Any argument type is accepted and converted with ToString, then resolved through
                // setupScriptFilePath. An unresolved path returns false before any Python work;
                // otherwise result stays null and the return value is runPythonFile's success
                // flag.
                if (args.Length != 1)
                {
                    return false;
                }
                if (!setupScriptFilePath(args[0].ToString(), out string fullScriptPath))
                {
                    return false;
                }
                return runPythonFile(fullScriptPath);
            }
            else if (_memberName == "RunPythonScript")
            {
                // Runs the string as Python source in a fresh scope. result stays null, and a
                // failing script is reported to the caller as an unsuccessful invocation rather
                // than as a value.
                if (args.Length != 1)
                {
                    return false;
                }
                return runPythonScript(args[0].ToString());
            }
            else if (_memberName == "GetResult")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                // TryGetValue sets result to the stored value or to null, and its bool becomes the
                // invocation outcome, so a missing name fails the call instead of returning null
                // as GetResult does.
                return _pythonNetResults.TryGetValue(args[0].ToString(), out result);
            }
            else if (_memberName == "GetCurvePoints")
            {
                if (args.Length != 1 || args[0] is not int)
                {
                    return false;
                }
                // The argument is already known to be an int, so Convert.ToInt32 only unboxes it.
                // The same key indexes GmCurves once for each endpoint.
                var key = System.Convert.ToInt32(args[0]);
                var pointStart = DataCenter.Instance.GmCurves[key].StartPoint;
                var pointEnd = DataCenter.Instance.GmCurves[key].EndPoint;

                // The result is a two-element ValueTuple ordered as (start, end).
                result = (pointStart, pointEnd);
                return true;
            }
            else if (_memberName == "ToUnitVector")
            {
                if (args.Length != 1 || args[0] is not CcVector3d)
                {
                    return false;
                }
                CcVector3d vector = (CcVector3d)args[0];
                result = vector.ToUnitVector();
                return true;
            }
            else if (_memberName == "ShowQuestionDialog")
            {
                if (args.Length != 3)
                {
                    return false;
                }
                // The button name must be one of the four listed spellings, ignoring case;
                // anything else returns false without showing a dialog. The matching name is then
                // mapped to MessageBoxButton, starting from OK.
                if (new List<string> { "OK", "OKCancel", "YesNoCancel", "YesNo" }.Contains(args[2].ToString(), System.StringComparer.OrdinalIgnoreCase))
                {
                    string message = args[0].ToString();
                    string caption = args[1].ToString();
                    string messageBoxButton = args[2].ToString();
                    MessageBoxButton _messageBoxButton = MessageBoxButton.OK;
                    if (string.Equals(messageBoxButton, "OK", System.StringComparison.OrdinalIgnoreCase))
                    {
                        _messageBoxButton = MessageBoxButton.OK;
                    }
                    if (string.Equals(messageBoxButton, "OKCancel", System.StringComparison.OrdinalIgnoreCase))
                    {
                        _messageBoxButton = MessageBoxButton.OKCancel;
                    }
                    if (string.Equals(messageBoxButton, "YesNoCancel", System.StringComparison.OrdinalIgnoreCase))
                    {
                        _messageBoxButton = MessageBoxButton.YesNoCancel;
                    }
                    if (string.Equals(messageBoxButton, "YesNo", System.StringComparison.OrdinalIgnoreCase))
                    {
                        _messageBoxButton = MessageBoxButton.YesNo;
                    }
                    // The dialog result is encoded as an int for the script: OK gives 2, Yes gives
                    // 1, No gives -1, and Cancel or any other outcome gives 0. Example: a
                    // YesNoCancel dialog answered with No returns -1.
                    var resultDialog = MessageBoxStd.Show(MessageType.Question, message, caption, _messageBoxButton);
                    if (resultDialog == MessageBoxResult.OK)
                    {
                        result = 2;
                    }
                    else if (resultDialog == MessageBoxResult.Yes)
                    {
                        result = 1;
                    }
                    else if (resultDialog == MessageBoxResult.No)
                    {
                        result = -1;
                    }
                    else
                    {
                        result = 0;
                    }
                    return true;
                }
                return false;
            }
            else if (_memberName == "ShowMessageDialog")
            {
                // Shows an information box with only an OK button. The outcome is discarded,
                // result stays null and the call reports success.
                if (args.Length != 2)
                {
                    return false;
                }
                string message = args[0].ToString();
                string caption = args[1].ToString();
                MessageBoxButton _messageBoxButton = MessageBoxButton.OK;
                _ = MessageBoxStd.Show(MessageType.Information, message, caption, _messageBoxButton);
                return true;
            }
            else if (_memberName == "Include")
            {
                // Unlike RunPythonFile, this goes through includeIronPythonFile and
                // ScriptingEngine rather than the embedded CPython runtime.
                if (args.Length != 1)
                {
                    return false;
                }
                return includeIronPythonFile(args[0].ToString());
            }
            #region Element types
            else if (_memberName == "GetElementTypeNames")
            {
                // Names are returned in ElementTypes order, and duplicate names are kept as they
                // appear.
                if (args.Length != 0)
                {
                    return false;
                }
                result = DataCenter.Instance.ElementTypes.Select(e => e.Name).ToList();
                return true;
            }
            else if (_memberName == "GetElementTypeIds")
            {
                // The id-listing branches from here on ignore their arguments entirely, so any
                // argument count is accepted.
                result = this.getIds(DataCenter.Instance.ElementTypes);
                return true;
            }
            #endregion

            #region Materials
            else if (_memberName == "GetMaterialIds")
            {
                result = this.getIds(DataCenter.Instance.Materials);
                return true;
            }
            #endregion

            #region t3d mesh parameters collections
            else if (_memberName == "GetFEMeshSizeParamsIds")
            {
                result = this.getIds(DataCenter.Instance.FEMeshSizeParams);
                return true;
            }
            else if (_memberName == "GetFEMeshTypeParamsIds")
            {
                result = this.getIds(DataCenter.Instance.FEMeshTypeParams);
                return true;
            }
            else if (_memberName == "GetFEMeshAdvancedParamsIds")
            {
                result = this.getIds(DataCenter.Instance.FEMeshAdvancedParams);
                return true;
            }
            else if (_memberName == "GetFEMeshExtrusionParamsIds")
            {
                result = this.getIds(DataCenter.Instance.FEMeshExtrusionParams);
                return true;
            }
            #endregion

            #region Analytical model collections
            else if (_memberName == "GetFunctionIds")
            {
                result = this.getIds(DataCenter.Instance.AmFunctions);
                return true;
            }
            else if (_memberName == "GetMonitorIds")
            {
                result = this.getIds(DataCenter.Instance.AmMonitors);
                return true;
            }
            else if (_memberName == "GetSelectionIds")
            {
                result = this.getIds(DataCenter.Instance.AmSelections);
                return true;
            }
            else if (_memberName == "GetConditionIds")
            {
                result = this.getIds(DataCenter.Instance.AmConditions);
                return true;
            }
            else if (_memberName == "GetLoadCaseIds")
            {
                result = this.getIds(DataCenter.Instance.AmLoadCases);
                return true;
            }
            else if (_memberName == "GetTaskIds")
            {
                result = this.getIds(DataCenter.Instance.AmTasks);
                return true;
            }
            else if (_memberName == "GetSolutionParameterIds")
            {
                result = this.getIds(DataCenter.Instance.AmParameters);
                return true;
            }
            #endregion
            else if (_memberName == "SetAnalysisType")
            {
                // Accepts the four names below, ignoring case; any other value returns false and
                // leaves ProjectSettings unchanged. Example: "DYNAMIC" sets AnalysisType.Dynamic.
                if (args.Length != 1)
                {
                    return false;
                }
                // Static, Creep, Dynamic, Transport
                if (string.Equals(args[0].ToString(), "static", System.StringComparison.OrdinalIgnoreCase))
                {
                    ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Static;
                    return true;
                }
                else if (string.Equals(args[0].ToString(), "creep", System.StringComparison.OrdinalIgnoreCase))
                {
                    ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Creep;
                    return true;
                }
                else if (string.Equals(args[0].ToString(), "dynamic", System.StringComparison.OrdinalIgnoreCase))
                {
                    ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Dynamic;
                    return true;
                }
                else if (string.Equals(args[0].ToString(), "transport", System.StringComparison.OrdinalIgnoreCase))
                {
                    ProjectSettings.Instance.AnalysisType = AtenaStudio.Common.AnalysisType.Transport;
                    return true;
                }
                return false;
            }
            else if (_memberName == "SetSpaceType")
            {
                // Same pattern for the three space types: "atena3d" sets SpaceType.Atena3D, while
                // an unrecognised value returns false and changes nothing.
                if (args.Length != 1)
                {
                    return false;
                }
                if (string.Equals(args[0].ToString(), "Atena2D", System.StringComparison.OrdinalIgnoreCase))
                {
                    ProjectSettings.Instance.SpaceType = SpaceType.Atena2D;
                    return true;
                }
                else if (string.Equals(args[0].ToString(), "Atena3D", System.StringComparison.OrdinalIgnoreCase))
                {
                    ProjectSettings.Instance.SpaceType = SpaceType.Atena3D;
                    return true;
                }
                else if (string.Equals(args[0].ToString(), "Axisymmetric", System.StringComparison.OrdinalIgnoreCase))
                {
                    ProjectSettings.Instance.SpaceType = SpaceType.Axisymmetric;
                    return true;
                }
                return false;
            }
            #region Get entities
            else if (_memberName == "GetMaterial")
            {
                // Name lookups use ordinal, case-sensitive equality and take the first match in
                // collection order. When nothing matches, result is null and the call still
                // succeeds, unlike the argument-count failure above.
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == name);
                return true;
            }
            else if (_memberName == "GetElementType")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.ElementTypes.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetFEMeshSize")
            {
                // Mesh parameter sets, load cases, conditions, selections, monitors, solution
                // parameters, tasks and functions below are found by name in the same first-match
                // way.
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.FEMeshSizeParams.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetFEMeshType")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.FEMeshTypeParams.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetFEMeshAdvanced")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.FEMeshAdvancedParams.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetFEMeshExtrusion")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.FEMeshExtrusionParams.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetLoadCase")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.AmLoadCases.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetCondition")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.AmConditions.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetSelection")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.AmSelections.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetMonitor")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.AmMonitors.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetSolutionParameter")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.AmParameters.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetTask")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.AmTasks.FirstOrDefault(e => e.Name == name);
                return true;
            }
            else if (_memberName == "GetFunction")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                var name = args[0].ToString();
                result = DataCenter.Instance.AmFunctions.FirstOrDefault(e => e.Name == name);
                return true;
            }
            #endregion

            #region Get clones
            else if (_memberName == "GetFunctionClone")
            {
                // Clones the first function named by the first argument, including its links, then
                // resets the clone's id to 0 and names it with the second argument. IdLock is
                // switched to AccessLocks.EntityIdLock just for the SetId(0) call and then set to
                // -1.
                if (args.Length != 2)
                {
                    return false;
                }
                var originName = args[0].ToString();
                var item = DataCenter.Instance.AmFunctions.FirstOrDefault(e => e.Name == originName).CreateClone(CloneTypes.WithLinks);
                item.IdLock = AccessLocks.EntityIdLock;
                item.SetId(0);
                item.IdLock = -1;
                // The second argument becomes the clone's name, and no check is made against
                // existing function names.
                var name = args[1].ToString();
                item.Name = name;
                result = item;
                return true;
            }
            #endregion
            else if (_memberName == "GetMaterialFunctionNames")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                // Finds the first material with the given name, then lists, in AmFunctions order,
                // the names of the functions whose ParentMaterials contain that material instance.
                var name = args[0].ToString();
                var material = DataCenter.Instance.Materials.FirstOrDefault(e => e.Name == name);
                var items = new List<string>();
                foreach (var item in DataCenter.Instance.AmFunctions)
                {
                    if (item.ParentMaterials.Contains(material))
                    {
                        items.Add(item.Name);
                    }
                }
                result = items;
                return true;
            }
            else if (_memberName == "ConvertFunctionToRelative")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                // The argument is cast directly to AmFunction, such as one returned by GetFunction
                // or GetFunctionClone. The function is converted in place and the same instance is
                // returned.
                AmFunction item = (AmFunction)args[0];
                item.ConvertToRelative();
                result = item;
                return true;
            }
            else if (_memberName == "ConvertFunctionToAbsolute")
            {
                if (args.Length != 1)
                {
                    return false;
                }
                // Counterpart of the relative conversion: it converts the same instance in place
                // and returns it.
                AmFunction item = (AmFunction)args[0];
                item.ConvertToAbsolute();
                result = item;
                return true;
            }

            // Reached for a null or unmatched _memberName and for GetEntityCenter kinds not
            // handled above.
            return false;
        }
        #endregion
    }
}
