/*
 * A singleton CAD command that reverses the direction of curves, driven interactively, by a typed
 * list of curve ids, or by a replayed script. DoExecute dispatches on the parameter's runtime
 * type: null starts the interactive session, a string is handled as command-line input, and a
 * List<GmCurve> is treated as a parsed script. Typed ids add curves to the selection. An empty
 * line calls Apply, which reverses the selection under a fresh stamp and adds the batch size to
 * the running total. Apply and script replay both go through reverseCurves, which also writes a
 * script that TryParseScript can read back.
 */
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AtenaStudio.Preprocessor.Commands {
	using Commands = AtenaStudio.Localization.Commands;
   #region Class

   public sealed class CurvesReverseCommand : CADCommand, Interfaces.IScriptable {
      #region Singleton

      /// <summary>
      /// The single instance, created once by the static constructor below.
      /// </summary>
      private static readonly CurvesReverseCommand _instance;

      #endregion

      #region Constructors

      // Explicit static constructor to tell C# compiler
      // not to mark type as before field static.
      static CurvesReverseCommand() {
         _instance = new CurvesReverseCommand();
      }

      #endregion

      #region Singleton property

      public static CurvesReverseCommand Instance {
         get {
            return _instance;
         }
      }

      #endregion

      #region Variables & properties

      readonly string _selectCurvesPrompt = Commands.CurvesSeparatedByComma;

      /// <summary>
      /// Running total of reversed curves, reset to zero in startInteraction and formatted into the
      /// end message by Exit. For example, applying to 3 curves and then to 2 curves gives 5.
      /// </summary>
      int _reversedCurvesCount;

      #endregion

      #region Constructors

      /// <summary>
      /// Private explicit default constructor.
      /// </summary>
      CurvesReverseCommand() : base(Commands.CurvesReverseUndoRedo) {
         _startInformation = Commands.CurvesReverseStartInformationFmt;
         _endInformation = Commands.CurvesReverseEndInformationFmt;
      }
      #endregion

      #region Methods overriding

      /// <summary>
      /// A script parameter must be a List&lt;GmCurve&gt;, which is the type TryParseScript
      /// produces. Any other kind of curve collection falls through to the exception.
      /// </summary>
      protected override void DoExecute(object parameter) {
         if(parameter == null) {
            startInteraction();
         }
         else if(parameter is string) {
            processCommandLine(parameter.ToString());
         }
         else if(parameter is List<GmCurve>) {
            processScript(parameter as List<GmCurve>);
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
         var selectedElements = DataCenter.Instance.SelectedGmCurves;
         // With nothing selected, Apply returns before a stamp is made, so no undo entry or script
         // is recorded.
         if(selectedElements.Count() == 0) {
            return;
         }

         // The stamp is created before reverseCurves so that every reversal in this batch is
         // tagged with the one stamp that Undo and Redo later receive.
         NewStamp();
         reverseCurves(selectedElements, Stamp);
         _reversedCurvesCount += selectedElements.Count();

         SendUndoSaved(this);
         RaiseUnmarkedAll();
         RaiseForceToRedraw();
         RaiseWasApplied();
      }
      public override void Escape() {
         if(DataCenter.Instance.SelectedGmObjects.Count() == 0) {
            Exit();
            return;
         }
         ShowPrompt(_selectCurvesPrompt);
         // The flag is held around RaiseUnmarkedAll so that the selection changes it causes do not
         // run ReactOnSelectionChange, and it is cleared straight afterwards.
         DontReactOnSelectionChange = true;
         RaiseUnmarkedAll();
         DontReactOnSelectionChange = false;
         RaiseWasEscaped();
         RaiseForceToRedraw();
      }
      public override void Exit() {
         // The end message is skipped while a script is executing.
         if(!ActiveState.Scripting) {
            MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _reversedCurvesCount));
         }
         base.Exit();
      }
      public override void Undo(CommandStamp stamp) {
         // The stamp is undone across this fixed list of collections, and Redo below uses the same
         // list.
         UndoAndLink(stamp,
                     DataCenter.Instance.GmPoints,
                     DataCenter.Instance.GmCurves,
                     DataCenter.Instance.GmSurfaces,
                     DataCenter.Instance.GmSolids,
                     DataCenter.Instance.GmInterfaces2d,
                     DataCenter.Instance.GmInterfaces3d,
                     DataCenter.Instance.ElementTypes,
                     DataCenter.Instance.AmConditions,
                     DataCenter.Instance.AmLoadCases,
                     DataCenter.Instance.AmMonitors,
                     DataCenter.Instance.AmSelections,
                     DataCenter.Instance.Layers);
         RaiseForceToRedraw();
      }
      public override void Redo(CommandStamp stamp) {
         RedoAndLink(stamp,
                     DataCenter.Instance.GmPoints,
                     DataCenter.Instance.GmCurves,
                     DataCenter.Instance.GmSurfaces,
                     DataCenter.Instance.GmSolids,
                     DataCenter.Instance.GmInterfaces2d,
                     DataCenter.Instance.GmInterfaces3d,
                     DataCenter.Instance.ElementTypes,
                     DataCenter.Instance.AmConditions,
                     DataCenter.Instance.AmLoadCases,
                     DataCenter.Instance.AmMonitors,
                     DataCenter.Instance.AmSelections,
                     DataCenter.Instance.Layers);
         RaiseForceToRedraw();
      }

      #endregion

      #region Methods specific for this instance

      public string ToScript(object parameter) {
         if(parameter is IEnumerable<GmCurve>) {
            // The curves are serialised under the argument name "curves" and wrapped with the
            // class name as the command name, which produces the single argument that
            // TryParseScript expects.
            var curvesScript = ScriptHelper.CreateScriptBodyFromGeometryList(parameter as IEnumerable<GmCurve>, "curves");
            return ScriptManager.CreateScript(GetType().Name, curvesScript);
         }
         else {
            throw new NotImplementedException();
         }
      }
      public bool TryParseScript(object[] args, out object result) {
         result = null;
         // Exactly one argument is accepted. Any other count, or a failed conversion to curves,
         // returns false and leaves result null.
         if(args.Length == 1) {
            var i = 0;
            if(!ScriptHelper.TryConvertParameterToGeometryCollection(args[i], out List<GmCurve> curves)) {
               return false;
            }
            result = curves;
            return true;
         }
         else {
            return false;
         }
      }

      protected override void startInteraction() {
         MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, $"{Commands.EnterToConfirm}, {Commands.EscapeToLeave}"));
         // Selection is limited to curves, and the entity type is locked so the user cannot switch
         // to other geometry while the command runs.
         Graphics.SelectionManager.Instance.SelectOnly(Graphics.SelectionEntityType.Curves, true);
         Graphics.SelectionManager.Instance.SetCanChangeSelectionEntityType(false);
         ShowPrompt(_selectCurvesPrompt);

         UserInterface.PreWindowManager.Instance.ShowAnchorableWindow(UserInterface.AnchorableWindows.ActiveCommandSettings);
         UserInterface.PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(UserInterface.CommandSettingsTypes.CurvesReverse);
         UserInterface.PreWindowManager.Instance.CollectionVM.ShowContent(EntityDataTypes.GmCurve);
         
         var modelViewVM = UserInterface.PreWindowManager.Instance.GetReferencedModelViewVM();
         // Curve directions are shown only when a referenced model view exists.
         if(modelViewVM != null) modelViewVM.ToolbarViewModel.ShowCurveDirections = true;

         _reversedCurvesCount = 0;
         // ToArray captures the selected curves now, before RaiseUnmarkedAll runs, so they can be
         // selected again afterwards; a lazy query would be evaluated only when the loop
         // enumerates.
         var selectedCurves = DataCenter.Instance.GmCurves.Where(s => s.IsSelected).ToArray();
         RaiseUnmarkedAll();
         foreach(var curve in selectedCurves) {
            curve.Select();
         }
         RaiseForceToRedraw();
      }
      protected override void processCommandLine(string text) {
         // An empty line confirms and applies. Otherwise the text is a comma-separated id list
         // such as "3,7,,12", where empty entries are dropped and each id that resolves to a curve
         // is selected. Failures are reported through the message centre and a box, then skipped.
         if(string.IsNullOrEmpty(text)) {
            Apply();
         }
         else {
            var unstrippedRecordsIds = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach(var unstrippedRecordId in unstrippedRecordsIds) {
               if(Helpers.ParserHelper.TryParseEntityFromId(unstrippedRecordId, DataCenter.Instance.GmCurves, out GmCurve curve, (Messaging.MessageDisplayType.MLCenter | Messaging.MessageDisplayType.Box))) {
                  curve.Select();
               }
            }
            RaiseGeometrySelectionWasChanged();
            RaiseForceToRedraw();
         }
      }
      /// <summary>
      /// Replay reverses the curves under the script-execution stamp instead of a new one, then
      /// exits straight away.
      /// </summary>
      protected override void processScript<T>(T parameter) {
         var curves = parameter as IEnumerable<GmCurve>;
         reverseCurves(curves, ActiveState.StampOfScriptExecuteCommand);
         Exit();
      }

      void reverseCurves(IEnumerable<GmCurve> curves, CommandStamp stamp) {
         foreach(var curve in curves) {
            curve.Reverse(stamp);
         }

         // The script is built from the same curves that were just reversed, so replaying it
         // repeats this exact batch.
         var script = ToScript(curves);
         Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
      }

      #endregion
   }

   #endregion
}
