/*
 * Reads a property record whose attributes are stored as a list of entries of the kind given by
 * the caller, and appends attribute ids passed to Add later.
 */
using System;
using System.CodeDom.Compiler;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3Property : TBsObject
    {

        #region Properties

        protected uint Version;
        public TBsFastObjectList FAttrList;
        #endregion

        #region Methods

        /// <summary>
        /// FAttrList is created only by Read, so Read must run before Add; the id is appended only
        /// when the base Add succeeds.
        /// </summary>
        public override bool Add(int Id)
        {
            if (!base.Add())
                return false;

            FAttrList.Add(Id);

            return true;
        }

        public virtual bool Read(FineBinaryReader ar, TBsObject.TATDataAttrKind DataKind)
        {
            base.Read(ar);
            Version = ar.ReadVLI();
            FAttrList = new TBsFastObjectList();
            FAttrList.Read(ar, DataKind, false, TBsObject.TATDataKind.dk_None, TATLoadCase.TATLoadCaseCode.lcc_None);

            return true;
        }

        public override string ToString()
        {
            string s = base.ToString();
            s += "TATBase :\n" +
                "Version = " + Version.ToString() + "\n" +
                "FAttrList = " + FAttrList?.ToString() + "\n";
            return s;
        }
        #endregion
    }
}
