/*
 * Extends a recent-file record with the import format the file was opened as. From that format it
 * derives a short header and whether the entry is shown, the latter by checking that the matching
 * importer library exists on disk.
 */
using System.Windows;
using AtenaStudio.Preprocessor.Helpers;

namespace AtenaStudio.Preprocessor.Base
{
	public sealed class RecentImportFileRecord : RecentFileRecord
	{
		#region Constructor

		/// <summary>
		/// Creates an instance of a recent file record.
		/// </summary>
		/// <param name="fullPath">Full path to a recent file.</param>
		/// <param name="importType">Import file type.</param>
		/// <param name="verify">True, to verify whether file exists.</param>
		/// <param name="shortLength">Length of short description.</param>
		public RecentImportFileRecord(string fullPath, string importType, bool verify, int shortLength = 80)
			: base(fullPath, verify, shortLength)
		{
			// ImportType is set only here; ImportHeader and Visibility both switch on this exact,
			// case-sensitive string.
			ImportType = importType;
		}

		#endregion
		
		#region Properties

		/// <summary>
		/// Gets import file type.
		/// </summary>
		public string ImportType { get; private set; }

		/// <summary>
		/// Short tag for the format; for example "ATENA 3D" gives "A3D", while an unlisted type
		/// gives an empty string.
		/// </summary>
		public string ImportHeader
		{
			get
			{
				switch (ImportType)
				{

					case "ATENA 2D":
						return "A2D";
					case "ATENA 3D":
						return "A3D";
					case "IFC":
						return "IFC";
					case "IGES":
						return "IGES";
					// All five GiD file kinds share one header.
					case "GIDproject":
					case "GIDmaterials":
					case "GIDcondition":
					case "GIDproblemData":
					case "GIDgeometry":
						return "GiD";
					case "PRE":
						return "PRE";
					case "CAD":
						return "CAD";
					case "DXF":
						return "DXF";
					case "GCode":
						return "GCode";
					default:
						return string.Empty;
				}
			}
		}

		/// <summary>
		/// Показывать ли файл в списке.
		/// </summary>
		public Visibility Visibility
		{
			// Re-evaluated on every read: each access calls File.Exists, so installing or removing
			// an importer library changes the result without recreating the record.
			get
			{
				switch (ImportType)
				{

					case "ATENA 2D":
					case "ATENA 3D":
						if(!System.IO.File.Exists(AppFoldersHelper.ImportAtenaEngineeringDllPath))
						{
							return Visibility.Collapsed;
						}
						return Visibility.Visible;
					case "IFC":
						if(!System.IO.File.Exists(AppFoldersHelper.ImportIfcDllPath))
						{
							return Visibility.Collapsed;
						}
						return Visibility.Visible;
					case "IGES":
						if(!System.IO.File.Exists(AppFoldersHelper.ImportIgesDllPath))
						{
							return Visibility.Collapsed;
						}
						return Visibility.Visible;
					case "GIDproject":
					case "GIDmaterials":
					case "GIDcondition":
					case "GIDproblemData":
					case "GIDgeometry":
						if(!System.IO.File.Exists(AppFoldersHelper.ImportGidDllPath))
						{
							return Visibility.Collapsed;
						}
						return Visibility.Visible;
					// PRE is always shown, because no library check applies to it.
					case "PRE":
						return Visibility.Visible;
					// CAD and DXF both depend on the DXF importer library.
					case "CAD":
					case "DXF":
						if(!System.IO.File.Exists(AppFoldersHelper.ImportDxfDllPath))
						{
							return Visibility.Collapsed;
						}
						return Visibility.Visible;
					case "GCode":
						if(!System.IO.File.Exists(AppFoldersHelper.ImportGCodeDllPath))
						{
							return Visibility.Collapsed;
						}
						return Visibility.Visible;
					// Unknown types are hidden, unlike ImportHeader, which returns an empty string
					// for them.
					default:
						return Visibility.Collapsed;
				}
			}
		}

		#endregion
	}
}
