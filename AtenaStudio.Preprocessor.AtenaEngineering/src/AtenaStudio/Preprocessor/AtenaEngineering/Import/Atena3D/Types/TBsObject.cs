/*
 * Defines the base record shared by the importer's types and the enums that select what a list
 * holds. Read consumes the common header: a UInt16 sign, a variable-length version, and then, from
 * version 2 on, a flag saying whether an instance GUID follows. Derived readers call it before
 * reading their own fields. The Add overloads are no-op hooks that return true and can be
 * overridden by subclasses.
 */
using AtenaStudio.Preprocessor.UserInterface;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    public class TBsObject
    {
        protected UInt16 SignStored;
        private UInt32 Version;
        protected bool IsInstanceID;
        protected TGUID InstanceID;
        public virtual bool Add()
        {
            return (true);
        }
        public virtual bool Add(int LoadCaseId)
        {
            return (true);
        }
        public virtual bool Read(FineBinaryReader ar)
        {
            // Progress is reported only when the stream position divided by 100 leaves remainder 0
            // modulo 321. This holds for positions 0 to 99, 32100 to 32199, and so on. The long
            // position is cast to int first, and the raw position is what gets reported.
            if (((int)ar.BaseStream.Position / 100 % 321) == 0)
            {
                ProgressReporter.Value((int)ar.BaseStream.Position);
                ProgressReporter.Text($"{ar.BaseStream.Position}");
                ProgressReporter.Update();
            }
            SignStored = ar.ReadUInt16();
            Version = ar.ReadVLI();
            // Streams with version 0 or 1 carry no flag, so IsInstanceID is forced to false and no
            // GUID is read.
            if (Version >= 2)
            {
                IsInstanceID = ar.ReadBoolean();
            }
            else
            {
                IsInstanceID = false;
            }
            if (IsInstanceID)
            {
                InstanceID = new TGUID("");
                InstanceID.Read(ar);
            }
            return true;
        }
        public override String ToString()
        {
            // SignStored prints in hex with at least two digits; for example, 0x1A2B prints as
            // 1A2B and 0x5 as 05.
            String S = "TBsObject :\nSignStored = " + SignStored.ToString("X2") + "\nVersion = " + Version.ToString() + "\nIsInstanceID = " + IsInstanceID.ToString() + "\n";
            if(IsInstanceID)
            {
                S += "InstanceID = "+InstanceID?.ToString() + "\n";
            }
            return S;
        }
        /// <summary>
        /// Values 0 to 18 select the branch in TBsFastObjectList.Read. dk_None is -1 and matches no
        /// branch.
        /// </summary>
        public enum TATDataAttrKind
        {
            dk_A3PropertyAttrMacroelement, 
            dk_A3PropertyAttrContact,
            dk_A3PropertyBarReinforcement,
            dk_A3PropertyCable,
            dk_A3PropertyPlaneReinforcement,
            dk_A3PropertyJointSpring,
            dk_A3PropertyLineSpring,
            dk_A3PropertySurfaceSpring,
            dk_A3PropertyLoad,
            dk_A3PropertyMeshGroup,
            dk_A3PropertyGeomObject,
            dk_A3Vertices,
            dk_A3Edges,
            dk_A3HalfEdges,
            dk_A3Holes,
            dk_A3Faces,
            dk_ATMonitor,
            dk_3DMeshContactFace,
            dk_GapFaces,
            dk_None = -1
        };
        /// <summary>
        /// Used as the row key of the load grid. With dk_None at -1, the 20 names give rows 0 to
        /// 19, and dk_None is mapped to row 19.
        /// </summary>
        public enum TATDataKind
        {
            dk_CalculationParameter, 
            dk_LoadCase, 
            dk_ConstructionState,
            dk_CalculationStep,
            dk_Material, 
            dk_Joint, 
            dk_Line, 
            dk_Surface,
            dk_Macroelement, 
            dk_Contact, 
            dk_BarReinforcement, 
            dk_Cable, 
            dk_PlaneReinforcement, 
            dk_JointSpring, 
            dk_LineSpring, 
            dk_SurfaceSpring, 
            dk_ReinfJoint, 
            dk_ReinfLine, 
            dk_MeshBase, 
            dk_None = -1
        };
    }
}
