/*
 * Chooses which of two parameters is separated; SeparateFirst is 0.
 */
using System;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum CcSeparateParams
    {
        SeparateFirst = 0,
        SeparateSecond = 1
    }
}
