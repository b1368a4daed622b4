/*
 * Builds a new analysis task of the requested kind and attaches a copy of the best matching
 * template generator, preferring the one last used. Templates are loaded before the generator list
 * is searched, and the new task becomes the active templated object before the generator is cloned
 * for it.
 */
namespace AtenaStudio.Preprocessor.Data
{
	using System;
	using System.Linq;
	using AtenaStudio.Common;
	using AnalyticModel;
	using Templating;

	public static class AmTaskHelper
	{
		public static AmTask CreateTask(AnalysisType analysisType)
		{
			AmTask task;
			TemplatesManager.LoadAmTaskTemplates();
			if(analysisType == AnalysisType.Static)
			{
				task = new AmTaskStatic();
			}
			else if(analysisType == AnalysisType.Dynamic)
			{
				task = new AmTaskDynamic();
			}
			else if (analysisType == AnalysisType.Transport)
			{
				task = new AmTaskTransport();
			}
			else if(analysisType == AnalysisType.Creep)
			{
				task = new AmTaskCreep();
			}
			else
			{
				throw new NotImplementedException();
			}

			// Ordering by the negated DisplayPriority puts the highest priority first; e.g.
			// priorities 1 and 5 sort as -5, -1, so 5 wins.
			var gen = TemplatesManager.AmTaskGenerators.Where(g => g.Prototype == task.Prototype && g.Name == Settings.ActiveState.LastCode).OrderBy(g => -g.DisplayPriority).FirstOrDefault();
			if(gen == null)
			{
				// Fallback that ignores the last used code and takes the top priority generator
				// for the prototype; if none exists, Generator is not assigned.
				gen = TemplatesManager.AmTaskGenerators.Where(g => g.Prototype == task.Prototype).OrderBy(g => -g.DisplayPriority).FirstOrDefault();
			}
			Settings.ActiveState.TemplatedObject = task;
			if (gen != null)
			{
				task.Generator = gen.Clone(task);
			}
			return task;
		}
	}
}
