/*
 * Reads a load record of an Atena 3D import stream into one attribute slot for each pairing of
 * load case and object kind. After the inherited topology data and a version number, Read loops
 * over records. Each record is an Int32 load case code and an Int32 object kind. Read dispatches
 * on the kind and then on the code to the matching attribute's own Read, then reads a Boolean flag
 * into the paired field. A load case code of -1 ends the loop, and ToString appends only the
 * version to the inherited text.
 */
using System;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    /// <summary>
    /// Derives from TA3TopoData, so Add and Read first run the inherited versions and stop with
    /// false when those fail.
    /// </summary>
    internal class TA3LoadData : TA3TopoData
    {
        // variables
        protected UInt32 LVersion;

        /// <summary>
        /// Code of the record being parsed, which doubles as the loop control of Read; after Read
        /// returns true it holds lcc_None.
        /// </summary>
        private TATLoadCaseCode LoadCaseCode;
        /// <summary>
        /// Object kind of the most recently parsed record; it picks the outer branch in Read and
        /// keeps its last value afterwards.
        /// </summary>
        private TBsObject.TATDataKind DataKind;

        /// <summary>
        /// Each attribute below is created up front and paired with a Boolean read from the stream
        /// right after it. If the same load case and kind pair appears twice, the later record
        /// overwrites both the attribute and its flag. A pair never named in the stream keeps its
        /// new attribute and a false flag.
        /// </summary>
        private TA3LoadAttrSelfWeight FA3LoadAttrSelfWeightMacroelement = new TA3LoadAttrSelfWeight();
        private Boolean FA3LoadAttrSelfWeightMacroelementOK;
        private TA3LoadAttrSelfWeight FA3LoadAttrSelfWeightBarReinforcement = new TA3LoadAttrSelfWeight();
        private Boolean FA3LoadAttrSelfWeightBarReinforcementOK;
        private TA3LoadAttrSelfWeight FA3LoadAttrSelfWeightCable = new TA3LoadAttrSelfWeight();
        private Boolean FA3LoadAttrSelfWeightCableOK;
        private TA3LoadAttrSelfWeight FA3LoadAttrSelfWeightPlaneReinforcement = new TA3LoadAttrSelfWeight();
        private Boolean FA3LoadAttrSelfWeightPlaneReinforcementOK;
        /// <summary>
        /// Force, support and deformation slots exist for joints, lines and surfaces, matching the
        /// three load cases Read accepts for those kinds.
        /// </summary>
        private TA3LoadAttrForceJoint FA3LoadAttrForceJoint = new TA3LoadAttrForceJoint();
        private Boolean FA3LoadAttrForceJointOK;
        private TA3LoadAttrForceLine FA3LoadAttrForceLine = new TA3LoadAttrForceLine();
        private Boolean FA3LoadAttrForceLineOK;
        private TA3LoadAttrForceSurface FA3LoadAttrForceSurface = new TA3LoadAttrForceSurface();
        private Boolean FA3LoadAttrForceSurfaceOK;
        private TA3LoadAttrSupport FA3LoadAttrSupportJoint = new TA3LoadAttrSupport();
        private Boolean FA3LoadAttrSupportJointOK;
        private TA3LoadAttrSupport FA3LoadAttrSupportLine = new TA3LoadAttrSupport();
        private Boolean FA3LoadAttrSupportLineOK;
        private TA3LoadAttrSupport FA3LoadAttrSupportSurface = new TA3LoadAttrSupport();
        private Boolean FA3LoadAttrSupportSurfaceOK;
        private TA3LoadAttrDeformation FA3LoadAttrDeformationJoint = new TA3LoadAttrDeformation();
        private Boolean FA3LoadAttrDeformationJointOK;
        private TA3LoadAttrDeformation FA3LoadAttrDeformationLine = new TA3LoadAttrDeformation();
        private Boolean FA3LoadAttrDeformationLineOK;
        private TA3LoadAttrDeformation FA3LoadAttrDeformationSurface = new TA3LoadAttrDeformation();
        private Boolean FA3LoadAttrDeformationSurfaceOK;
        /// <summary>
        /// Temperature slots cover the same four kinds as self weight; contraction exists only for
        /// macroelements, and prestressing only for bar reinforcement and cables.
        /// </summary>
        private TA3LoadAttrTemperature FA3LoadAttrTemperatureMacroelement = new TA3LoadAttrTemperature();
        private Boolean FA3LoadAttrTemperatureMacroelementOK;
        private TA3LoadAttrTemperature FA3LoadAttrTemperatureBarReinforcement = new TA3LoadAttrTemperature();
        private Boolean FA3LoadAttrTemperatureBarReinforcementOK;
        private TA3LoadAttrTemperature FA3LoadAttrTemperatureCable = new TA3LoadAttrTemperature();
        private Boolean FA3LoadAttrTemperatureCableOK;
        private TA3LoadAttrTemperature FA3LoadAttrTemperaturePlaneReinforcement = new TA3LoadAttrTemperature();
        private Boolean FA3LoadAttrTemperaturePlaneReinforcementOK;
        private TA3LoadAttrContraction FA3LoadAttrContractionMacroelement = new TA3LoadAttrContraction();
        private Boolean FA3LoadAttrContractionMacroelementOK;
        private TA3LoadAttrPrestressing FA3LoadAttrPrestressingBarReinforcement = new TA3LoadAttrPrestressing();
        private Boolean FA3LoadAttrPrestressingBarReinforcementOK;
        private TA3LoadAttrPrestressing FA3LoadAttrPrestressingCable = new TA3LoadAttrPrestressing();
        private Boolean FA3LoadAttrPrestressingCableOK;

        // methods
        public override Boolean Add()
        {
            // Add does no work beyond the base; the check passes a failure from the base on to
            // callers as false.
            if (!base.Add())
                return false;

            return true;
        }

        public override Boolean Read(FineBinaryReader ar)
        {
            // The inherited topology data comes before the load data in the stream, so it must be
            // consumed first; if it fails, nothing further is read.
            if (!base.Read(ar))
                return false;

            // Version of the load block, read as a variable-length integer; it is stored and
            // printed but does not change how the records below are parsed.
            this.LVersion = ar.ReadVLI();

            // Primes the loop: the first code is read before the test, and each pass reads the
            // next code at its end, so a stream whose first code is -1 holds no records.
            this.LoadCaseCode = (TATLoadCaseCode)ar.ReadInt32();
            while (this.LoadCaseCode != TATLoadCaseCode.lcc_None)
            {
                // The kind follows the load case code, so each record is laid out as code, kind,
                // attribute payload, flag.
                this.DataKind = (TBsObject.TATDataKind)ar.ReadInt32();

                // The payload carries no length. For a kind and code pair not handled here nothing
                // more is read, and the next Int32 in the stream is taken as the following load
                // case code.
                switch (this.DataKind)
                {
                    case TBsObject.TATDataKind.dk_Macroelement:

                        // Macroelements accept self weight, temperature and contraction.
                        switch (this.LoadCaseCode)
                        {
                            case TATLoadCaseCode.lcc_SelfWeight:
                                this.FA3LoadAttrSelfWeightMacroelement.Read(ar);
                                // The flag comes after the attribute's own data, so the
                                // attribute's Read must consume exactly its payload for this
                                // Boolean to line up.
                                this.FA3LoadAttrSelfWeightMacroelementOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Temperature:
                                this.FA3LoadAttrTemperatureMacroelement.Read(ar);
                                this.FA3LoadAttrTemperatureMacroelementOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Contraction:
                                this.FA3LoadAttrContractionMacroelement.Read(ar);
                                this.FA3LoadAttrContractionMacroelementOK = ar.ReadBoolean();
                                break;
                        }

                        break;

                    case TBsObject.TATDataKind.dk_BarReinforcement:

                        // Bar reinforcement accepts self weight, temperature and prestressing.
                        switch (this.LoadCaseCode)
                        {
                            case TATLoadCaseCode.lcc_SelfWeight:
                                this.FA3LoadAttrSelfWeightBarReinforcement.Read(ar);
                                this.FA3LoadAttrSelfWeightBarReinforcementOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Temperature:
                                this.FA3LoadAttrTemperatureBarReinforcement.Read(ar);
                                this.FA3LoadAttrTemperatureBarReinforcementOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Prestressing:
                                this.FA3LoadAttrPrestressingBarReinforcement.Read(ar);
                                this.FA3LoadAttrPrestressingBarReinforcementOK = ar.ReadBoolean();
                                break;
                        }

                        break;

                    case TBsObject.TATDataKind.dk_Cable:

                        // Cables take the same three load cases as bar reinforcement.
                        switch (this.LoadCaseCode)
                        {
                            case TATLoadCaseCode.lcc_SelfWeight:
                                this.FA3LoadAttrSelfWeightCable.Read(ar);
                                this.FA3LoadAttrSelfWeightCableOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Temperature:
                                this.FA3LoadAttrTemperatureCable.Read(ar);
                                this.FA3LoadAttrTemperatureCableOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Prestressing:
                                this.FA3LoadAttrPrestressingCable.Read(ar);
                                this.FA3LoadAttrPrestressingCableOK = ar.ReadBoolean();
                                break;
                        }

                        break;

                    case TBsObject.TATDataKind.dk_PlaneReinforcement:

                        // Plane reinforcement accepts only self weight and temperature; for a
                        // prestressing code with this kind, no payload or flag is read.
                        switch (this.LoadCaseCode)
                        {
                            case TATLoadCaseCode.lcc_SelfWeight:
                                this.FA3LoadAttrSelfWeightPlaneReinforcement.Read(ar);
                                this.FA3LoadAttrSelfWeightPlaneReinforcementOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Temperature:
                                this.FA3LoadAttrTemperaturePlaneReinforcement.Read(ar);
                                this.FA3LoadAttrTemperaturePlaneReinforcementOK = ar.ReadBoolean();
                                break;
                        }

                        break;

                    case TBsObject.TATDataKind.dk_Joint:

                        // Joints, lines and surfaces share one pattern: force, support or
                        // deformation, each read into the slot for that kind.
                        switch (this.LoadCaseCode)
                        {
                            case TATLoadCaseCode.lcc_Force:
                                this.FA3LoadAttrForceJoint.Read(ar);
                                this.FA3LoadAttrForceJointOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Support:
                                this.FA3LoadAttrSupportJoint.Read(ar);
                                this.FA3LoadAttrSupportJointOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Deformation:
                                this.FA3LoadAttrDeformationJoint.Read(ar);
                                this.FA3LoadAttrDeformationJointOK = ar.ReadBoolean();
                                break;
                        }

                        break;

                    case TBsObject.TATDataKind.dk_Line:

                        switch (this.LoadCaseCode)
                        {
                            case TATLoadCaseCode.lcc_Force:
                                this.FA3LoadAttrForceLine.Read(ar);
                                this.FA3LoadAttrForceLineOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Support:
                                this.FA3LoadAttrSupportLine.Read(ar);
                                this.FA3LoadAttrSupportLineOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Deformation:
                                this.FA3LoadAttrDeformationLine.Read(ar);
                                this.FA3LoadAttrDeformationLineOK = ar.ReadBoolean();
                                break;
                        }

                        break;

                    case TBsObject.TATDataKind.dk_Surface:

                        switch (this.LoadCaseCode)
                        {
                            case TATLoadCaseCode.lcc_Force:
                                this.FA3LoadAttrForceSurface.Read(ar);
                                this.FA3LoadAttrForceSurfaceOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Support:
                                this.FA3LoadAttrSupportSurface.Read(ar);
                                this.FA3LoadAttrSupportSurfaceOK = ar.ReadBoolean();
                                break;
                            case TATLoadCaseCode.lcc_Deformation:
                                this.FA3LoadAttrDeformationSurface.Read(ar);
                                this.FA3LoadAttrDeformationSurfaceOK = ar.ReadBoolean();
                                break;

                        }

                        break;

                }

                // Example: after a temperature record for a cable (code 4, the dk_Cable value, the
                // temperature payload, the flag), reading -1 here ends the loop.
                this.LoadCaseCode = (TATLoadCaseCode)ar.ReadInt32();
            }

            // The -1 terminator is the only normal way out of the loop, so true here means the
            // whole record list was consumed.
            return true;
        }




        public override String ToString()
        {
            // Starts from the inherited description and appends a header line and the version;
            // none of the attribute slots are printed.
            String Res = base.ToString();

            Res += "TATConstructionState :\n" +
                   "LVersion = " + this.LVersion.ToString() + "\n";

            return Res;
        }

        /// <summary>
        /// Numeric values match the Int32 codes in the stream; lcc_None (-1) is the list terminator
        /// and never selects an attribute.
        /// </summary>
        private enum TATLoadCaseCode
        {
            lcc_SelfWeight = 0,
            lcc_Force = 1,
            lcc_Support = 2,
            lcc_Deformation = 3,
            lcc_Temperature = 4,
            lcc_Contraction = 5,
            lcc_Prestressing = 6,
            lcc_None = -1
        }
    }



}
