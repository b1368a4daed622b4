/*
 * Wraps three analytic-model entities (a regression, an interval construction definition and an
 * interval construction process) as script objects. Each class passes its entity to ScriptObject
 * and reads it back through a private typed cast of Entity. Each exposes one property that wraps a
 * linked entity, and each puts a header line before the base ToString text.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using System.Text;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
	public class ScriptAmRegression : ScriptObject
	{
		private AmRegression Regression => Entity as AmRegression;

		public ScriptAmRegression(AmRegression reg) : base(reg)
		{

		}

		/// <summary>
		/// Every read builds a new wrapper around the regression's Task, so two reads give two
		/// distinct objects.
		/// </summary>
		public ScriptAmTask Task => new ScriptAmTask(Regression.Task);

		public override string ToString()
		{
			var sb = new StringBuilder();

			sb.AppendLine("Regression:");
			sb.Append(base.ToString());
			return sb.ToString();
		}
	}

	public class ScriptAmIntervalConstructionDefinition : ScriptObject
	{
		private AmIntervalConstructionDefinition IntervalConstructionDefinition => Entity as AmIntervalConstructionDefinition;

		public ScriptAmIntervalConstructionDefinition(AmIntervalConstructionDefinition ilc) : base(ilc)
		{

		}

		/// <summary>
		/// Like Task above, each read wraps the current Interval in a new object.
		/// </summary>
		public ScriptAmInterval Interval => new ScriptAmInterval(IntervalConstructionDefinition.Interval);

		public override string ToString()
		{
			var sb = new StringBuilder();

			sb.AppendLine("Interval construction process:");
			sb.Append(base.ToString());
			return sb.ToString();
		}
	}

	public class ScriptAmIntervalConstructionProcess : ScriptObject
	{
		private AmIntervalConstructionProcess IntervalConstructionProcess => Entity as AmIntervalConstructionProcess;

		public ScriptAmIntervalConstructionProcess(AmIntervalConstructionProcess ilc) : base(ilc)
		{

		}

		public ScriptAmInterval Interval => new ScriptAmInterval(IntervalConstructionProcess.Interval);

		public override string ToString()
		{
			var sb = new StringBuilder();

			sb.AppendLine("Interval element type exchange:");
			sb.Append(base.ToString());
			return sb.ToString();
		}
	}
}
