/*
 * Reads a reinforcement line as two end-joint indices on top of the owned-reinforcement record,
 * then turns it into a straight geometric curve. Add finds both end points among the imported
 * GmPoints by encoded IDs, so the matching reinforcement joints must already be in GmPoints.
 */
using AtenaStudio.Preprocessor.Commands;

using AtenaStudio.Preprocessor.Data.GeometricModel;

using AtenaStudio.Preprocessor.AtenaEngineering.Import;

using AtenaStudio.Preprocessor.Data.Storage;

using AtenaStudio.Preprocessor.Data.AnalyticModel;



using AtenaStudio.Preprocessor.Settings;




using AtenaStudio.Preprocessor.Collections;

using CALMENO.GeometryLibrary;



using System;




using System.Linq;

using System.Linq.Expressions;

using System.Windows;



using AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TA3ReinfLine : TA3ReinfOwnedBase
    {
        protected uint LVersion = 0U;

        public int FJointBeg = 0;

        public int FJointEnd = 0;

        

        public override bool Add(int Id)
        {
            // IDs put the one-based owner index in the upper bits and a one-based joint index in
            // the lower bits. For example, Id 0 and FJointBeg 2 give (1 << 16) ^ 3 = 65539.
            int JointBegId = ((Id + 1) << 16) ^ (FJointBeg + 1);
            int JointEndId = ((Id + 1) << 16) ^ (FJointEnd + 1);
            // Last takes the most recently added match and throws if there is none.
            GmPoint PointBeg = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == JointBegId).Last();
            GmPoint PointEnd = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == JointEndId).Last();
            // The curve's ImportedId uses the same owner shift combined with FNumber.
            GmLineCurve LineCurve = new GmLineCurve(PointBeg, PointEnd) { ImportedId = ((Id + 1) << 16) ^ FNumber, Name = "ReinfLine " + FNumber + " - " + Id };
            DataCenter.Instance.GmCurves.Add(LineCurve);
            return true;
        }
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            LVersion = ar.ReadVLI();
            FJointBeg = ar.ReadInt32();
            FJointEnd = ar.ReadInt32();

            return true;
        }
        public override string ToString()
        {
            String result = base.ToString();
            result += "TATConstructionState :\nLVersion = " + LVersion + "\n";

            return result;
        }


    }
}
