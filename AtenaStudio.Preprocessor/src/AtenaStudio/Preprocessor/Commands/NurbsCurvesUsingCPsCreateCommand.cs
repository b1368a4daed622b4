/*
 * Creates NURBS curves that have a start point, an end point and any number of inner control
 * points, either from a GmNurbsCurve passed to the command or from a six-argument script call.
 * Executing the command stores the curve under the active script stamp and then writes the script
 * line that ToScript builds from it. TryParseScript turns that line back into a GmNurbsCurve. Undo
 * and Redo replay a stamp across points, curves, global parameters and layers, then ask for a
 * redraw. One shared instance is created by the static constructor, and the private constructor
 * prevents any other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// NurbsCurve 개체 중 2개 이상의 제어점을 갖는 NurbsCurve 개체를 생성하는 명령 클래스입니다.
	/// </summary>
	public sealed class NurbsCurvesUsingCPsCreateCommand : CADCommand, IScriptable
	{
		/// <summary>
		/// <see cref="NurbsCurvesUsingCPsCreateCommand"/>의 유일한 인스턴스입니다.
		/// </summary>
		private static readonly NurbsCurvesUsingCPsCreateCommand _instance;

		/// <summary>
		/// Runs once, before first use, so Instance always returns the same object.
		/// </summary>
		static NurbsCurvesUsingCPsCreateCommand()
		{
			_instance = new NurbsCurvesUsingCPsCreateCommand();
		}

		public static NurbsCurvesUsingCPsCreateCommand Instance => _instance;

		/// <summary>
		/// 제어점을 갖는 NurbsCurve 개체를 생성하는 명령의 인스턴스를 초기화합니다.
		/// </summary>
		private NurbsCurvesUsingCPsCreateCommand() : base((string)null)
		{
		}

		#region ICommand

		protected override void DoExecute(object parameter)
		{
			// Any other parameter type is ignored without error.
			if (parameter is GmNurbsCurve)
			{
				this.processScript(parameter as GmNurbsCurve);
			}
		}

		#endregion

		#region ICommandStampProvider

		public override void Undo(CommandStamp stamp)
		{
			// All four collections are passed because one stamp can hold changes in each of them.
			// For example, TryParseScript saves existing end points into GmPoints under the same
			// stamp.
			UndoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GlobalParameters, DataCenter.Instance.Layers);
			RaiseForceToRedraw();
		}

		public override void Redo(CommandStamp stamp)
		{
			RedoAndLink(stamp, DataCenter.Instance.GmPoints, DataCenter.Instance.GmCurves, DataCenter.Instance.GlobalParameters, DataCenter.Instance.Layers);
			RaiseForceToRedraw();
		}

		#endregion

		#region Command

		protected override void processScript<T>(T parameter)
		{
			GmNurbsCurve curve = parameter as GmNurbsCurve;
			// The second argument is true only while a script-execution stamp is active, and that
			// same stamp is passed along with it.
			DataCenter.Instance.GmCurves.Add(curve, ActiveState.StampOfScriptExecuteCommand != null, ActiveState.StampOfScriptExecuteCommand);

			// The script is built only after the curve has been added, so it describes the stored
			// curve.
			string script = ToScript(curve);
			ScriptManager.Instance.ScriptHistory.AddScript(script, true, true);
		}

		#endregion

		#region IScriptable

		public string ToScript(object parameter)
		{
			if (parameter is GmNurbsCurve)
			{
				GmNurbsCurve temp = parameter as GmNurbsCurve;
				// Reduces the curve to the tuple form so both kinds of input share one path. Item4
				// holds only the points between start and end. Item7 carries the Id, but the
				// script never writes it.
				parameter = new Tuple<int, GmPoint, GmPoint, List<CcControlPoint>, List<double>, string, int>(temp.CcNurbsCurve.Degree, temp.StartPoint, temp.EndPoint, temp.InnerControlPoints.Select(c => c.ControlPoint).ToList(), temp.CcNurbsCurve.Knots, temp.Name, temp.Id);
			}

			if (parameter is Tuple<int, GmPoint, GmPoint, List<CcControlPoint>, List<double>, string, int>)
			{
				Tuple<int, GmPoint, GmPoint, List<CcControlPoint>, List<double>, string, int> source = parameter as Tuple<int, GmPoint, GmPoint, List<CcControlPoint>, List<double>, string, int>;

				int degree = source.Item1;
				GmPoint startPoint = source.Item2;
				GmPoint endPoint = source.Item3;
				List<CcControlPoint> innerControlPoints = source.Item4;
				List<double> knots = source.Item5;
				string name = source.Item6;

				string startPointScript = ScriptHelper.CreateScriptFromGmPoint(startPoint, true);
				string endPointScript = ScriptHelper.CreateScriptFromGmPoint(endPoint, true);

				List<string> itemList = new List<string>();
				List<bool> isDefaultList = new List<bool>();
				foreach (CcControlPoint item in innerControlPoints)
				{
					// Each inner point is written as four values in the order X, Y, Z, Weight,
					// which matches the length-4 check in TryParseScript.
					string sub = ConvertHelper.ToStringSeparatedByComma(new double[] { item.X, item.Y, item.Z, item.Weight });
					itemList.Add(sub);
					isDefaultList.Add(true);
				}
				string innerControlPointsScript = ConvertHelper.ToStringSeparatedByComma(itemList.ToArray(), null, isDefaultList.ToArray());

				string knotsScript = ConvertHelper.ToStringSeparatedByComma(knots.ToArray());

				// Degree and name get false in the third array, and the two lists get true. The
				// start and end points get true only when their Id is 0.
				string param = ConvertHelper.ToStringSeparatedByComma(
					new object[] { degree, startPointScript, endPointScript, innerControlPointsScript, knotsScript, name },
					new string[] { "degree", "startPoint", "endPoint", "innerControlPoints", "knots", "name" },
					new bool[] { false, startPoint.Id == 0, endPoint.Id == 0, true, true, false }
					);

				return ScriptManager.CreateScript(this.GetType().Name, param);
			}

			// Any parameter that is neither a GmNurbsCurve nor this tuple throws.
			throw new NotImplementedException();
		}

		public bool TryParseScript(object[] args, out object result)
		{
			result = null;

			// The arguments must match the six written by ToScript, in the same order. Any other
			// count fails and leaves result null.
			if (args.Length == 6)
			{
				int index = 0;

				// degree
				if (!ParserHelper.TryParse(args[index].ToString(), out int degree)) return false;
				index++;

				// startPoint
				if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[index], true, out GmPoint startPoint, MessageDisplayType.MLCenter)) return false;
				index++;

				// endPoint
				if (!ScriptHelper.TryCreateOrFindPointFromIronPythonList(args[index], true, out GmPoint endPoint, MessageDisplayType.MLCenter)) return false;
				index++;

				// innerControlPoints; a degree-1 curve has none, and its history line leaves them out (None)
				object[] objList = new object[0];
				// A null argument keeps the empty array. A non-null argument that cannot be
				// converted fails the parse.
				if (args[index] != null && !ConvertHelper.TryIronPythonListToStandardArray(args[index], out objList)) return false;
				List<CcControlPoint> innerControlPoints = new List<CcControlPoint>();

				foreach (object obj in objList)
				{
					if (!ConvertHelper.TryIronPythonListToStandardArray(obj, out double[] doubleArr)) return false;
					// An element that does not convert, or does not have exactly four numbers,
					// fails the whole parse.
					if (doubleArr.Length != 4) return false;

					innerControlPoints.Add(new CcControlPoint(doubleArr[0], doubleArr[1], doubleArr[2], doubleArr[3]));
				}
				index++;

				// knots
				if (!ConvertHelper.TryIronPythonListToStandardArray(args[index], out double[] knots)) return false;
				index++;

				// name
				string name = args[index]?.ToString();
				// A null name argument gives a null name.
				index++;

				// actualControlPoints
				List<CcControlPoint> actualControlPoints = new List<CcControlPoint>
				{
					new CcControlPoint(startPoint.Location)
				};
				// The start location goes first, the inner points next and the end location last.
				// For example, two inner points give four control points in total.
				actualControlPoints.AddRange(innerControlPoints);
				actualControlPoints.Add(new CcControlPoint(endPoint.Location));

				// curve
				var curve = CcNurbsCurve.Create(
					degree,
					actualControlPoints.Select(c => c.Location),
					knots,
					actualControlPoints.Select(c => c.Weight),
					startPoint.CcPoint, endPoint.CcPoint);
				// If parsing fails here, nothing has been saved to any collection yet.
				if (curve == null) return false;

				// gmCurve
				GmNurbsCurve gmCurve = GmSimpleCurve.Create(curve, name, ActiveState.StampOfScriptExecuteCommand) as GmNurbsCurve;
				// The cast also yields null when the factory returns some other GmSimpleCurve
				// type.
				if (gmCurve == null) return false;

				// This factory leaves the parent links to its caller, so the end points know the curve;
				// existing end points are saved first, so Undo gives them back their parents. Nothing
				// is changed before the parse has succeeded.
				if (startPoint.Id > 0) DataCenter.Instance.GmPoints.Save(startPoint, ActiveState.StampOfScriptExecuteCommand);
				if (endPoint.Id > 0) DataCenter.Instance.GmPoints.Save(endPoint, ActiveState.StampOfScriptExecuteCommand);
				curve.VertexAtStart.AddParent(curve);
				curve.VertexAtEnd.AddParent(curve);

				// The curve is not added to GmCurves here; processScript adds it when the command
				// is executed with this result.
				result = gmCurve;
				return true;
			}

			return false;
		}

		#endregion
	}
}
