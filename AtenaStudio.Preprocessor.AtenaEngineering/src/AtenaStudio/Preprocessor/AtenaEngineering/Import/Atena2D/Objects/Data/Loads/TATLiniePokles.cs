namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data.Loads
{
    class TATLiniePokles : TATLiniePodpora
    {
        public uint Version;

        TXYPt ch_pokles;

        /// <summary>
        /// Base support fields are read first, then this class's own version and settlement vector
        /// follow in the stream.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            Version = ar.ReadUInt32();
            ch_pokles = new TXYPt();
            ch_pokles.Read(ar);
            return true;
        }
    }
}
