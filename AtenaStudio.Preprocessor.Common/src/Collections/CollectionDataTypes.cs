/*
 * Lists the kinds of data a collection can hold, one member per kind; None comes first and
 * therefore equals 0, the default value of an unset field of this type.
 */
using System.Xml.Serialization;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Attributes;

namespace AtenaStudio.Preprocessor.Collections
{
    public enum CollectionDataTypes
    {
        None,
        GmPoint,
        GmCurve,
        GmSurface,
        GmSolid,
        GmInterface2d,
        GmInterface3d,
        GmGroup,
        FEMeshSizeParams,
        FEMeshTypeParams,
        FEMeshAdvancedParams,
        FEMeshExtrusionParams,
        Profile,
        ElementType,
        Material,
        AmCondition,
        AmLoadCase,
        AmMonitor,
        AmParameters,
        AmTask,
        AmFunction,
        AmConstructionProcess,
        AmSelection,
        GlobalParameter,
        Layer,
        Plugin
    }
}
