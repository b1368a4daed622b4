/*
 * Translates IFC boolean-operation pieces into the geometry library's types. The operator enum
 * maps one to one, and each half-space kind becomes its library counterpart, built from a base
 * plane and the agreement flag, plus a box or a boundary curve for the bounded kinds. The three
 * half-space converters follow one pattern. They return null for null input, convert the base
 * surface only when it is an IIfcPlane and otherwise keep CcPlane.Unset, and then construct the
 * result.
 */
using CALMENO.GeometryLibrary;
using System;
using System.Diagnostics;
using Xbim.Ifc4.Interfaces;

namespace AtenaStudio.Preprocessor.Ifc.Import
{
    /// <summary>
    /// Contains extensions to 
    /// convert IIfcBooleanResult to CcBooleanOperator,
    /// convert IIfcHalfSpaceSolid to CcHalfSpace,
    /// convert IIfcBoxedHalfSpace to CcBoxedHalfSpace and
    /// convert IIfcPolygonalBoundedHalfSpace to CcPolygonalBoundedHalfSpace.
    /// </summary>
    internal static class XbimBooleanOperationsExtensions
    {
        internal static CcBooleanOperator ToCcBooleanOperator(this IfcBooleanOperator ifcBooleanOperator)
        {
            // Only the three IFC operators are mapped; any other value, such as an integer cast to
            // the enum, throws ArgumentOutOfRangeException.
            return ifcBooleanOperator switch
            {
                IfcBooleanOperator.DIFFERENCE => CcBooleanOperator.Difference,
                IfcBooleanOperator.INTERSECTION => CcBooleanOperator.Intersection,
                IfcBooleanOperator.UNION => CcBooleanOperator.Union,
                _ => throw new ArgumentOutOfRangeException(nameof(ifcBooleanOperator)),
            };
        }

        internal static CcHalfSpace ToCcHalfSpace(this IIfcHalfSpaceSolid ifcHalfSpaceSolid)
        {
            // Starts as CcPlane.Unset, so a base surface that is not a plane still yields a
            // half-space that carries the unset plane.
            CcPlane ccBaseSurface = CcPlane.Unset;

            if (ifcHalfSpaceSolid == null)
                return null;

            if (ifcHalfSpaceSolid.BaseSurface is IIfcPlane)
            {
                ccBaseSurface = (ifcHalfSpaceSolid.BaseSurface as IIfcPlane).ToCcPlane();
            }
            else
            {
                Debugger.Break();
            }

            return new CcHalfSpace(ccBaseSurface, ifcHalfSpaceSolid.AgreementFlag);
        }

        internal static CcBoxedHalfSpace ToCcBoxedHalfSpace(this IIfcBoxedHalfSpace ifcBoxedHalfSpace)
        {
            //IfcHalfSpaceSolid
            CcPlane ccBaseSurface = CcPlane.Unset;
            //IfcBoxHalfSpace
            CcBoundingBox ccEnclosure;

            if (ifcBoxedHalfSpace == null)
                return null;

            if (ifcBoxedHalfSpace.BaseSurface is IIfcPlane)
            {
                ccBaseSurface = (ifcBoxedHalfSpace.BaseSurface as IIfcPlane).ToCcPlane();
            }
            else
            {
                Debugger.Break();
            }
            // The enclosure goes through ToCcBoundingBox, which returns CcBoundingBox.Unset when
            // the enclosure is null.
            ccEnclosure = ifcBoxedHalfSpace.Enclosure.ToCcBoundingBox();

            return new CcBoxedHalfSpace(ccBaseSurface, ifcBoxedHalfSpace.AgreementFlag, ccEnclosure);
        }

        internal static CcPolygonalBoundedHalfSpace ToCcPolygonalBoundedHalfSpace(this IIfcPolygonalBoundedHalfSpace ifcPolygonalBoundedHalfSpace)
        {
            //IfcHalfSpaceSolid
            CcPlane ccBaseSurface = CcPlane.Unset;
            //IfcPolygonalBoundHalfSpace
            CcPlane ccPlaneProjectionPoli;
            CcCurve ccCurveBoundsPoli;

            if (ifcPolygonalBoundedHalfSpace == null)
                return null;

            if (ifcPolygonalBoundedHalfSpace.BaseSurface is IIfcPlane)
            {
                ccBaseSurface = (ifcPolygonalBoundedHalfSpace.BaseSurface as IIfcPlane).ToCcPlane();
            }
            else
            {
                Debugger.Break();
            }

            // The boundary's projection plane is the same value as the base plane, so both plane
            // arguments to the constructor match.
            ccPlaneProjectionPoli = ccBaseSurface;
            // The boundary goes through the general curve converter; only a CcCompoundCurve result
            // survives the as-cast below, and any other result reaches the constructor as null.
            ccCurveBoundsPoli = ((IIfcCurve)ifcPolygonalBoundedHalfSpace.PolygonalBoundary).ToCcCurve();
            if (!(ccCurveBoundsPoli is CcCompoundCurve))
            {
                Debugger.Break();
            }

            return new CcPolygonalBoundedHalfSpace(ccBaseSurface, ifcPolygonalBoundedHalfSpace.AgreementFlag, ccPlaneProjectionPoli, ccCurveBoundsPoli as CcCompoundCurve);
        }
    }
}
