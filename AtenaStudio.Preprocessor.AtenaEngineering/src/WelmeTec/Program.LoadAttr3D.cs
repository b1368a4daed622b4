/*
 * Defines the base record for load attributes read from a binary stream. Read first lets TBsObject
 * consume its part, then takes this level's variable-length version number. Subclasses call this
 * Read before reading their own fields, so the stream holds one version header per class level,
 * outermost first. GetTreeItem and ToString likewise wrap the base output with this level's
 * version.
 */
using System;
using AtenaStudio.Common.DataModel;
using AtenaStudio.Common.DataModel.Ovk;
using AtenaStudio.Common.Utilities.Event;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Collections.AnalyticModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.AnalyticModel.AmTypes;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.State;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.AnalyticModel.AmModel;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel.AmAnalysisCondition;

namespace WelmeTec
{
    partial class Program
    {
        private class TA3LoadAttr : TBsObject
        {
            protected uint Version;

            public override bool Read(FineBinaryReader ar)
            {
                base.Read(ar);
                Version = ar.ReadVLI();
                return true;
            }
            public TreeItem GetTreeItem(bool advanced = false)
            {
                TreeItem tree = new TreeItem()
                {
                    Header = "TA3PropertyMacroelement",
                };
                // Without advanced the item has only its header; with it, the base tree and this
                // level's version are nested beneath it.
                if (advanced)
                {
                    tree.Items.Add(base.GetTreeItem(advanced));//Base
                    tree.Items.Add(GetTreeViewValue("LVersion", this.Version));
                }
                return tree;
            }

            public override string ToString()
            {
                return base.ToString() + "TATConstructionState :\nLVersion = " + this.Version.ToString() + "\n";
            }
        }
    }
}
