/*
 * Holds the file-wide parameters of an IGES file: separators, number precision limits, units and
 * scale, line thickness, authorship, timestamps and flags. The constructor gives all 28 properties
 * a starting value. The separators are comma and semicolon, marked as default, and the units are
 * inch at scale 1.0. The precision and coordinate fields start at zero and the specification flag
 * at 3. Every text field except UnitsName starts as null. Any field a caller never sets keeps
 * these values.
 */
namespace AtenaStudio.Preprocessor.Iges
{
    public sealed class GlobalSection
    {
        public GlobalSection()
        {
            ParameterSeparator = ',';
            RecordSeparator = ';';
            CreatedBySoftware = null;
            FileName = null;
            NativeSystemID = null;
            PreprocessorVersion = null;

            // These flags start true to match the separators set above. The setters are plain
            // auto-properties, so whoever changes a separator must update the matching flag
            // themselves.
            IsDefaultParameterSeparator = true;
            IsDefaultRecordSeparator = true;

            NumberBitsForInteger = 0;
            MaxPowerOfTenInFloat = 0;
            MaxSignificantDigitsInFloat = 0;
            MaxPowerOfTenInDouble = 0;
            MaxSignificantDigitsInDouble = 0;

            IdentificationOfCreatingSofware = null;

            // UnitsFlag 1 and UnitsName "INCH" start in step. Setting one never changes the other,
            // so a caller changing the units must set both.
            ModelScale = 1.0;
            UnitsFlag = 1;                              // "inch"
            UnitsName = "INCH";

            MaxSubdivisionsOfLineThickness = 1;
            MaxCurrentThickness = 1.0;

            TimeOfGeneration = null;

            MaxCoordPrecision = 0.0;
            MaxCoordRoundedByMaxPrecision = 0.0;

            Author = null;
            AuthorsOrganization = null;

            SpecificationFlag = 3;
            DraftingStandardFlag = 0;

            TimeOfLastModification = null;

            ProtocolDescription = null;
        }

        public char ParameterSeparator { get; set; }
        public char RecordSeparator { get; set; }
        public bool IsDefaultParameterSeparator { get; set; }
        public bool IsDefaultRecordSeparator { get; set; }
        public string CreatedBySoftware { get; set; }
        public string FileName { get; set; }
        public string NativeSystemID { get; set; }
        public string PreprocessorVersion { get; set; }
        public int NumberBitsForInteger { get; set; }
        public int MaxPowerOfTenInFloat { get; set; }
        public int MaxSignificantDigitsInFloat { get; set; }
        public int MaxPowerOfTenInDouble { get; set; }
        public int MaxSignificantDigitsInDouble { get; set; }
        public string IdentificationOfCreatingSofware { get; set; }
        public double ModelScale { get; set; }
        public int UnitsFlag { get; set; }
        public string UnitsName { get; set; }
        public int MaxSubdivisionsOfLineThickness { get; set; }
        public double MaxCurrentThickness { get; set; }
        public string TimeOfGeneration { get; set; }
        public double MaxCoordPrecision { get; set; }
        public double MaxCoordRoundedByMaxPrecision { get; set; }
        public string Author { get; set; }
        public string AuthorsOrganization { get; set; }
        public int SpecificationFlag { get; set; }
        public int DraftingStandardFlag { get; set; }
        public string TimeOfLastModification { get; set; }
        public string ProtocolDescription { get; set; }
    }
}
