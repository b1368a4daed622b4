/*
 * Switches between four sub-views with four toggle buttons that behave like radio buttons. Each
 * Checked handler stores the chosen panel in Scene.ToolboxPanel and calls SetPanel. SetPanel
 * collapses all views and unchecks all buttons, then shows and checks the chosen one. Unchecked
 * handlers re-check the current panel's button, so there is always one selection, and a flag keeps
 * every handler out while SetPanel changes buttons itself.
 */
using AtenaStudio.Graphics;
using AtenaStudio.UserInterface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace AtenaStudio.Preprocessor.UserInterface
{
  public partial class FEMeshSettingsView : UserControl
  {
    /// <summary>
    /// True only while SetPanel runs; without it, SetPanel's own IsChecked changes would fire the
    /// handlers and re-enter SetPanel or re-check the old button during the reset.
    /// </summary>
    private bool updatingPanelInProcess = false;

    public FEMeshSettingsView()
    {
      InitializeComponent();
      Scene.ToolboxPanel = StructureToolboxPanel.ViewSettings;
      SetPanel(StructureToolboxPanel.ViewSettings);
      toggleButtonStructureToolbox.Checked += (s, e) =>
      {
        if (!updatingPanelInProcess)
        {
          Scene.ToolboxPanel = StructureToolboxPanel.ViewSettings;
          SetPanel(StructureToolboxPanel.ViewSettings);
        }
      };
      toggleButtonSelectionManager.Checked += (s, e) =>
      {
        if (!updatingPanelInProcess)
        {
          Scene.ToolboxPanel = StructureToolboxPanel.Selections;
          SetPanel(StructureToolboxPanel.Selections);
        }
      };
      toggleButtonLabelsSignal.Checked += (s, e) =>
      {
        if (!updatingPanelInProcess)
        {
          Scene.ToolboxPanel =  StructureToolboxPanel.LabelsSignal;
          SetPanel(StructureToolboxPanel.LabelsSignal);
        }
      };
      toggleButtonViewDomain.Checked += (s, e) =>
      {
        if (!updatingPanelInProcess)
        {
          Scene.ToolboxPanel = StructureToolboxPanel.VisibleDomain;
          SetPanel(StructureToolboxPanel.VisibleDomain);
        }
      };

      // A button may only go unchecked as a side effect of another panel being chosen. If the user
      // clicks the active button to turn it off, Scene.ToolboxPanel still names its panel, so it
      // is checked again.
      toggleButtonStructureToolbox.Unchecked += (s, e) =>
      {
        if (!updatingPanelInProcess && Scene.ToolboxPanel == StructureToolboxPanel.ViewSettings) {toggleButtonStructureToolbox.IsChecked = true;}
      };
      toggleButtonSelectionManager.Unchecked += (s, e) =>
      {
        if (!updatingPanelInProcess && Scene.ToolboxPanel == StructureToolboxPanel.Selections) { toggleButtonSelectionManager.IsChecked = true;}
      };
      toggleButtonLabelsSignal.Unchecked += (s, e) =>
      {
        if (!updatingPanelInProcess && Scene.ToolboxPanel == StructureToolboxPanel.LabelsSignal) { toggleButtonLabelsSignal.IsChecked = true;}
      };
      toggleButtonViewDomain.Unchecked += (s, e) =>
      {
        if (!updatingPanelInProcess && Scene.ToolboxPanel == StructureToolboxPanel.VisibleDomain) { toggleButtonViewDomain.IsChecked = true;}
      };
    }

    /// <summary>
    /// Resets all four views to collapsed and all four buttons to unchecked before turning on the
    /// one for panel. The reset runs under the flag so the Unchecked handlers leave it alone.
    /// </summary>
    public void SetPanel(StructureToolboxPanel panel)
    {
      updatingPanelInProcess = true;
      try
      {
        Scene.ToolboxPanel = panel;
        structureToolboxView.Visibility = labelsSignalView.Visibility = selectionView.Visibility = visibleDomainView.Visibility = Visibility.Collapsed;
        toggleButtonStructureToolbox.IsChecked = toggleButtonSelectionManager.IsChecked = toggleButtonLabelsSignal.IsChecked= toggleButtonViewDomain.IsChecked = false;
        switch (panel)
        {
          case StructureToolboxPanel.ViewSettings:
            structureToolboxView.Visibility = Visibility.Visible;
            toggleButtonStructureToolbox.IsChecked = true;
            break;
          // The selection, labels-signal and visible-domain panels refresh every property of their
          // DataContext view model when shown, so they display current data; view settings does
          // not.
          case StructureToolboxPanel.Selections:
            selectionView.Visibility = Visibility.Visible;
            toggleButtonSelectionManager.IsChecked = true;
            (selectionView.DataContext as AtenaStudio.ViewModel.ViewModelBase).UpdateAllProperties();
            break;
          case StructureToolboxPanel.LabelsSignal:
            labelsSignalView.Visibility = Visibility.Visible;
            toggleButtonLabelsSignal.IsChecked = true;
            (labelsSignalView.DataContext as AtenaStudio.ViewModel.ViewModelBase).UpdateAllProperties();
            break;
          case StructureToolboxPanel.VisibleDomain:
            visibleDomainView.Visibility = Visibility.Visible;
            toggleButtonViewDomain.IsChecked = true;
            (visibleDomainView.DataContext as AtenaStudio.ViewModel.ViewModelBase).UpdateAllProperties();
            break;
        }
      }
      finally
      {
        // Cleared in finally so that an exception from a view-model refresh does not leave the
        // toggle handlers ignoring every later click.
        updatingPanelInProcess = false;
      }
    }
  }
}
