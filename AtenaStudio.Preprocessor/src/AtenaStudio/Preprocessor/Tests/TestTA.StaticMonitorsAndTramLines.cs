/*
 * Builds example models and test menus for the preprocessor through its shared singletons:
 * DataCenter for geometry, ScriptManager and the script commands for model edits, PreWindowManager
 * for the script window and layout. The shear beam helpers add two point monitors, the materials
 * and a spring, either by setting monitor view models directly or by running script text. The menu
 * builders nest submenu items under a given parent and wire their Click events to handlers further
 * down. The handlers shown here call initClear first and then either put a script file's text into
 * the script window, load a saved .pre project, or run a script and fit the view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.ViewModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.UserInterface;
using CALMENO.GeometryLibrary;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using Newtonsoft.Json;
using AtenaStudio.Preprocessor;
using AtenaStudio.Common;
using System.Windows.Threading;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
    private static void ShearBeam_Static_Monitors()
    	{
    				// Example monitors of deformation in Z position and reaction
    
    				DataCenter dc = DataCenter.Instance;
    
    				// create monitor point 34
    				AmMonitorViewModel newMonitorVM = new AmMonitorViewModel(MonitorSubject.Point);
    				// The monitor is created through the command from the view model's Model
    				// first. Its name, components, output type and nearest-element settings are
    				// set on the view model only after that call.
    				MonitorCreateCommand.Instance.Execute(newMonitorVM.Model);
    				newMonitorVM.Name = "Displ Z";
    				newMonitorVM.Component1 = false;
    				newMonitorVM.Component2 = false;
    				newMonitorVM.Component3 = true;
    				// Only Component3, the Z component, is enabled, and the output type is
    				// Displacements.
    				newMonitorVM.OutputDataType = OutputDataType.Displacements;
    				newMonitorVM.NearestElement = NearestElement.Node;
    				newMonitorVM.NearestElementType = NearestElementType.Solid;
    				// Looks up point 34 by the DataCenter point indexer and makes it the monitor's
    				// geometry subject. The true flag is passed through unchanged.
    				newMonitorVM.Monitor.AddGeometrySubject(dc.GmPoints[34], true);
    				// Pairs the monitor with the same point only so ToScript can produce matching
    				// script text. The link itself was already made by AddGeometrySubject on the
    				// line above.
    				Tuple<AmMonitor, IEnumerable<IProjectEntity>> entities = new Tuple<AmMonitor, IEnumerable<IProjectEntity>>(newMonitorVM.Monitor, new IProjectEntity[] { dc.GmPoints[34] });
    				string script = MonitorToGeometryAssignCommand.Instance.ToScript(entities);
    				// Records the generated assignment text in the script history, with both flags
    				// set to true. The return value of ToScript is not checked before this.
    				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
    
    				// create monitor point 29
    				newMonitorVM = new AmMonitorViewModel(MonitorSubject.Point);
    				MonitorCreateCommand.Instance.Execute(newMonitorVM.Model);
    				newMonitorVM.Name = "Reaction";
    				newMonitorVM.Component1 = false;
    				newMonitorVM.Component2 = false;
    				newMonitorVM.Component3 = true;
    				// Same Z-only component selection as the first monitor, but this one reports
    				// Reactions at point 29 instead of displacements.
    				newMonitorVM.OutputDataType = OutputDataType.Reactions;
    				newMonitorVM.NearestElement = NearestElement.Node;
    				newMonitorVM.NearestElementType = NearestElementType.Solid;
    				newMonitorVM.Monitor.AddGeometrySubject(dc.GmPoints[29], true);
    				entities = new Tuple<AmMonitor, IEnumerable<IProjectEntity>>(newMonitorVM.Monitor, new IProjectEntity[] { dc.GmPoints[29] });
    				script = MonitorToGeometryAssignCommand.Instance.ToScript(entities);
    				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
    
    	}
    
    	/// <summary>
    	/// Builds one multi-line script that creates three materials and executes it in a single
    	/// call. For each material, the generator settings come before materialGeneratorRun, and
    	/// the materialEdit overrides come after it in the script text.
    	/// </summary>
    	private static void ShearBeam_Static_Materials()
    	{
    		// add materials
    		StringBuilder sb = new StringBuilder();
    		sb.AppendLine("material(name = \"Concrete1\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
    		sb.AppendLine("materialGeneratorEdit(material = \"Concrete1\", parameter = \"StrengthClass\", value = \"20/25\")");
    		sb.AppendLine("materialGeneratorEdit(material = \"Concrete1\", parameter = \"GenerateFor\", value = \"Mean\")");
    		sb.AppendLine("materialGeneratorRun(material = \"Concrete1\")");
    		// Young's modulus, tension and compression strength are set as explicit MPa values.
    		// The compression strength is given as a negative number.
    		sb.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Young's modulus\", value = \"31720\", unit = \"MPa\")");
    		sb.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Tension strength Ft\", value = \"1.64\", unit = \"MPa\")");
    		sb.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Compression strength Fc\", value = \"-28.48\", unit = \"MPa\")");
    		// No unit is passed for Fc reduction, unlike the strength and modulus edits above.
    		sb.AppendLine("materialEdit(name = \"Concrete1\", parameter = \"Fc reduction\", value = \"0.8\")");
    
    		sb.AppendLine("material(name = \"Elastic1\", prototype = \"Elastic\", generator = \"Main\")");
    		sb.AppendLine("materialGeneratorRun(material = \"Elastic1\")");
    		sb.AppendLine("materialEdit(name = \"Elastic1\", parameter = \"Young's modulus\", value = \"200\", unit = \"GPa\")");
    
    			sb.AppendLine("material(name = \"Reinforcement1\", prototype = \"CCReinforcement\", generator = \"EuroCode 2\")");
    			sb.AppendLine("materialGeneratorRun(material = \"Reinforcement1\")");
    			sb.AppendLine("materialEdit(name = \"Reinforcement1\", parameter = \"Young's modulus\", value = \"208\", unit = \"GPa\")");
    			// These edits target the function named 3_Reinf_function by row and column. None
    			// of the lines in this script creates that function, so the edits rely on it
    			// already being present when the script runs.
    			sb.AppendLine("functionRecordEdit(name = \"3_Reinf_function\", row = 2, col = 2, value = \"560\", unit = \"MPa\")");
    			sb.AppendLine("functionRecordEdit(name = \"3_Reinf_function\", row = 3, col = 2, value = \"560\", unit = \"MPa\")");
    			// Row 2 gets 560 MPa in column 2 and 0.002692 in column 1, without a unit. Row 3
    			// gets only the column 2 value.
    			sb.AppendLine("functionRecordEdit(name = \"3_Reinf_function\", row = 2, col = 1, value = \"0.002692\")");
    			
    		object result;
    		// The out result is discarded and the false flag is passed as is. A failure partway
    		// through the script is therefore not reported back to the caller here.
    		ScriptManager.Instance.ExecuteScript(sb.ToString(), out result, false);
    	}
    	
    	/// <summary>
    	/// Creates a Spring material, runs its generator and assigns the element type of that name
    	/// to surface 4. Here the surface is given as a single number rather than as a bracketed
    	/// list.
    	/// </summary>
    	private static void ShearBeam_Static_addZJ()
    	{
    		// add spring
    		StringBuilder sb = new StringBuilder();
    		sb.AppendLine("material(name = \"Spring 1\", prototype = \"Spring\", generator = \"Main\")");
    		sb.AppendLine("materialGeneratorRun(material = \"Spring 1\")");
    		sb.AppendLine("elementTypeToGeometryAssign(name = \"Spring 1\", surfaces = 4)");
    			
    		object result;
    		ScriptManager.Instance.ExecuteScript(sb.ToString(), out result, false);
    	}
    
    	
    	/// <summary>
    	/// Adds a container item with no Click handler under the given parent. Its three children
    	/// each open one of the tram line examples.
    	/// </summary>
    	private static void createSubmenusToTramLines(MenuItem menuItem)
    	{
    		MenuItem item1 = new MenuItem();			
    		item1.Header = "Tram lines";
    		menuItem.Items.Add(item1);
    
    		MenuItem item2 = new MenuItem();			
    		item2.Header = "Tram lines - tetrahedrons";
    		item2.Click += new RoutedEventHandler(TramlinesTetraHedronsItem_Click);
    		item1.Items.Add(item2);
    
    		MenuItem item3 = new MenuItem();			
    		item3.Header = "Tram lines - hexahedrons";
    		item3.Click += new RoutedEventHandler(TramlinesHexahedronsItem_Click);
    		item1.Items.Add(item3);				
    
    		MenuItem item4 = new MenuItem();			
    		item4.Header = "Tram lines - load from .pre";
    		item4.Click += new RoutedEventHandler(TramLinesItem3_Click);
    		item1.Items.Add(item4);
    	}
    
    	/// <summary>
    	/// Loads the tetrahedron tram line script text into the script window and focuses it.
    	/// Nothing in this handler executes the script.
    	/// </summary>
    	private static void TramlinesTetraHedronsItem_Click(object sender, RoutedEventArgs e)
    	{
    		initClear();		
    
    		// The file name is appended to the folder string with plain concatenation, so the
    		// folder value must already end with a path separator. File.ReadAllText throws if the
    		// file is missing, and the script window is then left unchanged.
    		string script = File.ReadAllText(AppFoldersHelper.PreprocessorScriptModelsFolder + "tramlines_tetrahedrons_script.txt");
    
    		// Setting UserScript only replaces the text shown in the script window view model.
    		// Focusing the window afterwards brings that text in front of the user.
    		PreWindowManager.Instance.ScriptWindowVM.UserScript = script;
    		PreWindowManager.Instance.FocusAnchorableWindow(PreWindowManager.Instance.ScriptWindowVM);
    	}
    
    	/// <summary>
    	/// Same steps as the tetrahedron handler, but it reads the hexahedron script file.
    	/// </summary>
    	private static void TramlinesHexahedronsItem_Click(object sender, RoutedEventArgs e)
    	{
    		initClear();		
    
    		string script = File.ReadAllText(AppFoldersHelper.PreprocessorScriptModelsFolder + "tramlines_hexahedrons_script.txt");
    
    		PreWindowManager.Instance.ScriptWindowVM.UserScript = script;
    		PreWindowManager.Instance.FocusAnchorableWindow(PreWindowManager.Instance.ScriptWindowVM);
    	}
    	
    	/// <summary>
    	/// Clears the current model, then loads the saved tram_lines_hexahedrons.pre example as a
    	/// whole project instead of loading a script.
    	/// </summary>
    	private static void TramLinesItem3_Click(object sender, RoutedEventArgs e)
    	{
    		initClear();
    
    		string filePath = AppFoldersHelper.PreprocessorExampleModelsFolder + "tram_lines_hexahedrons.pre";
    		// Each delegate is bound to a singleton's load method so that LoadFromFile can pass it
    		// the XML part it belongs to. That covers the data center model, the T3d global
    		// options, the window layout and the script manager state.
    		Action<XElement, System.ComponentModel.DoWorkEventArgs> deserialize_dataCenter = DataCenter.Instance.Deserialize;
    		Action<XElement> deserialize_T3dGlobalOptions = T3dGlobalOptions.Instance.DeserializeFrom;
    		Action<XElement> deserialize_preWindowManager = PreWindowManager.Instance.LoadLayout;
    		Action<XElement> deserialize_scriptManager = ScriptManager.Instance.DeserializeFrom;
    
    		// The final argument is passed as null. The data center loader also receives
    		// DoWorkEventArgs, so it fits into a BackgroundWorker style of loading.
    		PreProject.Instance.LoadFromFile(filePath, deserialize_dataCenter, deserialize_T3dGlobalOptions, deserialize_preWindowManager, deserialize_scriptManager, null);
    	}
    
    	/// <summary>
    	/// Adds a T3D container item whose single child runs the revolved surfaces example.
    	/// </summary>
    	private static void createSubmenusToT3D(MenuItem menuItem)
    	{
    		MenuItem item1 = new MenuItem();			
    		item1.Header = "T3D";
    		menuItem.Items.Add(item1);
    
    		MenuItem item2 = new MenuItem();			
    		item2.Header = "Revolved surfaces";
    		item2.Click += new RoutedEventHandler(RevolvedSurfaces_Click);
    		item1.Items.Add(item2);
    	}
    
    	/// <summary>
    	/// Builds one script that draws curves, revolves them into surfaces and solids, and gives
    	/// surface 3 a concrete proxy element type. It then runs the script and fits the view.
    	/// </summary>
    	public static void RevolvedSurfaces_Click(object sender, RoutedEventArgs e)
    	{
    		initClear();		
    
    		StringBuilder sb = new StringBuilder();
    		// The trailing # id notes record which id each line is expected to create. The rotate
    		// lines below select curves by these ids, so reordering or removing lines here changes
    		// which curve each rotate revolves.
    		sb.AppendLine("line(startPoint = [2, 0, 0], endPoint = [1.5, 0, 0]) # id = 1");
    		sb.AppendLine("line(startPoint = [1, 0, 0], endPoint = [0.5, 0.1, 0]) # id = 2");
    		sb.AppendLine("line(startPoint = [0, 0, 0], endPoint = [-0.5, -0.1, 0]) # id = 3");
    		sb.AppendLine("line(startPoint = [2.5, 0, 0], endPoint = [3, 0.1, 0]) # id = 4");
    		sb.AppendLine("line(startPoint = [3.5, 0, 0], endPoint = [4, -0.1, 0]) # id = 5");
    
    		// Each arc is defined by start, interior and end points, all in the z = 0 plane.
    		// createCircle and createCircularSurface are off, so only open arcs are produced.
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [0, 0.5, 0], interiorPoint = [-0.3, 0.3, 0], endPoint = [-0.5, 0.3, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 6");
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [1, 0.5, 0], interiorPoint = [0.7, 0.4, 0], endPoint = [0.5, 0.5, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 7");
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [2, 0.7, 0], interiorPoint = [1.7, 0.5, 0], endPoint = [1.6, 0.7, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 8");
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [2.9, 0.6, 0], interiorPoint = [2.6, 0.5, 0], endPoint = [2.6, 0.8, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 9");
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [3.8, 0.5, 0], interiorPoint = [3.5, 0.3, 0], endPoint = [3.3, 0.4, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 10");
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [4.2, 0.6, 0], interiorPoint = [4.2, 0.4, 0], endPoint = [4.5, 0.4, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 11");
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [5, 0.6, 0], interiorPoint = [5.6, 0.4, 0], endPoint = [6.1, 0.7, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 12");
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [-0.8, 0.5, 0], interiorPoint = [-1.3, 0.3, 0], endPoint = [-1.6, 0.6, 0], createCircle = \"False\", createCircularSurface = \"False\") # id = 13");
            
    		// Revolves curve 3 about an axis through the given center with keepParametric,
    		// createSurfaces and createSolids turned on. The angleRange values in this block
    		// differ between LessThan180Deg, Between180And360Deg and EqualsTo360Deg.
    		sb.AppendLine("rotate(center = [0, -0.2, -0.5], startPoint = [0, -0.1, -0.3], endPoint = [0, -0.6, -0.3], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [3])");
    		sb.AppendLine("rotate(center = [0, 0, -0.6], startPoint = [0, -0.1, -0.3], endPoint = [0, -0.2, -1.5], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [2])");
    		sb.AppendLine("rotate(center = [0, -0.5, 0.5], startPoint = [0, -0.9, 0.4], endPoint = [0, -0.4, -0.4], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [1])");
    		// Here startPoint is a bare number rather than coordinates, so it refers to an
    		// existing point by id. The same applies to the next line.
    		sb.AppendLine("rotate(center = [0, -0.1, 0.6], startPoint = 5, endPoint = [0, -1.7, 0.1], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [4])");
    		sb.AppendLine("rotate(center = [0, -0.4, 0.6], startPoint = 5, endPoint = [0, -2, 1.3], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [5])");
    
    		sb.AppendLine("rotate(center = [0, 0.7, -0.8], startPoint = [0, 0.9, -0.6], endPoint = [0, 0.6, -0.7], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [13])");
    		// Curve 6 is revolved by this line and again by the next one, each time with a
    		// different center and axis points.
    		sb.AppendLine("rotate(center = [0, 0.6, -0.1], startPoint = [0, 0.8, 0.1], endPoint = [0, 0.6, -0.1], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [6])");
    		sb.AppendLine("rotate(center = [0, 0.8, -0.1], startPoint = [0, 0.7, 0.1], endPoint = [0, 0.6, 0.1], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"EqualsTo360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [6])");
    		sb.AppendLine("rotate(center = [0, 0.7, 0.3], startPoint = [0, 0.8, 0.5], endPoint = [0, 0.4, 0.4], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [7])");
    		sb.AppendLine("rotate(center = [0, 0.4, 0.5], startPoint = [0, 0.1, 0.5], endPoint = [0, 0.5, 0.7], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [8])");
    		sb.AppendLine("rotate(center = [0, 0.4, 0.2], startPoint = [0, 0.1, 0.2], endPoint = [0, 0.3, 0.6], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [9])");
    		sb.AppendLine("rotate(center = [0, 0.5, 0.2], startPoint = [0, 0.3, 0.2], endPoint = [0, 0.5, 0.6], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [10])");
    		sb.AppendLine("rotate(center = [0, 0.8, 1.1], startPoint = [0, 0.5, 1.1], endPoint = [0, 0.6, 0.8], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"Between180And360Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [11])");
    		sb.AppendLine("rotate(center = [0, 0.7, -0.8], startPoint = [0, 0.8, -0.8], endPoint = [0, 0.9, -1.2], copies = 1, collapse = \"True\", revolve = \"True\", angleRange = \"LessThan180Deg\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [12])");
    		
    		// Creates a generated concrete material and a ProxyType element type that uses it. The
    		// element type is then set to target surfaces with 2D geometry and assigned to surface
    		// 3.
    		sb.AppendLine("material(name = \"Concrete\", prototype = \"CC3DNonLinCementitious2\", generator = \"EuroCode 2\")");
    		sb.AppendLine("materialGeneratorRun(material = \"Concrete\")");
    		sb.AppendLine("elementType(name = \"Unspecified\", type = \"ProxyType\", material = \"Concrete\")");
    		sb.AppendLine("elementTypeEdit(name = \"Unspecified\", parameter = \"TargetGmType\", value = \"Surface\")");
    		sb.AppendLine("elementGeometryChange(name = \"Unspecified\", geometryType = \"Geometry2D\")");
    		sb.AppendLine("elementTypeToGeometryAssign(name = \"Unspecified\", surfaces = [3])");
    			
    		// Runs the script through ScriptExecuteCommand, not through
    		// ScriptManager.ExecuteScript as the shear beam helpers do. ViewFitAllCommand runs
    		// afterwards so the new geometry is in view.
    		ScriptExecuteCommand.Instance.Execute(sb.ToString());
    		
    		ViewFitAllCommand.Instance.Execute(null);			
    	}
    
    
    	/// <summary>
    	/// Builds the Trims &amp; holes submenu, with separators that split planar, swept and nurbs
    	/// examples into groups.
    	/// </summary>
    	private static void createSubmenusToTrimsHoles(MenuItem menuItem)
    	{
    		MenuItem item1 = new MenuItem();			
    		item1.Header = "Trims & holes";
    		menuItem.Items.Add(item1);
    
    		MenuItem item2 = new MenuItem();			
    		item2.Header = "Hole in polygonal surface";
    		item2.Click += new RoutedEventHandler(HoleInPolygonalSurface_Click);
    		item1.Items.Add(item2);
    
    		MenuItem item3 = new MenuItem();			
    		item3.Header = "Hole in planar surface";
    		item3.Click += new RoutedEventHandler(HoleInPlanarSurface_Click);
    		item1.Items.Add(item3);
    
    		Separator item4 = new Separator();
    		item1.Items.Add(item4);
    
    		MenuItem item5 = new MenuItem();			
    		item5.Header = "Hole in extruded surface";
    		item5.Click += new RoutedEventHandler(HoleInExtudedSurface_Click);
    		item1.Items.Add(item5);
    
    		MenuItem item6 = new MenuItem();			
    		item6.Header = "Hole in ruled surface";
    		item6.Click += new RoutedEventHandler(HoleInRuledSurface_Click);
    		item1.Items.Add(item6);
    
    		MenuItem item7 = new MenuItem();			
    		item7.Header = "Hole in revolved surface";
    		item7.Click += new RoutedEventHandler(HoleInRevolvedSurface_Click);
    		item1.Items.Add(item7);
    
    		Separator item8 = new Separator();
    		item1.Items.Add(item8);
    
    		MenuItem item9 = new MenuItem();			
    		item9.Header = "Trim & hole nurbs surface - #1";
    		item9.Click += new RoutedEventHandler(TrimHoleNurbsSurface1_Click);
    		item1.Items.Add(item9);
    
    		MenuItem item10 = new MenuItem();			
    		item10.Header = "Trim & hole nurbs surface - #2";
    		item10.Click += new RoutedEventHandler(TrimHoleNurbsSurface2_Click);
    		item1.Items.Add(item10);
    
    		MenuItem item11 = new MenuItem();			
    		item11.Header = "Trim & hole nurbs surface - #3";
    		item11.Click += new RoutedEventHandler(TrimHoleNurbsSurface3_Click);
    		item1.Items.Add(item11);
    
    		Separator item12 = new Separator();
    		item1.Items.Add(item12);
    
    		MenuItem item13 = new MenuItem();			
    		item13.Header = "Iso curves on nurbs surface";
    		// This item's label differs from the handler it calls, which is the fourth nurbs trim
    		// handler.
    		item13.Click += new RoutedEventHandler(TrimHoleNurbsSurface4_Click);
    		item1.Items.Add(item13);
    	}
    
    	/// <summary>
    	/// Builds a planar surface by reusing TestCC's example and then cuts a hole bounded by two
    	/// arcs. The code takes surface id 1 to be the surface that example created.
    	/// </summary>
    	public static void HoleInPlanarSurface_Click(object sender, RoutedEventArgs e)
    	{
    		initClear();
    		TestCC.PlanarSurface1Test_Click(sender, e);
    		GmSurface surface = DataCenter.Instance.GmSurfaces[1]; // surface to be trimmed
    		
    		// inner trim
    		StringBuilder sb = new StringBuilder();
    		// The first arc sweeps from (0.2, 0, 0) through (0, -0.2, 0) to (-0.2, 0, 0).
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = [0.2, 0, 0], interiorPoint = [0, -0.2, 0], endPoint = [-0.2, 0, 0], createCircle = \"False\", createCircularSurface= \"False\") # id = 5");
    		// The second arc takes its start and end as existing point ids 6 and 5 and passes
    		// through (-0.1, 0.2, 0). Its ends are therefore existing points rather than new
    		// coordinates.
    		sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 6, interiorPoint = [-0.1, 0.2, 0], endPoint = 5, createCircle = \"False\", createCircularSurface = \"False\") # id = 6");
    			
    		ScriptExecuteCommand.Instance.Execute(sb.ToString());
    		
    		List<CcSimpleCurve> trimCurves = new List<CcSimpleCurve>();
    		// This throws if curve 5 is not a GmSimpleCurve, because the "as"
    		// then yields null and the property access fails.
    		trimCurves.Add((DataCenter.Instance.GmCurves[5] as GmSimpleCurve).CcSimpleCurve);
    		trimCurves.Add((DataCenter.Instance.GmCurves[6] as GmSimpleCurve).CcSimpleCurve);			
    		List<CcSurface> innerSurfaces = new List<CcSurface>();
    		// CcSurfaceCreator builds one surface from the two trim curves, and that surface is
    		// the hole's boundary. Hole receives it as the single member of the inner surface
    		// list.
    		CcSurface cS = CcSurfaceCreator.Create(trimCurves);
    		innerSurfaces.Add(cS);		
    		CcTrimSurface trimS;
    		Dictionary<CcSurface, CcHoleSurface> holeSurfs;
    		// The true flag and CcSurfaceMeshLevel.All are passed through to Hole. The resulting
    		// trim surface and hole surfaces are not used further here.
    		surface.Hole(innerSurfaces, true, CcSurfaceMeshLevel.All, out trimS, out holeSurfs);
    		
    		// Fits the view after the hole is cut, so the updated geometry is visible.
    		ViewFitAllCommand.Instance.Execute(null);			
    	}
    	
    }
}
