/*
 * Declares three internal enumerations of element type names for the Atena3D import namespace, one
 * each for one-, two- and three-dimensional elements. No member sets a value, so each number is
 * its list position from zero, and inserting or reordering members renumbers every member after
 * it.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
	/// <summary>
	/// Runs from 0 at CCIsoTruss2_2D to 23 at IsoTruss3_3D; the blank lines only group names and do
	/// not affect numbering.
	/// </summary>
	enum TTypeCC1DElement {
		CCIsoTruss2_2D,
		CCIsoTruss2_ASym,
		CCIsoTruss2_3D,

		CCIsoTruss3_2D,
		CCIsoTruss3_ASym,
		CCIsoTruss3_3D,

		CCExternalCable_2D,
		CCExternalCable_3D,

		CCBarWithBond_2D,
		CCBarWithBond_3D,
		CCBarWithMemoryBond_3D,

		CCCircumferentialTruss_ASym,

		CCIsoGap4_2D,
		CCIsoGap4_ASym,

		CCSpring_2D,
		CCSpring_ASym,
		CCSpring_3D,

		CCLineSpring_2D,
		CCLineSpring_ASym,
		CCLineSpring_3D,

		IsoTruss2_2D,
		IsoTruss2_3D,

		IsoTruss3_2D,
		IsoTruss3_3D
	};

	/// <summary>
	/// Numbering follows list order, not name grouping: CCIsoTriangle3 variants are 0 to 2, yet
	/// CCIsoTriangle6_2D is 21, after IsoQuad4_2D at 20.
	/// </summary>
	enum TTypeCC2DElement {
		CCIsoTriangle3_2D,
		CCIsoTriangle3_ASym,
		CCIsoTriangle3_3D,
		IsoTriangle3_2D,
		IsoTriangle6_2D,
		CCIsoQuad4_2D,
		CCIsoQuad4_ASym,
		CCIsoQuad4_3D,
		CCIsoQuad8_2D,
		CCIsoQuad9_2D,
		CCIsoQuad8_ASym,
		CCIsoQuad9_ASym,
		CCIsoQuad9_3D,
		CCQ104_2D,
		CCQ10Sbeta4_2D,
		CCIsoGap6_3D,
		CCIsoGap12_3D,
		CCIsoGap8_3D,
		CCIsoGap16_3D,
		CCPlaneSpring_3D,
		IsoQuad4_2D,
		CCIsoTriangle6_2D,
		CCIsoTriangle6_ASym,
		CCIsoTriangle6_3D,
		CCIsoQuad8_3D,
		CCCustom2DCutX_3D
	}

	/// <summary>
	/// Numbered 0 for CCIsoTetra through 27 for CCIsoShellWedge12_3D.
	/// </summary>
	enum TTypeCC3DElement {
		CCIsoTetra,
		CCIsoBrick,
		CCIsoPenta,
		CCIsoWedge,
		IsoTetra,
		IsoBrick,
		IsoWedge,
		IsoTetra10_3D,
		IsoBrick20_3D,
		IsoWedge15_3D,
		CCAhmadElement22S8_3D,
		CCAhmadElement32H9_3D,
		CCAhmadElement32L9_3D,
		CCAhmadElement33H9_3D,
		CCAhmadElement33L9_3D,
		CCIsoTetra10,
		CCIsoBrick20,
		CCIsoWedge15,
		CCIsoShellBrick8_3D,
		CCIsoShellBrick10_3D,
		CCIsoShellBrick12_3D,
		CCIsoShellBrick14_3D,
		CCIsoShellBrick16_3D,
		CCIsoShellBrick18_3D,
		CCIsoShellWedge6_3D,
		CCIsoShellWedge8_3D,
		CCIsoShellWedge10_3D,
		CCIsoShellWedge12_3D
	};
}
