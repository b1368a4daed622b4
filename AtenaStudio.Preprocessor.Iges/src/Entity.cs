/*
 * Holds the per-entity fields of one IGES entity as settable properties, plus ModelEntity. Model's
 * Add methods set ModelEntity to the object built for the entity. Face, LoopSegment, Shell and
 * Volume keep Entity references and reach the built objects through ModelEntity when they are
 * read. An Entity whose Type was never set reads as UnknownEntityType.
 */
using System;

namespace AtenaStudio.Preprocessor.Iges
{
    public class Entity
    {
        public override string ToString()
        {
            return string.Format("{0} {1}", Index, Type);
        }

        public int Index { get; set; }
        public EntityTypes Type { get; set; }
        public int ParameterPointer { get; set; }
        public int Structure { get; set; }
        public LineFontPatterns LineFontPattern { get; set; }
        public int Level { get; set; }
        public int View { get; set; }
        public int Transform { get; set; }
        public int LabelAssoc { get; set; }
        public int StatusNumber { get; set; }
        public int LineWeightNumber { get; set; }
        public int ColorNumber { get; set; }
        public int ParamLineCount { get; set; }
        public int FormNumber { get; set; }
        public string EntityLabel { get; set; }
        public int EntitySubsNumber { get; set; }
        public object ModelEntity { get; set; }
    }
}
