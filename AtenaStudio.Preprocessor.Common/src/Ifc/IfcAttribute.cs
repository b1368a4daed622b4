using System;

namespace AtenaStudio.Preprocessor.Ifc
{
    /// <summary>
    /// Version of attribute in IFC file.
    /// </summary>
    public sealed class IfcAttribute : Attribute
    {
        /// <summary>
        /// The first version, when the attribute is supported.
        /// </summary>
        public IfcVersion Min { get; set; }

        /// <summary>
        /// The last version, when the attribute is supported.
        /// </summary>
        public IfcVersion Max { get; set; } = IfcVersion.IFC4x2;
    }
}
