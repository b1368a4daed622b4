/*
 * Hosts a DiagramView as an AvalonDock document and passes its Diagram, Refresh and data updates
 * straight through to the view. The document title follows the diagram title, cut to a maximum
 * length, and falls back to "Diagram" when there is no diagram or its title is empty.
 */
using AtenaStudio.ObjectModel;
using AtenaStudio.Utils;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.UserInterface
{
    /// <summary>
    /// Interaction logic for DiagramWindow.xaml
    /// </summary>
    public partial class DiagramWindow : AvalonDock.DocumentContent
    {
        public Diagram Diagram
        {
            get { return diagramView.Diagram; }
            set { diagramView.Diagram = value; }
        }

        public DiagramWindow()
        {
            InitializeComponent();
            diagramView.TitleChanged += diagramView_TitleChanged;
        }

        public void Refresh()
        {
            diagramView.Refresh();
        }

        public void UpdateData()
        {
            diagramView.UpdateDiagramData();
        }

        void diagramView_TitleChanged(object sender, EventArgs e)
        {
            SetupTitle();
        }

        /// <summary>
        /// The default limit of 30 characters is shorter than the 50 the chart itself allows for
        /// the title.
        /// </summary>
        public void SetupTitle(int maxTitleLength = 30)
        {
            if (diagramView.Diagram != null && !string.IsNullOrEmpty(diagramView.Diagram.Title))
            {
                Title = HelperFunctions.TrimText(diagramView.Diagram.Title, maxTitleLength);
            }
            else
            {
                Title = "Diagram";
            }
        }
    }
}
