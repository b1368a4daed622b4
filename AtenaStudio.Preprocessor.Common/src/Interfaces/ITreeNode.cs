/*
 * Declares a tree node over type T: read-only child nodes, a parent node, a TreeLevel number, and
 * whether children exist.
 */
#region Using

using System.Collections.Generic;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Interfaces;

#endregion

namespace AtenaStudio.Preprocessor.Interfaces
{
	/// <summary>
	/// Describes behavior of tree-node entity.
	/// </summary>
	public interface ITreeNode<T>
	{
		IReadOnlyCollection<T> ChildNodes { get; }
		T ParentNode { get; }
		int TreeLevel { get; }

		bool HasChildNodes { get; }
	}
}
