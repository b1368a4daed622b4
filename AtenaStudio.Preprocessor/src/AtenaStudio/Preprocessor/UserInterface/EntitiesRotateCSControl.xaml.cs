/*
 * Keeps keyboard focus of the rotate-command settings panel on the input that matches the
 * command's current step. Focus runs in a cycle: geometry selector, first point, second point, a
 * third input chosen by the view model's Method, the apply button, and back to geometry.
 * FocusNextElement and FocusPrevElement walk that cycle and set the view model's IsSelecting flags
 * as focus crosses into another group. Handlers subscribed in UserControl_Loaded to the command's
 * static events, together with the update, apply and escape overrides, move focus as the command
 * advances, and Dispose detaches those handlers.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Enums;
using AtenaStudio.Preprocessor.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AtenaStudio.Preprocessor.UserInterface
{
  /// <summary>
  /// Interaction logic for EntitiesRotateCSControl.xaml
  /// </summary>
  public partial class EntitiesRotateCSControl : CommandSettingsBaseControl
  {
    public EntitiesRotateCSControl()
    {
      InitializeComponent();
    }


    /// <summary>
    /// Subscribes to static events of the command, so each subscription here needs its matching
    /// removal in Dispose to stop the command calling into a discarded control.
    /// </summary>
    protected override void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      EntitiesRotateCommand.FirstPointLocatingWasStarted += EntitiesRotateCommand_FirstPointLocatingWasStarted;
      EntitiesRotateCommand.SecondPointLocatingWasStarted += EntitiesRotateCommand_SecondPointLocatingWasStarted;
      EntitiesRotateCommand.ThirdPointLocatingWasStarted += EntitiesRotateCommand_ThirdPointLocatingWasStarted;

      this.Focus();
      selectFirstPointName.FocusActiveOfFirstElement();
    }


    private void EntitiesRotateCommand_FirstPointLocatingWasStarted(object sender, EventArgs e)
    {
      selectFirstPointName.FocusActiveOfFirstElement();
    }


    private void EntitiesRotateCommand_SecondPointLocatingWasStarted(object sender, EventArgs e)
    {
      selectSecondPointName.FocusActiveOfFirstElement();
    }


    /// <summary>
    /// The third input depends on Method: the angle and radius methods use their parametric text
    /// boxes, and the two point methods use the third point selector. Any other Method value leaves
    /// focus unchanged.
    /// </summary>
    private void EntitiesRotateCommand_ThirdPointLocatingWasStarted(object sender, EventArgs e)
    {
      switch ((this.DataContext as EntitiesRotateCSViewModel).Method)
      {
        case EntitiesRotateMethods.AxisStartAxisEndAngle: parametricAngleName.FocusTextBox(); break;
        case EntitiesRotateMethods.CenterStartAngle: parametricAnglePointName.FocusTextBox(); break;
        case EntitiesRotateMethods.StartEndRadius: parametricRadiusName.FocusTextBox(); break;
        case EntitiesRotateMethods.StartInteriorEnd:
        case EntitiesRotateMethods.StartEndInterior:
          selectThirdPointName.FocusActiveOfFirstElement();
          break;
      }
    }


    /// <summary>
    /// Mirrors the toggle onto the popup; a null IsChecked counts as unchecked and closes it.
    /// </summary>
    private void ShowCopySettingsButton_Click(object sender, RoutedEventArgs e)
    {
      if (copySettingsToggleButton.IsChecked.GetValueOrDefault() == true)
        copySettingsPopup.IsOpen = true;
      else
        copySettingsPopup.IsOpen = false;
    }


    /// <summary>
    /// Unchecks the toggle whenever the popup closes, so the button and popup stay in step.
    /// </summary>
    private void copySettingsPopup_Closed(object sender, EventArgs e)
    {
      copySettingsToggleButton.IsChecked = false;
    }


    /// <summary>
    /// Chooses focus from the singleton's RotatePhase. DataContext must be an
    /// EntitiesRotateCSViewModel, otherwise dataContext is null and the third-point branch throws.
    /// </summary>
    protected override void Command_WasUpdated(object sender, EventArgs e)
    {
      EntitiesRotateCSViewModel dataContext = this.DataContext as EntitiesRotateCSViewModel;

      switch (EntitiesRotateCommand.Instance.RotatePhase)
      {
        case EntitiesRotatePhases.LocatingFirstPoint:
          selectFirstPointName.FocusActiveOfFirstElement();
          break;
        case EntitiesRotatePhases.LocatingSecondPoint:
          selectSecondPointName.FocusActiveOfFirstElement();
          break;
        case EntitiesRotatePhases.LocatingThirdPoint:
          switch (dataContext.Method)
          {
            case EntitiesRotateMethods.AxisStartAxisEndAngle: parametricAngleName.FocusTextBox(); break;
            // An update keeps focus inside the point selector if it already has it, and otherwise
            // puts it on the parametric text box.
            case EntitiesRotateMethods.CenterStartAngle:
              if (!selectAnglePointName.IsFocusedAnyElement)
                parametricAnglePointName.FocusTextBox();
              else
                selectAnglePointName.FocusActiveOfFirstElement();
              break;
            case EntitiesRotateMethods.StartEndRadius:
              if (!selectRadiusPointName.IsFocusedAnyElement)
                parametricRadiusName.FocusTextBox();
              else
                selectRadiusPointName.FocusActiveOfFirstElement();
              break;
            case EntitiesRotateMethods.StartInteriorEnd:
            case EntitiesRotateMethods.StartEndInterior:
              selectThirdPointName.FocusActiveOfFirstElement();
              break;
          }
          break;
      }
    }


    /// <summary>
    /// Each selector first tries to advance inside itself. Only when its FocusNextElement returns
    /// false, because it was at its last element, does focus jump to the next group's first element
    /// and set the matching IsSelecting flag. When CanSelectOtherPoint is false the jump is skipped
    /// and focus stays where it is.
    /// </summary>
    public override void FocusNextElement()
    {
      EntitiesRotateCSViewModel dataContext = this.DataContext as EntitiesRotateCSViewModel;

      if (selectGeometryName.IsFocusedAnyElement)
      {
        if (selectGeometryName.FocusNextElement() == false)
        {
          if (dataContext.CanSelectOtherPoint)
          {
            dataContext.IsSelectingFirstPoint = true;
            selectFirstPointName.FocusFirstElement();
          }
        }
      }
      else if (selectFirstPointName.IsFocusedAnyElement)
      {
        if (selectFirstPointName.FocusNextElement() == false)
        {
          if (dataContext.CanSelectOtherPoint)
          {
            dataContext.IsSelectingSecondPoint = true;
            selectSecondPointName.FocusFirstElement();
          }
        }
      }
      else if (selectSecondPointName.IsFocusedAnyElement)
      {
        if (selectSecondPointName.FocusNextElement() == false)
        {
          if (dataContext.CanSelectOtherPoint)
          {
            dataContext.IsSelectingThirdPoint = true;
            switch (dataContext.Method)
            {
              case EntitiesRotateMethods.AxisStartAxisEndAngle: parametricAngleName.textBoxName.Focus(); break;
              case EntitiesRotateMethods.CenterStartAngle: parametricAnglePointName.textBoxName.Focus(); break;
              case EntitiesRotateMethods.StartEndRadius: parametricRadiusName.textBoxName.Focus(); break;
              case EntitiesRotateMethods.StartInteriorEnd:
              case EntitiesRotateMethods.StartEndInterior:
                selectThirdPointName.FocusFirstElement();
                break;
            }
          }
        }
      }
      else if (applyCommandName.IsFocused)
      {
        // The apply button wraps round to the start of the cycle.
        dataContext.IsSelectingGeometry = true;
        selectGeometryName.FocusFirstElement();
      }
      else
      {
        // Reached when focus is inside a third-step input; the flag records that its last element
        // was passed, so the apply button comes next.
        Boolean moveApplyButonToFocus = false;

        switch (dataContext.Method)
        {
          case EntitiesRotateMethods.AxisStartAxisEndAngle:
            moveApplyButonToFocus = parametricAngleName.IsFocusedTextBox;
            break;
          // Here the third step has two parts, the angle text box and then the angle point
          // selector. From neither part focus goes to the text box, from the text box it goes to
          // the selector, and past the selector's end it goes to the apply button.
          case EntitiesRotateMethods.CenterStartAngle:
            if (!selectAnglePointName.IsFocusedAnyElement)
            {
              if (!parametricAnglePointName.IsFocusedTextBox)
                parametricAnglePointName.textBoxName.Focus();
              else
                selectAnglePointName.FocusFirstElement();
            }
            else if (!selectAnglePointName.FocusNextElement())
              moveApplyButonToFocus = true;
            break;
          case EntitiesRotateMethods.StartEndRadius:
            if (!selectRadiusPointName.FocusNextElement())
              moveApplyButonToFocus = true;
            break;
          case EntitiesRotateMethods.StartInteriorEnd:
          case EntitiesRotateMethods.StartEndInterior:
            if (!selectThirdPointName.FocusNextElement())
              moveApplyButonToFocus = true;
            break;
        }

        if (moveApplyButonToFocus)
          applyCommandName.Focus();
      }
    }


    /// <summary>
    /// Mirror of FocusNextElement: a selector at its first element hands focus to the previous
    /// group's last element. Backing out of geometry wraps to the apply button, and stepping back
    /// into geometry sets IsSelectingGeometry without checking CanSelectOtherPoint.
    /// </summary>
    public override void FocusPrevElement()
    {
      EntitiesRotateCSViewModel dataContext = this.DataContext as EntitiesRotateCSViewModel;

      if (selectGeometryName.IsFocusedAnyElement)
      {
        if (selectGeometryName.FocusPrevElement() == false)
          applyCommandName.Focus();
      }
      else if (selectFirstPointName.IsFocusedAnyElement)
      {
        if (selectFirstPointName.FocusPrevElement() == false)
        {
          dataContext.IsSelectingGeometry = true;
          selectGeometryName.FocusLastElement();
        }
      }
      else if (selectSecondPointName.IsFocusedAnyElement)
      {
        if (selectSecondPointName.FocusPrevElement() == false)
        {
          if (dataContext.CanSelectOtherPoint)
          {
            dataContext.IsSelectingFirstPoint = true;
            selectFirstPointName.FocusLastElement();
          }
        }
      }
      else if (applyCommandName.IsFocused && dataContext.CanSelectOtherPoint)
      {
        // From the apply button focus goes to the last part of the third step; for
        // CenterStartAngle that is the angle point selector, which follows the angle text box.
        dataContext.IsSelectingThirdPoint = true;
        switch (dataContext.Method)
        {
          case EntitiesRotateMethods.AxisStartAxisEndAngle: parametricAngleName.textBoxName.Focus(); break;
          case EntitiesRotateMethods.CenterStartAngle: selectAnglePointName.FocusLastElement(); break;
          case EntitiesRotateMethods.StartEndRadius: selectRadiusPointName.FocusLastElement(); break;
          case EntitiesRotateMethods.StartInteriorEnd:
          case EntitiesRotateMethods.StartEndInterior:
            selectThirdPointName.FocusLastElement();
            break;
        }
      }
      else
      {
        // The flag is set when focus is at the first part of the third step, so the next step back
        // is the second point selector.
        Boolean moveApplyButtonToSelectingSecondPoint = false;

        switch (dataContext.Method)
        {
          case EntitiesRotateMethods.AxisStartAxisEndAngle:
            if (parametricAngleName.IsFocusedTextBox)
              moveApplyButtonToSelectingSecondPoint = true;
            break;
          // Backing out of the selector's first element lands on the angle text box, and backing
          // out of the text box leaves the third step.
          case EntitiesRotateMethods.CenterStartAngle:
            if (parametricAnglePointName.IsFocusedTextBox)
              moveApplyButtonToSelectingSecondPoint = true;
            else if (!selectAnglePointName.FocusPrevElement())
              parametricAnglePointName.textBoxName.Focus();
            break;
          case EntitiesRotateMethods.StartEndRadius:
            if (parametricRadiusName.IsFocusedTextBox)
              moveApplyButtonToSelectingSecondPoint = true;
            else if (!selectRadiusPointName.FocusPrevElement())
              parametricRadiusName.textBoxName.Focus();
            break;
          case EntitiesRotateMethods.StartInteriorEnd:
          case EntitiesRotateMethods.StartEndInterior:
            if (selectThirdPointName.FocusPrevElement() == false)
              moveApplyButtonToSelectingSecondPoint = true;
            break;
        }

        // The move back to the second point is gated by CanSelectOtherPoint; when it is false,
        // focus stays put.
        if (moveApplyButtonToSelectingSecondPoint == true)
        {
          if (dataContext.CanSelectOtherPoint)
          {
            dataContext.IsSelectingSecondPoint = true;
            selectSecondPointName.FocusLastElement();
          }
        }
      }
    }


    /// <summary>
    /// Searches the five point selectors in a fixed order, then the three standalone parametric
    /// inputs, and returns the first focused text box found, or null when none has focus.
    /// </summary>
    protected override TextBox GetFocusedParametricTextBox()
    {
      TextBox textBox = selectFirstPointName.GetFocusedParametricTextBox() ??
                        selectSecondPointName.GetFocusedParametricTextBox() ??
                        selectThirdPointName.GetFocusedParametricTextBox() ??
                        selectAnglePointName.GetFocusedParametricTextBox() ??
                        selectRadiusPointName.GetFocusedParametricTextBox();
      if (textBox != null)
        return textBox;

      if (parametricAngleName.IsFocusedTextBox)
        return parametricAngleName.textBoxName;

      if (parametricAnglePointName.IsFocusedTextBox)
        return parametricAnglePointName.textBoxName;

      if (parametricRadiusName.IsFocusedTextBox)
        return parametricRadiusName.textBoxName;

      return null;
    }


    /// <summary>
    /// After apply, focus returns to the geometry selector for the next pick.
    /// </summary>
    protected override void Command_WasApplied(object sender, EventArgs e)
    {
      selectGeometryName.FocusFirstElement();
    }


    /// <summary>
    /// Flags are checked from the latest step back, so the latest step wins when several are set.
    /// With none of these three set, focus is unchanged.
    /// </summary>
    protected override void Command_WasEscaped(object sender, EventArgs e)
    {
      EntitiesRotateCSViewModel dataContext = this.DataContext as EntitiesRotateCSViewModel;

      if (dataContext.IsSelectingSecondPoint)
        selectSecondPointName.FocusFirstElement();
      else if (dataContext.IsSelectingFirstPoint)
        selectFirstPointName.FocusFirstElement();
      else if (dataContext.IsSelectingGeometry)
        selectGeometryName.FocusFirstElement();
    }


    /// <summary>
    /// Detaches the static handlers added in UserControl_Loaded, then disposes the point selectors
    /// before the base class.
    /// </summary>
    public override void Dispose()
    {
      EntitiesRotateCommand.FirstPointLocatingWasStarted -= EntitiesRotateCommand_FirstPointLocatingWasStarted;
      EntitiesRotateCommand.SecondPointLocatingWasStarted -= EntitiesRotateCommand_SecondPointLocatingWasStarted;
      EntitiesRotateCommand.ThirdPointLocatingWasStarted -= EntitiesRotateCommand_ThirdPointLocatingWasStarted;

      selectFirstPointName.Dispose();
      selectSecondPointName.Dispose();
      selectThirdPointName.Dispose();
      selectAnglePointName.Dispose();
      selectRadiusPointName.Dispose();
      base.Dispose();
    }
  }
}
