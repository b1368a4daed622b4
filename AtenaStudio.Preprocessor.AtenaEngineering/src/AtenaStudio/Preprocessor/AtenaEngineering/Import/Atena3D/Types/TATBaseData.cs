/*
 * Reads the top-level data of a 3D model. After the TBsObject part and a VLI version it reads the
 * task type, then groups of referenced objects one data kind at a time. Next come the current load
 * case, the monitor collection, the CCID administration data and, for newer files, the solver
 * settings. Add registers the base, then the object list, then the monitors, and it needs Read to
 * have run first because both lists are created only there.
 */
namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Basic data of Atena3D model
    /// </summary>
    class TATBaseData: TBsObject
    {
        /// <summary>
        /// Type of task
        /// </summary>
        public enum TATTaskType
        {
            tt_2D,
            tt_AxiSymmetric,
            tt_3D
        };
        enum TATSolverType
        {
            atst_Standard,
            atst_SparseICCG,
            atst_SparseDCG,
            atst_PARDISO
        }
        public uint Version;
        public TATDataKind DataKind;
        public TATTaskType FTaskType;
        private TATBaseObjectList BaseObjectList;
        private int FActualLC;
        private TBsFastObjectList FMonitorCollection;
        private int FMonitorFocused;
        private TCCIDAdmin FTCCIDAdmin;
        private bool TmpLoadRecreateCCID;
        private TATSolverType FSolverType;
        private bool FGeometricallyNonlinear;

        /// <summary>
        /// Adds the base data, its objects and monitors
        /// </summary>
        /// <returns></returns>
        public override bool Add()
        {
            if (!base.Add())
                return false;
            if (!BaseObjectList.Add())
                return false;
            // Monitors are added with 0 as the argument; each step returns false at once if it
            // fails.
            if (!FMonitorCollection.Add(0))
                return false;
            return true;
        }

        /// <summary>
        /// TATBaseData from binary file
        /// </summary>
        /// <param name="ar"></param>
        /// <returns></returns>
        public override bool Read(FineBinaryReader ar)
        {         
            base.Read(ar);
            Version = ar.ReadVLI();
            // Files before version 2 carry two strings and, after the task type, one integer,
            // which are read only to keep the stream position.
            if (Version < 2)
            {
                ar.ReadString();
                ar.ReadString();
            }
            FTaskType = (TATTaskType)ar.ReadInt32();
            if (Version < 2)
                ar.ReadInt32();
            DataKind = (TATDataKind)ar.ReadInt32();

            //ReadReferencedObjects
            BaseObjectList = new TATBaseObjectList();

            // Each group is preceded by its kind code and the next code follows the group, so the
            // loop ends at dk_None and leaves DataKind set to dk_None.
            while (DataKind != TATDataKind.dk_None)
            {
                BaseObjectList.Read(ar, DataKind, false, TATDataKind.dk_None);
                DataKind = (TATDataKind)ar.ReadInt32();
            }

            FActualLC = ar.ReadInt32();

            FMonitorCollection = new TBsFastObjectList();
            FMonitorCollection.Read(ar, TATDataAttrKind.dk_ATMonitor, false, TATDataKind.dk_None,
                TATLoadCase.TATLoadCaseCode.lcc_None);
            FMonitorFocused = ar.ReadInt32();
            if (Version < 3)
            {//nie potrzebne w Ateniowej bazie, ale trzeba odczytac
                for (int i = 0; i < typeof(TATDataKind).GetEnumNames().Length - 1; i++)
                    ar.ReadInt32();
            }
            FTCCIDAdmin = new TCCIDAdmin();
            FTCCIDAdmin.Read(ar);
  
            TmpLoadRecreateCCID = (Version < 5);//For backward compatibility
 
            // Before version 6 no solver settings are stored, so the standard solver and a
            // geometrically linear analysis are assumed.
            if(Version < 6)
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
    }
}
