/*
 * Reads a joint force load attribute that adds one scalar value after the fields of
 * TA3LoadAttrForce. Read runs the base chain first, then reads this level's version and the value.
 * The four-argument Add passes that value, multiplied by 1e6, to the inherited Add, which builds
 * the condition along the stored direction.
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
using AtenaStudio.Preprocessor.Data.AnalyticModel.AmTypes;
using AtenaStudio.Preprocessor.Collections.AnalyticModel;

namespace WelmeTec
{
    partial class Program
    {
        private class TA3LoadAttrForceJoint : TA3LoadAttrForce
        {
            // 4以前はVersionと競合するのでここではLVersionと記入
            protected uint LVersion;

            /// <summary>
            /// Stays 0.0 until Read runs, so Add before Read creates a zero force.
            /// </summary>
            double FValue = 0.0;

            public bool Add(ConditionSubject subjectType, int LoadCaseId, GmObject Geometry, string Name)
            {
                // For example, FValue 0.25 becomes a force of 250000 on the chosen axis.
                return Add(subjectType, LoadCaseId, Geometry, Name, FValue * 1e6);
            }
            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                // Read after the base class, so this level's version follows the base orientation
                // point in the stream.
                this.LVersion = ar.ReadVLI();
                this.FValue = ar.ReadDouble();

                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem tree = new TreeItem()
                {
                    Header = "TA3PropertyMacroelement",
                };
                // The nested base item comes from TA3LoadAttrForce.GetTreeItem, which is bound at
                // compile time because GetTreeItem is not virtual.
                if (advanced)
                {
                    tree.Items.Add(base.GetTreeItem(advanced));//Base
                    tree.Items.Add(GetTreeViewValue("LVersion", this.LVersion));
                }
                return tree;
            }

            public override string ToString()
            {
                return base.ToString() + "TATConstructionState :\nLVersion = " + this.LVersion.ToString() + "\n";
            }
        }
    }
}
