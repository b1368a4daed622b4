/*
 * Contracts for project entities built from templates: a main generator, named sub-generators,
 * named parameters, tab sections shown under RichVisibility rules, and change and apply script
 * texts.
 */
using AtenaStudio.Preprocessor.Base;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.Data.Templating
{
	public enum TemplateStage	{ None, Generator, SubGenerator, Edit}

	/// <summary>
	/// T must be a project entity that is templated over itself.
	/// </summary>
	public interface IHasTemplateGenerator<T>
		where T : Interfaces.IProjectEntity, Interfaces.ITemplated<T>
	{
		TemplateGenerator<T> Generator { get; set; }
		void RunGenerator();
	}

	public interface IHasTemplateSubGenerators<T>
		where T : Interfaces.IProjectEntity, Interfaces.ITemplated<T>
	{
		Dictionary<string, TemplateGenerator<T>> SubGenerators { get; }
		void RunSubGenerator(TemplateGenerator<T> subGenerator);
	}

	public interface IHasTemplateParameters<T>
		where T : Interfaces.IProjectEntity, Interfaces.ITemplated<T>
	{
		// Parameter configuration
		Dictionary<string, TemplateParameter<T>> Parameters { get; }
		Dictionary<string, RichVisibility> TabSections { get; }

		// Scripts
		string OnChangeScript { get; }
		string ApplyScript { get; }
	}
}
