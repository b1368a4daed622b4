/*
 * Keeps keyboard focus of the scale-command settings panel on the input that matches the command's
 * current step. Focus runs in a cycle: scale factor, geometry selector, scale center selector,
 * apply button, and back to the scale factor. FocusNextElement and FocusPrevElement walk that
 * cycle and set the view model's IsSelecting flags on entering geometry or the center. The
 * command's static center event and the update, apply and escape overrides move focus as the
 * command advances, and Dispose removes the subscription made in UserControl_Loaded.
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
  /// Interaction logic for EntitiesScaleCSControl.xaml
  /// </summary>
  public partial class EntitiesScaleCSControl : CommandSettingsBaseControl
  {
    public EntitiesScaleCSControl()
    {
      InitializeComponent();
    }


    protected override void UserControl_Loaded(object sender, RoutedEventArgs e)
    {
      EntitiesScaleCommand.ScaleCenterLocatingWasStarted += EntitiesScaleCommand_ScaleCenterLocatingWasStarted;

      this.Focus();
      setScaleFactorName.FocusActiveOfFirstElement();
    }


    private void EntitiesScaleCommand_ScaleCenterLocatingWasStarted(object sender, EventArgs e)
    {
      selectScaleCenterName.FocusActiveOfFirstElement();
    }


    /// <summary>
    /// Only the LocatingScaleCenter phase targets the center selector; every other phase sends
    /// focus back to the scale factor input.
    /// </summary>
    protected override void Command_WasUpdated(object sender, EventArgs e)
    {
      if (EntitiesScaleCommand.Instance.ScalePhase == EntitiesScalePhases.LocatingScaleCenter)
        selectScaleCenterName.FocusActiveOfFirstElement();
      else
        setScaleFactorName.FocusActiveOfFirstElement();
    }



    private void ShowCopySettingsButton_Click(object sender, RoutedEventArgs e)
    {
      if (copySettingsToggleButton.IsChecked.GetValueOrDefault() == true)
        copySettingsPopup.IsOpen = true;
      else
        copySettingsPopup.IsOpen = false;
    }


    private void copySettingsPopup_Closed(object sender, EventArgs e)
    {
      copySettingsToggleButton.IsChecked = false;
    }


    /// <summary>
    /// Advances inside the focused group until its last element, then moves to the next group's
    /// first element. Entering the center selector needs CanSelectScaleCenter and sets
    /// IsSelectingScaleCenter; leaving it goes to the apply button without touching flags.
    /// </summary>
    public override void FocusNextElement()
    {
      EntitiesScaleCSViewModel dataContext = this.DataContext as EntitiesScaleCSViewModel;

      if (setScaleFactorName.IsFocusedAnyElement)
      {
        if (setScaleFactorName.FocusNextElement() == false)
        {
          dataContext.IsSelectingGeometry = true;
          selectGeometryName.FocusFirstElement();
        }
      }
      else if (selectGeometryName.IsFocusedAnyElement)
      {
        if (selectGeometryName.FocusNextElement() == false)
        {
          if (dataContext.CanSelectScaleCenter)
          {
            dataContext.IsSelectingScaleCenter = true;
            selectScaleCenterName.FocusFirstElement();
          }
        }
      }
      else if (selectScaleCenterName.IsFocusedAnyElement)
      {
        if (selectScaleCenterName.FocusNextElement() == false)
        {
          applyCommandName.Focus();
        }
      }
      else if (applyCommandName.IsFocused)
      {
        setScaleFactorName.FocusFirstElement();
      }
    }


    /// <summary>
    /// Steps backward the same way. The scale factor input starts the cycle, so backing out of it
    /// wraps to the apply button, and from apply focus enters the center selector only when
    /// CanSelectScaleCenter is true.
    /// </summary>
    public override void FocusPrevElement()
    {
      EntitiesScaleCSViewModel dataContext = this.DataContext as EntitiesScaleCSViewModel;

      if (setScaleFactorName.IsFocusedAnyElement)
      {
        if (setScaleFactorName.FocusPrevElement() == false)
          applyCommandName.Focus();
      }
      else if (selectGeometryName.IsFocusedAnyElement)
      {
        if (selectGeometryName.FocusPrevElement() == false)
          setScaleFactorName.FocusLastElement();
      }
      else if (selectScaleCenterName.IsFocusedAnyElement)
      {
        if (selectScaleCenterName.FocusPrevElement() == false)
        {
          dataContext.IsSelectingGeometry = true;
          selectGeometryName.FocusLastElement();
        }
      }
      else if (applyCommandName.IsFocused)
      {
        if (dataContext.CanSelectScaleCenter)
        {
          dataContext.IsSelectingScaleCenter = true;
          selectScaleCenterName.FocusLastElement();
        }
      }
    }


    /// <summary>
    /// The scale factor input is asked before the center selector; the result is null when neither
    /// has a focused parametric text box.
    /// </summary>
    protected override TextBox GetFocusedParametricTextBox()
    {
      return setScaleFactorName.GetFocusedParametricTextBox() ??
             selectScaleCenterName.GetFocusedParametricTextBox();
    }


    protected override void Command_WasApplied(object sender, EventArgs e)
    {
      selectGeometryName.FocusFirstElement();
    }


    /// <summary>
    /// The two checks are independent, so when both flags are set the center selector is focused
    /// last and keeps focus.
    /// </summary>
    protected override void Command_WasEscaped(object sender, EventArgs e)
    {
      EntitiesScaleCSViewModel dataContext = this.DataContext as EntitiesScaleCSViewModel;

      if (dataContext.IsSelectingGeometry)
        selectGeometryName.FocusFirstElement();
      if (dataContext.IsSelectingScaleCenter)
        selectScaleCenterName.FocusFirstElement();
    }


    /// <summary>
    /// Removes the static subscription so the command stops calling this control, then disposes its
    /// inputs before the base.
    /// </summary>
    public override void Dispose()
    {
      EntitiesScaleCommand.ScaleCenterLocatingWasStarted -= EntitiesScaleCommand_ScaleCenterLocatingWasStarted;

      selectScaleCenterName.Dispose();
      setScaleFactorName.Dispose();
      base.Dispose();
    }
  }
}
