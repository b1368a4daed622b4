/*
 * Reads a typed list of objects from a binary stream into one array per object kind, and builds a
 * static analysis task from the calculation steps. Read picks the array from the data kind passed
 * in, fills the matching count field, and consumes a trailing version and integer. Add first adds
 * the stored objects to the model in a fixed order. It then groups consecutive calculation steps
 * with identical settings into intervals through PrepareIntervalWithAttributes and registers the
 * task in DataCenter.Instance.AmTasks. Each array is allocated only inside the branch for its own
 * kind.
 */
using AtenaStudio.Preprocessor.Commands;

using AtenaStudio.Preprocessor.Data.GeometricModel;

using AtenaStudio.Preprocessor.AtenaEngineering.Import;

using AtenaStudio.Preprocessor.Data.Storage;

using AtenaStudio.Preprocessor.Data.AnalyticModel;



using AtenaStudio.Preprocessor.Settings;




using AtenaStudio.Preprocessor.Collections;

using CALMENO.GeometryLibrary;


using Microsoft.VisualBasic;


using System;




using System.Linq;

using System.Linq.Expressions;

using System.Windows;


namespace AtenaStudio.Preprocessor.AtenaEngineering.Import.Atena3D.Types
{
    internal class TATBaseObjectList : TBsFastObjectList
    {
        /// <summary>
        /// Counts are set only by Read, in the branch of their own kind, and they bound the loops
        /// in Add. A list read for another kind keeps them at 0, so Add skips the null arrays.
        /// </summary>
        public uint ATCalculationParameterCount = 0U;

        public TATCalculationParameter[] ATCalculationParameter = null;

        public uint A3LoadCaseCount = 0U;

        public TA3LoadCase[] A3LoadCase = null;

        public uint ATConstructionStateCount = 0U;

        public TATConstructionState[] ATConstructionState = null;

        public uint ATCalculationStepCount = 0U;

        public TATCalculationStep[] ATCalculationStep = null;

        /// <summary>
        /// Materials, contacts, cables, plane reinforcements, springs, reinforcement joints and
        /// lines, and mesh bases have no count field, and Add does not visit them.
        /// </summary>
        public TATBaseMaterial[] ATMaterial = null;

        public uint A3MacroelementCount = 0U;

        public TA3Macroelement[] A3Macroelement = null;

        /// <summary>
        /// Holds the IDs read instead of full objects when the list carries references
        /// (ReferencesFrom true), filled by item position like the object arrays.
        /// </summary>
        private int[] A3MacroelementID = null;

        public TA3Contact[] A3Contact = null;

        private int[] A3ContactID = null;

        public uint A3BarReinforcementCount = 0U;

        public TA3BarReinforcement[] A3BarReinforcement = null;

        public TA3Cable[] A3Cable = null;

        public TA3PlaneReinforcement[] A3PlaneReinforcement = null;

        public TA3JointSpring[] A3JointSpring = null;

        public TA3LineSpring[] A3LineSpring = null;

        public TA3SurfaceSpring[] A3SurfaceSpring = null;

        public TA3ReinfJoint[] A3ReinfJoint = null;

        public TA3ReinfLine[] A3ReinfLine = null;

        public TA3MeshBase[] A3MeshBase = null;

        /// <summary>
        /// Returns false if the base add fails, before any child is added. Children are added in
        /// this order: calculation parameters, load cases, construction states, calculation steps,
        /// then macroelements and bar reinforcements, which get their index as the argument.
        /// </summary>
        public override bool Add()
        {
            if (!base.Add())
                return false;

            for (int i = 0; i < ATCalculationParameterCount; i++)
                ATCalculationParameter[i].Add();

            for (int i = 0; i < A3LoadCaseCount; i++)
                A3LoadCase[i].Add();

            for (int i = 0; i < ATConstructionStateCount; i++)
                ATConstructionState[i].Add();

            for (int i = 0; i < ATCalculationStepCount; i++)
                ATCalculationStep[i].Add();
            for (int i = 0; i < A3MacroelementCount; i++)
                A3Macroelement[i].Add(i);
            for (int i = 0; i < A3BarReinforcementCount; i++)
                A3BarReinforcement[i].Add(i);
            #region Creating static task
            // The task is built and registered on each call that gets past the base add. With no
            // calculation steps it has no intervals.
            AmTaskStatic task = new AmTaskStatic();
            task.Description = "Static task";

            bool newInterval = false;
            // intervalLoadCount counts the steps merged into the current interval. It starts at 1
            // and is reset to 0 at each break, because the increment at the end of the loop runs
            // after the break test. The value handed over at a break therefore equals the number
            // of steps in that interval. intervalCount numbers the intervals from 1.
            int intervalLoadCount = 1;
            int intervalCount = 1;
            // Sum of FCoefficient over the steps merged so far, used as the interval multiplier.
            double cumulativeCoefficient = 0;

            for (int i = 0; i < ATCalculationStepCount; i++)
            {
                TATCalculationStep step = ATCalculationStep[i];
                TBsFastObjectList load = step.FLoadCases;

                // A step closes its interval when the next step differs in load set, construction
                // state, calculation parameter index or coefficient. Coefficients are compared
                // with exact equality. The last step always closes the final interval.
                if (i + 1 < ATCalculationStepCount)
                {
                    TATCalculationStep nextStep = ATCalculationStep[i + 1];
                    newInterval = !load.CompareA3Load(nextStep.FLoadCases.GetA3Load());
                    newInterval |= !(step.FConstructionState == nextStep.FConstructionState);
                    newInterval |= !(step.FCalculationParameter == nextStep.FCalculationParameter);
                    newInterval |= !(step.FCoefficient == nextStep.FCoefficient);

                }
                else
                    newInterval = true;

                // Added before the break test so the closing step's coefficient counts toward the
                // interval it closes. Example: coefficients 0.5, 0.5, 1.0 where only the third
                // step differs. Step 1 closes interval 1 with multiplier 1.0 and 2 steps, and step
                // 2 closes interval 2 with multiplier 1.0 and 1 step.
                cumulativeCoefficient += step.FCoefficient;

                if (newInterval)
                {
                    var construction = this.ATConstructionState[step.FConstructionState];
                    // The interval takes its load cases and calculation parameter from the closing
                    // step. The test above guarantees the merged steps share them.
                    PrepareIntervalWithAttributes(task, cumulativeCoefficient, ref intervalLoadCount, ref intervalCount, load, step.FCalculationParameter);
                    intervalLoadCount = 0;
                    cumulativeCoefficient = 0;
                }
                intervalLoadCount++;  
            }
            DataCenter.Instance.AmTasks.Add(task);
            #endregion
            return true;
        }


        /// <summary>
        /// The list header is read first through the base reader, and the loop below runs Count
        /// times, so Count must hold the item count after that call. DataKind picks the array that
        /// receives the items. MeshBaseDataKind is passed on only to mesh-base items.
        /// </summary>
        public virtual bool Read(FineBinaryReader ar, TBsObject.TATDataKind DataKind, bool ReferencesFrom = false, TBsObject.TATDataKind MeshBaseDataKind = TBsObject.TATDataKind.dk_None)
        {
            Read(ar);

            for (int i = 0; i < Count; i++)
            {
                // When the list carries full objects, each item starts with one byte that is read
                // and discarded.
                if (!ReferencesFrom)
                    ar.ReadByte();

                // For dk_None and for kinds without a branch, only that byte is consumed per item.
                // Such a list must carry no item bodies, or the stream falls out of step.
                switch (DataKind)
                {
                    case TBsObject.TATDataKind.dk_None:
                        break;
                    // Calculation params
                    case TBsObject.TATDataKind.dk_CalculationParameter:
                        // The array is sized from Count on the first item and reused after that.
                        // This branch, and the load case, construction state, calculation step and
                        // material branches, create a new item object every time.
                        ATCalculationParameterCount = Count;
                        if (ATCalculationParameter == null)
                            ATCalculationParameter = new TATCalculationParameter[Count];
                        ATCalculationParameter[i] = new TATCalculationParameter();
                        ATCalculationParameter[i].Read(ar, DataKind);
                        break;
                    // Load cases
                    case TBsObject.TATDataKind.dk_LoadCase:
                        A3LoadCaseCount = Count;
                        if (A3LoadCase == null)
                            A3LoadCase = new TA3LoadCase[A3LoadCaseCount];
                        A3LoadCase[i] = new TA3LoadCase();
                        A3LoadCase[i].Read(ar);
                        break;
                    // Construction state
                    case TBsObject.TATDataKind.dk_ConstructionState:
                        ATConstructionStateCount = Count;
                        if (ATConstructionState == null)
                            ATConstructionState = new TATConstructionState[Count];
                        ATConstructionState[i] = new TATConstructionState();
                        ATConstructionState[i].Read(ar);
                        break;
                    // Calculation steps
                    case TBsObject.TATDataKind.dk_CalculationStep:
                        ATCalculationStepCount = Count;
                        if (ATCalculationStep == null)
                            ATCalculationStep = new TATCalculationStep[Count];
                        ATCalculationStep[i] = new TATCalculationStep();
                        ATCalculationStep[i].Read(ar);
                        break;
                    // Materials
                    case TBsObject.TATDataKind.dk_Material:
                        if (ATMaterial == null)
                            ATMaterial = new TATBaseMaterial[Count];
                        ATMaterial[i] = new TATBaseMaterial();
                        ATMaterial[i].Read(ar);
                        break;
                    // Subject - Macroelement
                    case TBsObject.TATDataKind.dk_Macroelement:
                        // With references, only a 32-bit ID per item is stored. Otherwise the full
                        // macroelement is read, reusing an object already in that slot.
                        if (ReferencesFrom)
                        {
                            if (A3MacroelementID == null)
                                A3MacroelementID = new int[Count];
                            A3MacroelementCount = Count;
                            A3MacroelementID[i] = ar.ReadInt32();
                        }
                        else
                        {
                            A3MacroelementCount = Count;
                            if (A3Macroelement == null)
                                A3Macroelement = new TA3Macroelement[Count];
                            if (A3Macroelement[i] == null)
                                A3Macroelement[i] = new TA3Macroelement();
                            A3Macroelement[i].Read(ar);
                        }
                        break;
                    // Subject - contact 
                    case TBsObject.TATDataKind.dk_Contact:
                        // Same split as for macroelements, but no contact count is kept.
                        if (ReferencesFrom)
                        {
                            if (A3ContactID == null)
                                A3ContactID = new int[Count];
                            A3ContactID[i] = ar.ReadInt32();

                        }
                        else
                        {
                            if (A3Contact == null)
                                A3Contact = new TA3Contact[Count];
                            if (A3Contact[i] == null)
                                A3Contact[i] = new TA3Contact();
                            A3Contact[i].Read(ar);
                        }
                        break;
                    // Subject - Reinforcement bar
                    case TBsObject.TATDataKind.dk_BarReinforcement:
                        // From here on ReferencesFrom has no effect. Each branch reads a full
                        // object into a lazily sized array and keeps any object already in the
                        // slot.
                        if (A3BarReinforcement == null)
                            A3BarReinforcement = new TA3BarReinforcement[Count];
                        if (A3BarReinforcement[i] == null)
                            A3BarReinforcement[i] = new TA3BarReinforcement();
                        A3BarReinforcementCount = Count;
                        A3BarReinforcement[i].Read(ar);
                        break;
                    // Subject - Cable
                    case TBsObject.TATDataKind.dk_Cable:
                        if (A3Cable == null)
                            A3Cable = new TA3Cable[Count];
                        if (A3Cable[i] == null)
                            A3Cable[i] = new TA3Cable();
                        A3Cable[i].Read(ar);
                        break;
                    // Subject - Reinforcement plane
                    case TBsObject.TATDataKind.dk_PlaneReinforcement:
                        if (A3PlaneReinforcement == null)
                            A3PlaneReinforcement = new TA3PlaneReinforcement[Count];
                        if (A3PlaneReinforcement[i] == null)
                            A3PlaneReinforcement[i] = new TA3PlaneReinforcement();
                        A3PlaneReinforcement[i].Read(ar);
                        break;
                    // Subject - Joint spring
                    case TBsObject.TATDataKind.dk_JointSpring:
                        if (A3JointSpring == null)
                            A3JointSpring = new TA3JointSpring[Count];
                        if (A3JointSpring[i] == null)
                            A3JointSpring[i] = new TA3JointSpring();
                        A3JointSpring[i].Read(ar);
                        break;
                    // Subject - Line spring
                    case TBsObject.TATDataKind.dk_LineSpring:
                        if (A3LineSpring == null)
                            A3LineSpring = new TA3LineSpring[Count];
                        if (A3LineSpring[i] == null)
                            A3LineSpring[i] = new TA3LineSpring();
                        A3LineSpring[i].Read(ar);
                        break;
                    // Subject - Surface spring
                    case TBsObject.TATDataKind.dk_SurfaceSpring:
                        if (A3SurfaceSpring == null)
                            A3SurfaceSpring = new TA3SurfaceSpring[Count];
                        if (A3SurfaceSpring[i] == null)
                            A3SurfaceSpring[i] = new TA3SurfaceSpring();
                        A3SurfaceSpring[i].Read(ar);
                        break;
                    // Reinforcement joint
                    case TBsObject.TATDataKind.dk_ReinfJoint:
                        if (A3ReinfJoint == null)
                            A3ReinfJoint = new TA3ReinfJoint[Count];
                        if (A3ReinfJoint[i] == null)
                            A3ReinfJoint[i] = new TA3ReinfJoint();
                        A3ReinfJoint[i].Read(ar);
                        break;
                    // Reinforcement line
                    case TBsObject.TATDataKind.dk_ReinfLine:
                        if (A3ReinfLine == null)
                            A3ReinfLine = new TA3ReinfLine[Count];
                        if (A3ReinfLine[i] == null)
                            A3ReinfLine[i] = new TA3ReinfLine();
                        A3ReinfLine[i].Read(ar);
                        break;
                    // Mesh base
                    case TBsObject.TATDataKind.dk_MeshBase:
                        if (A3MeshBase == null)
                            A3MeshBase = new TA3MeshBase[Count];
                        if (A3MeshBase[i] == null)
                            A3MeshBase[i] = new TA3MeshBase();
                        // Each TA3MeshBase gets the mesh sub-kind chosen by the caller, for
                        // example dk_Contact from TA3MeshContactObjectList.
                        A3MeshBase[i].Read(ar, MeshBaseDataKind);
                        break;
                    default:
                        break;
                }
            }

            // The list trailer, a version and a 32-bit integer, is consumed and discarded so the
            // next reader starts after this list.
            ar.ReadVLI();   // version
            ar.ReadInt32();
            return true;
        }
        public override string ToString()
        {
            String result = base.ToString();
            result += "TBsFastObjectList :\nVersion = " + Version + "\nCount = " + Count + "\n";

            return result;
        }
        /////////////////////////////////////////////////////
        /// <summary>
        /// Method to create new interval in the model and to assign its load cases and calculation parameters.
        /// </summary>
        /// <param name="task">Task where to assign new interval.</param>
        /// <param name="cumulativeCoefficient">Cumulative coefficient of equivalent loads.</param>
        /// <param name="initLoadCaseCount">Count of consecutive calculation steps merged into this interval.</param>
        /// <param name="intrevalCount">Counter of intervals.</param>
        /// <param name="load">Load cases of the calculation step.</param>
        /// <param name="calculationParameter">Index of the calculation parameters of the calculation step.</param>
        private void PrepareIntervalWithAttributes(AmTaskStatic task, double cumulativeCoefficient, ref int initLoadCaseCount, ref int intrevalCount, TBsFastObjectList load, int calculationParameter)
        {
            // intrevalCount is post-incremented through ref, so the caller's counter already holds
            // the next interval number when this returns.
            var interval = new AmInterval(task, intrevalCount++);
            interval.NumberOfSteps = initLoadCaseCount;
            interval.SavingMode = SavingMode.SaveAll;
            //set load cases to interval
            var loadCases = load.GetA3Load();
            for (int i = 0; i < loadCases.count; i++)
            {
                var lc = DataCenter.Instance.AmLoadCases.ElementAt(loadCases.IDs[i]);
                AmIntervalLoadCase intervalLC = new AmIntervalLoadCase(interval, lc);
                interval.IntervalLoadCases.Add(intervalLC);
            }
            //dead load
            foreach (AmLoadCase deadLC in DataCenter.Instance.AmLoadCases.Where(p => p.LoadType == LoadType.BodyForce))
            {
                AmIntervalLoadCase intervalSW = new AmIntervalLoadCase(interval, deadLC);
                interval.IntervalLoadCases.Add(intervalSW);
            }

            // The calculation parameter index is likewise a position in AmParameters, and
            // ElementAt throws if it is out of range.
            var parameters = DataCenter.Instance.AmParameters.ElementAt(calculationParameter);
            interval.SetParameters(parameters);
            interval.IntervalMultiplier = cumulativeCoefficient;

            task.Intervals.Add(interval);
            initLoadCaseCount = 0;
        }
    }
}
