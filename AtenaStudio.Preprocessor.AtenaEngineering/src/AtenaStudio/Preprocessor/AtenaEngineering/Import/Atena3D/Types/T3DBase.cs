/*
 * Reads the common header of a 3D entity record from the binary stream: the inherited block, then
 * this level's version, the integer Id and the entity kind, in that order.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class T3DBase : TBsObject
    {
        protected uint ver_T3DBase = 0;
        public int Id;
        enum TEntityType
        {
            etSolid,
            etVirtual
        };
        private TEntityType EntityType;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_T3DBase = ar.ReadVLI();							//Prior k 4FV0 zapsano uint
            Id = ar.ReadInt32();
            // Records with version 0 or 1 hold two extra booleans at this point. They are read and
            // discarded so that the following UInt32 lands on the entity kind.
            if (ver_T3DBase < 2)                        // osetreno kvuli prechodu na  UniCoding strings v 503
            {
                ar.ReadBoolean();
                ar.ReadBoolean();
            }
            EntityType = (TEntityType)(int)ar.ReadUInt32();


            return true;
        }
        public override string ToString()
        {
            return base.ToString() + "TATBase :\n" +
            "Version = " + ver_T3DBase + "\n";       // uint LVersion
        }
    }
}
