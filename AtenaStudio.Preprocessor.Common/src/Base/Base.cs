/*
 * Declares shared types: a read-only parameter contract for transformation commands (which items
 * to assign, a dynamic flag and a command stamp), plus small enums for action outcomes, numeric
 * sign ranges, clone link handling and assignable item sets. Of these enums, only AssignItemsEnum
 * is a bit-flag set whose values combine.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudioCommon = AtenaStudio.Common;
namespace AtenaStudio.Preprocessor.Base
{
    public interface TransformationCommandParameters
    {
        AssignItemsEnum AssignItems { get; }
        bool IsDynamic { get; }
        CommandStamp Stamp { get; }
    }

    public enum ActionResult
    {
        Unknown,
        Success,
        Warning,
        Error,
        FatalError,
        New
    }

    public enum NumberRange
    {
        Unknown,
        Infinity,
        Negative,
        NonNegative,
        NonZero,
        Positive,
        NonPositive
    }

    public enum CloneTypes
    {
        WithLinks,
        WithLinkIds,
        WithoutLinks
    }

    /// <summary>
    /// Values combine with bitwise OR, for example ElementTypes | Analysis is 1 | 4 = 5, and All is
    /// 1 | 2 | 4 = 7.
    /// </summary>
    [Flags]
    public enum AssignItemsEnum
    {
        None = 0,
        ElementTypes = 1 << 0,
        FEMeshParams = 1 << 1,
        Analysis = 1 << 2,
        All = ElementTypes | FEMeshParams | Analysis
    }
}
