/*
 * Finds every solid-like entity in the loaded IFC store and sends each one to a type-specific
 * import method, in four passes: CSG primitives, solid models, tessellated items and connected
 * face sets. Each pass checks subtypes before their base types, so the most specific handler wins.
 * Types with no handler are logged as errors with their entity label. Clipped solids go through a
 * helper that converts a geometry-library solid into a GmSolid and registers it in
 * DataCenter.Instance.GmSolids.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using CALMENO.GeometryLibrary;
using System;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Settings;
using Xbim.Common;
using Xbim.Common.Geometry;
using Xbim.Ifc4.GeometricConstraintResource;
using Xbim.Ifc4.GeometricModelResource;
using Xbim.Ifc4.GeometryResource;
using Xbim.Ifc4.Interfaces;
using Xbim.Ifc4.TopologyResource;

namespace AtenaStudio.Preprocessor.Ifc.Import;

public sealed partial class IfcSharedImporter : IfcMainImporter
{
    /// <summary>
    /// Runs the passes in a fixed order and counts how many candidate entities were found. The
    /// count covers every entity of each queried type, including those later skipped or logged as
    /// unsupported. The final warning therefore fires only when the store holds none of these
    /// entity types at all.
    /// </summary>
    private void ImportSolids()
    {            
        ActiveState.Log.Information("Trying to import geometric objects only.");

        var count = 0;

        // first import simple CSG primitives...
        var csgPrimitives = Store.Instances.OfType<IIfcCsgPrimitive3D>();
        if (csgPrimitives.Any())
        {
            count += csgPrimitives.Count();
            // One identity matrix is passed by ref to every primitive in this pass, so a change
            // any callee makes to it is seen by the primitives after it.
            var transformationMatrix = CcTMatrix.Identity;
            foreach (var csgPrimitive in csgPrimitives)
            {
                if (csgPrimitive is IIfcBlock ifcBlock)
                {
                    ImportIfcBlock(ifcBlock, ref transformationMatrix);
                }
                else if (csgPrimitive is IIfcRectangularPyramid ifcPyramid)
                {
                    ImportIfcPyramid(ifcPyramid, ref transformationMatrix);
                }
                else if (csgPrimitive is IIfcRightCircularCone ifcCone)
                {
                    ImportIfcCone(ifcCone, ref transformationMatrix);
                }
                else if (csgPrimitive is IIfcRightCircularCylinder ifcCylinder)
                {
                    ImportIfcCylinder(ifcCylinder, ref transformationMatrix);
                }
                else if (csgPrimitive is IIfcSphere ifcSphere)
                {
                    ImportIfcSphere(ifcSphere, ref transformationMatrix);
                }
                else
                {
                    // Breaks only when a debugger is attached. Otherwise the primitive is skipped
                    // without a log entry.
                    Debugger.Break(); // maybe a new user defined object
                }
            }
        }

        // ... then import solids represented by faced objects...
        var faceds = Store.Instances.OfType<IIfcSolidModel>();
        if (faceds.Any())
        {
            // Solid models that cannot be imported still add to count, so a file with only
            // unsupported solids gets error entries but no final warning.
            count += faceds.Count();
            var transformationMatrix = CcTMatrix.Identity;
            foreach (var faced in faceds)
            {
                // For example, an entity of runtime class IfcSweptDiskSolid with label 42 logs
                // "IfcSweptDiskSolid solids are not supported yet." as the message and
                // "IfcSweptDiskSolid solid IFC ID=42 is unsupported." as the detail.
                var typeName = $"{faced.GetType().Name} solids are not supported yet.";
                var typeError = $"{faced.GetType().Name} solid IFC ID={faced.EntityLabel} is unsupported.";
                
                if (faced is IIfcCsgSolid)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else if (faced is IIfcAdvancedBrepWithVoids)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else if (faced is IIfcAdvancedBrep ifcAdvancedBrep)
                {
                    ImportIfcAdvancedBrep(ifcAdvancedBrep, ref transformationMatrix);
                }
                else if (faced is IIfcFacetedBrepWithVoids)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else if (faced is IIfcFacetedBrep ifcFacetedBrep)
                {
                    ImportIfcFacetedBrep(ifcFacetedBrep, ref transformationMatrix);
                }
                else if (faced is IIfcExtrudedAreaSolidTapered)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else if (faced is IIfcExtrudedAreaSolid ifcExtrudedAreaSolid)
                {
                    ImportIfcExtrudedAreaSolid(ifcExtrudedAreaSolid, ref transformationMatrix);
                }
                else if (faced is IIfcFixedReferenceSweptAreaSolid)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else if (faced is IIfcRevolvedAreaSolidTapered)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else if (faced is IIfcRevolvedAreaSolid ifcRevolvedAreaSolid)
                {
                    ImportIfcRevolvedAreaSolid(ifcRevolvedAreaSolid, ref transformationMatrix);
                }
                else if (faced is IIfcSurfaceCurveSweptAreaSolid)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else if (faced is IIfcSweptDiskSolidPolygonal)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else if (faced is IIfcSweptDiskSolid)
                {
                    ActiveState.Log.Error(typeName, typeError);
                }
                else
                {
                    Debugger.Break(); // maybe a new user defined object
                }
            }
        }

        // ... then import tessalated items
        var tessalateds = Store.Instances.OfType<IIfcTessellatedItem>();
        if (tessalateds.Any())
        {
            count += tessalateds.Count();
            var transformationMatrix = CcTMatrix.Identity;
            foreach (var tessalated in tessalateds)
            {
                if (tessalated is IIfcPolygonalFaceSet ifcPolygonalFaceSet)
                {
                    // Entity labels found in IfcSolidOuters are skipped here, but they were
                    // already added to count above.
                    if (!IfcSolidOuters.Contains(tessalated.EntityLabel))
                    {
                        ImportIfcPolygonalFaceSet(ifcPolygonalFaceSet, ref transformationMatrix);
                    }
                }
                else if (tessalated is IIfcTriangulatedIrregularNetwork ifcTriangulatedIrregularNetwork)
                {
                    if (!IfcSolidOuters.Contains(tessalated.EntityLabel))
                    {
                        ImportIfcTriangulatedIrregularNetwork(ifcTriangulatedIrregularNetwork, ref transformationMatrix);
                    }
                }
                else if (tessalated is IIfcTriangulatedFaceSet ifcTriangulatedFaceSet)
                {
                    if (!IfcSolidOuters.Contains(tessalated.EntityLabel))
                    {
                        ImportIfcTriangulatedFaceSet(ifcTriangulatedFaceSet, ref transformationMatrix);
                    }
                }
                else
                {
                    Debugger.Break(); // maybe a new user defined object
                }
            }
        }

        // ... then import connected face sets
        var faceSets = Store.Instances.OfType<IIfcConnectedFaceSet>();
        if (faceSets.Any())
        {
            count += faceSets.Count();
            var transformationMatrix = CcTMatrix.Identity;
            foreach (var faceSet in faceSets)
            {
                // Closed and open shells are subtypes of IfcConnectedFaceSet and are tested first.
                // Any remaining non-null entity is treated as a plain connected face set.
                if (faceSet is IIfcClosedShell ifcClosedShell)
                {
                    if (!IfcSolidOuters.Contains(faceSet.EntityLabel))
                    {
                        ImportIfcClosedShell(ifcClosedShell, ref transformationMatrix);
                    }
                }
                else if (faceSet is IIfcOpenShell ifcOpenShell)
                {
                    if (!IfcSolidOuters.Contains(faceSet.EntityLabel))
                    {
                        ImportIfcOpenShell(ifcOpenShell, ref transformationMatrix);
                    }
                }
                else if (faceSet != null)  // IfcConnectedFaceSet
                {
                    if (!IfcSolidOuters.Contains(faceSet.EntityLabel))
                    {
                        ImportIfcConnectedFaceSet(faceSet, ref transformationMatrix);
                    }
                }
                else
                {
                    Debugger.Break(); // maybe a new user defined object
                }
            }
        }

        // Finally report, that nothing relevant was found in assembly to be imported, if so.
        if (count == 0)
        {
            ActiveState.Log.Warning("IFC file contains none of relevant geometric objects to be imported.");
        }
    }
    
    private GmSolid ImportIfcBooleanResult(IIfcBooleanResult ifcBooleanResult, ref CcTMatrix tMatrix)
    {
        var boolOperation = ifcBooleanResult.Operator.ToCcBooleanOperator();

        var firstOperand = ifcBooleanResult.FirstOperand;
        var secondOperand = ifcBooleanResult.SecondOperand;

        return null;
    }

    /// <summary>
    /// Converts the first operand to a geometry-library solid and transforms the half-space second
    /// operand with the same tMatrix, so both share one coordinate frame before clipping. It
    /// returns null after logging an error or breaking into the debugger whenever an operand type
    /// or a conversion step is not handled.
    /// </summary>
    private GmSolid ImportIfcBooleanClippingResult(IIfcBooleanClippingResult ifcClippingResult, ref CcTMatrix tMatrix)
    {
        CcSolid solidToBeClipped = null;
        GmSolid gmSolidClipped = null;

        var boolOperation = ifcClippingResult.Operator.ToCcBooleanOperator();
        var firstOperand = ifcClippingResult.FirstOperand;               

        // A nested boolean result is rejected outright. The first operand must be an extruded area
        // solid to be converted.
        if (firstOperand is IIfcBooleanResult result)
        {
            ActiveState.Log.Error(
                $"Nested boolean results of solids are not supported yet.");
            return null;
        }
        else if (firstOperand is IIfcExtrudedAreaSolid)
        {
            // The same tMatrix passed in by ref is applied here and to the half-space below.
            solidToBeClipped = IfcExtrudedAreaSolidToCcSolid(firstOperand as IIfcExtrudedAreaSolid, ref tMatrix, null);
        }
        else
        {
            Debugger.Break();
        }
        
        if (solidToBeClipped == null)  // If input is invalid
        {
            ActiveState.Log.Error(
                $"Cannot create solid to be clipped.");
            return null;
        }

        CcSolid clippedSolid = null;

        var secondOperand = ifcClippingResult.SecondOperand;
        // Boxed and polygonal-bounded half-spaces are subtypes of IIfcHalfSpaceSolid, so they must
        // be tested before the general half-space branch. Otherwise they would be handled as plain
        // half-spaces.
        if (secondOperand is IIfcBoxedHalfSpace)
        {
            ActiveState.Log.Error(
                $"The IfcBoxedHalfSpace type of boolean clipping result is not supported yet.");
            Debugger.Break();
            return null;
        }
        else if (secondOperand is IIfcPolygonalBoundedHalfSpace)
        {
            _ = (secondOperand as IIfcPolygonalBoundedHalfSpace).ToCcPolygonalBoundedHalfSpace();
            Debugger.Break();
            return null;
        }
        else if (secondOperand is IIfcHalfSpaceSolid)
        {
            var errorMessage = $"The IfcHalfSpaceSolid type of boolean clipping result failed.";

            CcHalfSpace hs = (secondOperand as IIfcHalfSpaceSolid).ToCcHalfSpace();
            hs.Transform(ref tMatrix);

            // Clip can return several pieces. A null result and an empty result are both logged as
            // failure.
            IEnumerable<CcSolid> clippedSolids = solidToBeClipped.Clip(hs);
            if (clippedSolids == null)
            {
                ActiveState.Log.Error(errorMessage, $"Clipping operation failed.");
                return null;
            }

            // Only the first resulting piece is kept, and any further pieces are dropped.
            clippedSolid = clippedSolids.FirstOrDefault();

            if (clippedSolid == null)
            {
                ActiveState.Log.Error(errorMessage,  $"Clipping operation failed.");
                return null;
            }

            // The created GmSolid takes its ImportedId from the half-space operand's entity label,
            // not from the clipping result's own label.
            gmSolidClipped = CreateGmSolid(clippedSolid, secondOperand.EntityLabel);
        }
        else
        {
            Debugger.Break();
            return null;
        }
        
        return gmSolidClipped;
    }

    /// <summary>
    /// Wraps a CcSolid in the matching GmSolid type and registers it in
    /// DataCenter.Instance.GmSolids, so callers do not add it themselves. Only
    /// CcSolidType.FacetedBrep produces a solid. Any other type gives null and is not registered.
    /// </summary>
    private GmSolid CreateGmSolid(CcSolid ccSolid, int importedId)
    {
        GmSolid gmClipped = null;

        if (ccSolid.SolidType == CcSolidType.FacetedBrep)
        {
            // The as cast relies on SolidType being FacetedBrep, which implies the
            // CcFacetedBrepSolid class. The two null arguments leave those constructor inputs
            // unset.
            gmClipped = new GmFacetedBrepSolid(ccSolid as CcFacetedBrepSolid, null, null)
            {
                ImportedId = importedId
            };
        }
        else
        {
            Debugger.Break();
        }

        // Only a solid that was actually created is added to the shared store, so a null is never
        // registered.
        if (gmClipped != null)
        {
            DataCenter.Instance.GmSolids.Add(gmClipped);
        }

        return gmClipped;
    }

    /// <summary>
    /// Logs an error and returns null, so a plain connected face set produces no GmObject.
    /// </summary>
    private GmObject ImportIfcConnectedFaceSet(IIfcConnectedFaceSet faces, ref CcTMatrix tMatrix)
    {
        ActiveState.Log.Error("IfcConnectedFaceSet is not supported yet");
        return null;
    }

    /// <summary>
    /// Logs an error and returns null, so a closed shell produces no GmObject.
    /// </summary>
    private GmObject ImportIfcClosedShell(IIfcClosedShell faces, ref CcTMatrix tMatrix)
    {
        ActiveState.Log.Error("IfcClosedShell is not supported yet");
        return null;
    }

    /// <summary>
    /// Logs an error and returns null, so an open shell produces no GmObject.
    /// </summary>
    private GmObject ImportIfcOpenShell(IIfcOpenShell faces, ref CcTMatrix tMatrix)
    {
        ActiveState.Log.Error("IfcOpenShell is not supported yet");
        return null;
    }
}
