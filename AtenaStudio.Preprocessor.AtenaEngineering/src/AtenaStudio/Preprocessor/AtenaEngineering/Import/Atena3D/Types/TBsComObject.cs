/*
 * This is the root of the record chain: Read consumes a 16-bit signature and the VLI-encoded
 * Version before any subclass reads its own fields.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TBsComObject
    {
        protected uint Version = 0;
        private short Signature = 0;

        public virtual bool Read(FineBinaryReader ar)
        {
            Signature = ar.ReadInt16();
            Version = ar.ReadVLI();
            return true;
        }

        public override string ToString()
        {
            return "TATConstructionState :\n" +
            "LVersion = " + Version + "\n";
        }
    }
}
