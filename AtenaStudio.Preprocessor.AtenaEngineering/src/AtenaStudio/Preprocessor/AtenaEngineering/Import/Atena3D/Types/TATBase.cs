/*
 * Holds and reads the header shared by the 3D objects: after the TBsObject part it reads a VLI
 * version, then the index, number, selection flag and CCID. ToString appends these values to the
 * base text.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    public class TATBase : TBsObject
    {
        protected uint Version;
        protected int FIndex;
        public int FNumber;
        protected bool FSelected;
        public int FCCID;

        /// <summary>
        /// TATBase 
        /// </summary>
        /// <returns></returns>
        public override bool Add()
        {
            // Reports false when TBsObject registration fails.
            if (!base.Add())
                return false;
            return true;
        }

        /// <summary>
        /// TATBase from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadVLI();
            FIndex = ar.ReadInt32();
            FNumber = ar.ReadInt32();
            FSelected = ar.ReadBoolean();

            // The width of the CCID depends on the version: files before version 2 store it as a
            // 2-byte unsigned value, later files as a 4-byte integer.
            if (Version < 2)
                FCCID = ar.ReadUInt16();
            else
                FCCID = ar.ReadInt32();
            return true;
        }
        public override string ToString()
        {
            string baseStr = base.ToString();
            baseStr += $"TATBase :\nVersion = {Version}\n" +
                $"FIndex = {FIndex}\n" +
                $"FNumber = {FNumber}\n" +
                $"FSelected = {FSelected}\n" +
                $"FCCID = {FCCID}\n";
            return baseStr;
        }
    }
}
