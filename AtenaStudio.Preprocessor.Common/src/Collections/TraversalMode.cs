#region Using directives

using System;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.ColorSystem;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Interfaces;
using OpenTK;
using CALMENO.GeometryLibrary;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data;

#endregion

namespace AtenaStudio.Preprocessor.Collections
{
	/// <summary>
	/// Enum for describing traversal Mode.
	/// </summary>
	public enum TraversalMode
	{
		/// <summary>
		/// Traversing tree in-order.
		/// </summary>
		InOrder,
		/// <summary>
		/// Traversing tree post-order.
		/// </summary>
		PostOrder,
		/// <summary>
		/// Traversing tree pre-order.
		/// </summary>
		PreOrder,
	}
}
