/*
 * Creates reinforcement element types from their main kind and sets their subtype from a plain
 * integer. CreateREType returns null for an unhandled kind; SetReSubtype picks the concrete class
 * from the object's own REMainType.
 */
namespace AtenaStudio.Preprocessor.Data
{
	using ElementTypes;

	public static class RETypeHelper
	{
		public static REType CreateREType(REMainType mainType)
		{
			switch (mainType)
			{
				case REMainType.BarType:
					return new REBarType();
				case REMainType.MeshType:
					return new REMeshType();
				case REMainType.TendonType:
					return new RETendonType();
				case REMainType.CircumferentialBar:
					return new RECircumferentialBarType();
				case REMainType.CircumferentialMembrane:
					return new RECircumferentialMembraneType();
				case REMainType.RadialMembrane:
					return new RERadialMembraneType();
				default:
					return null;
			}
		}

		/// <summary>
		/// subtypeInt is cast without a range check, so an integer with no named enum member is
		/// stored as is; a main type outside the six cases leaves the object unchanged. If
		/// REMainType disagrees with the object's real class, the as cast yields null and the
		/// assignment throws NullReferenceException.
		/// </summary>
		public static void SetReSubtype(REType reType, int subtypeInt)
		{
			switch (reType.REMainType)
			{
				case REMainType.BarType:
					(reType as REBarType).Subtype = (REBarSubtype)subtypeInt;
					break;
				case REMainType.MeshType:
					(reType as REMeshType).Subtype = (REMeshSubtype)subtypeInt;
					break;
				case REMainType.TendonType:
					(reType as RETendonType).Subtype = (RETendonSubtype)subtypeInt;
					break;
				case REMainType.CircumferentialBar:
					(reType as RECircumferentialBarType).Subtype = (RECircumferentialBarSubtype)subtypeInt;
					break;
				case REMainType.CircumferentialMembrane:
					(reType as RECircumferentialMembraneType).Subtype = (RECircumferentialMembraneSubtype)subtypeInt;
					break;
				case REMainType.RadialMembrane:
					(reType as RERadialMembraneType).Subtype = (RERadialMembraneSubtype)subtypeInt;
					break;
			}
		}
	}
}
