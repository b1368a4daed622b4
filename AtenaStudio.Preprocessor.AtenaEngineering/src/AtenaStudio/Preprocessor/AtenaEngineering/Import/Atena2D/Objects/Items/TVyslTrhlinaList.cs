/*
 * Reads a grouped list of TVyslTrhlina records. A header of six doubles in min/max pairs and three
 * long strings comes first, then count and a group total. For each group, records are read while a
 * leading boolean marker is true. The groups end up in FArr as an array with one list per group,
 * and any of those lists may be empty.
 */
using System;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Items
{
    class TVyslTrhlinaList : TFineObject
    {
        /// <summary>
        /// One record; the nested reader is called only from the group loop in the outer Read.
        /// </summary>
        class TVyslTrhlina
        {
            int prvek;
            int integpt;
            TXYZPt normala;
            TXYPt pt1;
            TXYPt pt2;
            bool rovnobezna;
            double velikost, otevreni, sigma_n, sigma_t;

            /// <summary>
            /// Reads an ignored integer, two integers, a three-coordinate point, two more points, a
            /// boolean and four doubles, in that order; it always returns true.
            /// </summary>
            public bool Read(FineBinaryReader ar)
            {
                // This leading 32-bit value is discarded, but it must still be consumed so the
                // fields after it line up.
                ar.ReadInt32();

                prvek = ar.ReadInt32();
                integpt = ar.ReadInt32();
                // Each point is created with zero coordinates and then given the reader to fill
                // itself in.
                normala = new TXYZPt(0d, 0d, 0d);
                normala.Read(ar);
                pt1 = new TXYPt(0d, 0d, 0d);
                pt1.Read(ar);
                pt2 = new TXYPt(0d, 0d, 0d);
                pt2.Read(ar);
                rovnobezna = ar.ReadBoolean();
                velikost = ar.ReadDouble();
                otevreni = ar.ReadDouble();
                sigma_n = ar.ReadDouble();
                sigma_t = ar.ReadDouble();

                return true;
            }
        }

        public UInt32 Version;
        double min_otevreni, max_otevreni, min_sigma_n, max_sigma_n, min_sigma_t, max_sigma_t;
        string jed_otevreni, jed_sigma_n, jed_sigma_t;
        int count;
        List<TVyslTrhlina>[] FArr;

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();

            min_otevreni = ar.ReadDouble();
            max_otevreni = ar.ReadDouble();
            min_sigma_n = ar.ReadDouble();
            max_sigma_n = ar.ReadDouble();
            min_sigma_t = ar.ReadDouble();
            max_sigma_t = ar.ReadDouble();

            jed_otevreni = ar.ReadLongString();
            jed_sigma_n = ar.ReadLongString();
            jed_sigma_t = ar.ReadLongString();

            // count is stored but does not drive the loop below; min_index, read next, does.
            count = ar.ReadInt32();

            // min_index is the number of groups; zero or a negative value leaves FArr as an empty
            // array.
            Int32 min_index = ar.ReadInt32();

            List<List<TVyslTrhlina>> lists = new List<List<TVyslTrhlina>>();

            // Each group is a run of records ended by a false boolean: true, record, true, record,
            // false gives a group of two, and a lone false gives an empty group.
            for (int i = 0; i < min_index; i++)
            {
                List<TVyslTrhlina> list = new List<TVyslTrhlina>();

                while (ar.ReadBoolean())
                {
                    TVyslTrhlina item = new TVyslTrhlina();
                    item.Read(ar);
                    list.Add(item);
                }

                lists.Add(list);
            }

            FArr = lists.ToArray();

            return true;
        }
    }
}
