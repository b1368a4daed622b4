/*
 * Names the color palettes of the color system. With no explicit values, None is 0 and each
 * palette counts up by one.
 */
#region Using directives

using System;
using System.ComponentModel.DataAnnotations;
using System.Xml.Schema;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Messaging;
using OpenTK.Graphics;
using AtenaStudio.Localization;

#endregion

namespace AtenaStudio.Preprocessor.ColorSystem
{
	/// <summary>
	/// Enum of color palette names.
	/// </summary>
	public enum ColorPalette
	{
		None,
		AS2700,
		BS381,
		BS4800,
		CrayolaExt,
		CrayolaSpec,
		NBS,
		RAL,
		Web,
		/// <summary>
		/// X11 is 9, and X11_1 to X11_3 take 10 to 12.
		/// </summary>
		X11,
		X11_1,
		X11_2,
		X11_3
	}
}
