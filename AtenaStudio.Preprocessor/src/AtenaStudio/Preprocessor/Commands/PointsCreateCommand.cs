using System;
using System.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.GlobalParameters;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Class provides the AtenaStudio Point Creation Functionality.
	/// </summary>
	public sealed partial class PointsCreateCommand : CADCommand, Interfaces.IScriptable
	{
		#region private static members

		/// <summary>
		/// Single shared instance, created once by the static constructor; the private constructor
		/// prevents any other instance.
		/// </summary>
		private static readonly PointsCreateCommand _instance;

		#endregion

		#region public static events

		/// <summary>
		/// Event raised when CurrentPoint has been set.
		/// </summary>
		public static event Action CurrentPointLocationWasSet;

		/// <summary>
		/// Event raised when a point has been selected via selection manager.
		/// </summary>
		public static event Action PointWasSelected;

		#endregion

		#region private readonly members

		/// <summary>
		/// Built once per instance from the localized format, so the prompt text does not follow a
		/// language change made after construction.
		/// </summary>
		private readonly string _pointPrompt = string.Format(Messaging.RegularMessages.PointCoordsOrRelativeOrId, Localization.Commands.Point);

		#endregion

		#region private members

		/// <summary>
		/// Holds the last created or selected location, handed by reference to the selection
		/// helper; startInteraction resets it to Unset.
		/// </summary>
		private CcPoint3d _previousPoint = CcPoint3d.Zero;
		private PointDBO _tempPointDBO = new PointDBO();

		#endregion

		#region public members

		/// <summary>
		/// Location of point being created.
		/// </summary>
		public PointExpressionsCmdData CurrentPoint = PointExpressionsCmdData.Unset;

		/// <summary>
		/// The name of the point.
		/// </summary>
		public string CurrentPointName;

		#endregion

		#region private fields

		/// <summary>
		/// Counts points created in the current interaction and is reported by Exit through the
		/// end-information format.
		/// </summary>
		private int _newPointsCount;

		#endregion

		#region private ctors

		/// <summary>
		/// ctor
		/// </summary>
		private PointsCreateCommand() : base(Localization.Commands.PointsCreateUndoRedo)
		{
			_startInformation = Localization.Commands.PointsCreateStartInformationFmt;
			_endInformation = Localization.Commands.PointsCreateEndInformationFmt;
		}

		static PointsCreateCommand() => _instance = new PointsCreateCommand();

		#endregion

		#region public static properties

		/// <summary>
		/// Gets the instance of this command.
		/// </summary>
		public static PointsCreateCommand Instance => _instance;

		#endregion

		#region protected override methods

		/// <summary>
		/// MandatoryOverridden: DoExecute.
		/// </summary>
		/// <param name="parameter">Command parameter.</param>
		/// <exception cref="NotImplementedException"></exception>
		protected override void DoExecute(object parameter)
		{
			//internal executing
			if (parameter == null)
			{
				//starts internal interactive behaviour
				startInteraction();
				return;
			}

			// The parameter type picks the input path: text from the command line, a location from
			// a click, or a ready point from a script; any other type throws below.
			if (parameter is string)
			{
				//command prompt
				processCommandLine(parameter as string);
				return;
			}
			else if (parameter is CcPoint3d)
			{
				//mouse click
				processMouseClick(); 
				return;
			}
			else if (parameter is GmPoint)
			{
				//script
				processScript(parameter as GmPoint);
				return;
			}

			throw new NotImplementedException();
		}

		/// <summary>
		/// Aplies command by internal way.
		/// </summary>
		public override void Apply()
		{
			// Nothing is created while no location is set, so an empty click or prompt leaves the
			// model unchanged.
			if (CurrentPoint.IsUnset == false)
			{
				//tests wheather there is an identical point to this point
				if (DataCenter.Instance.GmPoints.FindIdenticalPoint(CurrentPoint.Location) != null)
				{
					// Any answer other than Yes, including closing the box, skips creation before
					// a stamp is made, so no empty undo step appears.
					if (Messaging.MessageBoxStd.Show(Messaging.MessageType.Question, "Point duplicity", "Do you want to create a duplicated point?", System.Windows.MessageBoxButton.YesNo) != System.Windows.MessageBoxResult.Yes)
					{
						return;
					}
				}

				//creates stamp for undo
				NewStamp();

				//new point with unset point data
				GmPoint point = new GmPoint((LocationValuesOrExpressions)CurrentPoint, true, CurrentPointName);
				// A zero result from Add means nothing was stored; returning here keeps the
				// counter, undo list and script history unchanged.
				if (DataCenter.Instance.GmPoints.Add(point, true, Stamp) == 0)
				{
					return;
				}

				//raise undo/redo
				_newPointsCount++;
				// Registered only after a successful add, so undo never refers to a point that was
				// not stored.
				this.SendUndoAdded(_instance);

				//keeps actual coordinates as previous ones
				_previousPoint = point.Location;

				//information for user about added point
				RegularMessages.SuccEntityWasAdded(point.ToString());

				// Every interactively created point is also written to the script history, so
				// replaying the history recreates it.
				var script = this.ToScript(point);
				ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

				RaiseUnmarkedAll();

				// Locks are saved, all set for the redraw, then restored, so the redraw sees a
				// fixed location while the user's own locks survive for the next point.
				CurrentPoint.SaveLocks();
				CurrentPoint.LockAll();
				RaiseForceToRedraw();
				CurrentPoint.RestoreLocks();

				RaiseWasApplied();

			}
		}

		/// <summary>
		/// Updates command by internal way.
		/// </summary>
		public override void Update()
		{
			//image of point, that will be created
			if (IsSelectingCoordinates)
			{
				//clear
				_tempPointDBO.Clear();

				return;
			}
			else
			{
				//point under cursor
				var pointUnderCursor = DataCenter.Instance.FocusedGmPoints.FirstOrDefault();

				//updating the CurrentPoint
				//see more details in header of the method!
				CmdHelperFunctions.UpdatePointAfterMouseMove(this,  pointUnderCursor, CurrentPoint, CurrentPointLocationWasSet);

				//updating helpers elements
				var data = new PointBOData();
				// The preview buffer always holds exactly one vertex, the current location.
				data.PointsVertices = new[] { CurrentPoint.Location.ToVector3() };

				if (data != null)
				{
					_tempPointDBO.UpdateBuffers(data);
				}
			}

			RaiseWasUpdated();
		}

		/// <summary>
		/// Escapes command by internal way.
		/// </summary>
		public override void Escape() => Exit();

		/// <summary>
		/// Exits command by internal way.
		/// </summary>
		public override void Exit()
		{
			//do not write when script is executing
			if (Settings.ActiveState.Scripting == false)
			{
				// During script execution the end message is suppressed, since processScript calls
				// Exit after each point.
				Messaging.MessageCenter.Instance.EndEventMessageWithoutTime(string.Format(_endInformation, _newPointsCount));
			}
			base.Exit();
		}

		/// <summary>
		/// Reacts on the selection change.
		/// </summary>
		public override void ReactOnSelectionChange()
		{
			//prevents execution of this event
			if (DontReactOnSelectionChange)
			{
				return;
			}

			//keeps point if last focused entity is point
			//otherwise it returns and ignores method execution
			if (!(Graphics.SelectionManager.Instance.LastFocusedEntity is GmPoint lastFocusedPoint))
			{
				return;
			}

			//see more details in method
			CmdHelperFunctions.ReactOnSelectionChange(this, ref _previousPoint,lastFocusedPoint, CurrentPoint, CurrentPointLocationWasSet, null, PointWasSelected);
		}

		#endregion

		#region protected override methods

		/// <summary>
		/// Coordinates, a relative entry or an id typed on the command line place the point, as a
		/// click does; an empty line applies.
		/// </summary>
		protected override void processCommandLine(string text)
		{
			CmdHelperFunctions.ReactOnCommandLine(this, text, ref _previousPoint, CurrentPoint, CurrentPointLocationWasSet, Apply);
		}

		protected override void processMouseClick()
		{
			//evaluate if coordinates can be set
			if (CmdHelperFunctions.SetOnlyUnfixedCoordinates(CurrentPoint, Settings.ActiveState.PointUnderCursor))
			{
				CurrentPointLocationWasSet?.Invoke();
			}

			Apply();
		}


		/// <summary>
		/// OverrideOfStartInteraction
		/// </summary>
		protected override void startInteraction()
		{
			base.startInteraction();

			//sets the properties of internal construction
			CmdHelperFunctions.CheckVisibilityOfActiveLayer();
			Messaging.MessageCenter.Instance.StartEventMessageWithoutTime(string.Format(_startInformation, Localization.Commands.EscapeToLeave));
			// The temporary buffers are cleared first so that only this command's preview is
			// drawn.
			TempDBOs.Clear();
			TempDBOs.Add(_tempPointDBO);
			CurrentPoint.SetAsUnset();
			CurrentPoint.UnlockAll();
			// Unset rather than Zero, so a new interaction starts with no previous location.
			_previousPoint = CcPoint3d.Unset;
			_newPointsCount = 0;

			//options of command settings
			IsSelectingCoordinates = false;
			Settings.ActiveState.AutoSwitchBetweenPlaceAndSelectPoint = false;
			Settings.ActiveState.DrawPointUnderCursor = false;

			//open pseudodialog of command options
			UserInterface.PreWindowManager.Instance.ShowAnchorableWindow(UserInterface.AnchorableWindows.ActiveCommandSettings);
			UserInterface.PreWindowManager.Instance.ActiveCommandSettingsVM.SetContentAndDataContext(UserInterface.CommandSettingsTypes.PointsCreate);
			ShowPrompt(_pointPrompt);

			//data center
			AtenaStudio.Graphics.Scene.ControlMode = AtenaStudio.Graphics.SceneControlMode.Place;

			UserInterface.PreWindowManager.Instance.CollectionVM.ShowContent(Collections.EntityDataTypes.GmPoint);
			RaiseUnmarkedAll();

			RaiseForceToRedraw();
		}

		/// <summary>
		/// Overrides the ProcessScript for strictlytyped object.
		/// </summary>
		/// <typeparam name="T">GmPoint type</typeparam>
		/// <param name="point">GmPoint instance</param>
		protected override void processScript<T>(T point)
		{
			var stamp = Settings.ActiveState.StampOfScriptExecuteCommand;
			// Undo is recorded only when a script execution stamp exists; without one the point is
			// added untracked.
			DataCenter.Instance.GmPoints.Add(point as GmPoint, stamp != null, stamp);

			var script = this.ToScript(point);
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);

			Exit();
		}

		#endregion

		#region public overriden methods

		public override void Undo(CommandStamp stamp)
		{
			// Layers and global parameters are passed alongside points, presumably so linked data
			// is reverted with the point.
			UndoAndLink(stamp, DataCenter.Instance.Layers, DataCenter.Instance.GmPoints, DataCenter.Instance.GlobalParameters);
			RaiseForceToRedraw();
		}

		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.Layers, DataCenter.Instance.GmPoints, DataCenter.Instance.GlobalParameters);
			RaiseForceToRedraw();
		}

		#endregion

		#region public methods

		/// <summary>
		/// Converts a command to a script command
		/// </summary>
		/// <param name="parameter"></param>
		/// <returns></returns>
		/// <exception cref="NotImplementedException"></exception>
		public string ToScript(object parameter)
		{
			if (parameter is GmPoint)
			{
				var gmPoint = parameter as GmPoint;

				var location = Data.Scripting.ScriptHelper.CreateScriptFromGmPoint(gmPoint, false);
				// Location and name are written as named arguments; TryParseScript reads them back
				// by position as args[0] and args[1].
				var argsScript = ConvertHelper.ToStringSeparatedByComma(new object[] { location, gmPoint.Name }, new[] { "location", "name" }, new[] { true, false }, true, -1, null);

				return Data.Scripting.ScriptManager.CreateScript(this.GetType().Name, argsScript);
			}
			throw new NotImplementedException();

		}

		/// <summary>
		/// Warning: This method changes 'command settings panel'!
		/// </summary>
		/// <param name="args"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			// Exactly two arguments are required; any other count fails parsing.
			if (args.Length == 2)
			{
				//parses GmPoint
				if (Data.Scripting.ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[0], true, out GmPoint point) == false)
				{
					return false;
				}

				//sets point name
				if (args[1] != null)
				{
					// A null second argument keeps the point's existing name.
					point.Name = args[1].ToString();
				}

				result = point;
				return true;
			}
			return false;
		}

		#endregion



	}//PointsCreateCommand

}
