/*
 * Reads a macroelement record: TA3Base consumes the header and the macroelement property block.
 * This class then reads its version, the mesh group, the coordinate system choice, a list of kind
 * and id pairs ended by the mdk_None code, the active flag, and local axis angles that depend on
 * the version.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Macroelement in 3D body
    /// </summary>
    class TA3Macroelement : TA3Base
    {
        protected uint LVersion;
        protected double FLocalCSZenithDeg;
        protected double FLocalCSAzimuthDeg;
        protected int FMeshGroup;
        protected int FUserCoordSystem;
        protected int[] FFocused;
        protected bool FActive;

        private TA3CoordinateSystemType FCoordSystemType;
        public override bool Add(int Id)
        {
            if (!base.Add(Id))
                return false;

            return true;
        }

        /// <summary>
        /// Its name count sizes FFocused and the legacy skip: five names minus one gives four
        /// entries.
        /// </summary>
        enum TA3MacroelementDataKind
        {
            mdk_Joint,
            mdk_Line,
            mdk_Surface,
            mdk_Opening,
            mdk_None = -1
        }

        public override bool Read(FineBinaryReader ar)
        {

            Read(ar, TATDataKind.dk_Macroelement);

            LVersion = ar.ReadVLI();

            FMeshGroup = ar.ReadInt32();


            FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();

            // A user system index follows only for cst_User; any other type stores 0.
            if (FCoordSystemType == TA3CoordinateSystemType.cst_User)
                FUserCoordSystem = ar.ReadInt32();
            else
                FUserCoordSystem = 0;
            FFocused = new int[typeof(TA3MacroelementDataKind).GetEnumNames().Length - 1];
            // Each entry is a kind code followed by an id, and the next code is read after the id,
            // so the stream must end the list with -1.
            int pos = ar.ReadInt32();
            while (pos != (int)TA3MacroelementDataKind.mdk_None)
            {
                int Id = ar.ReadInt32(); 
                pos = ar.ReadInt32(); 
            }

            FActive = ar.ReadBoolean();
            if (LVersion < 2)
                for (int i = 0; i < typeof(TA3MacroelementDataKind).GetEnumNames().Length - 1; i++)
                    ar.ReadInt32();

            // Version 3 and later carry the zenith and azimuth angles in degrees; older files
            // default both to 0.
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
