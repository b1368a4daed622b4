/*
 * Reads a load case record and, during Read itself, creates a matching analytic load case in the
 * data center; Add adds nothing beyond the base class. The integer case code is mapped to a load
 * type and a load category by two switches, and the version number decides whether the self-acting
 * name flag is present in the stream.
 */
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    public class TATLoadCase : TATBase
    {
        /// <summary>
        /// Codes are stored as Int32 in the stream; the named codes run from 0 to 6 and lcc_None is
        /// -1.
        /// </summary>
        public enum TATLoadCaseCode
        {
            lcc_SelfWeight,
            lcc_Force,
            lcc_Support,
            lcc_Deformation,
            lcc_Temperature,
            lcc_Contraction,
            lcc_Prestressing,
            lcc_None = -1,
        };

        /// <summary>
        /// Version of this record's layout; values above 1 carry an extra boolean after the max
        /// load.
        /// </summary>
        protected uint ver_TATLoadCase;
        /// <summary>
        /// Drives both GetLoadType and GetLoadCategory, so a change in a code's meaning affects the
        /// imported type and category together.
        /// </summary>
        public TATLoadCaseCode FCode;
        protected string FName;
        protected double FCoefficient;
        protected double FMaxLoad;
        protected bool FNameSelfActing;

        /// <summary>
        /// An unknown or None code gives LoadType.General rather than an error.
        /// </summary>
        private Settings.LoadType GetLoadType()
        {
            switch (FCode)
            {
                case TATLoadCaseCode.lcc_SelfWeight:
                    return Settings.LoadType.BodyForce;
                case TATLoadCaseCode.lcc_Force:
                    return Settings.LoadType.Forces;
                case TATLoadCaseCode.lcc_Support:
                    return Settings.LoadType.Supports;
                case TATLoadCaseCode.lcc_Deformation:
                    return Settings.LoadType.PrescribedDeformation;
                case TATLoadCaseCode.lcc_Temperature:
                    return Settings.LoadType.Temperature;
                case TATLoadCaseCode.lcc_Contraction:
                    return Settings.LoadType.Shrinkage;
                case TATLoadCaseCode.lcc_Prestressing:
                    return Settings.LoadType.Prestressing;
                case TATLoadCaseCode.lcc_None:
                default:
                    return Settings.LoadType.General;
            }
        }

        /// <summary>
        /// The category follows the code: self weight is DeadLoad, force is LiveLoad, temperature is
        /// Temperature, prestressing is Prestressing, and everything else is Undefined.
        /// </summary>
        private Settings.LoadCategory GetLoadCategory()
        {
            switch (FCode)
            {
                case TATLoadCaseCode.lcc_SelfWeight:
                    return Settings.LoadCategory.DeadLoad;
                case TATLoadCaseCode.lcc_Force:
                    return Settings.LoadCategory.LiveLoad;
                case TATLoadCaseCode.lcc_Support:
                    return Settings.LoadCategory.Undefined;
                case TATLoadCaseCode.lcc_Deformation:
                    return Settings.LoadCategory.Undefined;
                case TATLoadCaseCode.lcc_Temperature:
                    return Settings.LoadCategory.Temperature;
                case TATLoadCaseCode.lcc_Contraction:
                    return Settings.LoadCategory.Undefined;
                case TATLoadCaseCode.lcc_Prestressing:
                    return Settings.LoadCategory.Prestressing;
                case TATLoadCaseCode.lcc_None:
                default:
                    return Settings.LoadCategory.Undefined;
            }
        }

        public override bool Add()
        {
            if (!base.Add())
            {
                return false;
            }
            return true;
        }

        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);
            ver_TATLoadCase = ar.ReadVLI();
            // The raw integer is cast with no range check, so a value such as 9 is kept as it is
            // and falls to the default branches of both mapping methods.
            FCode = (TATLoadCaseCode)ar.ReadInt32();
            FName = ar.ReadString();
            FCoefficient = ar.ReadDouble();
            FMaxLoad = ar.ReadDouble();
            // Version 1 records have no flag byte, so nothing is read and the flag is false;
            // version 2 and above read one boolean.
            if (ver_TATLoadCase > 1)
            {
                FNameSelfActing = ar.ReadBoolean();
            }
            else
            {
                FNameSelfActing = false;
            }
            // Creating the load case here means every successful Read registers it at once,
            // whether or not Add is called later.
            var o = new AmLoadCase(true);
            o.LoadType = GetLoadType();
            o.LoadCategory = GetLoadCategory();
            // The suffix marks imported cases, so a case named Dead becomes Dead Imported.
            o.Name = FName + " Imported";
            o.Multiplier = FCoefficient;
            o.AutomaticName = FNameSelfActing;
            // The record number is kept as ImportedId, the same number TA3LoadCase passes to its
            // load objects on Add.
            o.ImportedId = FNumber;
            DataCenter.Instance.AmLoadCases.Add(o);
            return true;
        }

        public override string ToString()
        {
            var s = base.ToString();
            s += "TA3LoadCase :\n" +
                "LVersion = " + ver_TATLoadCase.ToString() + "\n" +
                "FCode = " + FCode.ToString() + "\n" +
                "FName = " + FName + "\n" +
                "FCoefficient = " + FCoefficient.ToString() + "\n" +
                "FMaxLoad = " + FMaxLoad.ToString() + "\n" +
                "FNameSelfActing = " + FNameSelfActing.ToString() + "\n";
            return s;
        }
    }
}
