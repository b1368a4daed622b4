/*
 * A singleton CAD command that copies the selected geometry, with an option to respect layers.
 * startInteraction restores the remembered selection entity type. Apply runs
 * CmdHelperFunctions.CollapseSeparateCopySelectedGeometry on the current selection and adds the
 * number of new objects to a total that Exit reports. When something was created, the resulting
 * group and the respectLayers flag are written to the script history. On replay, TryParseScript
 * reads seven arguments, and processScript selects that group's objects and runs the same copy.
 * Command-line text is accepted and ignored.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Graphics;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.UserInterface;

using System;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands {
	using Commands = AtenaStudio.Localization.Commands;
   #region Class

   public sealed class EntitiesCopyCommand : CADCommand, Interfaces.IScriptable, ISelectGeometryCommand {
      #region Singleton

      private static readonly EntitiesCopyCommand _instance;

      #endregion

      #region Constructors

      // Explicit static constructor to tell C# compiler
      // not to mark type as before field static.
      static EntitiesCopyCommand() {
         _instance = new EntitiesCopyCommand();
      }

      #endregion

      #region Singleton property

      public static EntitiesCopyCommand Instance {
         get {
            return _instance;
         }
      }

      #endregion

      #region Variables & properties

      readonly string _selectGeometryPrompt = Commands.SelectGeometryToCopy;

      /// <summary>
      /// Passed to the copy helper and recorded in each script; it defaults to true.
      /// </summary>
      public bool RespectLayers = true;

      /// <summary>
      /// Number of objects created since startInteraction reset it; Exit formats it into the end
      /// message.
      /// </summary>
      int _newCount;

      #endregion

      #region Constructors

      /// <summary>
      /// Private explicit default constructor.
      /// </summary>
      EntitiesCopyCommand() : base(Commands.EntitiesCopyUndoRedo) {
         _startInformation = Commands.EntitiesCopyStartInformationFmt;
         _endInformation = Commands.EntitiesCopyEndInformationFmt;
      }
      #endregion

      #region Methods overriding

      protected override void DoExecute(object parameter) {
         if(parameter == null) {
            startInteraction();
         }
         else if(parameter is string) {
            processCommandLine(parameter.ToString());
         }
         else if(parameter is Tuple<EntitiesGroup, bool>) {
            processScript(parameter as Tuple<EntitiesGroup, bool>);
         }
         else {
            throw new NotImplementedException();
         }
      }

      public override void ReactOnSelectionChange() {
         base.ReactOnSelectionChange();
         RaiseGeometrySelectionWasChanged(null);
      }

      public override void Apply() {
         base.Apply();
         // Demo-mode limits are checked against the count of selected or dependent points before
         // anything else. If the check fails, Apply returns without making a stamp.
         if(!DataCenter.CheckDemoModeLimits(DataCenter.Instance.SelectedOrDependentGmPoints.Count())) {
            return;
         }

         var selectedGeometryGroupTotalCount = DataCenter.Instance.SelectedGmObjects.Count();
         if(selectedGeometryGroupTotalCount == 0) {
            return;
         }
         NewStamp();

         // The geometry library's message log is switched on only for the duration of the copy.
         // CursorInteracting is turned off during the copy and then restored to its previous
         // value.
         CALMENO.GeometryLibrary.CcMessageLog.Active = true;
         var prevValue = ActiveState.CursorInteracting;
         ActiveState.CursorInteracting = false;
         CmdHelperFunctions.CollapseSeparateCopySelectedGeometry(this, RespectLayers, out int newCount, out EntitiesGroup newGmGroup);
         ActiveState.CursorInteracting = prevValue;
         CALMENO.GeometryLibrary.CcMessageLog.Active = false;
         _newCount += newCount;

         // The script and the undo entry are recorded only when the copy created something,
         // although the stamp has already been made.
         if(newCount > 0) {
            var script = ToScript(new Tuple<EntitiesGroup, bool>(newGmGroup, RespectLayers));
            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
            SendUndoSaved(this);
         }

         RaiseUnmarkedAll();
         RaiseForceToRedraw();
         RaiseWasApplied();
      }
      public override void Escape() {
         // The decision to exit depends only on the count of selected curves. Otherwise the
         // selection is cleared with selection-change reactions held off, and the command stays
         // active.
         if(DataCenter.Instance.SelectedGmCurves.Count() == 0) {
            Exit();
            return;
         }
         DontReactOnSelectionChange = true;
         RaiseUnmarkedAll();
         DontReactOnSelectionChange = false;
         RaiseWasEscaped();
         RaiseForceToRedraw();
      }
      public override void Exit() {
         if(!ActiveState.Scripting) {
            MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _newCount));
         }
         // The current selection entity type is saved so that the next startInteraction can
         // restore it through SelectAccordingToSavedSelectionType.
         this.SaveSelectionType();
         base.Exit();
      }
      protected override void startInteraction() {
         base.startInteraction();
         CmdHelperFunctions.CheckVisibilityOfActiveLayer();

         MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, $"{Commands.EnterToConfirm}, {Commands.EscapeToLeave}"));
         this.SelectAccordingToSavedSelectionType();
         SelectionManager.Instance.SetCanChangeSelectionEntityType(true);
         ShowPrompt(_selectGeometryPrompt);
         _newCount = 0;

         PreWindowManager.Instance.ShowAnchorableWindow(AnchorableWindows.ActiveCommandSettings);
         PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(CommandSettingsTypes.EntitiesCopy);
         RaiseUnmarkedAll();
         RaiseForceToRedraw();
      }
      /// <summary>
      /// Typed text has no effect on this command.
      /// </summary>
      protected override void processCommandLine(string text) {
      }
      protected override void processScript<T>(T parameter) {
         // Replay also checks demo-mode limits, but with a count of zero. If the check fails, it
         // returns without calling Exit.
         if(!DataCenter.CheckDemoModeLimits(0)) {
            return;
         }

         var pair = parameter as Tuple<EntitiesGroup, bool>;
         var newGmGroup = pair.Item1;
         var respectLayers = pair.Item2;
         // The selection is replaced by the recorded group's objects, because the copy helper is
         // called here the same way as in Apply, which works on the current selection.
         DataCenter.Instance.UnselectAll();
         foreach(var gmObj in newGmGroup.GmObjects) {
            gmObj.Select();
         }

         CALMENO.GeometryLibrary.CcMessageLog.Active = true;
         // The helper's output group is the one recorded in the new script, not the input group.
         CmdHelperFunctions.CollapseSeparateCopySelectedGeometry(this, respectLayers, out int newCount, out EntitiesGroup _newGmGroup);
         CALMENO.GeometryLibrary.CcMessageLog.Active = false;

         if(newCount > 0) {
            var script = ToScript(new Tuple<EntitiesGroup, bool>(_newGmGroup, respectLayers));
            Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
         }
         Exit();
      }
      public override void Undo(CommandStamp stamp) {
         // Undo and Redo act on the data centre's whole Collections set for this stamp.
         UndoAndLink(stamp, DataCenter.Instance.Collections);
         RaiseForceToRedraw();
      }
      public override void Redo(CommandStamp stamp) {
         RedoAndLink(stamp, DataCenter.Instance.Collections);
         RaiseForceToRedraw();
      }

      #endregion

      #region Methods specific for this instance

      public string ToScript(object parameter) {
         if(parameter is Tuple<EntitiesGroup, bool>) {
            var pair = parameter as Tuple<EntitiesGroup, bool>;
            var newGmGroup = pair.Item1;
            var respectLayers = pair.Item2;

            // The script begins with respectLayers as a named value and continues with the group
            // body, giving the argument order that TryParseScript reads.
            var strResp = ConvertHelper.ToStringSeparatedByComma(new object[] { respectLayers }, new string[] { "respectLayers" });
            var script = strResp + ScriptHelper.CreateScriptBodyFromSelectedGeometryGroup(newGmGroup);
            return ScriptManager.CreateScript(GetType().Name, script);
         }
         else {
            throw new NotImplementedException();
         }
      }
      public bool TryParseScript(object[] args, out object result) {
         result = null;
         // Seven arguments are required. Argument 0 is respectLayers: null keeps the default true,
         // and a non-null value that does not parse as a bool makes the call fail. The remaining
         // arguments fill the group, starting at index 1 through ref i.
         if(args.Length == 7) {            
            int i = 0;
            bool respectLayers = true;
            if(args[i] != null && (!ParserHelper.TryParse<bool>(args[i].ToString(), out respectLayers, (Messaging.MessageDisplayType.MLCenter | Messaging.MessageDisplayType.Box)))) {
               return false;
            }
            i++;
            var newGmGroup = new EntitiesGroup();
            ScriptHelper.FillGeometryGroupAccordingToScriptArguments(newGmGroup, args, ref i);
            result = new Tuple<EntitiesGroup, bool>(newGmGroup, respectLayers);
            return true;
         }
         else {
            return false;
         }
      }

      /// <summary>
      /// Read and written by the SaveSelectionType and SelectAccordingToSavedSelectionType calls in
      /// Exit and startInteraction.
      /// </summary>
      public SelectionEntityType SavedSelectionType { get; set; }

      #endregion
   }

   #endregion
}
