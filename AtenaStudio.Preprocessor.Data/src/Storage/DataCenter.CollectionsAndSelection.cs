using System;
using System.Linq;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Profiles;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.GlobalParameters;


namespace AtenaStudio.Preprocessor.Data.Storage
{
	public sealed partial class DataCenter
	{
		#region ================================= PROPERTIES ===========================================

		/// <summary>
		/// Gets an enumeration of all mesh parameters of the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FEMeshParams> FEMeshParams
		{
			get
			{
				// A new list is built on every read, so callers get a snapshot: adding to or
				// clearing the returned list never changes the document's collections. The order
				// is size, type, advanced, then extrusion parameters, and code that relies on that
				// order must be kept in step with these four calls.
				System.Collections.Generic.List<FEMeshParams> fEMeshParams = new System.Collections.Generic.List<FEMeshParams>();

				// Each collection is copied through its Values, so an item held in two collections
				// would appear twice here.
				fEMeshParams.AddRange(_feMeshSizeParams.Values);
				fEMeshParams.AddRange(_feMeshTypeParams.Values);
				fEMeshParams.AddRange(_feMeshAdvancedParams.Values);
				fEMeshParams.AddRange(_feMeshExtrusionParams.Values);

				return fEMeshParams;
			}
		}

		/// <summary>
		/// Gets the document's size mesh parameters collection.
		/// </summary>
		public FEMeshSizeParamsCollection FEMeshSizeParams
		{
			get { return _feMeshSizeParams; }
		}

		/// <summary>
		/// Gets the document's type mesh parameters collection.
		/// </summary>
		public FEMeshTypeParamsCollection FEMeshTypeParams
		{
			get { return _feMeshTypeParams; }
		}

		/// <summary>
		/// Gets the document's advanced mesh parameters collection.
		/// </summary>
		public FEMeshAdvancedParamsCollection FEMeshAdvancedParams
		{
			get { return _feMeshAdvancedParams; }
		}

		/// <summary>
		/// Gets the document's extrusion mesh parameters collection.
		/// </summary>
		public FEMeshExtrusionParamsCollection FEMeshExtrusionParams
		{
			get { return _feMeshExtrusionParams; }
		}

		/// <summary>
		/// Gets the document's element types collection.
		/// </summary>
		public ElementTypesCollection ElementTypes
		{
			get { return _elementTypes; }
		}

		/// <summary>
		/// Gets the document's profiles collection.
		/// </summary>
		public ProfilesCollection Profiles
		{
			get { return _profiles; }
		}

		/// <summary>
		/// Gets the document's materials collection.
		/// </summary>
		public MaterialsCollection Materials
		{
			get { return _materials; }
		}

		/// <summary>
		/// Gets an enumeration of all analytic model objects of the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmObject> AmObjects
		{
			get
			{
				// A fresh snapshot on every read, as with FEMeshParams. Construction processes are
				// not added to this list, while SelectedAmObjects does add them, so a count taken
				// from this enumeration and one taken from the selected enumeration cover
				// different sets of collections.
				System.Collections.Generic.List<AmObject> amObjects = new System.Collections.Generic.List<AmObject>();

				// The order here is tasks, conditions, load cases, monitors, parameters,
				// functions, selections. SelectedAmObjects uses a different order, so the two
				// lists cannot be matched up by position.
				amObjects.AddRange(_amTasks.Values);
				amObjects.AddRange(_amConditions.Values);
				amObjects.AddRange(_amLoadCases.Values);
				amObjects.AddRange(_amMonitors.Values);
				amObjects.AddRange(_amParameters.Values);
				amObjects.AddRange(_amFunctions.Values);
				amObjects.AddRange(_amSelections.Values);

				return amObjects;
			}
		}

		/// <summary>
		/// Gets the document's analytic tasks collection.
		/// </summary>
		public AmTasksCollection AmTasks
		{
			get { return _amTasks; }
		}

		/// <summary>
		/// Gets the document's analytic conditions collection.
		/// </summary>
		public AmConditionsCollection AmConditions
		{
			get { return _amConditions; }
		}

		/// <summary>
		/// Gets the document's analytic selections collection.
		/// </summary>
		public AmSelectionsCollection AmSelections
		{
			get { return _amSelections; }
		}

		/// <summary>
		/// Gets the document's analytic load cases collection.
		/// </summary>
		public AmLoadCasesCollection AmLoadCases
		{
			get { return _amLoadCases; }
		}

		/// <summary>
		/// Gets the document's analytic monitors collection.
		/// </summary>
		public AmMonitorsCollection AmMonitors
		{
			get { return _amMonitors; }
		}

		/// <summary>
		/// Gets the document's analytic parameters collection.
		/// </summary>
		public AmParametersCollection AmParameters
		{
			get { return _amParameters; }
		}

		/// <summary>
		/// Gets the document's analytic functions collection.
		/// </summary>
		public AmFunctionsCollection AmFunctions
		{
			get { return _amFunctions; }
		}

		/// <summary>
		/// Gets the document's analytic construction processes collection.
		/// </summary>
		public AmConstructionProcessesCollection AmConstructionProcesses
		{
			get { return _amConstructionProcesses; }
		}

		/// <summary>
		/// Gets the document's global parameters collection.
		/// </summary>
		public GlobalParametersCollection GlobalParameters
		{
			get { return _globalParameters; }
		}

		/// <summary>
		/// Gets the document's layers collection.
		/// </summary>
		public LayersCollection Layers
		{
			get { return _layers; }
		}

		/// <summary>
		/// Gets the document's plugins collection.
		/// </summary>
		public PluginsCollection Plugins
		{
			get { return _plugins; }
		}

		/// <summary>
		/// Gets the total count of geometric objects in the document.
		/// </summary>
		public int GmObjectsCount
		{
			get { return _gmObjectsCount; }
			// The setter is private, so these counts change only from inside DataCenter and never
			// from outside.
			private set { SetProperty( ref _gmObjectsCount, value ); }
		}

		/// <summary>
		/// Gets the total count of mesh parameters in the document.
		/// </summary>
		public int FEMeshParamsCount
		{
			get { return _feMeshParamsCount; }			
			private set { SetProperty( ref _feMeshParamsCount, value ); }
		}

		/// <summary>
		/// Gets the total count of analytic model objects in the document.
		/// </summary>
		public int AmObjectsCount
		{
			get { return _amObjectsCount; }
			private set { SetProperty( ref _amObjectsCount, value ); }
		}

		/// <summary>
		/// Gets the total count of diagrams in the document.
		/// </summary>
		public int DiagramsCount
		{
			get { return _diagramsCount; }
			private set { SetProperty( ref _diagramsCount, value ); }
		}


		#endregion

		#region ============================ SELECTED PROPERTIES =======================================

		/// <summary>
		/// Gets an enumeration of all selected geometric points in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<GmPoint> SelectedGmPoints
		{
			// Where is deferred: the filter runs again each time the result is enumerated, so it
			// always shows the IsSelected state at that moment rather than at the time of the
			// call. Callers that change selection while looping over the result should copy it to
			// a list first.
			get { return _gmPoints.Where( p => p.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected geometric curves in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<GmCurve> SelectedGmCurves
		{
			get { return _gmCurves.Where( c => c.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected geometric surfaces in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<GmSurface> SelectedGmSurfaces
		{
			get { return _gmSurfaces.Where( s => s.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected geometric solids in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<GmSolid> SelectedGmSolids
		{
			get { return _gmSolids.Where( s => s.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected geometric 2D interfaces in the 
		/// document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<GmInterface2d> SelectedGmInterfaces2d
		{
			get { return _gmInterfaces2d.Where( i => i.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected geometric 3D interfaces in the 
		/// document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<GmInterface3d> SelectedGmInterfaces3d
		{
			get { return _gmInterfaces3d.Where( i => i.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected geometry in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<GmObject> SelectedGmObjects
		{
			get
			{
				// The six deferred filters are enumerated once here into a new list, so the result
				// is fixed at the moment of the read. Points come first and 3D interfaces last.
				System.Collections.Generic.List<GmObject> gmObjects = new System.Collections.Generic.List<GmObject>();

				gmObjects.AddRange( SelectedGmPoints );
				gmObjects.AddRange( SelectedGmCurves );
				gmObjects.AddRange( SelectedGmSurfaces );
				gmObjects.AddRange( SelectedGmSolids );
				gmObjects.AddRange( SelectedGmInterfaces2d );
				gmObjects.AddRange( SelectedGmInterfaces3d );

				return gmObjects;
			}
		}

		/// <summary>
		/// Gets the count of selected geometry in the document.
		/// </summary>
		public int SelectedGmObjectsCount
		{
			// Every read rebuilds SelectedGmObjects and walks all six geometry collections, so the
			// cost grows with the size of the document, not with the size of the selection. Store
			// the result when it is needed more than once.
			get { return SelectedGmObjects.Count(); }
		}

		/// <summary>
		/// Gets the saved geometry which was selected when the user 
		/// began tunneling through existing mesh.
		/// </summary>
		public EntitiesGroup SavedSelectedOnlyTheHighestGmObjects
		{
			// This returns the stored group as it is. SelectedOnlyTheHighestGmObjects, by
			// contrast, is recomputed from the current selection on every read.
			get { return _savedSelectedOnlyTheHighestGmObjects; }
		}

		/// <summary>
		/// Gets the the highest geometry (e.g. Solids, 2D and 3D interfaces) which 
		/// the user selected in the document.
		/// </summary>
		public EntitiesGroup SelectedOnlyTheHighestGmObjects
		{
			get
			{
				// The group is rebuilt from the live selection each time, so two reads in a row
				// give two separate EntitiesGroup instances.
				return TopologyExplorer.GetOnlyTheHighestGeometry(
					SelectedGmPoints,
					SelectedGmCurves,
					SelectedGmSurfaces,
					SelectedGmSolids,
					SelectedGmInterfaces2d,
					SelectedGmInterfaces3d
					);
			}
		}

		/// <summary>
		/// Gets an enumeration of all selected profiles in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Profile> SelectedProfiles
		{
			// Profiles returns _profiles, so this filters the same collection as the field-based
			// filters below.
			get { return Profiles.Where( p => p.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected mesh parameters in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FEMeshParams> SelectedFEMeshParams
		{
			get
			{
				// A fresh snapshot in size, type, advanced, extrusion order, which matches the
				// order used by FEMeshParams.
				System.Collections.Generic.List<FEMeshParams> fEMeshParams = new System.Collections.Generic.List<FEMeshParams>();

				fEMeshParams.AddRange( SelectedFEMeshSizeParams );
				fEMeshParams.AddRange( SelectedFEMeshTypeParams );
				fEMeshParams.AddRange( SelectedFEMeshAdvancedParams );
				fEMeshParams.AddRange( SelectedFEMeshExtrusionParams );

				return fEMeshParams;
			}
		}

		/// <summary>
		/// Gets the count of selected mesh parameters in the document.
		/// </summary>
		public int SelectedFEMeshParamsCount
		{
			// Every read enumerates all four mesh parameter collections again.
			get { return SelectedFEMeshParams.Count(); }
		}

		/// <summary>
		/// Gets an enumeration of all selected size mesh parameters in the 
		/// document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FEMeshSizeParams> SelectedFEMeshSizeParams
		{
			get { return _feMeshSizeParams.Where( f => f.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected type mesh parameters in the 
		/// document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FEMeshTypeParams> SelectedFEMeshTypeParams
		{
			get { return _feMeshTypeParams.Where( f => f.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected advanced mesh parameters in the 
		/// document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FEMeshAdvancedParams> SelectedFEMeshAdvancedParams
		{
			get { return _feMeshAdvancedParams.Where( f => f.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected extrusion mesh parameters in the 
		/// document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<FEMeshExtrusionParams> SelectedFEMeshExtrusionParams
		{
			get { return _feMeshExtrusionParams.Where( f => f.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected element types in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<ElementType> SelectedElementTypes
		{
			get { return _elementTypes.Where( e => e.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected materials in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Material> SelectedMaterials
		{
			get { return _materials.Where( m => m.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic conditions in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmCondition> SelectedAmConditions
		{
			get { return _amConditions.Where( c => c.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic selections in the 
		/// document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmSelection> SelectedAmSelections
		{
			get { return _amSelections.Where( s => s.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic load cases in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmLoadCase> SelectedAmLoadCases
		{
			get { return _amLoadCases.Where( lc => lc.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic monitors in the 
		/// document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmMonitor> SelectedAmMonitors
		{
			get { return _amMonitors.Where( m => m.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic parameters in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmParameters> SelectedAmParameters
		{
			get { return _amParameters.Where( p => p.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic tasks in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmTask> SelectedAmTasks
		{
			get { return _amTasks.Where( t => t.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic functions in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmFunction> SelectedAmFunctions
		{
			get { return _amFunctions.Where( f => f.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic construction processes in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmConstructionProcess> SelectedAmConstructionProcesses
		{
			get { return _amConstructionProcesses.Where( c => c.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected analytic objects in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<AmObject> SelectedAmObjects
		{
			get
			{
				// Unlike AmObjects, this list includes construction processes. The conditions come
				// first and the construction processes last.
				System.Collections.Generic.List<AmObject> amObjects = new System.Collections.Generic.List<AmObject>();

				amObjects.AddRange( SelectedAmConditions );
				amObjects.AddRange( SelectedAmLoadCases );
				amObjects.AddRange( SelectedAmFunctions );
				amObjects.AddRange( SelectedAmMonitors );
				amObjects.AddRange( SelectedAmParameters );
				amObjects.AddRange( SelectedAmTasks );
				amObjects.AddRange( SelectedAmSelections );
				amObjects.AddRange( SelectedAmConstructionProcesses );

				return amObjects;
			}
		}

		/// <summary>
		/// Gets the count of selected analytic model objects in the document.
		/// </summary>
		public int SelectedAmObjectsCount
		{
			// Every read rebuilds SelectedAmObjects across eight collections.
			get { return SelectedAmObjects.Count(); }
		}

		/// <summary>
		/// Gets an enumeration of all selected global parameters in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<GlobalParameter> SelectedGlobalParameters
		{
			get { return GlobalParameters.Where( g => g.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected layers in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Layer> SelectedLayers
		{
			get { return Layers.Where( l => l.IsSelected ); }
		}

		/// <summary>
		/// Gets an enumeration of all selected plugins in the document.
		/// </summary>
		public System.Collections.Generic.IEnumerable<Plugin> SelectedPlugins
		{
			get { return Plugins.Where( p => p.IsSelected ); }
		}

		/// <summary>
		/// Gets the number of selected objects in the document (except layers).
		/// </summary>
		public int SelectedObjectsExceptLayersCount
		{
			get
			{
				// Layers are left out of this sum on purpose, as the name states. Each term
				// enumerates its own collections again on every read. For example, 3 selected
				// points, 1 material and 2 load cases give 6.
				return
					SelectedGmObjectsCount +
					SelectedMaterials.Count() +
					SelectedElementTypes.Count() +
					SelectedProfiles.Count() +
					SelectedFEMeshParamsCount +
					SelectedAmObjectsCount +
					SelectedGlobalParameters.Count() +
					SelectedPlugins.Count();
			}
		}

		/// <summary>
		/// Gets the geometric objects which are selected and depend on it (connected geometry).
		/// </summary>
		public System.Collections.Generic.IEnumerable<GmObject> SelectedOrDependentGmObjects
		{
			get
			{
				// Points, curves and surfaces include the geometry connected to them. Solids and
				// 2D and 3D interfaces add only the items that are selected themselves.
				System.Collections.Generic.List<GmObject> gmObjects = new System.Collections.Generic.List<GmObject>();

				gmObjects.AddRange( SelectedOrDependentGmPoints );
				gmObjects.AddRange( SelectedOrDependentGmCurves );
				gmObjects.AddRange( SelectedOrDependentGmSurfaces );
				// No dependents are collected for solids, so only the selected ones are added.
				gmObjects.AddRange( SelectedGmSolids ); // no dependents
				gmObjects.AddRange( SelectedGmInterfaces2d ); // no dependents
				gmObjects.AddRange( SelectedGmInterfaces3d ); // no dependents

				return gmObjects;
			}
		}

		#endregion
	}
}
