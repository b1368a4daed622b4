using System;
using System.Collections.Generic;
using System.Linq;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Class provides the AtenaStudio Epipolyline Creation Functionality.
	/// </summary>
	public sealed class PolylinesCreateCommand : CADCommand, Interfaces.IScriptable
	{
		#region private static members

		/// <summary>
		/// Single shared instance, created by the static constructor.
		/// </summary>
		private static readonly PolylinesCreateCommand _instance;

		#endregion

		#region private readonly members

		private readonly string _startPointPrompt = $"Place or select start point {Messaging.RegularMessages.EscapeToLeave}";
		private readonly string _nextPointPrompt = $"Place or select next point {Messaging.RegularMessages.EnterToConfirmEscapeToCancel}";

		#endregion

		#region private fields

		/// <summary>
		/// Keeps points.
		/// </summary>
		private List<GmPoint> _points;
		private string _polylineName;

		#endregion

		#region private ctor

		/// <summary>
		/// Prevents a default instance of the <see cref="PolylinesCreateCommand"/> class from being created.
		/// </summary>
		private PolylinesCreateCommand() : base("Create Polyline")
		{
			_startInformation = "Start creating polylines...";

			//keeps points
			_points = new List<GmPoint>();

			//keeps the current polyline name
			_polylineName = null;

			//preproces point selection
			GmPoint.IsSelectedChanged += GmPoint_SelectedChanged;
		}

		static PolylinesCreateCommand() => _instance = new PolylinesCreateCommand();
		#endregion

		#region public static properties

		/// <summary>
		/// Gets the instance of this command.
		/// </summary>
		public static PolylinesCreateCommand Instance => _instance;

		#endregion

		#region protected override methods

		protected override void DoExecute(object parameter)
		{
			//command prompt
			if (parameter == null ||
				string.IsNullOrWhiteSpace(parameter.ToString()))
			{
				// An empty command line (Enter) confirms the collected points, as the prompt says.
				if (parameter != null && _points.Count > 0)
				{
					Apply();
					return;
				}
				//starts an interaction
				start();
				return;
			}
			if (parameter is string)
			{
				var pointFromText = processCmdText((parameter as string));
				if (pointFromText != null)
				{
					// Unparsable text or an unknown id produces no point and is silently ignored.
					addPoints(new[] { pointFromText });
					return;
				}
			}
			else if (parameter is GmPoint)
			{
				addPoints(new[] { parameter as GmPoint });
				return;
			}
			else if(parameter is Tuple<string, List<GmPoint>>)
			{
				var data = parameter as Tuple<string, List<GmPoint>>;

				// Script path: name and points arrive together and the polyline is created at once
				// under the script's stamp; base.Exit closes the command.
				createPolyline(data.Item2, data.Item1, Settings.ActiveState.StampOfScriptExecuteCommand);
				_points.Clear();
				_polylineName = null;
				base.Exit();
			}
		}

		/// <summary>
		/// Starts the interaction
		/// </summary>
		private void start()
		{
			CmdHelperFunctions.CheckVisibilityOfActiveLayer();

			//selects points
			Graphics.SelectionManager.Instance.SelectOnly(Graphics.SelectionEntityType.Points, true);

			UserInterface.PreWindowManager.Instance.CommandLineVM.CommandPrompt = _startPointPrompt;
			RaiseUnselectAll();
			RaiseForceToRedraw();
		}

		/// <summary>
		/// Escapes execution.
		/// </summary>
		public override void Escape() => Exit();

		/// <summary>
		/// Creates the polyline through the collected points (Enter) and starts the next one.
		/// </summary>
		public override void Apply()
		{
			NewStamp();
			// The new points' lines and the polyline's are recorded as one batch, so one undo
			// takes back the whole polyline.
			var scriptHistory = Data.Scripting.ScriptManager.Instance.ScriptHistory;
			scriptHistory.BeginBatchScript();
			if (_points.Count > 0 && createPolyline(_points, _polylineName, Stamp))
			{
				scriptHistory.EndBatchScript();
				SendUndoAdded(this);
			}
			else
			{
				scriptHistory.CancelBatchScript();
			}
			Exit();
		}


		/// <summary>
		/// Exits execution.
		/// </summary>
		public override void Exit()
		{
			//closes the overall command
			if (_points.Count == 0)
			{
				base.Exit();
			}

			//return to original prompt
			else
			{
				UserInterface.PreWindowManager.Instance.CommandLineVM.CommandPrompt = _startPointPrompt;
			}

			//clears 
			_points.Clear();
			_polylineName = null;

			RaiseUnselectAll();
			RaiseForceToRedraw();
		}


		#endregion

		#region public overriden methods

		public override void Undo(CommandStamp stamp)
		{
			// Undo removes curves before points and Redo restores points before curves, so a curve
			// is never present without its points.
			DataCenter.Instance.GmCurves.UndoCommand(stamp);
			DataCenter.Instance.GmPoints.UndoCommand(stamp);
			RaiseForceToRedraw();
		}

		public override void Redo(CommandStamp stamp)
		{
			DataCenter.Instance.GmPoints.RedoCommand(stamp);
			DataCenter.Instance.GmCurves.RedoCommand(stamp);
			RaiseForceToRedraw();
		}

		#endregion

		#region public interface implementator

		public string ToScript(object parameter)
		{
			if (parameter is Tuple<string, List<GmPoint>> data)
			{
				// The order matches TryParseScript: point ids, then the optional name.
				string args = "points = [" + string.Join(", ", data.Item2.Select(p => p.Id)) + "]";
				if (!string.IsNullOrEmpty(data.Item1))
				{
					args += ", name = \"" + data.Item1 + "\"";
				}
				return Data.Scripting.ScriptManager.CreateScript(GetType().Name, args);
			}
			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;
			if (args.Length >= 1)
			{
				//serialized points
				if (!ConvertHelper.TryIronPythonListToStandardArray(args[0], out int[] pointIds))
				{
					return false;
				}

				//find and add each point
				List<GmPoint> gmpoints = new List<GmPoint>();
				// Ids with no matching point are skipped, so the resulting list may be shorter
				// than the input or empty.
				foreach (var pId in pointIds)
				{
					if (FindHelper.TryFindEntity(pId, DataCenter.Instance.GmPoints, out GmPoint gmPoint))
					{
						gmpoints.Add(gmPoint);
					}
				}

				//name
				string name = null;
				if (args.Length > 1)
				{
					if (args[1] != null)
					{
						name = args[1].ToString();
					}
				}

				result = new Tuple<string, List<GmPoint>>(name, gmpoints);

				return true;
			}

			return false;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Processes user entry received from the command line.
		/// </summary>
		/// <param name="text"></param>
		private GmPoint processCmdText(string text)
		{

			if (ParserHelper.TryParseIdOrLocation(text, out int id, out CcPoint3d loc) == false)
			{
				return null;
			}
			
			//id
			if (id > 0)
			{
				//finds the point
				if (FindHelper.TryFindEntity(id, DataCenter.Instance.GmPoints, out GmPoint point))
				{
					return point;
				}
				return null;
			}
			//location
			else
			{
				//new point with unset point data
				return new GmPoint(loc, null);
			}

		}

		private void addPoints(IEnumerable<GmPoint> points)
		{
			//for timing reasons
			if (points.Count() == 0)
			{
				return;
			}

			foreach (var streamPoint in points)
			{
				var point = streamPoint;

				_points.Add(point);

				//writes to user the notification
				//the only difference between placed and selected, is that for selected means an existing instance
				if (point != streamPoint)
				{
					Messaging.RegularMessages.InfoEntityWasSelected(streamPoint.ToString()); 
				}
				else
				{
					Messaging.RegularMessages.InfoEntityWasPlaced(streamPoint.ToString());
				}

				UserInterface.PreWindowManager.Instance.CommandLineVM.CommandPrompt = _nextPointPrompt;

				//unselects the point (again due to timing)
				point.SetSelected(false);

			}

			RaiseForceToRedraw();
		}

		/// <summary>
		/// Adds the placed points to the model, each with its script line (existing ones are
		/// saved), creates the polyline curve whose ends are the first and last point and writes
		/// its script line, as lines are created.
		/// </summary>
		private bool createPolyline(List<GmPoint> points, string name, CommandStamp stamp)
		{
			if (points.Count < 2)
			{
				Messaging.RegularMessages.ErrorEntityWasNotPlaced("Polyline");
				return false;
			}
			foreach (var point in points)
			{
				if (point.Id == 0)
				{
					if (DataCenter.Instance.GmPoints.Add(point, true, stamp) == 0) return false;
					// The new point gets its own line ahead of the polyline's, which names it by id.
					Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(PointsCreateCommand.Instance.ToScript(point), true, true);
				}
				else
				{
					DataCenter.Instance.GmPoints.Save(point, stamp);
				}
			}

			var polyline = new CcPolyline();
			foreach (var point in points)
			{
				polyline.Add(point.Location);
			}
			var ccCurve = CcPolylineCurve.Create(polyline);
			// The ends are the model's points, so the curve links to them instead of new ones.
			ccCurve.ReplaceStartPoint(points.First().CcPoint);
			ccCurve.ReplaceEndPoint(points.Last().CcPoint);
			var curve = new GmPolylineCurve(ccCurve, name, stamp, true);
			DataCenter.Instance.GmCurves.Add(curve, stamp != null, stamp);

			Data.Scripting.ScriptManager.Instance.ScriptHistory.AddScript(ToScript(Tuple.Create(name, points.ToList())), true, true);
			Messaging.RegularMessages.SuccEntityWasAdded(curve.ToString());
			return true;
		}

		private void GmPoint_SelectedChanged(object sender, EventArgs e)
		{
			//the condition for running this code
			if (ReferenceEquals(this, Settings.ActiveState.ActiveCADCommand) &&
				sender is GmPoint)
			{
				var gmPoint = sender as GmPoint;
				if (gmPoint.IsSelected)
				{
					Execute(gmPoint);
				}
			}
		}

		#endregion


	}//PolylinesCreateCommand
}
