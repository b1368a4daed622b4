namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Plane reinforcement in 3D body
    /// </summary>
    class TA3PlaneReinforcement: TA3Base
    {
        protected uint LVersion;

        public override bool Read(FineBinaryReader ar)
        {
            // The base record is read with the plane reinforcement kind, so that property block is
            // consumed.
            Read(ar, TATDataKind.dk_PlaneReinforcement);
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
