/*
 * Backs the dockable pane that shows the settings of the active command, and offers static helpers
 * that turn geometric objects into id text and back. SetContentAndDataContext disposes the
 * previous control and dialog view model, builds a new pair for the requested CommandSettingsTypes
 * value, records the type and raises a change for Content so the pane redraws. The static helpers
 * read selected or highlighted objects from DataCenter and join their ids into text. In the other
 * direction they parse comma-separated ids, look each one up in the DataCenter dictionary for the
 * given object kind, report ids that are not found, and select or highlight the objects that are.
 */
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;
using System.Windows.Controls;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.ViewModel
{
    /// <summary>
    /// The pane's title and content change together, so a bound view sees one settings control at a
    /// time and its data context is the matching dialog view model.
    /// </summary>
    public class ActiveCommandSettingsViewModel : AnchorableViewModel
    {
        #region Protected Data Member

        /// <summary>
        /// Holds the value last passed to SetContentAndDataContext. It is written after the switch,
        /// so it records the requested type even when no case matched it.
        /// </summary>
        protected CommandSettingsTypes _settingsType;

        /// <summary>
        /// The control currently exposed through Content. It is replaced on every call to
        /// SetContentAndDataContext and may be disposed there if it implements IDisposable.
        /// </summary>
        protected UserControl _content;

        #endregion

        #region Private Data Member

        /// <summary>
        /// The view model assigned as the current control's DataContext, or null after the None
        /// case. A non-null value is what triggers disposal of both it and _content on the next
        /// switch.
        /// </summary>
        private PreDialogViewModel _savedDialogViewModel;

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Returns the ids of the selected objects of one kind, sorted ascending and joined by
        /// ConvertHelper. For example, selected ids 7, 2 and 5 are passed on as 2, 5, 7. It returns
        /// an empty string when nothing of that kind is selected.
        /// </summary>
        public static string GetIdsFromSelectedEntitiesAsText(GmObjectType type)
        {
            // Get ids
            var entities = DataCenter.Instance.GetSelectedGmObjects(type).OrderBy(g => g.Id);
            // The empty case returns early, so ConvertHelper is never called with an empty array.
            if (entities.Count() == 0)
            {
                return string.Empty;
            }
            // Only the ids are projected into an array. The objects themselves are not passed on.
            return ConvertHelper.ToStringSeparatedByComma(entities.Select(o => o.Id).ToArray());
        }

        /// <summary>
        /// Same as the selected variant, but the ids are not sorted. They keep whatever order
        /// GetHighlightedGmObjects yields.
        /// </summary>
        public static string GetIdsFromHighlightedEntitiesAsText(GmObjectType type)
        {
            // Get ids
            var entities = DataCenter.Instance.GetHighlightedGmObjects(type);
            // No highlighted objects of this kind gives an empty string instead of calling the
            // join helper.
            if (entities.Count() == 0)
            {
                return string.Empty;
            }
            return ConvertHelper.ToStringSeparatedByComma(entities.Select(o => o.Id).ToArray());
        }

        /// <summary>
        /// Text that fails to parse as a comma-separated int list is ignored: nothing is selected
        /// and no message is shown. Each parsed id goes through the int overload and then
        /// SelectEntityUsingId, with its not-found and predicate checks.
        /// </summary>
        public static void SelectEntitiesUsingIds(GmObjectType type, string text)
        {
            if (ParserHelper.TryParseArraySeparatedByComma(text, out int[] ids))
            {
                SelectEntitiesUsingIds(type, ids);
            }
        }

        /// <summary>
        /// Looks up one object by id in the DataCenter dictionary for its kind and selects it when
        /// it exists and passes ActiveState.SelectPredicate. Each failure shows a message and
        /// returns without selecting.
        /// </summary>
        public static void SelectEntityUsingId(GmObjectType type, int id)
        {
            // These defaults stay in place for a type outside the six handled cases, so found
            // remains false and the not-found message is shown with the empty name.
            GmObject entity = null;
            string name = string.Empty;
            bool found = false;
            // Each case tries the per-kind dictionary, sets the label used in the error message,
            // and upcasts the typed out variable to GmObject so the checks below work for any
            // kind.
            switch (type)
            {
                case GmObjectType.Point:
                    // TryGetValue sets point to null when the id is missing. That is why found,
                    // not entity, decides the next step.
                    found = DataCenter.Instance.GmPoints.TryGetValue(id, out GmPoint point);
                    // The label is used only in the not-found message.
                    name = "point";
                    entity = point;
                    break;
                case GmObjectType.Curve:
                    found = DataCenter.Instance.GmCurves.TryGetValue(id, out GmCurve curve);
                    name = "curve";
                    entity = curve;
                    break;
                case GmObjectType.Surface:
                    found = DataCenter.Instance.GmSurfaces.TryGetValue(id, out GmSurface surface);
                    name = "surface";
                    entity = surface;
                    break;
                case GmObjectType.Solid:
                    found = DataCenter.Instance.GmSolids.TryGetValue(id, out GmSolid solid);
                    name = "solid";
                    entity = solid;
                    break;
                case GmObjectType.Interface2d:
                    found = DataCenter.Instance.GmInterfaces2d.TryGetValue(id, out GmInterface2d interface2d);
                    name = "interface 2d";
                    entity = interface2d;
                    break;
                case GmObjectType.Interface3d:
                    found = DataCenter.Instance.GmInterfaces3d.TryGetValue(id, out GmInterface3d interface3d);
                    name = "interface 3d";
                    entity = interface3d;
                    break;
            }

            // If entity not found, show error message
            if (!found)
            {
                // Returning here keeps the null entity from being dereferenced below.
                RegularMessages.ErrorNotFoundEntity(name, id);
                return;
            }

            // If select predicate exists, check if entity has predicate and if not, so return
            if (ActiveState.SelectPredicate != null && !ActiveState.SelectPredicate(entity))
            {
                // The rejection text is the second item of the ActiveState.CursorMessage tuple.
                // The entity stays unselected.
                MessageCenter.Instance.ErrorMessage(ActiveState.CursorMessage.Item2);
                return;
            }

            // Reached only when the id exists and any active predicate accepts the entity.
            entity.Select();
        }

        /// <summary>
        /// Handles each id on its own, so a missing or rejected id shows its message and the loop
        /// goes on with the rest. A duplicated id selects the same object again.
        /// </summary>
        public static void SelectEntitiesUsingIds(GmObjectType type, IEnumerable<int> entityIds)
        {
            foreach (var entityId in entityIds)
            {
                SelectEntityUsingId(type, entityId);
            }
        }

        /// <summary>
        /// Ids that fail ParserHelper.TryParse are skipped silently, unlike ids that parse but are
        /// missing, which produce a message. For example, {"3", "x", "9"} tries 3 and 9 only.
        /// </summary>
        public static void SelectEntitiesUsingIds(GmObjectType type, IEnumerable<string> entityIds)
        {
            foreach (var textId in entityIds)
            {
                if (ParserHelper.TryParse(textId, out int id))
                {
                    SelectEntityUsingId(type, id);
                }
            }
        }

        /// <summary>
        /// Mirrors SelectEntityUsingId for each parsed id but calls Highlight, and it does not
        /// consult ActiveState.SelectPredicate. Unparsable text does nothing.
        /// </summary>
        public static void HighlightEntitiesUsingIds(GmObjectType type, string text)
        {
            if (ParserHelper.TryParseArraySeparatedByComma(text, out int[] ids))
            {
                // For example, "1,4" with only id 1 present highlights object 1 and reports 4 as
                // not found. The loop does not stop at the missing id.
                foreach (var id in ids)
                {
                    // These are reset on each iteration, so a lookup never sees the previous id's
                    // result.
                    GmObject entity = null;
                    string name = string.Empty;
                    bool found = false;
                    // The same per-kind lookup table as in SelectEntityUsingId. An unhandled type
                    // leaves found false and name empty.
                    switch (type)
                    {
                        case GmObjectType.Point:
                            found = DataCenter.Instance.GmPoints.TryGetValue(id, out GmPoint point);
                            name = "point";
                            entity = point;
                            break;
                        case GmObjectType.Curve:
                            found = DataCenter.Instance.GmCurves.TryGetValue(id, out GmCurve curve);
                            name = "curve";
                            entity = curve;
                            break;
                        case GmObjectType.Surface:
                            found = DataCenter.Instance.GmSurfaces.TryGetValue(id, out GmSurface surface);
                            name = "surface";
                            entity = surface;
                            break;
                        case GmObjectType.Solid:
                            found = DataCenter.Instance.GmSolids.TryGetValue(id, out GmSolid solid);
                            name = "solid";
                            entity = solid;
                            break;
                        case GmObjectType.Interface2d:
                            found = DataCenter.Instance.GmInterfaces2d.TryGetValue(id, out GmInterface2d interface2d);
                            name = "interface 2d";
                            entity = interface2d;
                            break;
                        case GmObjectType.Interface3d:
                            found = DataCenter.Instance.GmInterfaces3d.TryGetValue(id, out GmInterface3d interface3d);
                            name = "interface 3d";
                            entity = interface3d;
                            break;
                    }

                    // If entity not found, show error message
                    if (!found)
                    {
                        // Unlike the select path there is no return here, so the remaining ids are
                        // still processed.
                        RegularMessages.ErrorNotFoundEntity(name, id);
                    }
                    else
                    {
                        // Highlights regardless of any selection predicate that is active.
                        entity.Highlight();
                    }
                }
            }
        }

        #endregion

        #region Constructors and Destructor

        /// <summary>
        /// Registers the pane with its base as AnchorableWindows.ActiveCommandSettings and starts
        /// it showing the empty settings control.
        /// </summary>
        public ActiveCommandSettingsViewModel(string title) : base(title, AnchorableWindows.ActiveCommandSettings)
        {
            _settingsType = CommandSettingsTypes.None;
            // On this first call _savedDialogViewModel is still null, so nothing is disposed
            // before the empty control is created.
            SetContentAndDataContext(CommandSettingsTypes.None);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Steps run in order: dispose the previous pair, create the new control and view model,
        /// store the type, then raise the Content change. Notifying last means bindings read a
        /// control whose DataContext is already set.
        /// </summary>
        public void SetContentAndDataContext(CommandSettingsTypes type)
        {
            // Try to destroy current saved dialog view model and content control
            if (_savedDialogViewModel != null)
            {
                (_content as System.IDisposable)?.Dispose();
                // Disposal is gated on the view model, so the empty control from the None case is
                // never disposed through this path. The control is disposed only if it implements
                // IDisposable.
                _savedDialogViewModel.Dispose();
            }

            // Set new content control and view model
            switch (type)
            {
                // The title comes from the localized Layout resources, and no DataContext is set.
                // Setting the view model to null makes the next call skip disposal.
                case CommandSettingsTypes.None:
                    Title = Layout.CommandSettings;
                    _content = new EmptyCommandSettingsControl();
                    _savedDialogViewModel = null;
                    break;
                // Each remaining case builds a fresh control and view model, using a chained
                // assignment that stores the view model in the field and sets it as DataContext in
                // one step. Their titles are fixed English strings.
                case CommandSettingsTypes.PointsCreate:
                    Title = "Point create settings";
                    _content = new PointsCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new PointsCreateCSViewModel();
                    break;
                case CommandSettingsTypes.LinesCreate:
                    Title = "Line segment create settings";
                    _content = new LinesCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new LinesCreateCSViewModel();
                    break;
                case CommandSettingsTypes.NurbsCurvesThroughSPsCreate:
                    Title = "Nurbs curve create settings";
                    _content = new NurbsCurvesThroughSPsCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new NurbsCurvesThroughSPsCreateCSViewModel();
                    break;
                case CommandSettingsTypes.CircularArcsCreate:
                    Title = "Circular arc create settings";
                    _content = new CircularArcsCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new CircularArcsCreateCSViewModel();
                    break;
                case CommandSettingsTypes.SurfacesByEdgesCreate:
                    Title = "Surface create by boundary curves settings";
                    _content = new SurfacesByEdgesCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new SurfacesByEdgesCreateCSViewModel();
                    break;
                case CommandSettingsTypes.RuledSurfacesCreate:
                    Title = "Ruled surface create settings";
                    _content = new RuledSurfacesCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new RuledSurfacesCreateCSViewModel();
                    break;
                case CommandSettingsTypes.SolidsBySurfacesCreate:
                    Title = "Solid create by boundary surfaces settings";
                    _content = new SolidsBySurfacesCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new SolidsBySurfacesCreateCSViewModel();
                    break;
                case CommandSettingsTypes.HoleInSolidCreate:
                    Title = "Hole in solid create settings";
                    _content = new HoleInSolidCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new HoleInSolidCreateCSViewModel();
                    break;
                case CommandSettingsTypes.RuledSolidsCreate:
                    Title = "Ruled solid create settings";
                    _content = new RuledSolidsCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new RuledSolidsCreateCSViewModel();
                    break;
                case CommandSettingsTypes.Interfaces2dCreate:
                    Title = "Interface 2d create settings";
                    _content = new Interfaces2dCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new Interfaces2dCreateCSViewModel();
                    break;
                case CommandSettingsTypes.Interfaces3dCreate:
                    Title = "Interface 3d create settings";
                    _content = new Interfaces3dCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new Interfaces3dCreateCSViewModel();
                    break;
                case CommandSettingsTypes.NurbsSurfaceEdit:
                    Title = "Nurbs surface edit settings";
                    _content = new NurbsSurfaceEditCSControl();
                    _content.DataContext = _savedDialogViewModel = new NurbsSurfaceEditCSViewModel();
                    break;
                case CommandSettingsTypes.NurbsCurveEdit:
                    Title = "Nurbs curve edit settings";
                    _content = new NurbsCurveEditCSControl();
                    _content.DataContext = _savedDialogViewModel = new NurbsCurveEditCSViewModel();
                    break;
                case CommandSettingsTypes.CurvesBeamVectorChange:
                    Title = "Beam vectors change settings";
                    _content = new CurvesBeamVectorChangeCSControl();
                    _content.DataContext = _savedDialogViewModel = new CurvesBeamVectorChangeCSViewModel();
                    break;
                case CommandSettingsTypes.CurvesReverse:
                    Title = "Curves reverse settings";
                    _content = new CurvesReverseCSControl();
                    _content.DataContext = _savedDialogViewModel = new CurvesReverseCSViewModel();
                    break;
                case CommandSettingsTypes.CurvesCompose:
                    Title = "Curves compose settings";
                    _content = new CurvesComposeCSControl();
                    _content.DataContext = _savedDialogViewModel = new CurvesComposeCSViewModel();
                    break;
                case CommandSettingsTypes.CurvesDecompose:
                    Title = "Curves decompose settings";
                    _content = new CurvesDecomposeCSControl();
                    _content.DataContext = _savedDialogViewModel = new CurvesDecomposeCSViewModel();
                    break;
                case CommandSettingsTypes.SurfacesTrim:
                    Title = "Surfaces trim settings";
                    _content = new SurfacesTrimCSControl();
                    _content.DataContext = _savedDialogViewModel = new SurfacesTrimCSViewModel();
                    break;
                case CommandSettingsTypes.SurfacesHole:
                    Title = "Surfaces hole settings";
                    _content = new SurfacesHoleCSControl();
                    _content.DataContext = _savedDialogViewModel = new SurfacesHoleCSViewModel();
                    break;
                case CommandSettingsTypes.CurvesOnSurfaceProject:
                    Title = "Curves on surface project settings";
                    _content = new CurvesOnSurfaceProjectCSControl();
                    _content.DataContext = _savedDialogViewModel = new CurvesOnSurfaceProjectCSViewModel();
                    break;
                case CommandSettingsTypes.SurfacesShellVectorChange:
                    Title = "Shell vectors change settings";
                    _content = new SurfacesShellVectorChangeCSControl();
                    _content.DataContext = _savedDialogViewModel = new SurfacesShellVectorChangeCSViewModel();
                    break;
                case CommandSettingsTypes.SolidsShellVectorsChange:
                    Title = "Shell vectors V1 & V3 change settings";
                    _content = new SolidsShellVectorsChangeCSControl();
                    _content.DataContext = _savedDialogViewModel = new SolidsShellVectorsChangeCSViewModel();
                    break;
                case CommandSettingsTypes.SolidsBeamVectorsChange:
                    Title = "Beam vectors or side curves change settings";
                    _content = new SolidsBeamVectorsChangeCSControl();
                    _content.DataContext = _savedDialogViewModel = new SolidsBeamVectorsChangeCSViewModel();
                    break;
                case CommandSettingsTypes.SurfacesBoundaryRotate:
                    Title = "Surfaces boundary rotate settings";
                    _content = new SurfacesBoundaryRotateCSControl();
                    _content.DataContext = _savedDialogViewModel = new SurfacesBoundaryRotateCSViewModel();
                    break;
                case CommandSettingsTypes.SurfacesNormalChange:
                    Title = "Surfaces normal change settings";
                    _content = new SurfacesNormalChangeCSControl();
                    _content.DataContext = _savedDialogViewModel = new SurfacesNormalChangeCSViewModel();
                    break;
                // This title is shared with the Interfaces2dExtrudableMake case, so only the
                // control and view model tell the two apart.
                case CommandSettingsTypes.ExtrudableMake:
                    Title = "Extrudable make settings";
                    _content = new ExtrudableMakeCSControl();
                    _content.DataContext = _savedDialogViewModel = new ExtrudableMakeCSViewModel();
                    break;
                case CommandSettingsTypes.Interfaces2dExtrudableMake:
                    Title = "Extrudable make settings";
                    _content = new Interfaces2dExtrudableMakeCSControl();
                    _content.DataContext = _savedDialogViewModel = new Interfaces2dExtrudableMakeCSViewModel();
                    break;
                case CommandSettingsTypes.Interfaces2dSwap:
                    Title = "Interfaces 2d swap settings";
                    _content = new Interfaces2dSwapCSControl();
                    _content.DataContext = _savedDialogViewModel = new Interfaces2dSwapCSViewModel();
                    break;
                case CommandSettingsTypes.Interfaces3dSwap:
                    Title = "Interfaces 3d swap settings";
                    _content = new Interfaces3dSwapCSControl();
                    _content.DataContext = _savedDialogViewModel = new Interfaces3dSwapCSViewModel();
                    break;
                case CommandSettingsTypes.Interfaces2dAutoCreate:
                    Title = "Interfaces 2d auto create settings";
                    _content = new Interfaces2dAutoCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new Interfaces2dAutoCreateCSViewModel();
                    break;
                case CommandSettingsTypes.Interfaces3dAutoCreate:
                    Title = "Interfaces 3d auto create settings";
                    _content = new Interfaces3dAutoCreateCSControl();
                    _content.DataContext = _savedDialogViewModel = new Interfaces3dAutoCreateCSViewModel();
                    break;
                case CommandSettingsTypes.EntitiesTranslate:
                    Title = "Translate settings";
                    _content = new EntitiesTranslateCSControl();
                    _content.DataContext = _savedDialogViewModel = new EntitiesTranslateCSViewModel();
                    break;
                case CommandSettingsTypes.EntitiesScale:
                    Title = "Scale settings";
                    _content = new EntitiesScaleCSControl();
                    _content.DataContext = _savedDialogViewModel = new EntitiesScaleCSViewModel();
                    break;
                case CommandSettingsTypes.EntitiesRotate:
                    Title = "Rotate settings";
                    _content = new EntitiesRotateCSControl();
                    _content.DataContext = _savedDialogViewModel = new EntitiesRotateCSViewModel();
                    break;
                case CommandSettingsTypes.EntitiesDelete:
                    Title = "Delete settings";
                    _content = new EntitiesDeleteCSControl();
                    _content.DataContext = _savedDialogViewModel = new EntitiesDeleteCSViewModel();
                    break;
                case CommandSettingsTypes.EntitiesCollapse:
                    Title = "Collapse settings";
                    _content = new EntitiesCollapseCSControl();
                    _content.DataContext = _savedDialogViewModel = new EntitiesCollapseCSViewModel();
                    break;
                case CommandSettingsTypes.EntitiesSeparate:
                    Title = "Separate settings";
                    _content = new EntitiesSeparateCSControl();
                    _content.DataContext = _savedDialogViewModel = new EntitiesSeparateCSViewModel();
                    break;
                case CommandSettingsTypes.EntitiesCopy:
                    Title = "Duplicate settings";
                    _content = new EntitiesCopyCSControl();
                    _content.DataContext = _savedDialogViewModel = new EntitiesCopyCSViewModel();
                    break;
                case CommandSettingsTypes.EntitiesToMeshForce:
                    Title = "Geometry to mesh force settings";
                    _content = new EntitiesToMeshForceCSControl();
                    _content.DataContext = _savedDialogViewModel = new EntitiesToMeshForceCSViewModel();
                    break;
                case CommandSettingsTypes.PointsFromMeshRelease:
                    Title = "Points from mesh release settings";
                    _content = new PointsFromMeshReleaseCSControl();
                    _content.DataContext = _savedDialogViewModel = new PointsFromMeshReleaseCSViewModel();
                    break;
                case CommandSettingsTypes.CurvesFromMeshRelease:
                    Title = "Curves from mesh release settings";
                    _content = new CurvesFromMeshReleaseCSControl();
                    _content.DataContext = _savedDialogViewModel = new CurvesFromMeshReleaseCSViewModel();
                    break;
                case CommandSettingsTypes.RayCast:
                    Title = "Ray cast settings";
                    _content = new RayCastCSControl();
                    _content.DataContext = _savedDialogViewModel = new RayCastCSViewModel();
                    break;
                case CommandSettingsTypes.CurvesSubdivide:
                    Title = "Curves subdivide settings";
                    _content = new CurvesSubdivideCSControl();
                    _content.DataContext = _savedDialogViewModel = new CurvesSubdivideCSViewModel();
                    break;
                case CommandSettingsTypes.LengthMeasure:
                    Title = "Length measure settings";
                    _content = new LengthMeasureCSControl();
                    _content.DataContext = _savedDialogViewModel = new LengthMeasureCSViewModel();
                    break;
                case CommandSettingsTypes.GeometryDuplicitiesSelect:
                    Title = "Geometry duplicity settings";
                    _content = new GeometryDuplicitiesSelectCSControl();
                    _content.DataContext = _savedDialogViewModel = new GeometryDuplicitiesSelectCSViewModel();
                    break;
                case CommandSettingsTypes.SurfaceSubdivide:
                    Title = "Surface subdivide settings";
                    _content = new SurfaceSubdivideCSControl();
                    _content.DataContext = _savedDialogViewModel = new SurfaceSubdivideCSViewModel();
                    break;
                // GeometryIntersect is served by the GeometryByGeometrySubdivide control and view
                // model.
                case CommandSettingsTypes.GeometryIntersect:
                    Title = "Geometry by geometry subdivide settings";
                    _content = new GeometryByGeometrySubdivideCSControl();
                    _content.DataContext = _savedDialogViewModel = new GeometryByGeometrySubdivideCSViewModel();
                    break;
            }

            // Set type
            _settingsType = type;

            // Notify
            RaisePropertyChanged(nameof(Content), true);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Read-only. Bound views learn about a replaced control through the Content change raised
        /// at the end of SetContentAndDataContext.
        /// </summary>
        public UserControl Content => _content;

        /// <summary>
        /// Reports the value recorded by the last SetContentAndDataContext call. It starts as None
        /// from the constructor.
        /// </summary>
        public CommandSettingsTypes SettingsType => _settingsType;

        #endregion
    }
}
