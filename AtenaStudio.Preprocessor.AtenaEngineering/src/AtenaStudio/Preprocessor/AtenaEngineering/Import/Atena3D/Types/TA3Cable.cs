/*
 * Reads one cable record: TA3Base consumes the header and the cable property block. The cable then
 * reads its own version, the coordinate system choice, a dk_None-terminated list of owned joint
 * and line objects stored in FDataCollection, and the active flag. Up to the active flag the
 * layout matches the bar reinforcement record.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Cable in 3D body
    /// </summary>
    class TA3Cable: TA3Base
    {
        protected uint LVersion;
        private TATOwnedBaseObjectList FDataCollection = new TATOwnedBaseObjectList();
        /// <summary>
        /// DataKind in TA3Cable
        /// </summary>
        enum TATDataKindOwnedByCable
        {
            dk_Joint,
            dk_Line
        }
        private TA3CoordinateSystemType FCoordSystemType;
        private int FUserCoordSystem;
        private bool FActive;

        public override bool Read(FineBinaryReader ar)
        {

            Read(ar, TATDataKind.dk_Cable);
            LVersion = ar.ReadVLI();

            FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
            // The user coordinate system index is present only for cst_User; otherwise 0 is stored
            // without reading.
            if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                FUserCoordSystem = ar.ReadInt32();
            else
                FUserCoordSystem = 0;
            int pos = ar.ReadInt32();
            while (pos != (int)TATDataKind.dk_None)
            {
                TATDataKind ownType = TATDataKind.dk_None;
                // Joint and line codes map to the reinforcement joint and line kinds; other codes
                // pass dk_None to the list reader.
                switch ((TATDataKind)pos)
                {
                    case TATDataKind.dk_Joint:
                        ownType = TATDataKind.dk_ReinfJoint;
                        break;
                    case TATDataKind.dk_Line:
                        ownType = TATDataKind.dk_ReinfLine;
                        break;
                }
                FDataCollection.Read(ar, ownType, false);
                // Each owned object is followed by the next kind code, so the loop ends when the
                // stream yields the dk_None code.
                pos = ar.ReadInt32();
            }

            FActive = ar.ReadBoolean();
            if (Version < 2)
                for (int i = 0; i < typeof(TATDataKindOwnedByCable).GetEnumNames().Length - 1; i++)
                    ar.ReadInt32();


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
