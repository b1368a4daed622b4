using System;

namespace AtenaStudio.Preprocessor.Base
{
	/// <summary>
	/// Which links of a geometry object CopyAllNonGeometryLinks hands on to the objects made from it.
	/// </summary>
	[Flags]
	public enum AssignItemsEnum
	{
		None = 0,
		ElementTypes = 1,
		AnalyticalModel = 2,
		FEMesh = 4,
		GeometryLinks = 8,
		ElementSetupAndSpringType = 16,
		Property = 32,
		Selections = 64,
		Loads = 128,
		Sets = 256,
		All = ElementTypes | AnalyticalModel | FEMesh | GeometryLinks | ElementSetupAndSpringType | Property | Selections | Loads | Sets
	}
}
