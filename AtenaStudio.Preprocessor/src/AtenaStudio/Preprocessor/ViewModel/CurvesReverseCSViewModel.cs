/*
 * Dialog view model for the curve-reverse command. It shows a geometry selector limited to curves
 * and forwards dialog actions to the shared CurvesReverseCommand instance: OK applies and then
 * exits, Apply only applies, and Cancel only exits. It subscribes to no events of its own, so
 * Dispose only disposes the selection template.
 */
using AtenaStudio.Preprocessor.Commands;
using System.Windows;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class CurvesReverseCSViewModel : PreDialogViewModel
    {
        #region | Variables and constructors |

        private CurvesReverseCommand _cadCommand;
        private GeometrySelectTemplateViewModel _geometrySelectTemplateViewModel;

        public CurvesReverseCSViewModel()
        {
            _cadCommand = CurvesReverseCommand.Instance;
            // The object initializer hides every selector except curves, so only curves can be
            // picked.
            _geometrySelectTemplateViewModel = new GeometrySelectTemplateViewModel(_cadCommand)
            {
                SelectPointsVisibility = Visibility.Collapsed,
                SelectCurvesVisibility = Visibility.Visible,
                SelectSurfacesVisibility = Visibility.Collapsed,
                SelectSolidsVisibility = Visibility.Collapsed,
                SelectInterfaces2dVisibility = Visibility.Collapsed,
                SelectInterfaces3dVisibility = Visibility.Collapsed,
            };
        }

        #endregion


        #region | Methods |

        /// <summary>
        /// Commits before ending the command, so the reversal is kept.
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

        /// <summary>
        /// Ends the command without applying.
        /// </summary>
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

        #endregion
        /// <summary>
        /// The template is created in the constructor and disposed here, before the base disposal
        /// runs.
        /// </summary>
        protected override void Dispose(bool dispose)
        {
            _geometrySelectTemplateViewModel.Dispose();

            base.Dispose(dispose);
        }
    }
}
