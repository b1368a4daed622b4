/*
 * Turns a stored main type, and then a stored integer subtype, back into typed building-element
 * type objects. CreateBEType maps each BEMainType case to a new instance of its matching BEType
 * subclass. SetBeSubtype reads the object's BEMainType property, casts the object to the matching
 * subclass, and writes the integer into that subclass's own subtype enum. A caller can create an
 * object with CreateBEType and then pass it to SetBeSubtype.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;

namespace AtenaStudio.Preprocessor.Data
{
    public static class BETypeHelper
    {
        /// <summary>
        /// Each call builds a fresh object, so callers never share instances.
        /// </summary>
        public static BEType CreateBEType(BEMainType mainType)
        {
            switch (mainType)
            {
                case BEMainType.BeamType: return new BEBeamType();
                case BEMainType.ChimneyType: return new BEChimneyType();
                case BEMainType.ColumnType: return new BEColumnType();
                case BEMainType.CoveringType: return new BECoveringType();
                case BEMainType.CurtainWallType: return new BECurtainWallType();
                case BEMainType.FootingType: return new BEFootingType();
                case BEMainType.MemberType: return new BEMemberType();
                case BEMainType.PileType: return new BEPileType();
                case BEMainType.PlateType: return new BEPlateType();
                case BEMainType.ProxyType: return new BEProxyType();
                case BEMainType.RailingType: return new BERailingType();
                case BEMainType.RampFlightType: return new BERampFlightType();
                case BEMainType.SlabType: return new BESlabType();
                case BEMainType.StairFlightType: return new BEStairFlightType();
                case BEMainType.WallType: return new BEWallType();
            };

            // Reached for any BEMainType value without a case, so callers must handle a null
            // result.
            return null;
        }

        /// <summary>
        /// beType must not be null. Its runtime class must match its BEMainType, or the "as" cast
        /// yields null and the assignment throws NullReferenceException.
        /// </summary>
        public static void SetBeSubtype(BEType beType, int subtypeInt)
        {
            // Dispatch uses the reported main type, not the runtime class. A main type without a
            // case leaves the object unchanged.
            switch (beType.BEMainType)
            {
                // The enum cast does not check range. With BeamType and subtypeInt 7,
                // (BEBeamSubtype)7 is stored even if no member has the value 7.
                case BEMainType.BeamType: (beType as BEBeamType).Subtype = (BEBeamSubtype)subtypeInt; break;
                case BEMainType.ChimneyType: (beType as BEChimneyType).Subtype = (BEChimneySubtype)subtypeInt; break;
                case BEMainType.ColumnType: (beType as BEColumnType).Subtype = (BEColumnSubtype)subtypeInt; break;
                case BEMainType.CoveringType: (beType as BECoveringType).Subtype = (BECoveringSubtype)subtypeInt; break;
                case BEMainType.CurtainWallType: (beType as BECurtainWallType).Subtype = (BECurtainWallSubtype)subtypeInt; break;
                case BEMainType.FootingType: (beType as BEFootingType).Subtype = (BEFootingSubtype)subtypeInt; break;
                case BEMainType.MemberType: (beType as BEMemberType).Subtype = (BEMemberSubtype)subtypeInt; break;
                case BEMainType.PileType: (beType as BEPileType).Subtype = (BEPileSubtype)subtypeInt; break;
                case BEMainType.PlateType: (beType as BEPlateType).Subtype = (BEPlateSubtype)subtypeInt; break;
                case BEMainType.ProxyType: (beType as BEProxyType).Subtype = (BEProxySubtype)subtypeInt; break;
                case BEMainType.RailingType: (beType as BERailingType).Subtype = (BERailingSubtype)subtypeInt; break;
                case BEMainType.RampFlightType: (beType as BERampFlightType).Subtype = (BERampFlightSubtype)subtypeInt; break;
                case BEMainType.SlabType: (beType as BESlabType).Subtype = (BESlabSubtype)subtypeInt; break;
                case BEMainType.StairFlightType: (beType as BEStairFlightType).Subtype = (BEStairFlightSubtype)subtypeInt; break;
                case BEMainType.WallType: (beType as BEWallType).Subtype = (BEWallSubtype)subtypeInt; break;
            };
        }
    }
}
