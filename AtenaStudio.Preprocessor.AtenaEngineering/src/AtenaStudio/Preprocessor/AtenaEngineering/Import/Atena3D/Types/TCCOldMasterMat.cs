/*
 * Reads two fixed-layout material records from the binary stream, each a UInt32 Size followed by
 * doubles, and renders them as text.
 */
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{ 
    internal class TCCGenerMaterialRecord1
    {
        private UInt32 Size;
        private Double Rcu;
        /// <summary>
        /// Fields are read in the order Size, then Rcu, and the value of Size does not change how
        /// much is read.
        /// </summary>
        public bool Read(FineBinaryReader ar)
        {
            Size = ar.ReadUInt32();
            Rcu = ar.ReadDouble();
            return true;
        }
        public override String ToString()
        {
            // The base is System.Object, so the text starts with the full type name, followed
            // directly by the label with no separator.
            String S = base.ToString();
            S = S +"TCCGenerMaterialRecord1 :\nSize = " + Size.ToString() + "\nRcu = " + Rcu.ToString() + "\n";
            return S;
        }
    }
    internal class TCCGenerMaterialRecord2
    {
        private UInt32 Size;
        private Double E;
        private Double Mu;
        private Double Phi;
        private Double C;
        /// <summary>
        /// Reads Size, then E, Mu, Phi and C in that order, and consumes the same amount whatever
        /// Size holds.
        /// </summary>
        public bool Read(FineBinaryReader ar)
        {
            Size = ar.ReadUInt32();
            E = ar.ReadDouble();
            Mu = ar.ReadDouble();
            Phi = ar.ReadDouble();
            C = ar.ReadDouble();
            return true;
        }
        public override String ToString()
        {
            String S = base.ToString();
            S = S + "TCCGenerMaterialRecord1 :\nSize = " + Size.ToString() + "\nE = " + E.ToString() + "\nMu = " + Mu.ToString()+"\nPhi = "+Phi.ToString()+"\nC = "+C.ToString()+  "\n";
            return S;
        }
    }
}
