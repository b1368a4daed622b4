/*
 * Drives a WPF panel that lists boundary conditions from the shared data store and manages the
 * buttons around that list. The constructor subscribes to store and command events, and Dispose
 * removes each of those subscriptions. Collection changes enable the temporary-show buttons by
 * which subjects have conditions, while selection changes refresh the edit, create and assign
 * buttons and report newly selected rows. The assign and temp-show commands raise events that flip
 * button labels, images and command parameters between a "start" and a "finish" or "restore"
 * state. Button images come from resources only once the control has loaded, so earlier handlers
 * cannot use them.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
  /// <summary>
  /// Interaction logic for BoundaryConditionsView.xaml
  /// </summary>
  public partial class BoundaryConditionsView : CollectionUserControl
  {
    /// <summary>
    /// Icons shown while a subject's conditions are not being temporarily displayed; each is null
    /// until the Loaded handler fills it from resources.
    /// </summary>
    private Image _showPointImage;
    private Image _showCurveImage;
    private Image _showSurfaceImage;
    private Image _showSolidImage;
    private Image _showReinfImage;

    /// <summary>
    /// Icons shown while a subject's conditions are temporarily displayed and the button acts as a
    /// restore action; each is null until the Loaded handler runs.
    /// </summary>
    private Image _hidePointImage;
    private Image _hideCurveImage;
    private Image _hideSurfaceImage;
    private Image _hideSolidImage;
    private Image _hideReinfImage;

    public BoundaryConditionsView() : base(EntityDataTypes.AmCondition)
    {
      this.InitializeComponent();

      // These are static events on the condition type, so the subscription holds this view alive
      // until Dispose removes it.
      AmCondition.IsVisibleChanged += Item_IsVisibleChanged;
      AmCondition.IsShownLabelChanged += Item_IsShownLabelChanged;

      // Keeps the temp-show buttons' enabled state in step with which subjects have conditions as
      // items are added or removed.
      DataCenter.Instance.AmConditions.CollectionChanged += AmConditions_CollectionChanged;
      BoundaryConditionToGeometryAssignCommand.Instance.StartAssigningChanged += Instance_StartAssigningChanged;
      BoundaryConditionToGeometryAssignCommand.Instance.FinishAssigningChanged += Instance_FinishAssigningChanged;
      BoundaryConditionsTempShowCommand.Instance.ConditionsShowRaised += Instance_ConditionsShowRaised;
      // Create buttons depend on the load cases present, so they are evaluated once here and again
      // on each selection change.
      this.refreshCreateButtons();

      // The Tag pairs a caption with a second value; the assign handlers below replace only the
      // caption and carry the second item over.
      this.assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, null);

      WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(this.dataGrid, this.editButton, this.copyButton, this.deleteButton, this.assignGeometryButton);
      // The cancel button is visible only while geometry assigning is in progress.
      this.cancelAssignButton.Visibility = Visibility.Collapsed;

      // Enablement is set before the command parameters; the parameters below all start in the
      // "show" state (flag true).
      this.SetTempShowButtons();
      this.showPointButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Point, true);
      this.showCurveButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Curve, true);
      this.showSurfaceButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Surface, true);
      this.showSolidButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Solid, true);
      this.showReinfButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Reinforcement, true);
      // The show-all parameter combines all five subject flags, so one command call covers every
      // subject.
      this.showAllButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Point | ConditionSubject.Curve | ConditionSubject.Surface | ConditionSubject.Solid | ConditionSubject.Reinforcement, true);
      this.showAllButton.Content = AtenaStudio.Localization.Analysis.ShowAllConditions;
      this.showPointButton.ToolTip = AtenaStudio.Localization.Analysis.ShowPointConditions;
      this.showCurveButton.ToolTip = AtenaStudio.Localization.Analysis.ShowCurveConditions;
      this.showSurfaceButton.ToolTip = AtenaStudio.Localization.Analysis.ShowSurfaceConditions;
      this.showSolidButton.ToolTip = AtenaStudio.Localization.Analysis.ShowSolidConditions;
      this.showAllButton.ToolTip = AtenaStudio.Localization.Analysis.ShowAllConditions;
    }

    private void AmConditions_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      this.SetTempShowButtons();
    }

    /// <summary>
    /// When shown is true, each button whose flag is set switches to its hide icon, a restore
    /// tooltip and a false parameter. When shown is false, the buttons whose flag is absent return
    /// to the show state. Example: shown false with Point|Curve resets Surface, Solid and
    /// Reinforcement, while Point and Curve keep their hide state.
    /// </summary>
    private void Instance_ConditionsShowRaised(bool shown, ConditionSubject conditionSubject)
    {
      if (shown)
      {
        if (conditionSubject.HasFlag(ConditionSubject.Point))
        {
          this.showPointButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Point, false);
          this.showPointButton.Content = this._hidePointImage;
          this.showPointButton.ToolTip = AtenaStudio.Localization.General.RestoreView;
        }

        if (conditionSubject.HasFlag(ConditionSubject.Curve))
        {
          this.showCurveButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Curve, false);
          this.showCurveButton.Content = this._hideCurveImage;
          this.showCurveButton.ToolTip = AtenaStudio.Localization.General.RestoreView;
        }

        if (conditionSubject.HasFlag(ConditionSubject.Surface))
        {
          this.showSurfaceButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Surface, false);
          this.showSurfaceButton.Content = this._hideSurfaceImage;
          this.showSurfaceButton.ToolTip = AtenaStudio.Localization.General.RestoreView;
        }

        if (conditionSubject.HasFlag(ConditionSubject.Solid))
        {
          this.showSolidButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Solid, false);
          this.showSolidButton.Content = this._hideSolidImage;
          this.showSolidButton.ToolTip = AtenaStudio.Localization.General.RestoreView;
        }

        if (conditionSubject.HasFlag(ConditionSubject.Reinforcement))
        {
          this.showReinfButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Reinforcement, false);
          this.showReinfButton.Content = this._hideReinfImage;
          this.showReinfButton.ToolTip = AtenaStudio.Localization.General.RestoreView;
        }

        // HasFlag with a combined mask is true only when all five bits are set, so show-all
        // switches to restore only when every subject was shown together.
        if (conditionSubject.HasFlag(ConditionSubject.Point | ConditionSubject.Curve | ConditionSubject.Surface | ConditionSubject.Solid | ConditionSubject.Reinforcement))
        {
          this.showAllButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Point | ConditionSubject.Curve | ConditionSubject.Surface | ConditionSubject.Solid | ConditionSubject.Reinforcement, false);
          this.showAllButton.Content = this.RestoreViewContent;
        }
      }
      else
      {
        if (!conditionSubject.HasFlag(ConditionSubject.Point))
        {
          this.showPointButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Point, true);
          this.showPointButton.Content = this._showPointImage;
          this.showPointButton.ToolTip = AtenaStudio.Localization.Analysis.ShowPointConditions;
        }

        if (!conditionSubject.HasFlag(ConditionSubject.Curve))
        {
          this.showCurveButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Curve, true);
          this.showCurveButton.Content = this._showCurveImage;
          this.showCurveButton.ToolTip = AtenaStudio.Localization.Analysis.ShowCurveConditions;
        }

        if (!conditionSubject.HasFlag(ConditionSubject.Surface))
        {
          this.showSurfaceButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Surface, true);
          this.showSurfaceButton.Content = this._showSurfaceImage;
          this.showSurfaceButton.ToolTip = AtenaStudio.Localization.Analysis.ShowSurfaceConditions;
        }

        if (!conditionSubject.HasFlag(ConditionSubject.Solid))
        {
          this.showSolidButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Solid, true);
          this.showSolidButton.Content = this._showSolidImage;
          this.showSolidButton.ToolTip = AtenaStudio.Localization.Analysis.ShowSolidConditions;
        }

        if (!conditionSubject.HasFlag(ConditionSubject.Reinforcement))
        {
          this.showReinfButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Reinforcement, true);
          this.showReinfButton.Content = this._showReinfImage;
          this.showReinfButton.ToolTip = AtenaStudio.Localization.Analysis.ShowReinfConditions;
        }

        // Show-all resets unless all five flags are present; a partial mask such as Point alone
        // therefore resets it.
        if (!conditionSubject.HasFlag(ConditionSubject.Point | ConditionSubject.Curve | ConditionSubject.Surface | ConditionSubject.Solid | ConditionSubject.Reinforcement))
        {
          this.showAllButton.CommandParameter = new Tuple<ConditionSubject, bool>(ConditionSubject.Point | ConditionSubject.Curve | ConditionSubject.Surface | ConditionSubject.Solid | ConditionSubject.Reinforcement, true);
          this.showAllButton.Content = AtenaStudio.Localization.Analysis.ShowAllConditions;
        }
      }
    }

    /// <summary>
    /// Each subject button is enabled when at least one condition's SubjectType equals that single
    /// subject exactly, so a condition with a combined subject value enables none of them. Show-all
    /// needs only a non-empty collection.
    /// </summary>
    private void SetTempShowButtons()
    {
      this.showPointButton.IsEnabled = DataCenter.Instance.AmConditions.Count(c => c.SubjectType == ConditionSubject.Point) > 0;
      this.showCurveButton.IsEnabled = DataCenter.Instance.AmConditions.Count(c => c.SubjectType == ConditionSubject.Curve) > 0;
      this.showSurfaceButton.IsEnabled = DataCenter.Instance.AmConditions.Count(c => c.SubjectType == ConditionSubject.Surface) > 0;
      this.showSolidButton.IsEnabled = DataCenter.Instance.AmConditions.Count(c => c.SubjectType == ConditionSubject.Solid) > 0;
      this.showReinfButton.IsEnabled = DataCenter.Instance.AmConditions.Count(c => c.SubjectType == ConditionSubject.Reinforcement) > 0;
      this.showAllButton.IsEnabled = DataCenter.Instance.AmConditions.Count > 0;
    }

    /// <summary>
    /// Resource lookups need the loaded visual tree, so the icons are resolved here rather than in
    /// the constructor. All five subject buttons start with their show icons.
    /// </summary>
    private void CollectionUserControl_Loaded(object sender, RoutedEventArgs e)
    {
      this._showPointImage = FindResource("ViewPointIcon") as Image;
      this._showCurveImage = FindResource("ViewCurveIcon") as Image;
      this._showSurfaceImage = FindResource("ViewSurfaceIcon") as Image;
      this._showSolidImage = FindResource("ViewSolidIcon") as Image;
      this._showReinfImage = FindResource("ViewReinforcementIcon") as Image;

      this._hidePointImage = FindResource("HiddenPointIcon") as Image;
      this._hideCurveImage = FindResource("HiddenCurveIcon") as Image;
      this._hideSurfaceImage = FindResource("HiddenSurfaceIcon") as Image;
      this._hideSolidImage = FindResource("HiddenSolidIcon") as Image;
      this._hideReinfImage = FindResource("HiddenReinforcementIcon") as Image;

      this.showPointButton.Content = this._showPointImage;
      this.showCurveButton.Content = this._showCurveImage;
      this.showSurfaceButton.Content = this._showSurfaceImage;
      this.showSolidButton.Content = this._showSolidImage;
      this.showReinfButton.Content = this._showReinfImage;
    }

    /// <summary>
    /// While assigning, the button becomes a "finish" action with parameter true, the cancel button
    /// appears and the grid is disabled so the selection cannot change mid-assignment.
    /// </summary>
    private void Instance_StartAssigningChanged()
    {
      this.assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.FinishAssigning, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
      this.assignGeometryButton.IsEnabled = true;
      this.assignGeometryButton.CommandParameter = true;
      this.cancelAssignButton.Visibility = Visibility.Visible;
      this.dataGrid.IsEnabled = false;
    }

    /// <summary>
    /// Restores the idle state; the assign button stays disabled here and is not re-enabled by this
    /// handler.
    /// </summary>
    private void Instance_FinishAssigningChanged()
    {
      this.assignGeometryButton.Tag = new Tuple<string, string>(AtenaStudio.Localization.General.AssignGeometry, (this.assignGeometryButton.Tag as Tuple<string, string>).Item2);
      this.assignGeometryButton.IsEnabled = false;
      this.assignGeometryButton.CommandParameter = null;
      this.cancelAssignButton.Visibility = Visibility.Collapsed;
      this.dataGrid.IsEnabled = true;
    }

    /// <summary>
    /// Returns early once disposal has begun, so buttons and the selected-rows notification are not
    /// updated on a view being torn down.
    /// </summary>
    public override void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (this.IsDisposing)
        return;

      WpfHelper.ChangeButtonsContentIfSelectedCellsChanged(sender as DataGrid, this.editButton, this.copyButton, this.deleteButton, this.assignGeometryButton);
      this.refreshCreateButtons();

      // Rows-changed is raised only when the helper reports that row selection in the condition
      // collection actually changed, passing the newly added items.
      if (WpfHelper.SelectIfRowsSelectionWasChanged(DataCenter.Instance.AmConditions, e))
        this.RaiseSelectedRowsChanged(e.AddedItems);
    }

    /// <summary>
    /// With no load cases the whole create-button group is disabled and the individual buttons are
    /// left untouched. Otherwise each button starts disabled and is enabled if any load case allows
    /// that subject. Example: one load case allowing Point and another allowing Curve and Surface
    /// enables those three and leaves Solid and Reinforcement disabled.
    /// </summary>
    private void refreshCreateButtons()
    {
      if (DataCenter.Instance.AmLoadCases.Count == 0)
      {
        this.bcButtons.IsEnabled = false;
        return;
      }
      else
      {
        this.bcButtons.IsEnabled = true;
      }

      this.bcPointButton.IsEnabled = false;
      this.bcCurveButton.IsEnabled = false;
      this.bcSurfaceButton.IsEnabled = false;
      this.bcSolidButton.IsEnabled = false;
      this.bcReinfButton.IsEnabled = false;

      foreach (AmLoadCase item in DataCenter.Instance.AmLoadCases)
      {
        if (AmConditionConstants.IsSubjectEnabled(ConditionSubject.Point, item))
          this.bcPointButton.IsEnabled = true;

        if (AmConditionConstants.IsSubjectEnabled(ConditionSubject.Curve, item))
          this.bcCurveButton.IsEnabled = true;

        if (AmConditionConstants.IsSubjectEnabled(ConditionSubject.Surface, item))
          this.bcSurfaceButton.IsEnabled = true;

        if (AmConditionConstants.IsSubjectEnabled(ConditionSubject.Solid, item))
          this.bcSolidButton.IsEnabled = true;

        if (AmConditionConstants.IsSubjectEnabled(ConditionSubject.Reinforcement, item))
          this.bcReinfButton.IsEnabled = true;
      }
    }

    /// <summary>
    /// Base disposal runs first, then each of the six subscriptions made in the constructor is
    /// removed, because the static and singleton publishers would otherwise keep this view
    /// reachable and keep calling its handlers.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();

      AmCondition.IsVisibleChanged -= Item_IsVisibleChanged;
      AmCondition.IsShownLabelChanged -= Item_IsShownLabelChanged;

      BoundaryConditionToGeometryAssignCommand.Instance.StartAssigningChanged -= Instance_StartAssigningChanged;
      BoundaryConditionToGeometryAssignCommand.Instance.FinishAssigningChanged -= Instance_FinishAssigningChanged;
      BoundaryConditionsTempShowCommand.Instance.ConditionsShowRaised -= Instance_ConditionsShowRaised;

      DataCenter.Instance.AmConditions.CollectionChanged -= AmConditions_CollectionChanged;
    }
  }
}
