/*
 * Builds the toolbar's plugin panel from the plugin list in DataCenter and rebuilds it whenever
 * that collection changes or templates finish loading. Each rebuild clears the panel. If there are
 * plugins, it adds one button per plugin that runs PluginDialogCommand with the plugin id. With
 * none, the panel and its separator are collapsed.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.Templating;
using System;
using System.Collections.Specialized;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AtenaStudio.Preprocessor.UserInterface
{
    /// <summary>
    /// Interaction logic for ToolbarsTabControl.xaml
    /// </summary>
    public partial class ToolbarsTabControl : UserControl
    {
        public ToolbarsTabControl()
        {
            InitializeComponent();
            DataCenter.Instance.Plugins.CollectionChanged += Plugins_CollectionChanged;
            TemplatesManager.TemplatesWereLoaded += setupPluginsPanel;
        }

        private void Plugins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            setupPluginsPanel();
        }

        private BitmapImage setupBitmapImage(string imageSrc)
        {
            // BeginInit and EndInit bracket the UriSource assignment, and the Uri is built
            // straight from the plugin's image path.
            BitmapImage bmi = new();
            bmi.BeginInit();
            bmi.UriSource = new Uri(imageSrc);
            bmi.EndInit();
            return bmi;
        }

        private void setupPluginContent(Plugin plugin, Button pluginButton)
        {
            // An existing image file gives a 24 by 24 icon button. Otherwise the name is shown as
            // text with only the height fixed, so the width follows the name's length.
            if (plugin.Image != null && File.Exists(plugin.Image))
            {
                var bmi = setupBitmapImage(plugin.Image);

                pluginButton.Content = new Image() { Source = bmi };
                pluginButton.Width = 24;
                pluginButton.Height = 24;
            }
            else
            {
                pluginButton.Content = new TextBlock() { Text = plugin.Name };
                pluginButton.Height = 24;
            }
        }

        private void setupPluginsPanel()
        {
            // Clearing first keeps repeated rebuilds from stacking duplicate buttons.
            pluginsPanel.Children.Clear();
            if (DataCenter.Instance.Plugins.Count == 0)
            {
                pluginsPanel.Visibility = Visibility.Collapsed;
                pluginsSeparator.Visibility = Visibility.Collapsed;
                return;
            }

            pluginsPanel.Visibility = Visibility.Visible;
            pluginsSeparator.Visibility = Visibility.Visible;

            foreach (var plugin in DataCenter.Instance.Plugins)
            {
                // ButtonStyle is looked up from this control's resources. The tooltip carries the
                // plugin name even when the button face is an icon.
                Button pluginButton = new()
                {
                    Command = PluginDialogCommand.Instance,
                    Style = FindResource("ButtonStyle") as Style,
                    CommandParameter = plugin.Id,
                    ToolTip = plugin.Name,
                    UseLayoutRounding = true
                };

                setupPluginContent(plugin, pluginButton);
                pluginsPanel.Children.Add(pluginButton);
            }
        }

        private void ToolBar_Loaded(object sender, RoutedEventArgs e)
        {
            this.FixToolbarOverflow(toolBar);
        }
    }
}
