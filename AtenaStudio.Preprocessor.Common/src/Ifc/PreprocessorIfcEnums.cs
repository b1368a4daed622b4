/*
 * Enumerates IFC status values and four IFC schema versions, IFC2x3 through IFC4x2.
 */
namespace AtenaStudio.Preprocessor.Ifc
{
	public enum IfcStatus
	{
		Draft,
		Official,
		Retired
	}

	public enum IfcVersion
	{
		IFC2x3,
		IFC4,
		IFC4x1,
		IFC4x2
	}
}
