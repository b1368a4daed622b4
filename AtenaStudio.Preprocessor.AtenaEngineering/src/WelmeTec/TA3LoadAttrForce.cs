/*
 * Reads a concentrated force load attribute and turns it into an AmLoadForce condition in the
 * shared DataCenter. Read must run first: it fills the coordinate-system type, the optional user
 * system index, the direction and an orientation point, and Add then uses the direction and the
 * coordinate type. Add sets exactly one force component from its force argument, or none for a
 * direction outside X, Y and Z. It tags the condition with a load case looked up by imported id
 * and appends it to DataCenter.Instance.AmConditions. Subclasses supply the force value from their
 * own stored fields.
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
        // cc_a3Comm
        private class TA3LoadAttrForce : TA3LoadAttr
        {
            // 4以前はVersionと競合するのでここではLVersionと記入
            protected uint LVersion;
            TA3CoordinateSystemType FCoordSystemType;
            int FUserCoordSystem;
            /// <summary>
            /// Created up front because Read fills this instance in place rather than replacing it.
            /// </summary>
            TXYZPt FOrientation = new TXYZPt(0, 0, 0);
            public BcCoordinateSystem GetCoordSystemType()
            {
                // Global and Local map one to one; every other value, including cst_User and any
                // unlisted number cast in by Read, becomes UserCoordinateSystem.
                switch (FCoordSystemType)
                {
                    case TA3CoordinateSystemType.cst_Global:
                        return BcCoordinateSystem.GlobalCoordinateSystem;
                    case TA3CoordinateSystemType.cst_Local:
                        return BcCoordinateSystem.LocalCoordinateSystem;
                    default: //TA3CoordinateSystemType.cst_User
                        return BcCoordinateSystem.UserCoordinateSystem;
                }
            }
            public enum TA3LoadForceDirection { lfd_X, lfd_Y, lfd_Z, lfd_Other }
            public TA3LoadForceDirection FDirection;

            public bool Add(ConditionSubject subjectType, int LoadCaseId, GmObject Geometry, string Name, double force)
            {
                var amForce = new AmLoadForce(subjectType);
                // When several load cases match, the last one whose ImportedId equals LoadCaseId
                // wins; if none matches, Last throws InvalidOperationException, so the load case
                // must be imported before any load attribute is added.
                var Loadcase = DataCenter.Instance.AmLoadCases.Where((p => p.ImportedId == LoadCaseId)).Last();

                amForce.SetLoadCase(Loadcase);
                // All three components are cleared first so that the switch below leaves only the
                // chosen axis active; for lfd_Other no case runs, and the condition carries no
                // active component.
                amForce.ActivateForceX = false;
                amForce.ActivateForceY = false;
                amForce.ActivateForceZ = false;
                amForce.ForceX = 0;
                amForce.ForceY = 0;
                amForce.ForceZ = 0;
                switch (FDirection)
                {
                    case TA3LoadForceDirection.lfd_X:
                        amForce.ActivateForceX = true;
                        amForce.ForceX = force;
                        break;
                    case TA3LoadForceDirection.lfd_Y:
                        amForce.ActivateForceY = true;
                        amForce.ForceY = force;
                        break;
                    case TA3LoadForceDirection.lfd_Z:
                        amForce.ActivateForceZ = true;
                        amForce.ForceZ = force;
                        break;
                }
                amForce.CoordinateSystem = GetCoordSystemType();
                // For example, Name "Support", a geometry Id that prints as 12 and LoadCaseId 3
                // give "Support 12 Force LC3".
                amForce.Name = Name + " " + Geometry.Id + " Force" + " LC" + LoadCaseId;
                if (amForce.Name == null)
                {
                    return false;
                }
                if (Geometry != null)
                {
                    amForce.AddGeometrySubject(Geometry);
                }

                DataCenter.Instance.AmConditions.Add(amForce);
                return true;
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);

                // Order matters: base fields, then this level's version, coordinate type, optional
                // user system, direction and orientation, exactly as stored.
                LVersion = ar.ReadVLI();
                this.FCoordSystemType = (TA3CoordinateSystemType)ar.ReadUInt32();
                // The user system index is present in the stream only for cst_User; for other
                // types nothing is read and the index is set to 0.
                if (this.FCoordSystemType == TA3CoordinateSystemType.cst_User)
                {
                    FUserCoordSystem = ar.ReadInt32();
                }
                else
                {
                    FUserCoordSystem = 0;
                }
                this.FDirection = (TA3LoadForceDirection)ar.ReadUInt32();
                this.FOrientation.Read(ar);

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

            public override string ToString()
            {
                return base.ToString() + "TATConstructionState :\nLVersion = " + this.LVersion.ToString() + "\n";
            }
        }
    }
}
