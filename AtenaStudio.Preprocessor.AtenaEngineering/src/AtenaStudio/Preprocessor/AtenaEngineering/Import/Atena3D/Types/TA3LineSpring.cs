/*
 * Reads a line spring record: TA3Spring reads the header, the line spring property block and the
 * spring fields, then this class reads its own VLI format version into LVersion.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Line spring in 3D body
    /// </summary>
    class TA3LineSpring: TA3Spring
    {

        protected uint LVersion;
        public override bool Read(FineBinaryReader ar)
        {
            Read(ar, TATDataKind.dk_LineSpring);
            LVersion = ar.ReadVLI();
            return true;
        }
        public override string ToString()
        {
            return base.ToString() +
                $"TATConstructionState :\n" +
                $"LVersion = {LVersion}\n";
        }


    }
}
