/*
 * Reads and holds the shared part of 3D body objects: the TATBase header, a format version, and
 * one optional property block whose type is picked by the data kind the caller passes. Subclasses
 * call Read(ar, kind) with their own kind, so the matching property object is created on first use
 * and filled. The parameterless Read passes dk_None, which reads no property block. Add registers
 * the object through TATBase and then passes the id to the macroelement and bar reinforcement
 * properties when they exist.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Child-owned descentants of TATBase with special properties (macroelement, bar reinforcement, contact, spring, cable...)
    /// </summary>
    class TA3Base : TATBase
    {
        /// <summary>
        /// Format version of this layer, read as a variable-length integer right after the TATBase
        /// header.
        /// </summary>
        protected uint ver_TA3Base;
        private TA3PropertyMacroelement FA3PropertyMacroelement;
        private TA3PropertyContact FA3PropertyContact;
        public TA3PropertyBarReinforcement FA3PropertyBarReinforcement;
        private TA3PropertyCable FA3PropertyCable;
        private TA3PropertyPlaneReinforcement FA3PropertyPlaneReinforcement;
        private TA3PropertyJointSpring FA3PropertyJointSpring;
        private TA3PropertyLineSpring FA3PropertyLineSpring;
        private TA3PropertySurfaceSpring FA3PropertySurfaceSpring;
 
        /// <summary>
        /// TA3Base 
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public override bool Add(int Id)
        {
            // Registration stops and reports false if the TATBase step fails, before any property
            // is touched.
            if (!base.Add())
                return false;
            // Only these two property kinds take the id; the other properties are not involved in
            // Add.
            if (FA3PropertyMacroelement != null)
                FA3PropertyMacroelement.Add(Id);
            if (FA3PropertyBarReinforcement != null)
                FA3PropertyBarReinforcement.Add(Id);
            return true;
        }
        /// <summary>
        /// TA3Base from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public override bool Read(FineBinaryReader ar)
        {
            return Read(ar, TATDataKind.dk_None);
        }

        /// <summary>
        /// TA3Base from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <param name="DataKind"></param>
        /// <returns></returns>
        public bool Read(FineBinaryReader ar, TATDataKind DataKind)
        {
            // Stream order is fixed: the TATBase header, this layer's version, the kind-specific
            // property block, then one trailing Int32 that is read and discarded.
            base.Read(ar);
            ver_TA3Base = ar.ReadVLI();
            // For example, dk_Cable creates FA3PropertyCable if it is null and lets it read its
            // block; a kind with no case, such as dk_None, goes straight to the trailing integer.
            switch (DataKind)
            {
                case TATDataKind.dk_Macroelement:
                    {
                        // Each property is created lazily and reused, so reading twice with the
                        // same kind refills the existing object.
                        if (FA3PropertyMacroelement == null)
                            FA3PropertyMacroelement = new TA3PropertyMacroelement();
                        FA3PropertyMacroelement.Read(ar);
                        break;
                    }
                case TATDataKind.dk_Contact:
                    {
                        if (FA3PropertyContact == null)
                            FA3PropertyContact = new TA3PropertyContact();
                        FA3PropertyContact.Read(ar);
                        break;
                    }
                case TATDataKind.dk_BarReinforcement:
                    {
                        if (FA3PropertyBarReinforcement == null)
                            FA3PropertyBarReinforcement = new TA3PropertyBarReinforcement();
                        FA3PropertyBarReinforcement.Read(ar);
                        break;
                    }
                case TATDataKind.dk_Cable:
                    {
                        if (FA3PropertyCable == null)
                            FA3PropertyCable = new TA3PropertyCable();
                        FA3PropertyCable.Read(ar);
                        break;
                    }
                case TATDataKind.dk_PlaneReinforcement:
                    {
                        if(FA3PropertyPlaneReinforcement == null)
                            FA3PropertyPlaneReinforcement = new TA3PropertyPlaneReinforcement();
                        FA3PropertyPlaneReinforcement.Read(ar);
                        break;
                    }
                case TATDataKind.dk_JointSpring:
                    {
                        if (FA3PropertyJointSpring == null)
                            FA3PropertyJointSpring = new TA3PropertyJointSpring();
                        FA3PropertyJointSpring.Read(ar);
                        break;
                    }
                case TATDataKind.dk_LineSpring:
                    {
                        if(FA3PropertyLineSpring == null)
                            FA3PropertyLineSpring = new TA3PropertyLineSpring();
                        FA3PropertyLineSpring.Read(ar);
                        break;
                    }
                case TATDataKind.dk_SurfaceSpring:
                    {
                        if(FA3PropertySurfaceSpring == null)
                            FA3PropertySurfaceSpring = new TA3PropertySurfaceSpring(); 
                        FA3PropertySurfaceSpring.Read(ar);
                        break;
                    }
            }
            // This integer has to be consumed even though it is not stored, or every later field
            // would be read out of position.
            ar.ReadInt32();
            return true;
        }
        public override string ToString()
        {
            return base.ToString() +
                $"TATConstructionState :\n" +
                $"LVersion = {ver_TA3Base}\n";
        }


    }
}
