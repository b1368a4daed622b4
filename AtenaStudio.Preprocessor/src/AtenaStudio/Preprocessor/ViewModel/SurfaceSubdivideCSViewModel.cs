/*
 * Drives the surface-subdivision dialog around the command from SurfaceSubdivideCommand.Instance.
 * The user picks a surface and two curves by typed id or through selection events from the
 * command, switches between the surface and opposite-curve phases, and sets the division count. Id
 * setters parse and look up the entity, move the selection from the old entity to the new one,
 * store it on the command and call UpdateDBO. Command events for selection changes, apply, escape
 * and phase starts only raise property changes, since every property reads the command. OK and
 * Apply call the command's Apply, OK and Cancel its Exit, and Dispose detaches all five handlers.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Linq.Expressions;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class SurfaceSubdivideCSViewModel : PreDialogViewModel


    {
        #region private fields definitions
        /// <summary>
        /// The command whose state every property reads and writes.
        /// </summary>
        private SurfaceSubdivideCommand _cadCommand;
        #endregion


        #region ctor
        public SurfaceSubdivideCSViewModel()
        {
            _cadCommand = SurfaceSubdivideCommand.Instance;

            // GeometrySelectionWasChanged, WasApplied and WasEscaped are static on
            // InteractiveCommand, while the two phase events belong to the instance; Dispose
            // detaches both kinds.
            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;

            SurfaceSubdivideCommand.Instance.SelectingCurvesStarted += Instance_SelectingCurvesStarted;
            SurfaceSubdivideCommand.Instance.SelectingSurfaceStarted += Instance_SelectingSurfaceStarted;
            InteractiveCommand.WasEscaped += CADCommand_WasEscaped;
        }

       

        /// <summary>
        /// Entering the surface phase refreshes the phase flags and all three ids, since the
        /// command may have replaced its picks; entering the curve phase only refreshes the flags.
        /// </summary>
        void Instance_SelectingSurfaceStarted()
        {
            RaisePropertyChanged(() => IsSelectingSurface);
            RaisePropertyChanged(() => IsSelectingOppositeCurves);
            RaisePropertyChanged(() => SurfaceToSubdivideId);
            RaisePropertyChanged(() => FirstCurveId);
            RaisePropertyChanged(() => SecondCurveId);
        }

        void Instance_SelectingCurvesStarted()
        {
            RaisePropertyChanged(() => IsSelectingSurface);
            RaisePropertyChanged(() => IsSelectingOppositeCurves);
        }

        /// <summary>
        /// A selection change can alter any pick, so all ids and CanSelectOppositeCurves are
        /// re-read; WasApplied refreshes the same set.
        /// </summary>
        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => SurfaceToSubdivideId);
            RaisePropertyChanged(() => FirstCurveId);
            RaisePropertyChanged(() => SecondCurveId);
            RaisePropertyChanged(() => CanSelectOppositeCurves);
        }

        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => SurfaceToSubdivideId);
            RaisePropertyChanged(() => FirstCurveId);
            RaisePropertyChanged(() => SecondCurveId);
            RaisePropertyChanged(() => CanSelectOppositeCurves);
        }

        /// <summary>
        /// Escape refreshes everything this dialog shows except Divisions, covering both phase
        /// flags as well as the picks.
        /// </summary>
        private void CADCommand_WasEscaped(object sender, EventArgs e)
        {
            RaisePropertyChanged(() => IsSelectingOppositeCurves);
            RaisePropertyChanged(() => IsSelectingSurface);
            RaisePropertyChanged(() => FirstCurveId);
            RaisePropertyChanged(() => SecondCurveId);
            RaisePropertyChanged(() => SurfaceToSubdivideId);
            RaisePropertyChanged(() => CanSelectOppositeCurves);
        }
        #endregion

        #region overrides

        /// <summary>
        /// Apply runs before Exit; Cancel only calls Exit, so the command's Apply is reached only
        /// from OK and Apply.
        /// </summary>
        protected override void OKExecute()
        {
            _cadCommand.Apply();

            _cadCommand.Exit();

            base.OKExecute();
        }


        protected override void ApplyExecute()
        {
            _cadCommand.Apply();
            
            base.ApplyExecute();
        }


        protected override void CancelExecute()
        {
            _cadCommand.Exit();

            base.CancelExecute();
        }
        #endregion
        /// <summary>
        /// The comparison uses the raw value but the stored value is clamped to at least 2: typing
        /// 1 while Divisions is 2 still counts as a change, stores 2, calls UpdateDBO, redraws and
        /// notifies so the box shows 2 again; 0 or -5 also end as 2.
        /// </summary>
        public int Divisions
        {
            get
            {
                return _cadCommand.Divisions;
            }
            set
            {
                if (_cadCommand.Divisions != value)
                {
                    _cadCommand.Divisions = Math.Max(2, value);
                    _cadCommand.UpdateDBO();
                    PreWindowManager.Instance.RedrawAllViewports();

                    RaisePropertyChanged(() => Divisions);
                }
            }
        }
        /// <summary>
        /// True as soon as the command holds a surface; it is re-raised wherever the surface can
        /// change.
        /// </summary>
        public bool CanSelectOppositeCurves
        {
            get
            {
                return _cadCommand.SurfaceToSubdivide != null;
            }
        }
        /// <summary>
        /// Setting false is ignored; only true starts the surface phase. Both flags are raised
        /// because both derive from the one Phase value.
        /// </summary>
        public bool IsSelectingSurface
        {
            get
            {
                return _cadCommand.Phase == SurfaceSubdividePhases.SelectingSurface;
            }
            set
            {
                if (value)
                {
                    _cadCommand.StartSelectingSurface();
                    RaisePropertyChanged(() => IsSelectingOppositeCurves);
                    RaisePropertyChanged(() => IsSelectingSurface);
                }
            }
        }
        public bool IsSelectingOppositeCurves
        {
            get
            {
                return _cadCommand.Phase == SurfaceSubdividePhases.SelectingOppositeCurves;
            }
            set
            {
                if (value)
                {
                    _cadCommand.StartSelectingOppositeCurves();
                    RaisePropertyChanged(() => IsSelectingSurface);
                    RaisePropertyChanged(() => IsSelectingOppositeCurves);
                }
            }
        }
        public string SurfaceToSubdivideId
        {
            get
            {
                return _cadCommand.SurfaceToSubdivide?.Id.ToString();
            }
            set
            {
                
                // Non-numeric text or an unknown id stops here without notification, so the text
                // stays as typed and the command keeps its previous surface; both helpers are
                // given MessageDisplayType.MLCenter.
                int idNumber;
                if (!AtenaStudio.Preprocessor.Helpers.ParserHelper.TryParse(value, out idNumber, MessageDisplayType.MLCenter))
                {
                    return;
                }

                GmSurface gmSurface;
                if (!FindHelper.TryFindEntity(idNumber, DataCenter.Instance.GmSurfaces, out gmSurface, MessageDisplayType.MLCenter))
                {
                    return;
                }

                // Only a different surface moves the selection: the old one is deselected first,
                // then the new one is selected, stored and UpdateDBO called; re-entering the
                // current id skips this and only re-notifies the id.
                if (_cadCommand.SurfaceToSubdivide != gmSurface)
                {
                    if(_cadCommand.SurfaceToSubdivide != null)
                    {
                        safetySetSelectionStatus(_cadCommand.SurfaceToSubdivide, false);
                    }
                       

                    safetySetSelectionStatus(gmSurface, true);
                    _cadCommand.SurfaceToSubdivide = gmSurface;
                    _cadCommand.UpdateDBO();
                    RaisePropertyChanged(() => CanSelectOppositeCurves);
                }
                RaisePropertyChanged(() =>SurfaceToSubdivideId);
            }
        }
        public string FirstCurveId
        {
            get
            {
                return _cadCommand.FirstCurve?.Id.ToString();
            }
            set
            {
                int idNumber;
                if (!AtenaStudio.Preprocessor.Helpers.ParserHelper.TryParse(value, out idNumber, MessageDisplayType.MLCenter))
                {
                    return;
                }
                GmCurve gmCurve;
                if (!FindHelper.TryFindEntity(idNumber, DataCenter.Instance.GmCurves, out gmCurve, MessageDisplayType.MLCenter))
                {
                    return;
                }

                // A curve that is not a GmSimpleCurve is rejected with no message from this setter
                // and no notification.
                GmSimpleCurve gmSimpleCurve = gmCurve as GmSimpleCurve;
                if (gmSimpleCurve == null)
                {
                    return;
                }


                // Same swap as for the surface: deselect the previous first curve, select the new
                // one, store it and call UpdateDBO.
                if (_cadCommand.FirstCurve != gmSimpleCurve)
                {
                    if (_cadCommand.FirstCurve != null)
                    {
                        safetySetSelectionStatus(_cadCommand.FirstCurve, false);
                    }


                    safetySetSelectionStatus(gmSimpleCurve, true);
                    _cadCommand.FirstCurve = gmSimpleCurve;
                    _cadCommand.UpdateDBO();
                }
                RaisePropertyChanged(() => FirstCurveId);
            }
        }
        /// <summary>
        /// Mirror of FirstCurveId for the second curve, with the same parsing, type check and
        /// selection swap.
        /// </summary>
        public string SecondCurveId
        {
            get
            {
                return _cadCommand.SecondCurve?.Id.ToString();
            }
            set
            {
                int idNumber;
                if (!AtenaStudio.Preprocessor.Helpers.ParserHelper.TryParse(value, out idNumber, MessageDisplayType.MLCenter))
                {
                    return;
                }
                GmCurve gmCurve;
                if (!FindHelper.TryFindEntity(idNumber, DataCenter.Instance.GmCurves, out gmCurve, MessageDisplayType.MLCenter))
                {
                    return;
                }

                GmSimpleCurve gmSimpleCurve = gmCurve as GmSimpleCurve;
                if (gmSimpleCurve == null)
                {
                    return;
                }


                if (_cadCommand.SecondCurve != gmSimpleCurve)
                {
                    if (_cadCommand.SecondCurve != null)
                    {
                        safetySetSelectionStatus(_cadCommand.SecondCurve, false);
                    }

                    safetySetSelectionStatus(gmSimpleCurve, true);
                    _cadCommand.SecondCurve = gmSimpleCurve;
                    _cadCommand.UpdateDBO();
                }
                RaisePropertyChanged(() => SecondCurveId);
            }
        }

        /// <summary>
        /// Sets the command's DontReactOnSelectionChange flag only for the duration of SetSelected,
        /// so selection changes made here are flagged to the command while they happen, then
        /// redraws all viewports; a swap therefore redraws twice.
        /// </summary>
        private void safetySetSelectionStatus(GmObject geometry, bool selectionStatus)
        {
            _cadCommand.DontReactOnSelectionChange = true;
            geometry.SetSelected(selectionStatus);
            _cadCommand.DontReactOnSelectionChange = false;
            PreWindowManager.Instance.RedrawAllViewports();
           
        }




        /// <summary>
        /// Detaches all five handlers the constructor attached, then lets the base class finish
        /// disposal.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;
            InteractiveCommand.WasEscaped -= CADCommand_WasEscaped;


            SurfaceSubdivideCommand.Instance.SelectingCurvesStarted -= Instance_SelectingCurvesStarted;
            SurfaceSubdivideCommand.Instance.SelectingSurfaceStarted -= Instance_SelectingSurfaceStarted;
          

            base.Dispose(dispose);
        }
    }
}
