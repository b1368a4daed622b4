/*
 * Reads the common analysis data header from a binary stream, skipping fields that only older
 * versions stored and filling in defaults for fields that newer versions added. The stream order
 * is fixed: base object, version, task type, a tag-terminated list of base objects, the actual
 * load case, monitors, the ID administrator and, from version 6, solver settings. GetTreeItem and
 * ToString present the version, the task type and the base object list.
 */
using System;

namespace WelmeTec
{
    partial class Program
    {
        private partial class TATBaseData : TBsObject
        {
            private enum TATSolverType
            {
                atst_Standard,
                atst_SparseICCG,
                atst_SparseDCG,
                atst_PARDISO
            }

            public enum TATTaskType
            {
                tt_2D,         // 2D平面応力問題
                tt_AxiSymmetric, // 軸対称問題
                tt_3D,         // 3 次元問題
            }

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadVLI();
                // Version 1 stored two strings here; they are read and discarded to keep the
                // stream position aligned.
                if (Version < 2)// Version1対応...1.23sp
                {
                    ar.ReadString();
                    ar.ReadString();
                }
                FTaskType = (TATTaskType)ar.ReadInt32();
                if (Version < 2)//Version1対応
                {
                    ar.ReadInt32();//Analysis
                }
                DataKind = (TATDataKind)ar.ReadInt32();

                BaseObjectList = new TATBaseObjectList();
                // Each kind tag is followed by the records that BaseObjectList.Read consumes for
                // it; the loop ends on dk_None, which is left in DataKind.
                while (DataKind != TATDataKind.dk_None)
                {
                    BaseObjectList.Read(ar, DataKind);
                    DataKind = (TATDataKind)ar.ReadInt32();
                }

                FActualLC = ar.ReadInt32();

                FMonitorCollection = new TBsFastObjectList();
                FMonitorCollection.Read(ar, TATDataAttrKind.dk_ATMonitor);
                FMonitorFocused = ar.ReadInt32();
                if (Version < 3)// Version1, 2 対応
                {
                    // Skips one Int32 for every TATDataKind name but one, so adding a member to
                    // that enum changes how many values old data skips; with 5 names, 4 are
                    // skipped.
                    for (int i = 0; i < Enum.GetNames(typeof(TATDataKind)).Length - 1; i++)
                    {
                        ar.ReadInt32();//FXGridSize
                    }
                }
                FTCCIDAdmin = new TCCIDAdmin();
                FTCCIDAdmin.Read(ar);
                // True for Version 1 to 4.
                TmpLoadRecreateCCID = (Version < 5);

                // Before Version 6 the solver settings are absent, so the standard solver and
                // FGeometricallyNonlinear false are assumed.
                if (Version < 6)
                {
                    FSolverType = TATSolverType.atst_Standard;
                    FGeometricallyNonlinear = false;
                }
                else
                {
                    FSolverType = (TATSolverType)ar.ReadInt32();
                    FGeometricallyNonlinear = ar.ReadBoolean();
                }
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                if (!advanced)
                {//通しはBaseObjectListだけが表示されれば良い
                    return this.BaseObjectList.GetTreeItem(advanced);
                }
                return new TreeItem()
                {
                    Header = "TATBaseData",
                    Items = {
                        GetTreeViewValue("Version", this.Version),
                        GetTreeViewValue("FTaskType", this.FTaskType),
                        this.BaseObjectList.GetTreeItem(advanced),
                    }
                };
            }
            public override string ToString()
            {
                string s = base.ToString();
                s += "TATBaseData :\n" + "Version = " + this.Version.ToString() + "\n" + "FTaskType = " + this.FTaskType.ToString() + "\n";
                // With a null list the null-conditional yields null, which adds nothing to the
                // string.
                s += BaseObjectList?.ToString();
                return s;
            }
            public TATBaseData()
            {
            }
        }
    }
}
