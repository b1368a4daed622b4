using System;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AtenaStudio.Preprocessor.UserInterface
{
    ///<summary>
    /// Does common things needed for the parameter views.
    ///</summary>
    public static class TemplateParameterViewHelper
    {
        /// <summary>
        /// Sets up a new instance of the picture icon Image control.
        /// </summary>
        public static Image SetupPictureIcon()
        {
            //Prepare a common bitmap source, for either the picture icon button, or the picture display image.
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            // The pack URI loads PictureIcon.png as a resource from the application assembly.
            src.UriSource = new Uri(@"pack://application:,,,/Resources/SmallIcons/PictureIcon.png");
            src.EndInit();

            // The height is fixed at 20 and the width follows the image's aspect ratio.
            return new Image() { Source = src, Height = 20 };
        }
        /// <summary>
        /// Sets up a new instance of the mathematical equation icon Image control.
        /// </summary>
        public static Image SetupEqnIcon()
        {
            //Prepare a common bitmap source, for either the picture icon button, or the picture display image.
            BitmapImage src = new BitmapImage();
            src.BeginInit();
            // The pack URI loads EqnIcon.png, the equation icon, as a resource from the
            // application assembly.
            src.UriSource = new Uri(@"pack://application:,,,/Resources/SmallIcons/EqnIcon.png");
            src.EndInit();

            return new Image() { Source = src, Height = 20 };
        }
    }
}
