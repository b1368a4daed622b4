/*
 * Reads a version and a count, then that many TFineError records in sequence into FErrorList. It
 * does not derive from TFineObject, so no inherited part is read before the version.
 */
using System;
using System.Collections.Generic;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Lists
{
   class TFineErrorList
    {
        public UInt32 Version;
        int count;
        TFineError[] FErrorList;

        public virtual bool Read(FineBinaryReader ar)
        {

            Version = ar.ReadUInt32();

            count = ar.ReadInt32();

            // For a count of zero or less nothing more is read, and FErrorList stays null rather
            // than empty.
            if (count > 0)
            {
                List<TFineError> errors = new List<TFineError>();

                for (int i = 0; i < count; i++)
                {
                    TFineError error = new TFineError();
                    error.Read(ar);
                    errors.Add(error);
                }

                FErrorList = errors.ToArray();
            }
            return true;
        }

    }
}
