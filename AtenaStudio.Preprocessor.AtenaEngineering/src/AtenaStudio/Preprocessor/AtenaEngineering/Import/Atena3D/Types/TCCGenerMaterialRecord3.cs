/*
 * Reads a reinforcement bond material record: a size word, the bond generator code, Rcu and
 * diameter as doubles, then codes for bond type, cord and cohesion, each stored as an unsigned
 * 32-bit integer. The enums start at 1, so a stored 0 or any other unnamed code is kept as is, and
 * ToString prints it as a number. ToString puts the base type name and a fixed label first, then
 * lists every field except Rcu.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
	internal class TCCGenerMaterialRecord3
	{
		private enum TCCMaterialReinforcementBondGenerator
		{
			ccmrbg_Bigaj = 1,
			ccmrbg_CEBFIB,
			ccmrbg_User
		}

		private enum TCCMaterialReinforcementBondType
		{
			ccmrbt_Ribbed = 1,
			ccmrbt_SmoothCold,
			ccmrbt_SmoothHot
		}

		private enum TCCMaterialReinforcementBondCord
		{
			ccmrbc_NotClipped = 1,
			ccmrbc_Clipped
		}

		private enum TCCMaterialReinforcementBondCohesion
		{
			ccmrbch_Best = 1,
			ccmrbch_Good,
			ccmrbch_Bad
		}

		private uint Size;

		private TCCMaterialReinforcementBondGenerator BondGenerator;

		private double Rcu;

		private double Diameter;

		private TCCMaterialReinforcementBondType BondType;

		private TCCMaterialReinforcementBondCord BondCord;

		private TCCMaterialReinforcementBondCohesion BondCohesion;

		/// <summary>
		/// Reads 36 bytes in fixed order and always returns true.
		/// </summary>
		public bool Read(FineBinaryReader ar)
		{
			Size = ar.ReadUInt32();
			BondGenerator = (TCCMaterialReinforcementBondGenerator)ar.ReadUInt32();
			Rcu = ar.ReadDouble();
			Diameter = ar.ReadDouble();
			BondType = (TCCMaterialReinforcementBondType)ar.ReadUInt32();
			BondCord = (TCCMaterialReinforcementBondCord)ar.ReadUInt32();
			BondCohesion = (TCCMaterialReinforcementBondCohesion)ar.ReadUInt32();
			return true;
		}

		public override string ToString()
		{
			string text = base.ToString();
			text = text + "TCCGenerMaterialRecord1 :\nSize = " + Size + "\nBondGenerator = " + BondGenerator.ToString() + "\nDiameter = " + Diameter.ToString() + "\nBondType = " + BondType.ToString() + "\nBondCord = " + BondCord.ToString() + "\nBondCohesion = " + BondCohesion.ToString() + "\n";
			return text;
		}
	}
}
