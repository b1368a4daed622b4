/*
 * Keeps the application's list of scene views in static state that Initialize must set up before
 * any other call. Views come from XML files: default views from every *.ccs file in the views
 * directory and project views from one given file, each import guarded by a flag so it runs once
 * per Initialize. Importing may also add selections and activities to the current project, which
 * are recorded in the Added lists. Any change to the view list marks the current project as
 * needing to be saved.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Collections.Generic;
using AtenaStudio;
using AtenaStudio.Graphics;
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;
using RennoVex;
using System.Xml.Linq;
using System.Linq;

namespace AtenaStudio.UserInterface
{
    public static class SceneViewManager
    {
        static private ObservableCollection<SceneView> sceneViews;
        static private SceneView selectedSceneView;
        static private List<Activity> addedActivities;
        static private List<Selection> addedSelections;

        static SceneViewManager() { }

        static public ObservableCollection<SceneView> SceneViews { get { return sceneViews; } set { sceneViews = value; } }
        static public SceneView SelectedSceneView { get { return selectedSceneView; } set { if(selectedSceneView != value) selectedSceneView = value; } }
        static public List<Selection> AddedSelections { get { return addedSelections; } }
        static public List<Activity> AddedActivities { get { return addedActivities; } }

        static public bool NeedToImportDefaultViews { get; private set; }
        static public bool NeedToImportProjectViews { get; private set; }

        static public void Initialize()
        {
            sceneViews = new ObservableCollection<SceneView>();
            // Adding, removing or reordering views flags the project unsaved; with no parent
            // project the change is ignored.
            sceneViews.CollectionChanged += (s, e) => 
            {
                var project = Analysis.Current.ParentProject;
                if (project != null)
                    project.NeedToSave = true;
            };

            addedActivities = new List<Activity>();
            addedSelections = new List<Selection>();
            SelectedSceneView = null;            
            NeedToImportProjectViews = true;
            NeedToImportDefaultViews = true;
        }
        
        /// <summary>
        /// Returns true at once after a completed import. A missing views directory returns false
        /// without clearing the flag, so a later call tries again. XML, IO and access errors only
        /// turn the result false and the loop moves on; other exceptions escape and leave the flag
        /// set. Through the &amp;= operator, one failed file keeps the result false.
        /// </summary>
        static public bool ImportDefaultViews()
        {
            if (!NeedToImportDefaultViews)
                return true;

            var viewsDir = WindowManager.GetViewsDirectory();
            if (!Directory.Exists(viewsDir))
                return false;

            var directoryInfo = new DirectoryInfo(viewsDir);
            var files = directoryInfo.GetFiles("*.ccs");
            var result = true;
            foreach (var file in files)            
            {
                try
                {
                    result &= ImportView(file.FullName, SceneViewGroups.All);
                }
                catch (Exception ex) when (ex is System.Xml.XmlException || ex is IOException || ex is UnauthorizedAccessException)
                {
                    result = false;
                }
            }

            // after default import the old project views we must set SelectedSceneView = first in addition
            if (SceneViews != null)
                SelectedSceneView = SceneViews.FirstOrDefault();

            // Set only after all files were tried, including any that failed with a caught error.
            NeedToImportDefaultViews = false;
            return result;
        }

        /// <summary>
        /// The flag is cleared before importing, so a failed or throwing import is not retried on
        /// the next call.
        /// </summary>
        public static bool ImportProjectViews(string fullname)
        {
            if (!NeedToImportProjectViews)
                return true;
            NeedToImportProjectViews = false;
            return ImportView(fullname, SceneViewGroups.All);
        }

        /// <summary>
        /// Expects a current project and a file whose Project root contains Views; missing elements
        /// return false before anything is added. XDocument.Load throws on a missing or malformed
        /// file rather than returning null.
        /// </summary>
        static public bool ImportView(string fullname, SceneViewGroups groups)
        {
            XDocument xSceneView = XDocument.Load(fullname);
            if (xSceneView == null)
                return false;

            XElement xmlViews = xSceneView.Element("Project");
            if (xmlViews == null)
                return false;
            XElement xViews = xmlViews.Element("Views");
            if (xViews == null)
                return false;
            
            var project = WindowManager.CurrentInstance.CurrentProject;
            // serialization backward-compatibility
            int defaultActivities = 0;
            // Read before this file's activities are added, so every view from the file gets the
            // count from before the import; DefaultActivities falls back to 0 when the attribute
            // is absent.
            int previousActivitiesCount = project.Activities.Count;
            var xmlDefaultActivities = xViews.Attribute("DefaultActivities");
            if(xmlDefaultActivities != null) defaultActivities = (int)xmlDefaultActivities;

            // NOTE: parseSelections muss vor parseActivities passieren!!!
            if (groups.HasFlag(SceneViewGroups.Selections))
                parseSelections(xmlViews.Element("Selections"));
                        
            // Activities are linked to selections once all are added, which is why selections come
            // first; both lists are children of Project, beside Views.
            if (groups.HasFlag(SceneViewGroups.Activities))
                parseActivities(xmlViews.Element("Activities"));            

            foreach (var xView in xViews.Elements("View"))
            {
                // Each view from this file gets the same default and previous activity counts.
                var view = new SceneView(xView, groups, defaultActivities, previousActivitiesCount);
                // for better feedback, all default views are in square brackets
                if (view.IsDefault)                
                    view.Title = $"[{view.Title}]";

                sceneViews.Add(view);
            }
   
            return true;
        }

        /// <summary>
        /// Indices are collected first and removed from the highest down, so earlier indices stay
        /// valid: with empty views at 1 and 3, index 3 goes before 1.
        /// </summary>
        static public void RemoveEmptyViews()
        {
            var indices = new List<int>();
            for (int i = 0; i < sceneViews.Count; i++)            
                if (sceneViews[i].Scene == null)                
                    indices.Add(i);                

            for (int i = indices.Count - 1; i >= 0; i--)            
                sceneViews.RemoveAt(indices[i]);            
        }

        /// <summary>
        /// Activities that ParseActivityFrom returns as null are skipped; the others go into the
        /// project and into AddedActivities. Linking runs once after the loop so every new activity
        /// is included.
        /// </summary>
        static private void parseActivities(XElement activitiesElement)
        {
            if (activitiesElement == null) 
                return;

            var project = WindowManager.CurrentInstance.CurrentProject;
            if (project == null)
                return;

            foreach (var xActivity in activitiesElement.Elements("Activity"))
            {
                var activity = ObjectModel.Project.ParseActivityFrom(xActivity);
                if (activity == null)
                    continue;

                project.Activities.Add(activity);
                addedActivities.Add(activity);
            }

            project.LinkActivitiesWithSelectionsAndLayers();
        }

        /// <summary>
        /// Same pattern for selections, without a linking step; null results are skipped and the
        /// others go into both the project and AddedSelections.
        /// </summary>
        static private void parseSelections(XElement selectionsElement)
        {
            if (selectionsElement == null)
                return;

            var project = WindowManager.CurrentInstance.CurrentProject;
            if (project == null)
                return;

            foreach (var xSelection in selectionsElement.Elements("Selection"))
            {
                var selection = ObjectModel.Project.ParseSelectionFrom(xSelection);
                if (selection == null)
                    continue;

                project.Selections.Add(selection);
                addedSelections.Add(selection);
            }
        }        
    }
}
