/*
 * Plain UserControl code-behind that only loads its XAML, without the focus hooks of
 * CommandSettingsBaseControl.
 */
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Логика взаимодействия для SurfaceSubdivideCSControl.xaml
    /// </summary>
    public partial class SurfaceSubdivideCSControl : UserControl
    {
        public SurfaceSubdivideCSControl( )
        {
            InitializeComponent( );
        }
    }
}
