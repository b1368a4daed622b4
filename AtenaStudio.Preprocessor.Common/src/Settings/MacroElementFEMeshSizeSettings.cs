/*
 * Holds finite element mesh sizing for a macro element along three directions, R, S and T. Each
 * direction has a Use flag, a size with a unit string and a division count; R and S also have
 * structure-mapping and smoothing flags. MacroElementFEMeshConstants keeps the starting values and
 * validation rules in static collections keyed by property name. The properties class loads the
 * defaults in its default constructor and appends the rules in SetRules. Serialize passes each
 * size through ConvertToUserUnits with its unit, and DeserializeFrom passes the read value through
 * ConvertToDefaultUnits, so each unit must be loaded before its size.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

using AtenaStudio.Common;
using AtenaStudio.Common.Validation;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Messaging;

namespace AtenaStudio.Preprocessor.Settings
{
    /// <summary>
    /// Both collections are public static fields, so every MacroElementFEMeshProperties instance
    /// reads the same dictionary and the same rule collection. Keys come from nameof, so they
    /// follow renamed properties. The division rules mirror the size rules with wider bounds: an
    /// error outside (0, 1000] and a warning outside (0, 100]. For example, 50 passes both, 150
    /// passes the error check but not the warning check, and 0 fails both.
    /// </summary>
    public sealed class MacroElementFEMeshConstants
    {
        /// <summary>
        /// Holds sixteen entries, one for each property of MacroElementFEMeshProperties. Each boxed
        /// value has its property's type: 0.05 and 0.3 are double, 1 is int and cm is a string. R
        /// starts with its size in use and structure mapping on, while S and T start with their
        /// sizes not in use.
        /// </summary>
        public static Dictionary<string, object> DefaultValues = new Dictionary<string, object>
        {
            { nameof(MacroElementFEMeshProperties.UseRDirectionSize), true },
            { nameof(MacroElementFEMeshProperties.RDirectionSize), 0.05 },
            { nameof(MacroElementFEMeshProperties.RDirectionSizeUnit), "cm" },
            { nameof(MacroElementFEMeshProperties.RDirectionDivisions), 1 },
            { nameof(MacroElementFEMeshProperties.RDirectionStructureMapping), true },
            { nameof(MacroElementFEMeshProperties.RDirectionSmoothing), false },

            { nameof(MacroElementFEMeshProperties.UseSDirectionSize), false },
            { nameof(MacroElementFEMeshProperties.SDirectionSize), 0.3 },
            { nameof(MacroElementFEMeshProperties.SDirectionSizeUnit), "cm" },
            { nameof(MacroElementFEMeshProperties.SDirectionDivisions), 1 },
            { nameof(MacroElementFEMeshProperties.SDirectionStructureMapping), false },
            { nameof(MacroElementFEMeshProperties.SDirectionSmoothing), false },

            { nameof(MacroElementFEMeshProperties.UseTDirectionSize), false },
            { nameof(MacroElementFEMeshProperties.TDirectionSize), 0.3 },
            { nameof(MacroElementFEMeshProperties.TDirectionSizeUnit), "cm" },
            { nameof(MacroElementFEMeshProperties.TDirectionDivisions), 1 }

        };

        /// <summary>
        /// LeftOpen(a, b) excludes a and includes b, so zero is always rejected. A size
        /// outside (0, 10] is an error; one outside (0, 1] is a warning. For example, 0.05 passes both
        /// checks, 5 passes only the error check, and 12 fails both.
        /// </summary>
        public static RulesCollection Rules = new RulesCollection
        {
            {
                nameof(MacroElementFEMeshProperties.RDirectionSize), new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 10), null)),
                    Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1), null))
                }
            },

            {
                nameof(MacroElementFEMeshProperties.SDirectionSize), new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 10), null)),
                    Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1), null))
                }
            },

            {
                nameof(MacroElementFEMeshProperties.TDirectionSize), new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<double>.Interval(Interval<double>.LeftOpen(0, 10), null)),
                    Rule.Record(ErrorType.Warning, Rule<double>.Interval(Interval<double>.LeftOpen(0, 1), null))
                }
            },

            {
                nameof(MacroElementFEMeshProperties.RDirectionDivisions), new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.Interval(Interval<int>.LeftOpen(0, 1000), null)),
                    Rule.Record(ErrorType.Warning, Rule<int>.Interval(Interval<int>.LeftOpen(0, 100), null))
                }
            },

                        {
                nameof(MacroElementFEMeshProperties.SDirectionDivisions), new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.Interval(Interval<int>.LeftOpen(0, 1000), null)),
                    Rule.Record(ErrorType.Warning, Rule<int>.Interval(Interval<int>.LeftOpen(0, 100), null))
                }
            },

            {
                nameof(MacroElementFEMeshProperties.TDirectionDivisions), new HashSet<RuleRecord>
                {
                    Rule.Record(ErrorType.Error, Rule<int>.Interval(Interval<int>.LeftOpen(0, 1000), null)),
                    Rule.Record(ErrorType.Warning, Rule<int>.Interval(Interval<int>.LeftOpen(0, 100), null))
                }
            }
        };
    }


    /// <summary>
    /// Derives from ValidatedObject, whose rule set SetRules fills. Both constructors set values
    /// first and call SetRules last.
    /// </summary>
    [SerializeName("MacroElementFEMeshProperties")]
    public class MacroElementFEMeshProperties : ValidatedObject
    {
        /// <summary>
        /// Starts from the shared defaults. A new instance has RDirectionSize 0.05 with unit string
        /// cm, S and T sizes 0.3, and one division in each direction; then the size and division
        /// rules are registered.
        /// </summary>
        public MacroElementFEMeshProperties()
        {
            this.SetDefaultValues(MacroElementFEMeshConstants.DefaultValues);
            SetRules();
        }

        /// <summary>
        /// Copies all sixteen properties from properties, which must not be null, instead of
        /// loading defaults. The rules are then built again through SetRules rather than taken from
        /// the source.
        /// </summary>
        public MacroElementFEMeshProperties(MacroElementFEMeshProperties properties)
        {
            UseRDirectionSize = properties.UseRDirectionSize;
            RDirectionSize = properties.RDirectionSize;
            RDirectionSizeUnit = properties.RDirectionSizeUnit;
            RDirectionDivisions = properties.RDirectionDivisions;
            RDirectionStructureMapping = properties.RDirectionStructureMapping;
            RDirectionSmoothing = properties.RDirectionSmoothing;

            UseSDirectionSize = properties.UseSDirectionSize;
            SDirectionSize = properties.SDirectionSize;
            SDirectionSizeUnit = properties.SDirectionSizeUnit;
            SDirectionDivisions = properties.SDirectionDivisions;
            SDirectionStructureMapping = properties.SDirectionStructureMapping;
            SDirectionSmoothing = properties.SDirectionSmoothing;

            UseTDirectionSize = properties.UseTDirectionSize;
            TDirectionSize = properties.TDirectionSize;
            TDirectionSizeUnit = properties.TDirectionSizeUnit;
            TDirectionDivisions = properties.TDirectionDivisions;

            SetRules();
        }

        public bool UseRDirectionSize { get; set; }

        public double RDirectionSize { get; set; }

        public string RDirectionSizeUnit { get; set; }

        public int RDirectionDivisions { get; set; }

        public bool RDirectionStructureMapping { get; set; }

        public bool RDirectionSmoothing { get; set; }

        public bool UseSDirectionSize { get; set; }

        public double SDirectionSize { get; set; }

        public string SDirectionSizeUnit { get; set; }

        public int SDirectionDivisions { get; set; }

        public bool SDirectionStructureMapping { get; set; }

        public bool SDirectionSmoothing { get; set; }

        public bool UseTDirectionSize { get; set; }

        public double TDirectionSize { get; set; }

        public string TDirectionSizeUnit { get; set; }

        public int TDirectionDivisions { get; set; }


        /// <summary>
        /// Calls the base first, so whatever rules ValidatedObject sets up are already in _rules
        /// before the mesh size and division rules are appended.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(MacroElementFEMeshConstants.Rules);
        }

        /// <summary>
        /// Writes one element named by GetSerializeName, with every property as an attribute. Each
        /// size goes through ConvertToUserUnits with its own unit and then ToInvariantString. The
        /// unit is written beside it, so DeserializeFrom can undo the conversion with the same
        /// unit.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            var serializeName = GetType().GetSerializeName();
            writer.WriteStartElement(serializeName);

            // Booleans and division counts are written with plain ToString, so booleans appear as
            // True or False.
            writer.WriteAttributeString(nameof(this.UseRDirectionSize), this.UseRDirectionSize.ToString());
            writer.WriteAttributeString(nameof(this.RDirectionSize), UnitsConverter.ConvertToUserUnits(this.RDirectionSizeUnit, this.RDirectionSize, null).ToInvariantString());
            writer.WriteAttributeString(nameof(this.RDirectionSizeUnit), this.RDirectionSizeUnit);
            writer.WriteAttributeString(nameof(this.RDirectionDivisions), this.RDirectionDivisions.ToString());
            writer.WriteAttributeString(nameof(this.RDirectionStructureMapping), this.RDirectionStructureMapping.ToString());
            writer.WriteAttributeString(nameof(this.RDirectionSmoothing), this.RDirectionSmoothing.ToString());

            writer.WriteAttributeString(nameof(this.UseSDirectionSize), this.UseSDirectionSize.ToString());
            writer.WriteAttributeString(nameof(this.SDirectionSize), UnitsConverter.ConvertToUserUnits(this.SDirectionSizeUnit, this.SDirectionSize, null).ToInvariantString());
            writer.WriteAttributeString(nameof(this.SDirectionSizeUnit), this.SDirectionSizeUnit.ToString());
            writer.WriteAttributeString(nameof(this.SDirectionDivisions), this.SDirectionDivisions.ToString());
            writer.WriteAttributeString(nameof(this.SDirectionStructureMapping), this.SDirectionStructureMapping.ToString());
            writer.WriteAttributeString(nameof(this.SDirectionSmoothing), this.SDirectionSmoothing.ToString());

            writer.WriteAttributeString(nameof(this.UseTDirectionSize), this.UseTDirectionSize.ToString());
            writer.WriteAttributeString(nameof(this.TDirectionSize), UnitsConverter.ConvertToUserUnits(this.TDirectionSizeUnit, this.TDirectionSize, null).ToInvariantString());
            writer.WriteAttributeString(nameof(this.TDirectionSizeUnit), this.TDirectionSizeUnit);
            writer.WriteAttributeString(nameof(this.TDirectionDivisions), this.TDirectionDivisions.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads attributes from element itself, unlike CalculationSettings.DeserializeFrom, which
        /// searches for a child. It therefore expects the MacroElementFEMeshProperties element. A
        /// property changes only when TryLoadAttribProperty reports success, so a missing attribute
        /// keeps the default or copied value.
        /// </summary>
        public void DeserializeFrom(XElement element)
        {
            if (element.TryLoadAttribProperty(nameof(this.UseRDirectionSize), out bool useRDir, false))
                this.UseRDirectionSize = useRDir;

            // The unit must be loaded before the size because the conversion on the next step uses
            // this.RDirectionSizeUnit. With RDirectionSizeUnit mm and RDirectionSize 5 in the
            // file, 5 is converted with mm; swapping the steps would convert it with the previous
            // unit, cm by default.
            if (element.TryLoadAttribProperty(nameof(this.RDirectionSizeUnit), out string rDirSizeUnit, false))
                this.RDirectionSizeUnit = rDirSizeUnit;
            // When the unit attribute is absent, the size is converted with whatever unit the
            // object already holds.
            if (element.TryLoadAttribProperty(nameof(this.RDirectionSize), out double rDirSize, false))
                this.RDirectionSize = UnitsConverter.ConvertToDefaultUnits(this.RDirectionSizeUnit, rDirSize, null);

            if (element.TryLoadAttribProperty(nameof(this.RDirectionDivisions), out int rDirDivisions, false))
                this.RDirectionDivisions = rDirDivisions;
            if (element.TryLoadAttribProperty(nameof(this.RDirectionStructureMapping), out bool rDirStructureMapping, false))
                this.RDirectionStructureMapping = rDirStructureMapping;
            if (element.TryLoadAttribProperty(nameof(this.RDirectionSmoothing), out bool rDirSmoothing, false))
                this.RDirectionSmoothing = rDirSmoothing;

            if (element.TryLoadAttribProperty(nameof(this.UseSDirectionSize), out bool useSDir, false))
                this.UseSDirectionSize = useSDir;

            // Same unit-before-size order as for R: SDirectionSizeUnit must be set before
            // SDirectionSize is converted.
            if (element.TryLoadAttribProperty(nameof(this.SDirectionSizeUnit), out string sDirSizeUnit, false))
                this.SDirectionSizeUnit = sDirSizeUnit;
            if (element.TryLoadAttribProperty(nameof(this.SDirectionSize), out double sDirSize, false))
                this.SDirectionSize = UnitsConverter.ConvertToDefaultUnits(this.SDirectionSizeUnit, sDirSize, null);

            if (element.TryLoadAttribProperty(nameof(this.SDirectionDivisions), out int sDirDivisions, false))
                this.SDirectionDivisions = sDirDivisions;
            if (element.TryLoadAttribProperty(nameof(this.SDirectionStructureMapping), out bool sDirStructureMapping, false))
                this.SDirectionStructureMapping = sDirStructureMapping;
            if (element.TryLoadAttribProperty(nameof(this.SDirectionSmoothing), out bool sDirSmoothing, false))
                this.SDirectionSmoothing = sDirSmoothing;

            if (element.TryLoadAttribProperty(nameof(this.UseTDirectionSize), out bool useTDir, false))
                this.UseTDirectionSize = useTDir;

            // Same unit-before-size order again, so TDirectionSize is converted with the unit just
            // read, or with the held unit when none was read.
            if (element.TryLoadAttribProperty(nameof(this.TDirectionSizeUnit), out string tDirSizeUnit, false))
                this.TDirectionSizeUnit = tDirSizeUnit;
            if (element.TryLoadAttribProperty(nameof(this.TDirectionSize), out double tDirSize, false))
                this.TDirectionSize = UnitsConverter.ConvertToDefaultUnits(this.TDirectionSizeUnit, tDirSize, null);

            // T has no structure-mapping or smoothing attributes to read, which matches the
            // properties this class defines for T.
            if (element.TryLoadAttribProperty(nameof(this.TDirectionDivisions), out int tDirDivisions, false))
                this.TDirectionDivisions = tDirDivisions;
        }
    }
}
