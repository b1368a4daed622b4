/*
 * Exposes one IntegratedQuantityOnCutPlane to the cut-plane editor, reading and writing its color
 * channels and enabled flag directly on the wrapped object. A change redraws the scene only when
 * the parent Planes1DEvolution is both enabled and shown. Toggling IsEnabled also refreshes the
 * editor's copy-to-clipboard command before the change notice is raised.
 */
using RennoVex;
using System.Windows.Media;
using AtenaStudio.Utils;
namespace AtenaStudio.ViewModel
{
    public class Quantity : ViewModelBase
    {
        private IntegratedQuantityOnCutPlane quantity;
        private Planes1DEvolution parentEvolution1D;
        private CutPlanesEditorViewModel parentViewModel;

        public Quantity(Planes1DEvolution parentEvolution1D, IntegratedQuantityOnCutPlane quantity, CutPlanesEditorViewModel parentViewModel)
        {
            this.parentEvolution1D = parentEvolution1D;
            this.quantity = quantity;
            this.parentViewModel = parentViewModel;
        }

        public Color Color
        {
            get
            {
                return HelperFunctions.RgbToColor(quantity.Red, quantity.Green, quantity.Blue);
            }
            set
            {
                // The color rebuilt from the stored channels is compared with the new one, so
                // assigning the same color skips conversion, redraw and notification; elements 0,
                // 1 and 2 of the converted array go to red, green and blue.
                if (HelperFunctions.RgbToColor(quantity.Red, quantity.Green, quantity.Blue) != value)
                {
                    double[] rgbVals = HelperFunctions.ColorToRgb(value);
                    this.quantity.Red = rgbVals[0];
                    this.quantity.Green = rgbVals[1];
                    this.quantity.Blue = rgbVals[2];
                    if (parentEvolution1D.IsEnabled && parentEvolution1D.IsShown)
                        parentViewModel.Scene.InvokeRedraw(false, false);
                    OnPropertyChanged("Color");
                }
            }
        }

        public bool IsEnabled
        {
            get
            {
                return this.quantity.IsEnabled;
            }
            set
            {
                if (this.quantity.IsEnabled != value)
                {
                    this.quantity.IsEnabled = value;
                    if (parentEvolution1D.IsEnabled && parentEvolution1D.IsShown)
                        parentViewModel.Scene.InvokeRedraw(false, false);
                    // Runs whether or not the evolution is enabled or shown, unlike the redraw
                    // above.
                    parentViewModel.UpdateCopyToClipboardCommand();
                    OnPropertyChanged("IsEnabled");
                }
            }
        }

        public IntegratedQuantitiesOnCutPlane QuantityType { get { return this.quantity.Quantity; } }
    }
}
