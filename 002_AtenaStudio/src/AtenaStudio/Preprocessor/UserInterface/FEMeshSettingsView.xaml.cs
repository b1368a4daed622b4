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
    /// Set by SetPanel while it rewrites every toggle state, so the Checked and Unchecked handlers
    /// ignore those programmatic changes instead of re-entering SetPanel.
    /// </summary>
    private bool updatingPanelInProcess = false;

    public FEMeshSettingsView()
    {
      InitializeComponent();
      Scene.ToolboxPanel = StructureToolboxPanel.StructureToolbox;
      SetPanel(StructureToolboxPanel.StructureToolbox);
      toggleButtonStructureToolbox.Checked += (s, e) =>
      {
        if (!updatingPanelInProcess)
        {
          Scene.ToolboxPanel = StructureToolboxPanel.StructureToolbox;
          SetPanel(StructureToolboxPanel.StructureToolbox);
        }
      };
      toggleButtonSelectionManager.Checked += (s, e) =>
      {
        if (!updatingPanelInProcess)
        {
          Scene.ToolboxPanel = StructureToolboxPanel.SelectionManager;
          SetPanel(StructureToolboxPanel.SelectionManager);
        }
      };
      toggleButtonLabelsSignal.Checked += (s, e) =>
      {
        if (!updatingPanelInProcess)
        {
          Scene.ToolboxPanel =  StructureToolboxPanel.LabelsSignaling;
          SetPanel(StructureToolboxPanel.LabelsSignaling);
        }
      };
      toggleButtonViewDomain.Checked += (s, e) =>
      {
        if (!updatingPanelInProcess)
        {
          Scene.ToolboxPanel = StructureToolboxPanel.ViewDomain;
          SetPanel(StructureToolboxPanel.ViewDomain);
        }
      };

      toggleButtonStructureToolbox.Unchecked += (s, e) =>
      {
        // Clicking the button of the panel already shown would uncheck it; re-checking keeps
        // exactly one toggle on, so the buttons act as a radio group that can't be emptied.
        if (!updatingPanelInProcess && Scene.ToolboxPanel == StructureToolboxPanel.StructureToolbox) {toggleButtonStructureToolbox.IsChecked = true;}
      };
      toggleButtonSelectionManager.Unchecked += (s, e) =>
      {
        if (!updatingPanelInProcess && Scene.ToolboxPanel == StructureToolboxPanel.SelectionManager) { toggleButtonSelectionManager.IsChecked = true;}
      };
      toggleButtonLabelsSignal.Unchecked += (s, e) =>
      {
        if (!updatingPanelInProcess && Scene.ToolboxPanel == StructureToolboxPanel.LabelsSignaling) { toggleButtonLabelsSignal.IsChecked = true;}
      };
      toggleButtonViewDomain.Unchecked += (s, e) =>
      {
        if (!updatingPanelInProcess && Scene.ToolboxPanel == StructureToolboxPanel.ViewDomain) { toggleButtonViewDomain.IsChecked = true;}
      };
    }

    /// <summary>
    /// Collapses every view and unchecks every toggle first, then shows and checks only the chosen
    /// one, so at most one panel is visible at a time.
    /// </summary>
    public void SetPanel(StructureToolboxPanel panel)
    {
      // Unchecking the toggles below raises Unchecked events; without this flag those handlers
      // would re-check the button of the panel being left.
      updatingPanelInProcess = true;
      try
      {
        Scene.ToolboxPanel = panel;
        structureToolboxView.Visibility = labelsSignalView.Visibility = selectionView.Visibility = visibleDomainView.Visibility = Visibility.Collapsed;
        toggleButtonStructureToolbox.IsChecked = toggleButtonSelectionManager.IsChecked = toggleButtonLabelsSignal.IsChecked= toggleButtonViewDomain.IsChecked = false;
        switch (panel)
        {
          case StructureToolboxPanel.StructureToolbox:
            structureToolboxView.Visibility = Visibility.Visible;
            toggleButtonStructureToolbox.IsChecked = true;
            break;
          case StructureToolboxPanel.SelectionManager:
            selectionView.Visibility = Visibility.Visible;
            toggleButtonSelectionManager.IsChecked = true;
            (selectionView.DataContext as ViewModel.ViewModelBase).UpdateAllProperties();
            break;
          case StructureToolboxPanel.LabelsSignaling:
            labelsSignalView.Visibility = Visibility.Visible;
            toggleButtonLabelsSignal.IsChecked = true;
            (labelsSignalView.DataContext as ViewModel.ViewModelBase).UpdateAllProperties();
            break;
          case StructureToolboxPanel.ViewDomain:
            visibleDomainView.Visibility = Visibility.Visible;
            toggleButtonViewDomain.IsChecked = true;
            (visibleDomainView.DataContext as ViewModel.ViewModelBase).UpdateAllProperties();
            break;
        }
      }
      finally
      {
        // Cleared in finally so an exception from UpdateAllProperties can't leave every toggle
        // handler permanently ignored.
        updatingPanelInProcess = false;
      }
    }
  }
}
