/*
 * Edits the settings for creating a 3D interface, which is defined either by one shared surface or
 * by two surfaces. The name and surface ids are stored on the shared Interfaces3dCreateCommand
 * instance and read back through the properties. Editing an id in the dialog re-selects the
 * matching surfaces in the scene. While that happens, the command's DontReactOnSelectionChange
 * flag is raised, and the viewports are redrawn afterwards. Selection changes and applies reported
 * by InteractiveCommand make the dialog re-read its values from the command. Both handlers are
 * attached in the constructor and removed in Dispose.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.UserInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class Interfaces3dCreateCSViewModel : PreDialogViewModel
    {
        #region | Variables and constructors |

        private Interfaces3dCreateCommand _cadCommand;

        public Interfaces3dCreateCSViewModel()
        {
            _cadCommand = Interfaces3dCreateCommand.Instance;
            // Both handlers are removed in Dispose.
            InteractiveCommand.GeometrySelectionWasChanged += CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied += CADCommand_WasApplied;
        }

        /// <summary>
        /// Re-reads all three surface ids after a selection change, since they are stored on the
        /// command and not in this view model.
        /// </summary>
        private void CADCommand_GeometrySelectionWasChanged(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => SharedSurfaceId);
            this.RaisePropertyChanged(() => Surface1Id);
            this.RaisePropertyChanged(() => Surface2Id);
        }
        /// <summary>
        /// After an apply, the interface name is re-read as well as the ids.
        /// </summary>
        private void CADCommand_WasApplied(object sender, EventArgs e)
        {
            this.RaisePropertyChanged(() => Interface3dName);
            this.RaisePropertyChanged(() => SharedSurfaceId);
            this.RaisePropertyChanged(() => Surface1Id);
            this.RaisePropertyChanged(() => Surface2Id);
        }

        #endregion


        #region | Methods |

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

        #region | Properties |

        public String Interface3dName
        {
            get => _cadCommand.Interface3dName;
            set
            {
                if (_cadCommand.Interface3dName != value)
                {
                    _cadCommand.Interface3dName = value;
                    this.RaisePropertyChanged(() => Interface3dName);
                }
            }
        }
        /// <summary>
        /// Moves ids between the two layouts. Switching on copies Surface1Id into SharedSurfaceId
        /// and limits selection to one entity. Switching off copies SharedSurfaceId back into
        /// Surface1Id, clears Surface2Id and allows two entities. For example, with Surface1 "A"
        /// and Surface2 "B", switching on selects only A. Switching off then gives Surface1 A,
        /// Surface2 null, and selects only A.
        /// </summary>
        public Boolean IsOneSharedSurface
        {
            get => _cadCommand.IsOneSharedSurface;
            set
            {
                if (_cadCommand.IsOneSharedSurface != value)
                {
                    _cadCommand.IsOneSharedSurface = value;
                    if (value == true)
                    {
                        _cadCommand.SharedSurfaceId = _cadCommand.Surface1Id;
                        SelectionManager.Instance.MaxNumberOfSelectedEntities = 1; // not to surfaces are going to be selected by default
                    }
                    else
                    {
                        _cadCommand.Surface1Id = _cadCommand.SharedSurfaceId;
                        _cadCommand.Surface2Id = null;
                        SelectionManager.Instance.MaxNumberOfSelectedEntities = 2;

                    }
                    // This must come after the ids and the flag are updated, because
                    // getSurfaceIdsToSelect reads the new mode and ids.
                    safetySelectSurfaces(getSurfaceIdsToSelect());

                    this.RaisePropertyChanged(() => Surface1Id);
                    this.RaisePropertyChanged(() => Surface2Id);
                    this.RaisePropertyChanged(() => SharedSurfaceId);
                    this.RaisePropertyChanged(() => IsOneSharedSurface);
                }
            }
        }
        /// <summary>
        /// Selects only the new shared id. Surface1Id and Surface2Id are left unchanged.
        /// </summary>
        public String SharedSurfaceId
        {
            get => _cadCommand.SharedSurfaceId;
            set
            {
                if (_cadCommand.SharedSurfaceId != value)
                {
                    _cadCommand.SharedSurfaceId = value;
                    safetySelectSurfaces(new[] { value });

                    this.RaisePropertyChanged(() => SharedSurfaceId);
                }
            }
        }
        /// <summary>
        /// Re-selects from the current mode's ids, so in two-surface mode the other surface stays
        /// selected too.
        /// </summary>
        public String Surface1Id
        {
            get => _cadCommand.Surface1Id;
            set
            {
                if (_cadCommand.Surface1Id != value)
                {
                    _cadCommand.Surface1Id = value;
                    safetySelectSurfaces(getSurfaceIdsToSelect());

                    this.RaisePropertyChanged(() => Surface1Id);
                }
            }
        }
        /// <summary>
        /// Re-selects from the current mode's ids, so in two-surface mode the other surface stays
        /// selected too.
        /// </summary>
        public String Surface2Id
        {
            get => _cadCommand.Surface2Id;
            set
            {
                if (_cadCommand.Surface2Id != value)
                {
                    _cadCommand.Surface2Id = value;
                    safetySelectSurfaces(getSurfaceIdsToSelect());

                    this.RaisePropertyChanged(() => Surface2Id);
                }
            }
        }

        #endregion


        #region | Helpers |

        /// <summary>
        /// Raises the command's flag only for the duration of these selection calls, and resets it
        /// before redrawing. Any curves currently selected are unselected first, and then the
        /// surfaces with the given ids are selected.
        /// </summary>
        private void safetySelectSurfaces(IEnumerable<String> surfaceIds)
        {
            _cadCommand.DontReactOnSelectionChange = true;
            // ToArray takes a snapshot first, so the loop does not run over the same collection
            // that Unselect changes.
            foreach (var c in DataCenter.Instance.SelectedGmCurves.ToArray()) c.Unselect();
            ActiveCommandSettingsViewModel.SelectEntitiesUsingIds(GmObjectType.Surface, surfaceIds);
            _cadCommand.DontReactOnSelectionChange = false;
            PreWindowManager.Instance.RedrawAllViewports();
        }
        /// <summary>
        /// Returns the ids for the current mode and skips nulls. For example, in two-surface mode
        /// with Surface1 "A" and Surface2 null, the result is just ["A"]. In shared mode with no
        /// shared id, the result is empty.
        /// </summary>
        private List<String> getSurfaceIdsToSelect()
        {
            var result = new List<String>();
            if (IsOneSharedSurface == true)
            {
                if (SharedSurfaceId != null) result.Add(SharedSurfaceId);
            }
            else
            {
                if (Surface1Id != null) result.Add(Surface1Id);
                if (Surface2Id != null) result.Add(Surface2Id);
            }

            return result;
        }
        #endregion

        /// <summary>
        /// Removes both handlers added in the constructor before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            InteractiveCommand.GeometrySelectionWasChanged -= CADCommand_GeometrySelectionWasChanged;
            InteractiveCommand.WasApplied -= CADCommand_WasApplied;

            base.Dispose(dispose);
        }
    }
}
