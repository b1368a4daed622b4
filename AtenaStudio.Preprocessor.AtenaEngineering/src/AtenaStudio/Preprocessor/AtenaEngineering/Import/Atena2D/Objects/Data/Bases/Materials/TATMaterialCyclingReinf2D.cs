/*
 * Reads a cyclic reinforcement record with three model values and transfers them onto a new
 * reinforcement material tagged with a cycling-reinforcement prototype.
 */
using AtenaStudio.Preprocessor.Data.Materials;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Bases.Materials
{
	internal class TATMaterialCyclingReinf2D : TATMaterialReinforcement2D
	{
		#region Variables
		public uint Version;
		double ch_R;
		double ch_C1;
		double ch_C2;
		#endregion
		public void AddMaterial(string type)
		{
			Material material = CreateMaterial(MaterialType.Reinforcement, "");
			if (material == null) return;
			// The prototype is a string, so MaterialValue.Set skips its NaN check. C1 is scaled by
			// 1,000,000, so 0.02 becomes 20000.
			MaterialValue.Set(material, "Material_Prototype", "CCCyclingReinforcement", true);
			MaterialValue.Set(material, "Bauschinger exp R", ch_R, true);
			MaterialValue.Set(material, "Menegotto Pinto C1", ch_C1 * 1000000.0, true);
			MaterialValue.Set(material, "Menegotto Pinto C2", ch_C2, true);
			material.IsModified = true;

			base.AddMaterial(type, material);
		}
		public override bool Read(FineBinaryReader ar)
		{
			base.Read(ar);
			
			Version = ar.ReadUInt32();
			ch_R = ar.ReadDouble();
			ch_C1 = ar.ReadDouble();
			ch_C2 = ar.ReadDouble();

			return true;
		}
	}
}
