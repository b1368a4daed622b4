/*
 * Reads a self-weight load attribute and turns it into an AmWeight condition; the attribute adds
 * only its own version number to the TA3LoadAttr fields. Add needs no magnitude: it attaches the
 * matching load case and the geometry, then appends the condition to
 * DataCenter.Instance.AmConditions. Like the other load attributes, Read consumes the stream in
 * base-then-own order.
 */
using System.Linq;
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
        class TA3LoadAttrSelfWeight : TA3LoadAttr
        {
            // 4以前はVersionと競合するのでここではLVersionと記入
            protected uint LVersion;
            public bool Add(ConditionSubject subjectType, int LoadCaseId, GmObject Geometry, string Name)
            {
                var subject = new AmWeight(subjectType);


                // Picks the last load case with the given ImportedId; with no match Last throws,
                // so load cases must exist before weights are added.
                var Loadcase = DataCenter.Instance.AmLoadCases.Where((p => p.ImportedId == LoadCaseId)).Last();

                subject.SetLoadCase(Loadcase);
                // For example, Name "Slab", a geometry Id that prints as 4 and LoadCaseId 1 give
                // "Slab 4 Weight LC1".
                subject.Name = Name + " " + Geometry.Id + " Weight" + " LC" + LoadCaseId;
                if (subject.Name == null)
                {
                    return false;
                }
                if (Geometry != null)
                {
                    subject.AddGeometrySubject(Geometry);
                }

                DataCenter.Instance.AmConditions.Add(subject);
                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                // This LVersion is separate from the Version that TA3LoadAttr.Read fills, so both
                // values are kept.
                LVersion = ar.ReadVLI();

                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem tree = new TreeItem()
                {
                    Header = "TA3PropertyMacroelement",
                };
                // With advanced, the TA3LoadAttr tree is nested before this level's version.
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
