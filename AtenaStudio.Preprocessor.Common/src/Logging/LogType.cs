/*
 * Names the sources of a log entry: imports of Atena3d, IFC, IGES, DXF, G-code and five GID parts,
 * plus project deserializing, script execution, INP export, and geometry control and repair.
 */
#region Using directives

using System;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Logging;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Base;

#endregion 

namespace AtenaStudio.Preprocessor.Logging
{
	/// <summary>
	/// Enum for description Log types (send fromm module).
	/// </summary>
	public enum LogType
	{
		Atena3dImport,
		IfcImport,
		IgesImport,
		DxfImport,
		GIDprojectImport,
		GIDmaterialsImport,
		GIDproblemDataImport,
		GIDgeometryImport,
		GIDconditionImport,
		ProjectDeserializing,
		ScriptExecuting,
		InpExport,
		GCodeImport,
		GeometryControl,
		GeometryRepair,
	}
}
