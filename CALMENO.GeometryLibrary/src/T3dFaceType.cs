/*
 * Kinds of face: patch, shell or surface, with Unknown as 0.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Rhino;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    [Serializable]
    public enum T3dFaceType
    {
        Unknown,

        Patch,

        Shell,

        Surface
    }
}
