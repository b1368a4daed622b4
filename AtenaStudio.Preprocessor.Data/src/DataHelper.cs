/*
 * Seeds the project's DataCenter with default items and looks up project entities by name.
 * AddDefaultItemsToDataCenter is the entry point: it can add a default layer, and when
 * ActiveState.Deserializing is false it refreshes next-id counters, then stores six named
 * solution-parameter presets and up to three default load cases. Presets are matched by Name and
 * replaced under their existing Id, while a load case is added only when no case of that name
 * exists. TryFindEntity searches several DataCenter collections in a fixed order and returns the
 * first match.
 */
using System.Linq;
using AtenaStudio.Localization;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using Layer = AtenaStudio.Preprocessor.Data.Layer;
using AtenaStudio.Preprocessor.Extensions;

namespace AtenaStudio.Preprocessor.Data
{
    /// <summary>
    /// Has no fields; every method reads or writes DataCenter.Instance and related singletons.
    /// </summary>
    public static class DataHelper
    {
        /// <summary>
        /// First of six presets; its Name is the key addDefaultSolutionParameters matches on, so a
        /// renamed preset would be added alongside the old stored one instead of replacing it.
        /// </summary>
        public static AmParameters CreateAmParameters1()
        {
            var param = new AmParameters()
            {
                Name = "Newton-Raphson - Optimal",
                SolutionMethod = SolutionMethod.NewtonRaphson,
                Description = "Standard Newton-Raphson for displacement control\nor load control before peak/failure"
                //all other parameters have their default value
            };
            return param;
        }

        /// <summary>
        /// Arc-length counterpart of preset 1, with constant arc-length optimization and a constant
        /// loading/displacement ratio.
        /// </summary>
        public static AmParameters CreateAmParameters2()
        {
            var param = new AmParameters()
            {
                Name = "Arc-Length - Optimal",
                SolutionMethod = SolutionMethod.ArcLength,
                Description = "Standard Arc-Length for load control near or after the peak/failure",
                ArcLengthOptimization = ArcLengthOptimization.Constant,
                LoadingDisplacement = ArcLengthLoadingDisplacement.RatioConstant
                //all other parameters have their default value
            };
            return param;
        }
        /// <summary>
        /// Raises IterationLimit to 60 and turns on custom break criteria with step criteria 2 and
        /// 3 at 100; presets 4 to 6 reuse those two criteria values.
        /// </summary>
        public static AmParameters CreateAmParameters3()
        {
            var param = new AmParameters()
            {
                Name = "Newton-Raphson - Minor Convergence Problems",
                SolutionMethod = SolutionMethod.NewtonRaphson,
                Description = "Newton-Raphson for minor convergence problems",
                IterationLimit = 60,
                UseCustomBreakCriteria = true,
                ConvergenceStepCriteria_2 = 100,
                ConvergenceStepCriteria_3 = 100
            };
            return param;
        }
        /// <summary>
        /// Builds on preset 2's arc-length settings, adding the consistently linearised type,
        /// repeating of non-converged steps, 2 step load reductions and a reduction coefficient of
        /// 0.5.
        /// </summary>
        public static AmParameters CreateAmParameters4()
        {
            var param = new AmParameters()
            {
                Name = "Arc-Length - Minor Convergence Problems",
                SolutionMethod = SolutionMethod.ArcLength,
                Description = "Arc-Length for minor convergence problems",
                IterationLimit = 60,
                ArcLengthType = ArcLengthType.ConsistentlyLinearised,
                ArcLengthOptimization = ArcLengthOptimization.Constant,
                UseCustomBreakCriteria = true,
                ConvergenceStepCriteria_2 = 100,
                ConvergenceStepCriteria_3 = 100,
                LoadingDisplacement = ArcLengthLoadingDisplacement.RatioConstant,
                RepeatNoConvergedStep = true,
                StepLoadReductionAllowance = 2,
                ReduceStepLoadCoeff = 0.5
            };
            return param;
        }
        /// <summary>
        /// Compared with preset 3, raises IterationLimit to 100, switches line search off and uses
        /// the ModifiedNR subtype.
        /// </summary>
        public static AmParameters CreateAmParameters5()
        {
            var param = new AmParameters()
            {
                Name = "Newton-Raphson - Major Convergence Problems",
                SolutionMethod = SolutionMethod.NewtonRaphson,
                Description = "Newton-Raphson for severe convergence problems\nwithout interface elements in the model",
                IterationLimit = 100,
                UseLineSearch = false,
                UseCustomBreakCriteria = true,
                ConvergenceStepCriteria_2 = 100,
                ConvergenceStepCriteria_3 = 100,
                SolutionMethodSubtype = SolutionMethodSubtype.ModifiedNR
            };
            return param;
        }
        /// <summary>
        /// Combines preset 5's iteration, line-search and subtype settings with preset 4's
        /// arc-length settings, but allows 4 step load reductions instead of 2.
        /// </summary>
        public static AmParameters CreateAmParameters6()
        {
            var param = new AmParameters()
            {
                Name = "Arc-Length - Major Convergence Problems",
                SolutionMethod = SolutionMethod.ArcLength,
                Description = "Arc-Length for severe convergence problems\nwithout interface elements in the model",
                IterationLimit = 100,
                ArcLengthType = ArcLengthType.ConsistentlyLinearised,
                ArcLengthOptimization = ArcLengthOptimization.Constant,
                UseLineSearch = false,
                UseCustomBreakCriteria = true,
                ConvergenceStepCriteria_2 = 100,
                ConvergenceStepCriteria_3 = 100,
                SolutionMethodSubtype = SolutionMethodSubtype.ModifiedNR,
                LoadingDisplacement = ArcLengthLoadingDisplacement.RatioConstant,
                RepeatNoConvergedStep = true,
                StepLoadReductionAllowance = 4,
                ReduceStepLoadCoeff = 0.5
            };
            return param;
        }

        /// <summary>
        /// Inserts or overwrites by Name: an existing set is removed and the preset is added under
        /// that set's Id, so the project keeps the same Id for it. Only the first set with a
        /// matching Name is replaced; any further duplicates stay.
        /// </summary>
        private static void addDefaultSolutionParameters(AmParameters defaultParameters)
        {
            var existingParams = DataCenter.Instance.AmParameters.FirstOrDefault(p => p.Name == defaultParameters.Name);
            if(existingParams == null)
            {
                DataCenter.Instance.AmParameters.Add(defaultParameters, false, null);
            }
            else
            {
                DataCenter.Instance.AmParameters.Remove(existingParams.Id, false, null);
                DataCenter.Instance.AmParameters.Add(existingParams.Id, defaultParameters, false, null);
            }
        }

        /// <summary>
        /// The CreateLoadCase methods return null when their load type is not available for the
        /// analysis type, so null simply adds nothing.
        /// </summary>
        private static void addDefaultLoadCase(AmLoadCase defaultLoadCase)
        {
            if (defaultLoadCase == null)
                return;

            // Unlike parameter presets, an existing case with the same name is left untouched, so
            // any changes made to it are kept.
            var existingLC = DataCenter.Instance.AmLoadCases.FirstOrDefault(p => p.Name == defaultLoadCase.Name);
            if (existingLC == null)
            {
                DataCenter.Instance.AmLoadCases.Add(defaultLoadCase, true, null);
            }
        }

        /// <summary>
        /// Pass false for addDefaultLayer when the project already has the layers it needs.
        /// </summary>
        public static void AddDefaultItemsToDataCenter(bool addDefaultLayer = true)
        {
            //layer
            if (addDefaultLayer)
                AddDefaultLayer();

            // While deserializing, only the optional layer is added. Otherwise each collection's
            // UpdateNextId runs before its adds, so new items are numbered from the counter as it
            // stands after the refresh.
            if (!ActiveState.Deserializing)
            {
                //solution parameters
                DataCenter.Instance.AmParameters.UpdateNextId();
                // Presets are stored in the order 1 to 6; each call is independent of the others.
                addDefaultSolutionParameters(CreateAmParameters1());
                addDefaultSolutionParameters(CreateAmParameters2());
                addDefaultSolutionParameters(CreateAmParameters3());
                addDefaultSolutionParameters(CreateAmParameters4());
                addDefaultSolutionParameters(CreateAmParameters5());
                addDefaultSolutionParameters(CreateAmParameters6());

                //load cases
                if (ProjectSettings.Instance.AnalysisType != AtenaStudio.Common.AnalysisType.Transport)
                {
                    // This block is skipped entirely for the Transport analysis type.
                    DataCenter.Instance.AmLoadCases.UpdateNextId();
                    // Any of the three factories may return null; addDefaultLoadCase skips those.
                    addDefaultLoadCase(CreateLoadCase1());
                    addDefaultLoadCase(CreateLoadCase2());
                    addDefaultLoadCase(CreateLoadCase3());
                }

                // Runs for every analysis type, including Transport, after any default cases have
                // been added.
                AmLoadCase.AddOrRemoveTransportLoadCase();
            }
        }

        /// <summary>
        /// GetAvailableLoadTypes returns integer codes, hence the cast. The name comes from the
        /// load type's GetName, which is the key addDefaultLoadCase checks for an existing case.
        /// </summary>
        public static AmLoadCase CreateLoadCase1()
        {
            if (!AmLoadCaseConstants.GetAvailableLoadTypes(PreProject.Instance.AnalysisType).Contains((int)LoadType.BodyForce))
                return null;

            var lc = new AmLoadCase(LoadType.BodyForce, null);
            lc.Name = lc.LoadType.GetName();
            return lc;
        }

        /// <summary>
        /// Same pattern as CreateLoadCase1, for the Forces load type.
        /// </summary>
        public static AmLoadCase CreateLoadCase2()
        {
            if (!AmLoadCaseConstants.GetAvailableLoadTypes(PreProject.Instance.AnalysisType).Contains((int)LoadType.Forces))
                return null;

            var lc = new AmLoadCase(LoadType.Forces, null);
            lc.Name = lc.LoadType.GetName();
            return lc;
        }

        /// <summary>
        /// Same pattern as CreateLoadCase1, for the Wind load type.
        /// </summary>
        public static AmLoadCase CreateLoadCase3()
        {
            if (!AmLoadCaseConstants.GetAvailableLoadTypes(PreProject.Instance.AnalysisType).Contains((int)LoadType.Wind))
                return null;

            var lc = new AmLoadCase(LoadType.Wind, null);
            lc.Name = lc.LoadType.GetName();
            return lc;
        }

        /// <summary>
        /// Adds the layer and makes it ActiveState.Layer. Unlike the presets, no existing layer is
        /// looked up first, so each call adds another layer named "Layer 1".
        /// </summary>
        public static void AddDefaultLayer()
        {
            var layer = CreateDefaultLayer();
            DataCenter.Instance.Layers.Add(layer, false, null);
            ActiveState.Layer = layer;
        }

        /// <summary>
        /// Only builds the layer; callers decide whether to add it to DataCenter.
        /// </summary>
        public static Layer CreateDefaultLayer()
        {
            return new Layer(null, true, null)
            {
                Name = "Layer 1",
                IsActive = true
            };
        }

        /// <summary>
        /// Searches materials, element types, solution parameters, load cases, monitors, conditions
        /// and tasks in that order and stops at the first collection with a match. For example, if
        /// a material and a load case are both named "Dead", the material is returned. Names are
        /// compared with ==, so the match is case-sensitive and exact.
        /// </summary>
        public static bool TryFindEntity(string name, out Interfaces.IProjectEntity entity)
        {
            // Reset first, so entity is null whenever the method returns false.
            entity = null;

            //materials
            var existingMaterial = DataCenter.Instance.Materials.FirstOrDefault(m => m.Name == name);
            if(existingMaterial != null)
                entity = existingMaterial;

            //element types
            if(entity == null)
            {
                var existingET = DataCenter.Instance.ElementTypes.FirstOrDefault(el => el.Name == name);
                if (existingET != null)
                    entity = existingET;
            }

            //parameters
            if (entity == null)
            {
                var existingET = DataCenter.Instance.AmParameters.FirstOrDefault(p => p.Name == name);
                if (existingET != null)
                    entity = existingET;
            }

            //load cases
            if (entity == null)
            {
                var existingLC = DataCenter.Instance.AmLoadCases.FirstOrDefault(p => p.Name == name);
                if (existingLC != null)
                    entity = existingLC;
            }

            //monitors
            if (entity == null)
            {
                var existingETG = DataCenter.Instance.AmMonitors.FirstOrDefault(p => p.Name == name);
                if (existingETG != null)
                    entity = existingETG;
            }

            //conditions
            if (entity == null)
            {
                var existingCond = DataCenter.Instance.AmConditions.FirstOrDefault(p => p.Name == name);
                if (existingCond != null)
                    entity = existingCond;
            }

            //task
            if (entity == null)
            {
                var existingTask = DataCenter.Instance.AmTasks.FirstOrDefault(p => p.Name == name);
                if (existingTask != null)
                    entity = existingTask;
            }

            // True only when one of the seven collections held an item with exactly this name.
            return entity != null;
        }
    }
}
