/*
 * Reads one set of nonlinear solution parameters from a binary stream and converts it into an
 * AmParameters entry in DataCenter. Read must run first. It fills the fields in stored order and
 * substitutes defaults for fields that older versions lack. Add then copies those fields and
 * passes each stored enum through a mapping helper into the matching Settings enum. Every helper
 * has a default branch, so a stored integer outside its enum's range still maps to a defined
 * setting instead of failing.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.AtenaEngineering.Import;
using System;

namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena2D.Objects.Data
{
    /// <summary>
    /// One calculation parameter set. Read fills it from the stream, and Add registers it as an
    /// AmParameters item.
    /// </summary>
    class TATParametryVypoctu : TFineObject
    {
        public uint Version;
        string ch_nazev;
        TATVypParType vy_type;
        TMetodaReseni vy_metoda;
        TMethodArcLength vy_al_method;
        TAdjMethodArcLength vy_al_adjmethod;
        double vy_al_loaddisplratio;
        TLoadDisplMethod vy_al_loaddisplmethod;
        int vy_al_refnumiter;
        TStepLengthType vy_al_steplengthtype;
        double vy_al_steplength;
        TLocationType vy_al_locationtype;
        /// <summary>
        /// Arc-length item collection. It is read so that the following fields line up, but Add
        /// does not copy it.
        /// </summary>
        TFineObjectStream vy_al_items;
        bool vy_linesearch;
        TTypLineSearch vy_ls_typ;
        double vy_ls_energylimit;
        int vy_ls_iterlimit;
        double vy_ls_etamin;
        double vy_ls_etamax;
        TUpdateStiffness vy_us_update;
        TTypeStiffness vy_us_type;
        TTypOptimalizace vy_typoptimalizace;
        int vy_iterlimit;
        double vy_displacementerror;
        double vy_residualerror;
        double vy_absresidualerror;
        double vy_energyerror;
        double vy_ImmediateDisplacementErrorMultiple;
        double vy_AfterStepDisplacementErrorMultiple;
        double vy_ImmediateResidualErrorMultiple;
        double vy_AfterStepResidualErrorMultiple;
        double vy_ImmediateAbsResidualErrorMultiple;
        double vy_AfterStepAbsResidualErrorMultiple;
        double vy_ImmediateEnergyErrorMultiple;
        double vy_AfterStepEnergyErrorMultiple;

        private enum TATVypParType { vpt_Standard, vpt_NewtonRaphson, vpt_ArcLength, vpt_User };
        private enum TMetodaReseni { mrNewtonRaphson, mrArcLength };
        private enum TMethodArcLength { malCrisfield, malNormalUpdate, malConsistentlyLinearised, malExplicitOrthogonal };
        private enum TAdjMethodArcLength { amaConstant, amaConservativeHalf, amaConservativeQuarter, amaProgressive };
        private enum TLoadDisplMethod { ldmRatio, ldmScale, ldmBergan };
        private enum TStepLengthType { sltBasedOnFirst, sltBasedOnPrevious, sltBasedOnCurrent, sltSpecify };
        private enum TLocationType { altAll, altSelected };
        private enum TTypLineSearch { tlsWithIterations, tlsWithoutIterations };
        private enum TUpdateStiffness { usModified, usFull };
        private enum TTypOptimalizace { toZadna, toSloan, toGibbsPoole };
        private enum TTypeStiffness { tsElastic, tsPredictor };

        /// <summary>
        /// Arc length maps to ArcLength, and any other stored value, including out of range
        /// integers, falls back to NewtonRaphson.
        /// </summary>
        Settings.SolutionMethod GetSolutionMethod()
        {
            switch (vy_metoda)
            {
                case TMetodaReseni.mrArcLength:
                    return Settings.SolutionMethod.ArcLength;
                case TMetodaReseni.mrNewtonRaphson:
                default:
                    return Settings.SolutionMethod.NewtonRaphson;
            }
        }
        /// <summary>
        /// The other three arc-length variants map by name. Crisfield and any out-of-range value
        /// map to Crisfield.
        /// </summary>
        Settings.ArcLengthType GetArcLengthType()
        {
            switch (vy_al_method)
            {
                case TMethodArcLength.malNormalUpdate:
                    return Settings.ArcLengthType.NormalUpdate;
                case TMethodArcLength.malConsistentlyLinearised:
                    return Settings.ArcLengthType.ConsistentlyLinearised;
                case TMethodArcLength.malExplicitOrthogonal:
                    return Settings.ArcLengthType.ExplicitOrthogonal;
                case TMethodArcLength.malCrisfield:
                default:
                    return Settings.ArcLengthType.Crisfield;
            }
        }
        /// <summary>
        /// The three variable strategies map to their Settings counterparts. Constant and any
        /// out-of-range value map to Constant.
        /// </summary>
        Settings.ArcLengthOptimization GetArcLengthOptimization()
        {
            switch (vy_al_adjmethod)
            {
                case TAdjMethodArcLength.amaConservativeHalf:
                    return Settings.ArcLengthOptimization.VariableConservativeHalf;
                case TAdjMethodArcLength.amaConservativeQuarter:
                    return Settings.ArcLengthOptimization.VariableConservativeQuarter;
                case TAdjMethodArcLength.amaProgressive:
                    return Settings.ArcLengthOptimization.VariableProgressive;
                case TAdjMethodArcLength.amaConstant:
                default:
                    return Settings.ArcLengthOptimization.Constant;
            }
        }
        /// <summary>
        /// Scale and Bergan map directly. Ratio and any out-of-range value map to RatioConstant.
        /// </summary>
        Settings.ArcLengthLoadingDisplacement GetArcLengthLoadingDisplacement()
        {
            switch (vy_al_loaddisplmethod)
            {
                case TLoadDisplMethod.ldmScale:
                    return Settings.ArcLengthLoadingDisplacement.ScaleConstant;
                case TLoadDisplMethod.ldmBergan:
                    return Settings.ArcLengthLoadingDisplacement.BerganConstant;
                case TLoadDisplMethod.ldmRatio:
                default:
                    return Settings.ArcLengthLoadingDisplacement.RatioConstant;
            }
        }
        /// <summary>
        /// Each defined value maps by name, and any out-of-range value falls back to First. Records
        /// older than version 2 never reach Previous here, because Read has already turned that
        /// value into Specify.
        /// </summary>
        Settings.ArcLengthBaseStepLength GetArcLengthBaseStepLength()
        {
            switch (vy_al_steplengthtype)
            {
                case TStepLengthType.sltBasedOnFirst:
                    return Settings.ArcLengthBaseStepLength.First;
                case TStepLengthType.sltBasedOnCurrent:
                    return Settings.ArcLengthBaseStepLength.Current;
                case TStepLengthType.sltSpecify:
                    return Settings.ArcLengthBaseStepLength.Specify;
                case TStepLengthType.sltBasedOnPrevious:
                    return Settings.ArcLengthBaseStepLength.Previous;
                default:
                    return Settings.ArcLengthBaseStepLength.First;
            }
        }
        /// <summary>
        /// Only tlsWithoutIterations selects WithoutIterations. Everything else gives
        /// WithIterations.
        /// </summary>
        Settings.LineSearchIterationsUsage GetLineSearchIterationsUsage()
        {
            switch (vy_ls_typ)
            {
                case TTypLineSearch.tlsWithoutIterations:
                    return Settings.LineSearchIterationsUsage.WithoutIterations;
                case TTypLineSearch.tlsWithIterations:
                default:
                    return Settings.LineSearchIterationsUsage.WithIterations;
            }
        }
        /// <summary>
        /// Full update means the stiffness is updated at each iteration. Modified update, and any
        /// out-of-range value, means it is updated at each step.
        /// </summary>
        Settings.UpdateStrategy GetUpdateStrategy()
        {
            switch (vy_us_update)
            {
                case TUpdateStiffness.usFull:
                    return Settings.UpdateStrategy.EachIteration;
                case TUpdateStiffness.usModified:
                default:
                    return Settings.UpdateStrategy.EachStep;
            }
        }
        /// <summary>
        /// tsPredictor gives a tangential predictor. tsElastic and any out-of-range value give an
        /// elastic predictor. For version 0 records, Read clamps the stored value first.
        /// </summary>
        Settings.PredictorType GetPredictorType()
        {
            switch(vy_us_type)
            {
                case TTypeStiffness.tsPredictor:
                    return Settings.PredictorType.Tangential;
                case TTypeStiffness.tsElastic:
                default:
                    return Settings.PredictorType.Elastic;
            }
        }
        /// <summary>
        /// Gibbs-Poole and Sloan map directly. toZadna and any out-of-range value give no
        /// optimization.
        /// </summary>
        Settings.OptimizationAlgorithm GetOptimizationAlgorithm()
        {
            switch(vy_typoptimalizace)
            {
                case TTypOptimalizace.toGibbsPoole:
                    return Settings.OptimizationAlgorithm.GibbsPoole;
                case TTypOptimalizace.toSloan:
                    return Settings.OptimizationAlgorithm.Sloan;
                case TTypOptimalizace.toZadna:
                    return Settings.OptimizationAlgorithm.None;
                default:
                    return Settings.OptimizationAlgorithm.None;
            }
        }
        /// <summary>
        /// Reads in stored order, with version checks deciding which fields exist. It always
        /// returns true, and the result of the arc-length item read is not checked.
        /// </summary>
        public override bool Read(FineBinaryReader ar)
        {
            base.Read(ar);

            Version = ar.ReadUInt32();
            ch_nazev = ar.ReadLongString();

            // The parameter type is stored from version 3. Older records are treated as
            // user-defined.
            if (Version > 2)
            {
                vy_type = (TATVypParType)ar.ReadInt32();
            }
            else
            {
                vy_type = TATVypParType.vpt_User;
            }

            vy_metoda = (TMetodaReseni)ar.ReadInt32();
            vy_al_method = (TMethodArcLength)ar.ReadInt32();
            vy_al_adjmethod = (TAdjMethodArcLength)ar.ReadInt32();
            vy_al_loaddisplratio = ar.ReadDouble();
            vy_al_loaddisplmethod = (TLoadDisplMethod)ar.ReadInt32();
            vy_al_refnumiter = ar.ReadInt32();

            vy_al_steplengthtype = (TStepLengthType)ar.ReadInt32();

            // For example, a version 1 record storing 1 (sltBasedOnPrevious) becomes sltSpecify,
            // so Add later sets BaseStepLength to Specify rather than Previous.
            if (Version < 2 && vy_al_steplengthtype == TStepLengthType.sltBasedOnPrevious)
            {
                vy_al_steplengthtype = TStepLengthType.sltSpecify;
            }

            vy_al_steplength = ar.ReadDouble();
            vy_al_locationtype = (TLocationType)ar.ReadInt32();

            vy_al_items = new TFineObjectStream();
            // This collection sits between the arc-length location type and the line-search flag.
            // It must be consumed here so that the line-search fields are read from the right
            // position.
            vy_al_items.Read(ar, true);

            vy_linesearch = ar.ReadBoolean();
            vy_ls_typ = (TTypLineSearch)ar.ReadInt32();
            vy_ls_energylimit = ar.ReadDouble();
            vy_ls_iterlimit = ar.ReadInt32();
            vy_ls_etamin = ar.ReadDouble();
            vy_ls_etamax = ar.ReadDouble();
            vy_us_update = (TUpdateStiffness)ar.ReadInt32();

            int converteefficient = ar.ReadInt32();
            // Version 0 records are clamped so that no stiffness type exceeds 1. For example, a
            // stored 2 becomes 1 (tsPredictor) and maps to a tangential predictor. Negative values
            // are not clamped and reach the mapping helper's default branch.
            if (Version < 1 && converteefficient > 1)
            {
                converteefficient = 1;
            }
            vy_us_type = (TTypeStiffness)converteefficient;
            vy_typoptimalizace = (TTypOptimalizace)ar.ReadInt32();
            vy_iterlimit = ar.ReadInt32();
            vy_displacementerror = ar.ReadDouble();
            vy_residualerror = ar.ReadDouble();
            vy_absresidualerror = ar.ReadDouble();
            vy_energyerror = ar.ReadDouble();

            // Versions below 4 do not store the eight break-criteria multiples, so fixed values
            // are used instead. From version 4 the eight values are read in pairs (immediate,
            // after step) for displacement, residual, absolute residual and energy, and Add relies
            // on that same pairing.
            if (Version < 4)
            {
                vy_ImmediateDisplacementErrorMultiple = 10000.0;
                vy_AfterStepDisplacementErrorMultiple = 1000.0;
                vy_ImmediateResidualErrorMultiple = 10000.0;
                vy_AfterStepResidualErrorMultiple = 1000.0;
                vy_ImmediateAbsResidualErrorMultiple = 10000.0;
                vy_AfterStepAbsResidualErrorMultiple = 1000.0;
                vy_ImmediateEnergyErrorMultiple = 1000000.0;
                vy_AfterStepEnergyErrorMultiple = 10000.0;
            }
            else
            {
                vy_ImmediateDisplacementErrorMultiple = ar.ReadDouble();
                vy_AfterStepDisplacementErrorMultiple = ar.ReadDouble();
                vy_ImmediateResidualErrorMultiple = ar.ReadDouble();
                vy_AfterStepResidualErrorMultiple = ar.ReadDouble();
                vy_ImmediateAbsResidualErrorMultiple = ar.ReadDouble();
                vy_AfterStepAbsResidualErrorMultiple = ar.ReadDouble();
                vy_ImmediateEnergyErrorMultiple = ar.ReadDouble();
                vy_AfterStepEnergyErrorMultiple = ar.ReadDouble();
            }
            return true;
        }

        /// <summary>
        /// Call only after Read, because every value is taken from the fields Read filled. The
        /// method builds one AmParameters object, adds it to the DataCenter collection, and always
        /// returns true.
        /// </summary>
        public bool Add()
        {
            AmParameters val = new AmParameters();
            {
                val.Name = ch_nazev;
                val.AutomaticName = false;
                // The enum-typed settings go through the mapping helpers. Numeric limits and
                // tolerances are copied unchanged.
                val.SolutionMethod = this.GetSolutionMethod();
                val.OptimizationAlgorithm = this.GetOptimizationAlgorithm();
                val.UpdateStrategy = this.GetUpdateStrategy();
                val.PredictorType = this.GetPredictorType();
                val.IterationLimit = this.vy_iterlimit;
                // Main criteria 1 to 4 are, in order, the displacement, residual, absolute
                // residual and energy errors. The iteration and step criteria below use the same
                // numbering.
                val.ConvergenceMainCriteria_1 = this.vy_displacementerror;
                val.ConvergenceMainCriteria_2 = this.vy_residualerror;
                val.ConvergenceMainCriteria_3 = this.vy_absresidualerror;
                val.ConvergenceMainCriteria_4 = this.vy_energyerror;
                val.UseLineSearch = this.vy_linesearch;
                val.LineSearchIteration = this.GetLineSearchIterationsUsage();
                val.UnbalancedEnergyLimit = this.vy_ls_energylimit;
                val.LineSearchIterationLimit = this.vy_ls_iterlimit;
                val.MinimumEta = this.vy_ls_etamin;
                val.MaximumEta = this.vy_ls_etamax;

                // Custom break criteria are always switched on, so the eight multiples are always
                // applied, whether they were read or defaulted.
                val.UseCustomBreakCriteria = true;
                val.ConvergenceIterCriteria_1 = this.vy_ImmediateDisplacementErrorMultiple;
                val.ConvergenceStepCriteria_1 = this.vy_AfterStepDisplacementErrorMultiple;
                val.ConvergenceIterCriteria_2 = this.vy_ImmediateResidualErrorMultiple;
                val.ConvergenceStepCriteria_2 = this.vy_AfterStepResidualErrorMultiple;
                val.ConvergenceIterCriteria_3 = this.vy_ImmediateAbsResidualErrorMultiple;
                val.ConvergenceStepCriteria_3 = this.vy_AfterStepAbsResidualErrorMultiple;
                val.ConvergenceIterCriteria_4 = this.vy_ImmediateEnergyErrorMultiple;
                val.ConvergenceStepCriteria_4 = this.vy_AfterStepEnergyErrorMultiple;
                val.ArcLengthType = this.GetArcLengthType();
                val.ArcLengthOptimization = this.GetArcLengthOptimization();
                val.LoadDisplacementRatio = this.vy_al_loaddisplratio;
                val.LoadingDisplacement = this.GetArcLengthLoadingDisplacement();
                val.ReferenceNumberOfIterations = this.vy_al_refnumiter;
                val.BaseStepLength = this.GetArcLengthBaseStepLength();
                val.StepLength = this.vy_al_steplength;
            }
            // The object is added with true and a null command stamp before its Id is read.
            DataCenter.Instance.AmParameters.Add(val, true, (CommandStamp)null);
            // The Id held after the Add call is copied into ImportedId and into Description as
            // text. For example, id 7 gives ImportedId 7 and Description "7".
            int id = val.Id;
            val.ImportedId = id;
            val.Description = id.ToString();
            return true;
        }
    }
}
