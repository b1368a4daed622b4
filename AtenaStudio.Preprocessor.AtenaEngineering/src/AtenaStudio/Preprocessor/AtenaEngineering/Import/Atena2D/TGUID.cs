/*
 * Holds a 128-bit identifier split into a 32-bit part, two 16-bit parts and an 8-byte tail. It is
 * filled either from 16 bytes of the binary stream or by parsing dashed hex text. Equality and
 * hashing both work over these same four fields. GetMaterialType builds a fixed set of reference
 * identifiers from text and compares this instance against each in turn to choose a material kind.
 * An instance has to be filled by one of the Read overloads before it can compare equal to
 * anything.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D
{
	public class TGUID
	{
		/// <summary>
		/// Members are numbered from 0 in declaration order, and atmt_None is set to -1 so that it
		/// falls outside that range.
		/// </summary>
		public enum TATMaterialType
		{
			atmt_PlaneStressElastIsotropic = 0,
			atmt_PlaneStrainElastIsotropic,
			atmt_AsymElastIsotropic,
			atmt_3DElastIsotropic,
			atmt_1DElastIsotropic,
			atmt_3DCementitious,
			atmt_3DNonLinCementitious,
			atmt_3DNonLinCementitious2,
			atmt_3DVariableNonLinCementitious,
			atmt_3DNonLinCementitious2User,
			atmt_Microplane4,
			atmt_Microplane7,
			atmt_3DDruckerPragerPlasticity,
			atmt_2DInterface,
			atmt_3DInterface,
			atmt_Reinforcement,
			atmt_CyclingReinforcement,
			atmt_ReinforcementBond,
			atmt_3DBilinearSteelVonMises,
			atmt_Spring,
			atmt_None = -1
		}

		protected uint D1;

		protected ushort D2;

		protected ushort D3;

		/// <summary>
		/// Holds the last 8 bytes of the identifier in order. It stays null until either Read
		/// overload fills it.
		/// </summary>
		protected byte[] D4;

		public TGUID(string GUID = "")
		{
			Read(GUID);
		}

		/// <summary>
		/// Consumes 16 bytes in a fixed order: 4 for D1, 2 each for D2 and D3, then 8 raw bytes for
		/// D4.
		/// </summary>
		public void Read(FineBinaryReader ar)
		{
			D1 = ar.ReadUInt32();
			D2 = ar.ReadUInt16();
			D3 = ar.ReadUInt16();
			D4 = ar.ReadBytes(8);
		}

		public bool Read(string GUID = "")
		{
			// An empty string leaves the fields unset, and D4 stays null. A null D4 makes ==
			// return false, even between two such objects.
			if (GUID == "")
			{
				return false;
			}
			// Expects the 8-4-4-4-12 hex form. Malformed text throws from Split indexing or
			// Convert.
			string[] parts = GUID.Split('-');
			D1 = Convert.ToUInt32(parts[0], 16);
			D2 = Convert.ToUInt16(parts[1], 16);
			D3 = Convert.ToUInt16(parts[2], 16);
			// An array left by an earlier Read is reused, so a second parse overwrites it in place
			// rather than replacing it.
			if (D4 == null)
			{
				D4 = new byte[8];
			}
			// The fourth dash group supplies D4[0..1] and the fifth supplies D4[2..7], two hex
			// digits per byte. For example, "8248" gives D4[0] = 0x82 and D4[1] = 0x48.
			D4[0] = Convert.ToByte(parts[3].Substring(0, 2), 16);
			D4[1] = Convert.ToByte(parts[3].Substring(2, 2), 16);
			D4[2] = Convert.ToByte(parts[4].Substring(0, 2), 16);
			D4[3] = Convert.ToByte(parts[4].Substring(2, 2), 16);
			D4[4] = Convert.ToByte(parts[4].Substring(4, 2), 16);
			D4[5] = Convert.ToByte(parts[4].Substring(6, 2), 16);
			D4[6] = Convert.ToByte(parts[4].Substring(8, 2), 16);
			D4[7] = Convert.ToByte(parts[4].Substring(10, 2), 16);
			return true;
		}

		/// <summary>
		/// Dereferences both operands, so comparing with a null TGUID throws instead of returning
		/// false.
		/// </summary>
		public static bool operator ==(TGUID A, TGUID B)
		{
			if (A.D4 == null || B.D4 == null)
			{
				return false;
			}
			// Arrays shorter than 8 compare unequal here, before the byte loop below indexes B
			// with positions taken from A.
			if (A.D4.Length < 8 || B.D4.Length < 8)
			{
				return false;
			}
			if (A.D1 != B.D1)
			{
				return false;
			}
			if (A.D2 != B.D2)
			{
				return false;
			}
			if (A.D3 != B.D3)
			{
				return false;
			}
			for (int i = 0; i < A.D4.Length; i++)
			{
				if (A.D4[i] != B.D4[i])
				{
					return false;
				}
			}
			return true;
		}

		public static bool operator !=(TGUID A, TGUID B)
		{
			return !(A == B);
		}

		/// <summary>
		/// Returns false for null before == is reached, so == never dereferences a null here. The
		/// exact-type test also keeps a derived instance from equalling a base one.
		/// </summary>
		public override bool Equals(object B)
		{
			if (B == null)
			{
				return false;
			}
			if ((object)this == B)
			{
				return true;
			}
			if (B.GetType() != GetType())
			{
				return false;
			}
			return this == (TGUID)B;
		}

		public override int GetHashCode()
		{
			// D4 contributes its contents, so equal GUIDs held in different arrays hash alike; a
			// missing D4 contributes nothing.
			int d4Hash = 0;
			if (D4 != null)
				foreach (var b in D4)
					d4Hash = d4Hash * 31 + b;
			// Combines the same fields that == compares, each step multiplying by 41 and XOR-ing
			// in the next field, so instances that compare equal hash alike.
			return (((D1.GetHashCode() * 41) ^ D2.GetHashCode()) * 41 ^ D3.GetHashCode()) * 41 ^ d4Hash;
		}

		/// <summary>
		/// Builds each reference GUID on every call and compares them in sequence. Unknown
		/// identifiers map to atmt_None.
		/// </summary>
		public TATMaterialType GetMaterialType()
		{
			// Returns at the first identifier that compares equal, building the remaining
			// reference objects only when the earlier ones fail.
			TGUID tGUID = new TGUID("0288E8EA-787D-45B3-8248-1162D4AC2A2A");
			if (this == tGUID)
			{
				return TATMaterialType.atmt_PlaneStressElastIsotropic;
			}
			TGUID tGUID2 = new TGUID("3DDDB1E6-68DB-4ABD-9537-D00330CB2005");
			if (this == tGUID2)
			{
				return TATMaterialType.atmt_PlaneStrainElastIsotropic;
			}
			TGUID tGUID3 = new TGUID("34F9F078-7130-493E-81D7-B2EF8494AC40");
			if (this == tGUID3)
			{
				return TATMaterialType.atmt_AsymElastIsotropic;
			}
			TGUID tGUID4 = new TGUID("E1EA1B2D-12C2-4B11-B36D-E0BA70291C9F");
			if (this == tGUID4)
			{
				return TATMaterialType.atmt_3DElastIsotropic;
			}
			TGUID tGUID5 = new TGUID("D82C0327-DADE-412D-B7B7-520D6F6339D7");
			if (this == tGUID5)
			{
				return TATMaterialType.atmt_1DElastIsotropic;
			}
			TGUID tGUID6 = new TGUID("6CBF043C-79D5-46D5-BEAC-4837F0C983A1");
			if (this == tGUID6)
			{
				return TATMaterialType.atmt_3DCementitious;
			}
			TGUID tGUID7 = new TGUID("856803FA-207B-4C9B-B588-2233626CCD42");
			if (this == tGUID7)
			{
				return TATMaterialType.atmt_3DNonLinCementitious;
			}
			TGUID tGUID8 = new TGUID("18741107-C72F-4ED1-9752-8B6AC742D1F9");
			if (this == tGUID8)
			{
				return TATMaterialType.atmt_3DNonLinCementitious2;
			}
			TGUID tGUID9 = new TGUID("03906835-6301-4CDC-AA89-CE80E8E6863B");
			if (this == tGUID9)
			{
				return TATMaterialType.atmt_3DVariableNonLinCementitious;
			}
			TGUID tGUID10 = new TGUID("ACBB2A48-AA51-4AE2-9433-D2035D68FCE7");
			if (this == tGUID10)
			{
				return TATMaterialType.atmt_3DNonLinCementitious2User;
			}
			TGUID tGUID11 = new TGUID("282741C3-7078-41F6-A690-7005D499EF0F");
			if (this == tGUID11)
			{
				return TATMaterialType.atmt_Microplane4;
			}
			TGUID tGUID12 = new TGUID("6B533B4C-0E6A-446B-AD37-4924DAF7FF76");
			if (this == tGUID12)
			{
				return TATMaterialType.atmt_3DDruckerPragerPlasticity;
			}
			TGUID tGUID13 = new TGUID("C8FC5E42-9FFC-4FA2-B8C0-342AFBB01CE6");
			if (this == tGUID13)
			{
				return TATMaterialType.atmt_2DInterface;
			}
			TGUID tGUID14 = new TGUID("E34FE394-4DEF-4B48-AD50-5388BE8BDE4B");
			if (this == tGUID14)
			{
				return TATMaterialType.atmt_3DInterface;
			}
			TGUID tGUID15 = new TGUID("70030BD8-0DA6-4E63-B1B3-655EC0C95A38");
			if (this == tGUID15)
			{
				return TATMaterialType.atmt_Reinforcement;
			}
			TGUID tGUID16 = new TGUID("DCB9F054-1CF5-4DF9-A7B2-27967B5136FB");
			if (this == tGUID16)
			{
				return TATMaterialType.atmt_CyclingReinforcement;
			}
			TGUID tGUID17 = new TGUID("0EBD52FC-BA4C-449E-B8C1-6734ACCEC0AF");
			if (this == tGUID17)
			{
				return TATMaterialType.atmt_ReinforcementBond;
			}
			TGUID tGUID18 = new TGUID("1B0C94FC-EF55-4DC2-B77A-A6C8EEFC8D7B");
			if (this == tGUID18)
			{
				return TATMaterialType.atmt_3DBilinearSteelVonMises;
			}
			TGUID tGUID19 = new TGUID("FFA91E35-49FA-4797-A31D-C0CA287CD837");
			if (this == tGUID19)
			{
				return TATMaterialType.atmt_Spring;
			}
			return TATMaterialType.atmt_None;
		}

		/// <summary>
		/// BitConverter.ToString writes D4 as dash-separated hex pairs such as "82-48-…". It throws
		/// when D4 is still null, for example after construction with an empty string.
		/// </summary>
		public override string ToString()
		{
			return "TBsObject :\nD1 = " + D1.ToString() + "\nD2 = " + D2 + "\nD3 = " + D3 + "\nD4 = " + BitConverter.ToString(D4) + "\n";
		}
	}
}
