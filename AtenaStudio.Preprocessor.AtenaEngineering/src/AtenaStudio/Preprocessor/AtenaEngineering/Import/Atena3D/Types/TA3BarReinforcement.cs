/*
 * Reads one bar reinforcement record from the binary stream. TA3Base first consumes the shared
 * header and the bar reinforcement property block. This class then reads its own format version,
 * the coordinate system choice, a list of owned joint and line objects ended by a dk_None code,
 * the active flag and fields that depend on the version. The owned objects go into
 * FDataCollection, which is created with the instance and filled by the loop.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Reinforcement created in 3D body
    /// </summary>
    class TA3BarReinforcement : TA3Base
    {

        protected uint LVersion;
        private TATOwnedBaseObjectList FDataCollection = new TATOwnedBaseObjectList();
        /// <summary>
        /// DataKind in TA3BarReinforcement
        /// </summary>
        enum TA3BarReinforcemenDataKind
        {
            mdk_Joint,
            mdk_Line,
            mdk_None = -1
        }
        protected int FUserCoordSystem;
        protected bool FActive;
        protected double FLocalCSZenithDeg;
        protected double FLocalCSAzimuthDeg;
        private TA3CoordinateSystemType FCoordSystemType;
        /// <summary>
        /// TA3BarReinforcement from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public override bool Read(FineBinaryReader ar)
        {

            Read(ar, TATDataKind.dk_BarReinforcement);//TA3base
            LVersion = ar.ReadVLI();

            FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
            
            // A user system index follows in the stream only for cst_User; any other type stores 0
            // and reads nothing more.
            if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                FUserCoordSystem = ar.ReadInt32();
            else
                FUserCoordSystem = 0;
            
            int pos = ar.ReadInt32();
            while (pos != (int)TATDataKind.dk_None)
            {
                TATDataKind ownType = TATDataKind.dk_None;
                // Joint and line codes are mapped to their reinforcement kinds before reading; any
                // other code leaves dk_None as the kind passed to the list.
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
                pos = ar.ReadInt32();
            }

            FActive = ar.ReadBoolean();
            // Files before version 2 hold one extra integer per enum name except the last: three
            // names minus one gives two integers that are read and dropped.
            if (LVersion < 2)
                for (int i = 0; i < typeof(TA3BarReinforcemenDataKind).GetEnumNames().Length - 1; i++)
                    ar.ReadInt32();

            // Files before version 3 carry no local axis angles, so both default to 0 degrees.
            if (LVersion < 3)
            {
                FLocalCSZenithDeg = 0d;
                FLocalCSAzimuthDeg = 0d;
            }
            else
            {
                FLocalCSZenithDeg = ar.ReadDouble();
                FLocalCSAzimuthDeg = ar.ReadDouble();

            }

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
