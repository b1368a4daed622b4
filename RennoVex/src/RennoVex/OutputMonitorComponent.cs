/*
 * Records the values of one monitored quantity in two lists, plain values and per-step values,
 * which are appended to and cleared independently. The display title is built once in the
 * constructor from the parent monitor's name and the component name, and it is not rebuilt if
 * ParentMonitor is reassigned later. Whether the component records on each iteration is taken from
 * its parent at every read.
 */
using System;
using System.Collections.Generic;


namespace RennoVex
{
    public class OutputMonitorComponent
    {
        public OutputMonitorComponent(string name, string units, OutputMonitor parent)
        {
            this.values = new List<double>();
            this.valuesPerStep = new List<double>();
            this.parentMonitor = parent;
            this.name = name;
            // For parent name "Disp" and name "X" the title is "Disp: X"; a null parent or a blank
            // parent name gives just "X".
            if (parent != null && !String.IsNullOrWhiteSpace(parent.Name))
            {
                this.title = parentMonitor.Name + ": " + name;
            }
            else
            {
                this.title = name;
            }
            this.units = units;
            this.index = 0;
            this.nameMask = OutputMonitor.SetupNameMask(name);
        }

        public string Name
        {
            get { return this.name; }
        }

        public string NameMask
        {
            get { return this.nameMask; }
        }

        public string Title
        {
            get { return this.title; }
            set { this.title = value; }
        }

        public string Units
        {
            get { return this.units; }
        }

        public OutputMonitor ParentMonitor
        {
            get { return this.parentMonitor; }
            set { this.parentMonitor = value; }
        }

        public int Index
        {
            get { return this.index; }
            set { this.index = value; }
        }

        public bool MonitorEachIteration
        {
            // With no parent the answer is true; with a parent it mirrors the parent's
            // MonitorEachIteration flag.
            get
            {
                if (parentMonitor != null && !parentMonitor.MonitorEachIteration)
                {
                    return false;
                }
                return true;
            }
        }

        public double GetLastValue()
        {
            // NaN, not an exception, signals that no value has been added yet.
            if (this.values.Count == 0)
            {
                return Double.NaN;
            }
            return this.values[this.values.Count - 1];
        }

        public void AddValue(double value)
        {
            this.values.Add(value);
        }

        public void ClearValues()
        {
            this.values.Clear();
        }

        public List<double> GetValues()
        {
            // Returns the live list, so a caller's edits change this component's values directly;
            // SetValues likewise keeps the caller's list itself.
            return this.values;
        }

        public void SetValues(List<double> values)
        {
            this.values = values;
        }

        public List<double> GetValuesPerStep()
        {
            return this.valuesPerStep;
        }

        public void AddValuePerStep(double value)
        {
            this.valuesPerStep.Add(value);
        }

        public void ClearValuesPerStep()
        {
            this.valuesPerStep.Clear();
        }

        public override string ToString()
        {
            return this.title;
        }

        private string name, nameMask, title, units;

        private OutputMonitor parentMonitor;

        private int index;

        private List<double> values;

        private List<double> valuesPerStep;
    }
}
