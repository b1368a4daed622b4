/*
 * Reads the spring block shared by joint, line and surface spring properties. Subclasses call Read
 * with their own attribute kind, which is handed on to the property reader. This class then reads,
 * in order, its version, a coordinate system type, an optional user system index, a direction
 * code, an orientation point and a length. After that the subclass reads its own fields.
 */
using System;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3PropertySpring : TA3Property
    {

        // variables
        protected UInt32 SpringVersion;

        protected TA3CoordinateSystemType FCoordSystemType;
        protected Int32 FUserCoordSystem;

        private TA3SpringDirection FDirection;
        private TXYZPt FOrientation;
        private double FLength;


        // methods
        public override Boolean Read(FineBinaryReader ar, TBsObject.TATDataAttrKind DataKind)
        {
            base.Read(ar, DataKind);

            this.SpringVersion = ar.ReadVLI();

            this.FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
            // The user system index is present in the stream only for cst_User; for any other type
            // nothing is consumed and the index is set to 0.
            if (this.FCoordSystemType == TA3CoordinateSystemType.cst_User)
            {
                this.FUserCoordSystem = ar.ReadInt32();
            }
            else
            {
                this.FUserCoordSystem = 0;
            }

            this.FDirection = (TA3PropertySpring.TA3SpringDirection)ar.ReadUInt32();


            // A new point is created on each Read and then filled from the stream, so a reused
            // object does not keep the previous orientation instance.
            this.FOrientation = new TXYZPt(0, 0, 0); 
            FOrientation.Read(ar);

            this.FLength = ar.ReadDouble();

            return true;
        }

        public override String ToString()
        {
            String Res = base.ToString();

            Res += "TATConstructionState :\n" +
                   "LVersion = " + this.SpringVersion.ToString() + "\n";

            return Res;
        }


        /// <summary>
        /// Values match the UInt32 direction code read after the coordinate system fields.
        /// </summary>
        private enum TA3SpringDirection
        {
            sd_PlusX = 0,
            sd_MinusX = 1,
            sd_PlusY = 2,
            sd_MinusY =3,
            sd_PlusZ =4,
            sd_MinusZ = 5,
            sd_Other =6
             

        }


    }
}
