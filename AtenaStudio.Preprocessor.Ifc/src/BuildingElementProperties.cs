/*
 * Holds one building element's name, description, tag, material id and predefined type number as
 * plain fields for the IFC import.
 */
using System;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    internal class BuildingElementProperties : IEquatable<BuildingElementProperties>
    {
        internal string Name;
        internal string Description;
        internal string Tag;
        internal int MaterialId;
        internal int PredefinedTypeNumber;

        internal BuildingElementProperties()
        {
        }

        public bool Equals(BuildingElementProperties other)
        {
            return true;
        }
    }
}
