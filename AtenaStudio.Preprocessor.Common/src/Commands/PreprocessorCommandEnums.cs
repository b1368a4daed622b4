#region Using directives

using System;
using System.Linq;

#endregion

namespace AtenaStudio.Preprocessor.Commands
{
	/// <summary>
	/// Enum for type of command called for entity to undo/redo.
	/// </summary>
	public enum CommandType
	{
		/// <summary>
		/// None is 0, the default for an unset command type.
		/// </summary>
		None,
		Delete,
		Layer,
		GlobalParameter,
		Geometry,
		Material,
		ElementType,
		FEMeshParams,
		AmLoadCase,
		AmCondition,
		AmMonitor,
		AmSelection,
		AmTask,
		AmParameters,
		AmFunction,
		AmConstructionProcess,
		ProjectSettings,
		Plugin,
		Printer3d,
		Camera,
		FEMeshGenerator,
		/// <summary>
		/// Internal is the last member, and new command types added above it keep its value from
		/// being the lowest.
		/// </summary>
		Internal,
	}

	/// <summary>
	/// Enum for custom user command types.
	/// </summary>
	public enum CustomCommandType
	{
		/// <summary>
		/// Only two custom command types exist, so any switch over them has two cases.
		/// </summary>
		Atena,
		T3d
	}


	/// <summary>
	/// Enum for commands mode, describes way of execution of command.
	/// </summary>
	public enum CommandMode
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		None,
		/// <summary>
		/// Command is executed from outside of program.
		/// </summary>
		Auto,
		/// <summary>
		/// Command is executed from drawing space.
		/// </summary>
		Cad,
		/// <summary>
		/// Command is executed from dialog window.
		/// </summary>
		Dialog,
		/// <summary>
		/// Command is executed from command line.
		/// </summary>
		CmdLine,
		/// <summary>
		/// Command is executed from Hidden commands.
		/// </summary>
		Hidden,
		/// <summary>
		/// Command is executed internally in program.
		/// </summary>
		Internal
	}

	/// <summary>
	/// Enum for description command undo/redo status.
	/// </summary>
	public enum UndoRedoStatus
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		None,

		/// <summary>
		/// Entity was added.
		/// </summary>
		Added,
		/// <summary>
		/// Each base status is paired with an "Undone" counterpart further down, in the same order.
		/// </summary>
		Saved,
		Removed,

		/// <summary>
		/// The Undone statuses follow the order Added, Saved, Removed used by the base statuses.
		/// </summary>
		AddedUndone,
		SavedUndone,
		RemovedUndone,
	}
}
