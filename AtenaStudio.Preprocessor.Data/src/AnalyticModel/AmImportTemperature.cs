/*
 * Defines an analysis condition that loads a temperature history from an external geometry file
 * and result file. It writes the matching LOAD TEMPERATURE ... HISTORY IMPORT block to the input
 * file and round-trips its settings through XML attributes. The time window comes from the
 * interval whose load case holds this condition, or from the condition's own start and end times.
 * TransportImport chooses whether that window is used whole or cut into the slice for the active
 * interval step. The own start and end times are held in default units and stored with a unit
 * string each. They are converted to user units for display and saving, and back to default units
 * on loading.
 */
namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    using AtenaStudio.Preprocessor.Attributes;
    using AtenaStudio.Preprocessor.Base;
    using AtenaStudio.Preprocessor.Collections;
    using AtenaStudio.Preprocessor.Common;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Extensions;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Settings;
    using System;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using System.Xml.Linq;
    using AtenaStudio.Common;

    /// <summary>
    /// The import temperature analysis condition
    /// </summary>
    [SerializeName("AmImportTemperature")]
    [ClassDisplayString("Import temperature condition")]
    public sealed class AmImportTemperature : AmCondition
    {
        /// <summary>
        /// The transport import location
        /// </summary>
        private TransportImport _transportImport;

        /// <summary>
        /// The path to result file
        /// </summary>
        private string _pathToResultFile;

        /// <summary>
        /// The path to geometry file
        /// </summary>
        private string _pathToGeometryFile;

        /// <summary>
        /// Flag that indicates if temperature should be applied to all geometry
        /// </summary>
        private bool _applyTemperatureToAllGeometry;

        /// <summary>
        /// Flag that indicates if use interval time or different times
        /// </summary>
        private bool _useIntervalTime;

        /// <summary>
        /// The start time if different from interval
        /// </summary>
        private double _temperatureDifferentStartTime;

        /// <summary>
        /// The end time if different from interval
        /// </summary>
        private double _temperatureDifferentEndTime;

        /// <summary>
        /// The start time unit
        /// </summary>
        private string _temperatureDifferentStartTimeUnit;

        /// <summary>
        /// The end time unit
        /// </summary>
        private string _temperatureDifferentEndTimeUnit;

        /// <summary>
        /// Initializes a new instance of the <see cref="AmImportTemperature"/> class
        /// </summary>
        /// <param name="subjectType">Type of the subject</param>
        public AmImportTemperature(ConditionSubject subjectType)
            : base(subjectType, ConditionType.ImportTemperature)
        {
            // Selects the import graphics symbol drawn for this condition; every other field keeps
            // its default until SetDefault or DeserializeFrom fills it.
            this.SymbolType = GraphicsSymbolType.Import;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AmImportTemperature"/> class
        /// </summary>
        /// <param name="import">The import temperature analysis condition</param>
        /// <param name="cloneType">The instance clone type</param>
        public AmImportTemperature(AmImportTemperature import, CloneTypes cloneType)
            : base(import, cloneType)
        {
            // Copies every import setting from the source after the base constructor has copied
            // the shared condition data. The two unit strings go through their setters, so a
            // BaseParameters notification can fire on the new instance when SetProperty reports a
            // change.
            this._transportImport = import.TransportImport;
            this._pathToResultFile = import.PathToResultFile;
            this._pathToGeometryFile = import.PathToGeometryFile;
            this.TimeUnit = import.TimeUnit;
            this._applyTemperatureToAllGeometry = import._applyTemperatureToAllGeometry;
            this._useIntervalTime = import.UseIntervalTime;
            this._temperatureDifferentStartTime = import.TemperatureDifferentStartTime;
            this.TemperatureDifferentStartTimeUnit = import.TemperatureDifferentStartTimeUnit;
            this._temperatureDifferentEndTime = import.TemperatureDifferentEndTime;
            this.TemperatureDifferentEndTimeUnit = import.TemperatureDifferentEndTimeUnit;
        }

        /// <summary>
        /// Gets or sets the transport import
        /// </summary>
        public TransportImport TransportImport
        {
            get { return this._transportImport; }
            set { this.SetProperty(ref this._transportImport, value); }
        }

        /// <summary>
        /// Gets or sets the path to result file
        /// </summary>
        public string PathToResultFile
        {
            get
            {
                return this._pathToResultFile;
            }

            set
            {
                // Each character from U+0000 to U+0009 becomes a backslash followed by its decimal
                // code, so a tab becomes "\9" and a NUL becomes "\0". Other characters pass
                // unchanged. Regex.Replace throws ArgumentNullException when the value is null, so
                // null cannot be stored through this setter.
                this.SetProperty(
                    ref this._pathToResultFile,
                    Regex.Replace(value, @"[\x00-\x09]", (m) => @"\" + (int)m.Value[0]));
            }
        }

        /// <summary>
        /// Gets or sets the path to geometry file
        /// </summary>
        public string PathToGeometryFile
        {
            get
            {
                return this._pathToGeometryFile;
            }

            set
            {
                // Applies the same control-character rewriting as PathToResultFile, so a tab in
                // the geometry path also becomes "\9".
                this.SetProperty(
                    ref this._pathToGeometryFile,
                    Regex.Replace(value, @"[\x00-\x09]", (m) => @"\" + (int)m.Value[0]));
            }
        }

        /// <summary>
        /// Gets or sets time unit for interval time
        /// </summary>
        public string TimeUnit { get; set; }

        /// <summary>
        /// Gets or sets if the original temperature is to be applied to the all geometry or
        /// only to the assigned objects
        /// </summary>
        /// <remarks>
        /// True will generate:
        /// LOAD TEMPERATURE
        ///     HISTORY IMPORT
        ///     GEOMETRY "{geometry file}"
        ///     RESULTS  "{result file}"
        ///     TIME REFERENCE {time1} TARGET {time2}
        /// False will generate:
        /// LOAD TEMPERATURE GROUP SELECTION "{selection}_&amp;G" ELEMENT SELECTION "{selection}"
        ///     HISTORY IMPORT
        ///     GEOMETRY "{geometry file}"
        ///     RESULTS  "{result file}"
        ///     TIME REFERENCE {time1} TARGET {time2}
        /// </remarks>
        public bool ApplyTemperatureToAllGeometry
        {
            get
            {
                return this._applyTemperatureToAllGeometry;
            }

            set
            {
                this.SetProperty(ref this._applyTemperatureToAllGeometry, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to use interval time.
        /// </summary>
        public bool UseIntervalTime
        {
            get
            {
                return this._useIntervalTime;
            }

            set
            {
                // BaseParameters returns an empty string while interval time is used, so its
                // display must refresh whenever this flag really changes.
                if (this.SetProperty(ref this._useIntervalTime, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the temperature different start time
        /// </summary>
        public double TemperatureDifferentStartTime
        {
            get
            {
                return this._temperatureDifferentStartTime;
            }

            set
            {
                // The start time is shown inside BaseParameters, so a real change must also
                // refresh that text.
                if (this.SetProperty(ref this._temperatureDifferentStartTime, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the temperature different end time
        /// </summary>
        public double TemperatureDifferentEndTime
        {
            get
            {
                return this._temperatureDifferentEndTime;
            }

            set
            {
                // Refreshes BaseParameters for the same reason as the start time.
                if (this.SetProperty(ref this._temperatureDifferentEndTime, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the temperature different start time unit
        /// </summary>
        public string TemperatureDifferentStartTimeUnit
        {
            get
            {
                return this._temperatureDifferentStartTimeUnit;
            }

            set
            {
                // The unit is used both to convert the shown start time and as its suffix, so a
                // change alters BaseParameters.
                if (this.SetProperty(ref this._temperatureDifferentStartTimeUnit, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <summary>
        /// Gets or sets the temperature different end time unit
        /// </summary>
        public string TemperatureDifferentEndTimeUnit
        {
            get
            {
                return this._temperatureDifferentEndTimeUnit;
            }

            set
            {
                // Refreshes BaseParameters because the end time is converted and labelled with
                // this unit.
                if (this.SetProperty(ref this._temperatureDifferentEndTimeUnit, value))
                {
                    this.RaisePropertyChanged(() => this.BaseParameters);
                }
            }
        }

        /// <inheritdoc/>
        public override string BaseParameters
        {
            get
            {
                // The interval's own times are not repeated in the summary, so nothing extra is
                // shown.
                if (this.UseIntervalTime)
                {
                    return string.Empty;
                }

                // Converts the stored start time to user units with its own unit, formats it with
                // the view format and appends the unit name. With start 0 and end 10 in "s", the
                // result reads like "Ts=0 s, Te=10 s", depending on the view format.
                var sValue = UnitsConverter.ConvertToUserUnits(
                    this.TemperatureDifferentStartTimeUnit,
                    this.TemperatureDifferentStartTime).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + this.TemperatureDifferentStartTimeUnit;

                var sValue2 = UnitsConverter.ConvertToUserUnits(
                    this.TemperatureDifferentEndTimeUnit,
                    this.TemperatureDifferentEndTime).ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + " " + this.TemperatureDifferentEndTimeUnit;

                return $"Ts={sValue}, Te={sValue2}";
            }
        }

        /// <inheritdoc/>
        protected override void SetRules()
        {
            base.SetRules();
            // Adds the import-specific rules after the base rules, so the shared rules stay in
            // front.
            this._rules.Append(AmConditionConstants.RulesImport);
        }

        /// <inheritdoc/>
        protected override void SetLabels()
        {
            base.SetLabels();
            // Keys must match the property names exactly for the localized labels to be found.
            // Only these five properties get import labels here.
            this._propertyLabels["TransportImport"] = Localization.Analysis.TransportImport;
            this._propertyLabels["PathToResultFile"] = Localization.Analysis.PathToResultFile;
            this._propertyLabels["PathToGeometryFile"] = Localization.Analysis.PathToGeometryFile;
            this._propertyLabels["TemperatureDifferentStartTime"] = Localization.Analysis.DifferentStartTime;
            this._propertyLabels["TemperatureDifferentEndTime"] = Localization.Analysis.DifferentEndTime;
        }

        /// <inheritdoc/>
        protected override void SetDefault()
        {
            // Fills the defaults from the import-specific default value table.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesImport);
        }

        /// <inheritdoc/>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            // Clones through the copy constructor, so all import settings are carried over with
            // the requested clone type.
            return new AmImportTemperature(this, cloneType);
        }

        /// <summary>
        /// Gets the interval
        /// </summary>
        /// <returns>An analysis interval</returns>
        private AmInterval GetInterval()
        {
            // Walks every task, then every interval, then every interval load case. It returns the
            // first interval whose load case lists this condition among AllConditions, and returns
            // null when none does. InpString reads members of this result whenever the interval
            // time or each-step slicing is used, so those paths expect the condition to belong to
            // some interval's load case.
            foreach (AmTask amTask in DataCenter.Instance.AmTasks)
            {
                foreach (var interval in amTask.Intervals)
                {
                    foreach (var intervalLoadCaseSetup in interval.IntervalLoadCases)
                    {
                        if (intervalLoadCaseSetup.LoadCase.AllConditions.Contains(this))
                        {
                            return interval;
                        }
                    }
                }
            }

            return null;
        }

        /// <inheritdoc/>
        public override string InpString()
        {
            var builder = new StringBuilder();

            // The shared condition header is written before the temperature lines so it opens the
            // block.
            base.InpStringHeader(this.ConditionType, builder);

            var format = ProjectSettings.Instance.InpValuesFormat;

            ////LOAD TEMPERATURE
            ////    HISTORY IMPORT
            ////    GEOMETRY "C:\temp\temperature.jnl"
            ////    RESULTS  "C:\temp\AxialTemperature.jnl"
            ////    TIME REFERENCE 0.00000 TARGET 0.10000    // units: s

            double startTime = 0;
            // Both times stay 0 when TransportImport matches neither branch below. The written
            // line then reads TIME REFERENCE 0 TARGET 0 in the chosen format.
            double endTime = 0;

            AmInterval interval = this.GetInterval();

            // The whole window is used: either the interval's start and end, or the condition's
            // own times. Both are converted with TimeUnit, not with the separate start and end
            // units.
            if (this.TransportImport == TransportImport.IntervalBeginning)
            {
                startTime = UnitsConverter.ConvertToUserUnits(this.TimeUnit, this.UseIntervalTime ? interval.StartTime : this.TemperatureDifferentStartTime);
                endTime = UnitsConverter.ConvertToUserUnits(this.TimeUnit, this.UseIntervalTime ? interval.EndTime : this.TemperatureDifferentEndTime);
            }
            else if (this.TransportImport == TransportImport.EachStep)
            {
                double step;

                if (this.UseIntervalTime)
                {
                    // The window is split into NumberOfSteps equal slices, and the step length is
                    // rounded to 6 decimals. IntervalStepId is treated as 1-based, so step k
                    // covers start+(k-1)·step to start+k·step. For an interval from 0 to 1 with 4
                    // steps and step id 2, step is 0.25 and the result is 0.25 to 0.5 before
                    // conversion. For 3 steps, step becomes 0.333333, so step 3 ends at 0.999999.
                    // A NumberOfSteps of 0 gives an infinite or NaN step from the double division
                    // rather than an exception.
                    step = Math.Round((interval.EndTime - interval.StartTime) / interval.NumberOfSteps, 6);
                    startTime = UnitsConverter.ConvertToUserUnits(this.TimeUnit, interval.StartTime + (step * (ActiveState.IntervalStepId - 1)));
                    endTime = UnitsConverter.ConvertToUserUnits(this.TimeUnit, interval.StartTime + (step * ActiveState.IntervalStepId));
                }
                else
                {
                    // Slices the condition's own window, but still by the step count of the
                    // interval that holds the condition, so GetInterval must find one here too.
                    step = Math.Round((this.TemperatureDifferentEndTime - this.TemperatureDifferentStartTime) / interval.NumberOfSteps, 6);
                    startTime = UnitsConverter.ConvertToUserUnits(this.TimeUnit, this.TemperatureDifferentStartTime + (step * (ActiveState.IntervalStepId - 1)));
                    endTime = UnitsConverter.ConvertToUserUnits(this.TimeUnit, this.TemperatureDifferentStartTime + (step * ActiveState.IntervalStepId));
                }
            }

            // Without a selection clause the imported temperature applies to the whole model.
            if (this.ApplyTemperatureToAllGeometry)
            {
                builder.AppendLine("   LOAD TEMPERATURE");
                builder.AppendLine("      HISTORY IMPORT");
                builder.FormatAppendLine("      GEOMETRY \"{0}\"", this.PathToGeometryFile);
                builder.FormatAppendLine("      RESULTS  \"{0}\"", this.PathToResultFile);
                // Times are formatted with the input-file format, and TimeUnit is written only as
                // a trailing comment for the reader.
                builder.FormatAppendLine("      TIME REFERENCE {0} TARGET {1}     // units: {2}", startTime.ToInvariantString(format), endTime.ToInvariantString(format), this.TimeUnit);
            }
            else
            {
                // With more than one assigned object, the condition uses a set named after its
                // load case, e.g. "TempLC5" for load case 5. With exactly one object, that
                // object's selection name is used. First() throws InvalidOperationException when
                // nothing is assigned.
                string assignedSet = this.AssignedGeometry.Count() > 1 ? $"TempLC{this.LoadCase.Id}" : this.AssignedGeometry.First().T3dSelectionName();

                // The same name serves both selections. The group selection adds the "_&G" suffix,
                // so a single selection "S1" yields "S1_&G" and "S1".
                builder.FormatInvariantAppendLine("   LOAD TEMPERATURE GROUP SELECTION \"{0}_&G\" ELEMENT SELECTION \"{0}\"", assignedSet);
                builder.AppendLine("      HISTORY IMPORT");
                builder.FormatAppendLine("      GEOMETRY \"{0}\"", this.PathToGeometryFile);
                builder.FormatAppendLine("      RESULTS  \"{0}\"", this.PathToResultFile);
                builder.FormatAppendLine("      TIME REFERENCE {0} TARGET {1}     // units: {2}", startTime.ToInvariantString(format), endTime.ToInvariantString(format), this.TimeUnit);
            }

            return builder.ToString();
        }

        /// <inheritdoc/>
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute on the runtime type.
            // DeserializeFromProject is therefore expected to be paired with that name.
            SerializeNameAttribute elementName = AttributeHelper.GetAttribute<SerializeNameAttribute>(this.GetType(), true);
            writer.WriteStartElement(elementName.Name);

            // The attribute writes below are valid only while base.Serialize has written
            // attributes and no child content, because XmlWriter accepts attributes only before
            // element content.
            base.Serialize(writer);

            writer.WriteAttributeString("TransportImport", this.TransportImport.ToString());
            writer.WriteAttributeString("ImportResultFile", this.PathToResultFile);
            writer.WriteAttributeString("ImportGeometryFile", this.PathToGeometryFile);
            writer.WriteAttributeString("TimeUnit", this.TimeUnit);
            // Booleans are written with bool.ToString, giving "True" or "False", which
            // DeserializeFrom parses back through ParserHelper.
            writer.WriteAttributeString("TemperatureToAllGeometry", this.ApplyTemperatureToAllGeometry.ToString());
            writer.WriteAttributeString("UseIntervalTime", this.UseIntervalTime.ToString());
            // Each time is saved in user units of its own unit, and that unit is written next to
            // it so loading can convert the value back.
            writer.WriteAttributeString("TemperatureDifferentStartTime", UnitsConverter.ConvertToUserUnits(this.TemperatureDifferentStartTimeUnit, this.TemperatureDifferentStartTime).ToInvariantString());
            writer.WriteAttributeString("TemperatureDifferentStartTimeUnit", this._temperatureDifferentStartTimeUnit);
            writer.WriteAttributeString("TemperatureDifferentEndTime", UnitsConverter.ConvertToUserUnits(this.TemperatureDifferentEndTimeUnit, this.TemperatureDifferentEndTime).ToInvariantString());
            writer.WriteAttributeString("TemperatureDifferentEndTimeUnit", this._temperatureDifferentEndTimeUnit);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Deserialize an AmImportTemperature instance from project file
        /// </summary>
        /// <param name="element">XML element to deserialize from</param>
        /// <returns>Deserialized analysis condition</returns>
        public static AmImportTemperature DeserializeFromProject(XElement element)
        {
            ConditionSubject parameter;
            // Returns null when the subject type cannot be read from the element; no condition is
            // built then.
            if (!TryDeserializeConstructorParameters(element, out parameter))
            {
                return null;
            }

            AmImportTemperature condition = new AmImportTemperature(parameter);

            // Construction sets the symbol type first, and then the saved attributes are applied
            // on top.
            condition.DeserializeFrom(element);

            return condition;
        }

        /// <inheritdoc/>
        public override void DeserializeFrom(XElement element)
        {
            // Every attribute is optional. A missing or unparsable attribute leaves the current
            // value as it is. The setters are used, so the paths are rewritten again and change
            // notifications fire.
            base.DeserializeFrom(element);

            var attribute = element.Attribute("TransportImport");
            TransportImport tempTransportImport;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out tempTransportImport))
            {
                this.TransportImport = tempTransportImport;
            }

            attribute = element.Attribute("ImportResultFile");
            if (attribute != null)
            {
                this.PathToResultFile = attribute.Value;
            }

            attribute = element.Attribute("ImportGeometryFile");
            if (attribute != null)
            {
                this.PathToGeometryFile = attribute.Value;
            }

            attribute = element.Attribute("TimeUnit");
            if (attribute != null)
            {
                // TimeUnit is an auto-property, so this assignment raises no change notification.
                this.TimeUnit = attribute.Value;
            }

            attribute = element.Attribute("TemperatureToAllGeometry");
            bool tempTemperatureToAllGeometry;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out tempTemperatureToAllGeometry))
            {
                this.ApplyTemperatureToAllGeometry = tempTemperatureToAllGeometry;
            }

            attribute = element.Attribute("UseIntervalTime");
            bool tempUseIntervalTime;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out tempUseIntervalTime))
            {
                this.UseIntervalTime = tempUseIntervalTime;
            }

            // Each unit is read before its time because the time is converted with the unit
            // already on the object. Reading them in the other order would convert with the
            // previous unit.
            attribute = element.Attribute("TemperatureDifferentStartTimeUnit");
            if (attribute != null)
            {
                this.TemperatureDifferentStartTimeUnit = attribute.Value;
            }

            attribute = element.Attribute("TemperatureDifferentStartTime");
            double tempTemperatureDifferentStartTime;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out tempTemperatureDifferentStartTime))
            {
                // Reverses the user-unit conversion done in Serialize, so the value held in memory
                // is again in default units.
                this.TemperatureDifferentStartTime = UnitsConverter.ConvertToDefaultUnits(
                    this.TemperatureDifferentStartTimeUnit, tempTemperatureDifferentStartTime);
            }

            attribute = element.Attribute("TemperatureDifferentEndTimeUnit");
            if (attribute != null)
            {
                this.TemperatureDifferentEndTimeUnit = attribute.Value;
            }

            attribute = element.Attribute("TemperatureDifferentEndTime");
            double tempTemperatureDifferentEndTime;
            if (attribute != null && ParserHelper.TryParse(attribute.Value, out tempTemperatureDifferentEndTime))
            {
                // Converts the end time back with the end unit restored just above, mirroring the
                // start time.
                this.TemperatureDifferentEndTime = UnitsConverter.ConvertToDefaultUnits(
                    this.TemperatureDifferentEndTimeUnit, tempTemperatureDifferentEndTime);
            }
        }
    }
}
