using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.Tests
{
    /// <summary>
    /// Interaction logic for TemperatureGeolocatorTestWindow.xaml
    /// </summary>
    //! [Temperature geolocator window test class]
    public partial class TemperatureGeolocatorTestWindow : Window
    {
        //! [constructor]
        public TemperatureGeolocatorTestWindow()
        {
            // Owner and icon are set before InitializeComponent, so both are already in place when
            // the window is built.
            MainWindow.SetOwnerAndIconOf(this);
            this.InitializeComponent();
            // Each window creates its own view model, so site, date and the loaded curve are never
            // shared between windows.
            this.DataContext = new TemperatureGeolocatorTestViewModel();
        }
        //! [constructor]
    }
    //! [Temperature geolocator window test class]
}
