/*
 * Backs the dialog that subdivides one geometry by another. The user picks a pair kind, such as
 * curve against surface, and two entity ids. The singleton GeometryByGeometrySubdivideCommand
 * holds all of that state, so each property here reads from or writes to the command rather than
 * to fields of its own. Typed ids are parsed, looked up in the DataCenter collection that the pair
 * kind selects, selected and stored in the command. Viewport picks come back through
 * InteractiveCommand events that refresh the id boxes. OK applies and then exits the command,
 * Apply only applies, and Cancel only exits.
 */
using System;
using System.Linq.Expressions;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class GeometryByGeometrySubdivideCSViewModel : PreDialogViewModel
    {
        /// <summary>
        /// Taken from the command's Instance in the constructor; every pair, geometry and flag
        /// property below reads and writes through it.
        /// </summary>
        private GeometryByGeometrySubdivideCommand _cadCommand;

        public GeometryByGeometrySubdivideCSViewModel()
        {
		_cadCommand = GeometryByGeometrySubdivideCommand.Instance;

            // These four handlers all end in the same refresh of the two id boxes; Dispose
            // detaches exactly these four.
            InteractiveCommand.GeometrySelectingWasStarted += InteractiveCommand_GeometrySelectingWasStarted;
            InteractiveCommand.GeometrySelectionWasChanged += InteractiveCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += InteractiveCommand_WasApplied;
            InteractiveCommand.WasEscaped += InteractiveCommand_WasEscaped;

            // AvailablePairs has a private setter and raises no change notification, so it has to
            // be filled here before the view binds to it.
            setupAvailablePairs();
        }

        /// <summary>
        /// Geometry chosen in the viewport is stored by the command, not here, so after each
        /// InteractiveCommand event the id boxes re-read FirstGeometry and SecondGeometry through
        /// their getters.
        /// </summary>
        private void updatePropertiesInEventHandler()
        {
            RaisePropertyChanged(() => FirstGeometryId);
            RaisePropertyChanged(() => SecondGeometryId);
        }

        private void InteractiveCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            updatePropertiesInEventHandler();
        }

        private void InteractiveCommand_WasApplied(object sender, EventArgs e)
        {
            updatePropertiesInEventHandler();
        }

        private void InteractiveCommand_GeometrySelectingWasStarted(object sender, EventArgs e)
        {
            updatePropertiesInEventHandler();
        }

        private void InteractiveCommand_WasEscaped(object sender, EventArgs e)
        {
            updatePropertiesInEventHandler();
        }

        /// <summary>
        /// Apply comes before Exit so the subdivision is performed before the command is left, and
        /// base.OKExecute runs only after both.
        /// </summary>
        protected override void OKExecute()
        {
		_cadCommand.Apply();
		_cadCommand.Exit();

            base.OKExecute();
        }

        /// <summary>
        /// Unlike OK, the command is not exited, so the dialog can go on with another pair of
        /// geometries.
        /// </summary>
        protected override void ApplyExecute()
        {
            _cadCommand.Apply();

            base.ApplyExecute();
        }

        /// <summary>
        /// Cancel calls Exit only; Apply is never called on this path.
        /// </summary>
        protected override void CancelExecute()
        {
            _cadCommand.Exit();

            base.CancelExecute();
        }

        /// <summary>
        /// Changing the pair kind changes which collection each id is looked up in. The setter
        /// therefore clears every selected geometric object and has the command update its
        /// selection mode before the three labels are refreshed. Setting the current value again
        /// does nothing, so no selection is lost.
        /// </summary>
        public GeometryByGeometrySubdividePairs SelectedPair
        {
            get { return _cadCommand.SubdividePair; }
            set
            {
                if (_cadCommand.SubdividePair != value)
                {
                    _cadCommand.SubdividePair = value;

                    DataCenter.Instance.UnselectAllGmObjects();
                    _cadCommand.UpdateSelectionMode();

                    RaisePropertyChanged(() => GeometryHeaderLabel);
                    RaisePropertyChanged(() => FirstGeometryLabel);
                    RaisePropertyChanged(() => SecondGeometryLabel);

                    RaisePropertyChanged(() => SelectedPair);
                }
            }
        }

        /// <summary>
        /// Only CurveVsCurve and CurveVsSurface are filled in by setupAvailablePairs, although the
        /// label and lookup switches also handle the surface and solid pairs.
        /// </summary>
        public GeometryByGeometrySubdividePairs[] AvailablePairs
        {
            get;
            private set;
        }

        public string GeometryHeaderLabel
        {
            get
            {
                // A value outside the six handled cases falls through to an empty caption.
                switch (SelectedPair)
                {
                    case GeometryByGeometrySubdividePairs.CurveVsCurve:
                        return "Curve x Curve";

                    case GeometryByGeometrySubdividePairs.CurveVsSurface:
                        return "Curve x Surface";

                    case GeometryByGeometrySubdividePairs.CurveVsSolid:
                        return "Curve x Solid";

                    case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                        return "Surface x Surface";

                    case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                        return "Surface x Solid";

                    case GeometryByGeometrySubdividePairs.SolidVsSolid:
                        return "Solid x Solid";
                }

                return string.Empty;
            }
        }

        public string FirstGeometryLabel
        {
            get
            {
                // The first entity is the left side of the pair: Curve for the three Curve pairs,
                // Surface for SurfaceVsSurface and SurfaceVsSolid, and Solid for SolidVsSolid.
                switch (SelectedPair)
                {
                    case GeometryByGeometrySubdividePairs.CurveVsCurve:
                    case GeometryByGeometrySubdividePairs.CurveVsSurface:
                    case GeometryByGeometrySubdividePairs.CurveVsSolid:
                        return "1. Curve:";

                    case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                        return "1. Surface:";

                    case GeometryByGeometrySubdividePairs.SolidVsSolid:
                        return "1. Solid:";
                }

                return string.Empty;
            }
        }

        public string SecondGeometryLabel
        {
            get
            {
                // The second entity is the right side of the pair; for example, CurveVsSolid gives
                // "2. Solid:".
                switch (SelectedPair)
                {
                    case GeometryByGeometrySubdividePairs.CurveVsCurve:
                        return "2. Curve:";

                    case GeometryByGeometrySubdividePairs.CurveVsSurface:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                        return "2. Surface:";

                    case GeometryByGeometrySubdividePairs.CurveVsSolid:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                    case GeometryByGeometrySubdividePairs.SolidVsSolid:
                        return "2. Solid:";
                }

                return string.Empty;
            }
        }

        public string FirstGeometryId
        {
            get
            {
                // No first geometry yet gives an empty box instead of dereferencing null.
                if (_cadCommand.FirstGeometry == null)
                {
                    return string.Empty;
                }

                return _cadCommand.FirstGeometry.Id.ToString();
            }
            set
            {
                int id;
                // Unparsable text returns here without raising a change notification, so the
                // command keeps its geometry.
                if (!ParserHelper.TryParse(value, out id, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
                {
                    return;
                }

                GmObject selectedGeometry = null;
                // The collection searched matches FirstGeometryLabel. For example, with
                // CurveVsSurface and input "12", curve 12 is looked up in GmCurves. If no such
                // curve exists, selectedGeometry stays null and nothing is replaced.
                switch (SelectedPair)
                {
                    case GeometryByGeometrySubdividePairs.CurveVsCurve:
                    case GeometryByGeometrySubdividePairs.CurveVsSurface:
                    case GeometryByGeometrySubdividePairs.CurveVsSolid:
                    {
                        if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmCurves, out GmCurve curve, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
                        {
                            selectedGeometry = curve;
                        }
                    }
                    break;

                    case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                    {
                        if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmSurfaces, out GmSurface surface, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
                        {
                            selectedGeometry = surface;
                        }
                    }
                    break;

                    case GeometryByGeometrySubdividePairs.SolidVsSolid:
                    {
                        if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmSolids, out GmSolid solid, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
                        {
                                selectedGeometry = solid;
                        }
                    }
                    break;
                }

                // Only a found entity replaces the current one: the old first geometry is
                // unselected, the new one is stored and then selected, and UpdateDBO is called
                // last so it runs after the new geometry is in place.
                if (selectedGeometry != null)
                {
                    // The typed entity is selected as a pick selects it, so the next viewport pick
                    // keeps it.
                    _cadCommand.FirstGeometry?.Unselect();
                    _cadCommand.FirstGeometry = selectedGeometry;
                    selectedGeometry.Select();
                    _cadCommand.UpdateDBO();
                }

                // Also reached when the lookup fails, though not after a parse failure, so the box
                // reverts to the id the command still holds, or to empty.
                RaisePropertyChanged(() => FirstGeometryId);
            }
        }

        public string SecondGeometryId
        {
            get
            {
                // No second geometry yet gives an empty box instead of dereferencing null.
                if (_cadCommand.SecondGeometry == null)
                {
                    return string.Empty;
                }

                return _cadCommand.SecondGeometry.Id.ToString();
            }
            set
            {
                int id;
                // Same parse rule as FirstGeometryId: unparsable text returns without
                // notification.
                if (!ParserHelper.TryParse(value, out id, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
                {
                    return;
                }

                GmObject selectedGeometry = null;
                // The lookup matches SecondGeometryLabel. For example, CurveVsSurface searches
                // GmSurfaces here, while FirstGeometryId searches GmCurves.
                switch (SelectedPair)
                {
                    case GeometryByGeometrySubdividePairs.CurveVsCurve:
                    {
                        if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmCurves, out GmCurve curve, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
                        {
                            selectedGeometry = curve;
                        }
                    }
                    break;

                    case GeometryByGeometrySubdividePairs.CurveVsSurface:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSurface:
                    {
                        if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmSurfaces, out GmSurface surface, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
                        {
                            selectedGeometry = surface;
                        }
                    }
                    break;

                    case GeometryByGeometrySubdividePairs.CurveVsSolid:
                    case GeometryByGeometrySubdividePairs.SurfaceVsSolid:
                    case GeometryByGeometrySubdividePairs.SolidVsSolid:
                    {
                        if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmSolids, out GmSolid solid, (MessageDisplayType.MLCenter | MessageDisplayType.Box), false))
                        {
                            selectedGeometry = solid;
                        }
                    }
                    break;
                }

                // Same replace-then-select order as for the first geometry, applied to
                // SecondGeometry.
                if (selectedGeometry != null)
                {
                    // The typed entity is selected as a pick selects it, so the next viewport pick
                    // keeps it.
                    _cadCommand.SecondGeometry?.Unselect();
                    _cadCommand.SecondGeometry = selectedGeometry;
                    selectedGeometry.Select();
                    _cadCommand.UpdateDBO();
                }

                RaisePropertyChanged(() => SecondGeometryId);
            }
        }

        /// <summary>
        /// Stored on the command; notification is raised only when the value actually changes.
        /// </summary>
        public bool CreateOnlyIntersection
        {
            get { return _cadCommand.CreateOnlyIntersection; }
            set
            {
                if (_cadCommand.CreateOnlyIntersection != value)
                {
                    _cadCommand.CreateOnlyIntersection = value;
                    RaisePropertyChanged(() => CreateOnlyIntersection);
                }
            }
        }

        /// <summary>
        /// Called only from the constructor, so the offered pairs are fixed for the dialog's
        /// lifetime.
        /// </summary>
        private void setupAvailablePairs()
        {
            AvailablePairs = new GeometryByGeometrySubdividePairs[]
            {
                GeometryByGeometrySubdividePairs.CurveVsCurve,
                GeometryByGeometrySubdividePairs.CurveVsSurface
            };
        }

        /// <summary>
        /// Detaches the same four handlers the constructor attached, so InteractiveCommand events
        /// no longer reach this instance after disposal.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectingWasStarted -= InteractiveCommand_GeometrySelectingWasStarted;
            InteractiveCommand.GeometrySelectionWasChanged -= InteractiveCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= InteractiveCommand_WasApplied;
            InteractiveCommand.WasEscaped -= InteractiveCommand_WasEscaped;

            base.Dispose(dispose);
        }
    }
}
