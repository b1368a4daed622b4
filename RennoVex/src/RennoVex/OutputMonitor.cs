/*
 * Holds one named monitor of output values: its component list, a list of step values, a list of
 * per-step values, and a flag that components read to decide whether to record on each iteration.
 * The constructor derives the name mask once, and the name has no setter, so the mask stays in
 * step with the name. The step lists can be cleared, appended to or replaced wholesale;
 * replacement keeps the caller's list itself, so later edits by the caller show through here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace RennoVex
{
    public class OutputMonitor
    {
        public string Name
        {
            get { return this.name; }
        }

        public string NameMask
        {
            get { return this.nameMask; }
        }

        public List<OutputMonitorComponent> Components
        {
            get { return this.components; }
        }

        public List<double> Steps
        {
            get { return this.steps; }
        }

        public List<double> StepsPerStep
        {
            get { return this.stepsPerStep; }
        }

        public bool MonitorEachIteration
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return this.monitorEachIteration; }
            [param: MarshalAs(UnmanagedType.U1)]
            set { this.monitorEachIteration = value; }
        }

        public OutputMonitor(string name)
        {
            components = new List<OutputMonitorComponent>();
            steps = new List<double>();
            stepsPerStep = new List<double>();
            this.name = name;
            MonitorEachIteration = false;
            // The mask is null unless the name holds exactly two '|' separators; see
            // SetupNameMask.
            nameMask = SetupNameMask(name);
        }

        public void ClearSteps()
        {
            steps.Clear();
            GC.KeepAlive(this);
        }

        public void SetSteps(List<double> values)
        {
            steps = values;
        }

        public void ClearStepsPerStep()
        {
            stepsPerStep.Clear();
            GC.KeepAlive(this);
        }

        public void SetStepsPerStep(List<double> values)
        {
            stepsPerStep = values;
        }

        public void AddStepPerStep(double value)
        {
            stepsPerStep.Add(value);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Drops the text strictly between the first and second '|' but keeps the second '|'. For
        /// "A|B|C" the separators sit at 1 and 3, giving "A" + "|C" = "A|C". Null, empty, fewer
        /// than two or more than two separators all return null.
        /// </summary>
        public static string SetupNameMask(string name)
        {
            if (name == null)
            {
                return null;
            }
            int firstSeparator = -1, secondSeparator = -1;
            for (int i = 0; i < name.Length; i++)
            {
                if (name[i] == '|')
                {
                    if (firstSeparator < 0)
                    {
                        firstSeparator = i;
                    }
                    else
                    {
                        if (secondSeparator >= 0)
                        {
                            // A third '|' ends the scan at once, so such names get no mask.
                            return null;
                        }
                        secondSeparator = i;
                    }
                }
            }
            if (firstSeparator >= 0 && secondSeparator >= 0)
            {
                return name.Substring(0, firstSeparator) + name.Substring(secondSeparator, name.Length - secondSeparator);
            }
            return null;
        }

        public override string ToString()
        {
            return this.name;
        }

        // node separator in nodal difference monitor name
        public static sbyte NodeSeparatorInMonitorName = (sbyte)'|';

        private List<OutputMonitorComponent> components;

        private List<double> steps;

        private List<double> stepsPerStep;

        private string name;

        private string nameMask;

        private bool monitorEachIteration;
    }
}
