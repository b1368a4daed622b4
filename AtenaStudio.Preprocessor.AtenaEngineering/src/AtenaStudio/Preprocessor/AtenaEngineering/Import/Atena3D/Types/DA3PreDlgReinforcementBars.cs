/*
 * Holds a bar diameter and count from a versioned record. The zero-default constructor gives a
 * placeholder for records that carry no bar data.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    class DA3PreDlgReinforcementBars
    {
        private uint LVersion;
        public double Diameter;
        private double Count;

        public DA3PreDlgReinforcementBars(double _Diameter = 0, double _Count = 0)
        {
            Diameter = _Diameter;
            Count = _Count;
        }
        public bool Read(FineBinaryReader ar)
        {
            LVersion = ar.ReadVLI();
            Diameter = ar.ReadDouble();
            // Versions below 2 store the count as a 32-bit integer, so 5 becomes 5.0; later
            // versions store a double.
            if (LVersion < 2)
                Count = Convert.ToDouble(ar.ReadInt32());
            else
                Count = ar.ReadDouble();
            return true;
        }

    }
}
