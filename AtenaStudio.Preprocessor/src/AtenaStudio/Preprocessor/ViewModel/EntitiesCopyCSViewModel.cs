/*
 * Dialog view model for copying selected entities through the shared EntitiesCopyCommand instance.
 * The selection template offers all entity kinds, except that solids and 3D interfaces are hidden
 * in 2D and axisymmetric projects. RespectLayers is passed straight through to the command. OK
 * applies and then exits, Apply only applies, and Cancel exits without applying.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Linq.Expressions;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class EntitiesCopyCSViewModel : PreDialogViewModel
    {
        #region | Variables and constructors |

        private EntitiesCopyCommand _cadCommand;
        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;

        public EntitiesCopyCSViewModel()
        {
            _cadCommand = EntitiesCopyCommand.Instance;
            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand);

            // The project space type is checked once at construction, so the hidden selectors stay
            // hidden for the life of this dialog.
            if (PreProject.Instance.SpaceType == SpaceType.Atena2D || PreProject.Instance.SpaceType == SpaceType.Axisymmetric)
            {
                // The chained assignment sets both visibility properties to Collapsed.
                _geometrySelectTemplateViewModel.SelectSolidsVisibility
                    = _geometrySelectTemplateViewModel.SelectInterfaces3dVisibility = Visibility.Collapsed;
            }
        }

        #endregion


        #region | Methods |

        /// <summary>
        /// Apply comes before Exit, so the copy is made before the command ends.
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

        #region | Properties |

        public GeometrySelectTemplateViewModel GeometrySelectTemplateViewModel
        {
            get => _geometrySelectTemplateViewModel;
        }

        /// <summary>
        /// Reads and writes the command's flag directly. Change notification is raised only when
        /// the value actually changes.
        /// </summary>
        public Boolean RespectLayers
        {
            get => _cadCommand.RespectLayers;
            set
            {
                if (_cadCommand.RespectLayers != value)
                {
                    _cadCommand.RespectLayers = value;
                    this.RaisePropertyChanged(() => RespectLayers);
                }
            }
        }

        #endregion

        /// <summary>
        /// Disposes the template created in the constructor.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            _geometrySelectTemplateViewModel.Dispose();

            base.Dispose(dispose);
        }
    }
}
