/*
 * Reads a surface force load attribute with the same layout as the line variant: base
 * TA3LoadAttrForce fields, then its own version, a force type, a continuous kind and one
 * continuous value. Add scales the value by 1e6 and hands it to the inherited Add, which applies
 * it along the direction read by the base class.
 */
using AtenaStudio.Part;
using AtenaStudio.Common.Utilities.Math;
using AtenaStudio.Common.DataModel;
using AtenaStudio.Common.DataModel.Geometry;
using AtenaStudio.Common.DataModel.Geometry.Components;
using AtenaStudio.Common.DataModel.Ovk;
using AtenaStudio.Common.Geometry;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.State;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Common.Modularization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Shapes;
using AtenaStudio.Preprocessor.Data.ExtensionPackage;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel.AmModel;
using AtenaStudio.Preprocessor.Data.ConditionsLink;
using static AtenaStudio.Preprocessor.Settings.ConditionSetting;
using System.Windows.Media;
using System.Security.Policy;

namespace WelmeTec
{
    partial class Program
    {
        private partial class TA3LoadAttrForceSurface : TA3LoadAttrForce
        {
            // 4以前はVersionと競合するのでここではLVersionと記入
            protected uint LVersion;

            /// <summary>
            /// Single-member enum; the cast in Read stores whatever number the stream holds.
            /// </summary>
            enum TA3LoadForceSurfaceContinuousKind { lflck_Longitude }
            TA3LoadForceSurfaceType FForceType;
            TA3LoadForceSurfaceContinuousKind FForceContinuousKind;
            double FValueContinuous1;

            public bool Add(ConditionSubject subjectType, int LoadCaseId, GmObject Geometry, string Name)
            {
                // For example, FValueContinuous1 0.004 gives 4000; the value is 0 if Add runs
                // before Read.
                return Add(subjectType, LoadCaseId, Geometry, Name, FValueContinuous1 * 1e6);
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                LVersion = ar.ReadVLI();

                // The type and kind are consumed in this order before the double; skipping either
                // would shift every later read.
                FForceType = (TA3LoadForceSurfaceType)ar.ReadUInt32();
                FForceContinuousKind = (TA3LoadForceSurfaceContinuousKind)ar.ReadUInt32();
                FValueContinuous1 = ar.ReadDouble();

                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem tree = new TreeItem()
                {
                    Header = "TA3PropertyMacroelement",
                };
                if (advanced)
                {
                    tree.Items.Add(base.GetTreeItem(advanced));//Base
                    tree.Items.Add(GetTreeViewValue("LVersion", this.LVersion));
                }
                return tree;
            }

            /// <summary>
            /// Only this level's version is appended, so the text has one version line per class
            /// level from TBsObject down.
            /// </summary>
            public override string ToString()
            {
                return base.ToString() + "TATConstructionState :\nLVersion = " + this.LVersion.ToString() + "\n";
            }
        }
    }
}
