/*
 * Reads a monitor definition from a binary stream and turns it into a point monitor in the
 * analytic model. Read fills the fields in stream order, with some steps depending on the record's
 * version. Add maps the stored kind, value name and item name onto an AmMonitor, attaches it to a
 * GmPoint at the stored coordinates and adds it to DataCenter.Instance.AmMonitors. Read must run
 * before Add, since Add uses only what Read stored.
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





using System.Linq.Expressions;

using System.Windows;


namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATMonitor : TBsObject
    {
        protected uint LVersion = 0U;

        private int FNumber;
        private bool FSelected;
        private string FName;

        private TATMonitorKind FKind;

        private TATDataKindTopological FTopoDataKind;

        private string FValue;

        private string FItem;

        private TATMonitorMinMaxRange FMinMaxRange;

        private int FValueTopoItem;

        private int FFirstStep;

        private string FCCUID;
        private int FCCID;

        private TBsFastObjectList FMinMaxItems = new TBsFastObjectList();

        private TXYZPt FValuePoint = new TXYZPt(0, 0, 0);

        //////////////////////////////////////

        public override bool Add()
        {
            // The nearest-element kind comes from FKind, while the element type is fixed to solid
            // elements. The subject point is found or created from FValuePoint.
            AmMonitor Monitor = new AmMonitor(MonitorSubject.Point)
            {
                Name = FName
            };

            Monitor.OutputDataType = GetOutputDataType();
            Monitor.NearestElement = GetNearestElementType();
            Monitor.NearestElementType = NearestElementType.Solid;
            GmPoint TempPoint = GetPoint(Monitor);
            if (TempPoint == null)
                return false;
            Monitor.AddGeometrySubject(TempPoint, true);
            SetComponent(Monitor);

            DataCenter.Instance.AmMonitors.Add(Monitor);

            return true;
        }

        /// <summary>
        /// The integer values match the stored ones, because Read casts raw 32-bit integers to
        /// these enums.
        /// </summary>
        enum TATMonitorMinMaxRange
        {
            mmmr_All = 0,
            mmmr_Selected = 1,
        }

        /// <summary>
        /// Members are numbered 0 to 7 implicitly and are cast from a stored integer, so reordering
        /// them changes how existing files are read.
        /// </summary>
        enum TATDataKindTopological
        {
            dk_Macroelement,
            dk_Contact,
            dk_BarReinforcement,
            dk_Cable,
            dk_PlaneReinforcement,
            dk_JointSpring,
            dk_LineSpring,
            dk_SurfaceSpring,
        }

        /// <summary>
        /// Also cast from a stored integer, so the member order is part of the file format.
        /// </summary>
        enum TATMonitorKind
        {
            mk_None,              // neurčeno
            mk_Global,            // globální proměnné
            mk_MaxNodes,          // horní mez výpočtu ve všech uzlech      
            mk_MinNodes,          // dolní mez výpočtu ve všech uzlech
            mk_MaxElements,       // horní mez výpočtu ve všech konečných prvcích
            mk_MinElements,       // dolní mez výpočtu ve všech konečných prvcích
            mk_MaxElementNodes,   // horní mez výpočtu ve všech uzlech konečných prvků
            mk_MinElementNodes,   // dolní mez výpočtu ve všech uzlech konečných prvků
            mk_MaxElementInternalPoints,   // horní mez výpočtu ve vnitřních bodech konečných prvků
            mk_MinElementInternalPoints,   // dolní mez výpočtu ve vnitřních bodech konečných prvků
            mk_ValueNode,
            mk_ValueElement,
            mk_ValueElementNode,
            mk_ValueElementInternalPoint,
        }

        private NearestElement GetNearestElementType()
        {
            // Node kinds map to Node and internal-point kinds map to IP. The element and
            // element-node kinds, such as mk_MaxElements or mk_ValueElementNode, fall to the
            // default and get No, as mk_None and mk_Global do.
            switch (this.FKind)
            {
                case TATMonitorKind.mk_MaxNodes:
                case TATMonitorKind.mk_MinNodes:
                case TATMonitorKind.mk_ValueNode: return NearestElement.Node;
                case TATMonitorKind.mk_MaxElementInternalPoints:
                case TATMonitorKind.mk_MinElementInternalPoints:
                case TATMonitorKind.mk_ValueElementInternalPoint: return NearestElement.IP;
                case TATMonitorKind.mk_None:
                case TATMonitorKind.mk_Global: return NearestElement.No;
                default: return NearestElement.No;
            }
        }

        private OutputDataType GetOutputDataType()
        {
            // Exact, case-sensitive string match. Any other text, null included, gives
            // Displacements.
            if (FValue == "Displacements")
                return OutputDataType.Displacements;
            if (FValue == "External_Forces")
                return OutputDataType.ExternalForces;
            if (FValue == "Reactions")
                return OutputDataType.Reactions;
            return OutputDataType.Displacements; // Default
        }

        private bool SetComponent(AmMonitor monitor)
        {
            // Sets at most one component flag, chosen by an exact match on FItem, and returns
            // true. For any other text it sets nothing and returns false.
            if (FItem == "Component 1")
                return monitor.Component1 = true;
            if (FItem == "Component 2")
                return monitor.Component2 = true;
            if (FItem == "Component 3")
                return monitor.Component3 = true;
            return false;
        }
        private GmPoint GetPoint(AmMonitor monitor)
        {
            foreach(GmPoint p in DataCenter.Instance.GmPoints)
            {
                // Uses exact floating-point equality on all three coordinates, and the first
                // matching point in GmPoints wins. A point that differs only by rounding does not
                // match.
                if ((p.X == this.FValuePoint.X) && (p.Y == this.FValuePoint.Y) && (p.Z == this.FValuePoint.Z))
                    return p;
            }
            // With no match, a new point is created at these coordinates and added to GmPoints, so
            // later lookups can find it.
            GmPoint result = new GmPoint(new CcPoint3d(this.FValuePoint.X, this.FValuePoint.Y, this.FValuePoint.Z), null);
            DataCenter.Instance.GmPoints.Add(result);
            return result;
        }
        //////////////////////////////////////

        public override bool Read(FineBinaryReader ar)
        {
            // The fields follow the base object's fields in exactly this order, and any change
            // here shifts every later value.
            base.Read(ar);

            LVersion = ar.ReadVLI();
            FNumber = ar.ReadInt32();
            FSelected = ar.ReadBoolean();
            FName = ar.ReadString();

            FKind = (TATMonitorKind)ar.ReadInt32();
            FTopoDataKind = (TATDataKindTopological)ar.ReadInt32();

            FValue = ar.ReadString();
            FItem = ar.ReadString();

            // Records before version 3 hold an extra double here, which is read and discarded to
            // keep the stream aligned.
            if (LVersion < 3)
                ar.ReadDouble();

            FMinMaxRange = (TATMonitorMinMaxRange)ar.ReadInt32();
            FMinMaxItems.Read(ar);

            FValueTopoItem = ar.ReadInt32();
            FValuePoint.Read(ar);
            FFirstStep = ar.ReadInt32();
            FCCUID = ar.ReadString();
            // FCCID is stored in 16 bits before version 2 and in 32 bits from then on. Example:
            // version 1 reads the extra double and a 16-bit ID, version 2 reads the double and a
            // 32-bit ID, and version 3 reads only a 32-bit ID.
            if (LVersion < 2)
                FCCID = ar.ReadUInt16();
            else
                FCCID = ar.ReadInt32();

            return true;
        }
        public override string ToString()
        {
            String result = base.ToString();
            result += "TATBase :\nVersion = " + LVersion + "\n";

            return result;
        }
    }
}
