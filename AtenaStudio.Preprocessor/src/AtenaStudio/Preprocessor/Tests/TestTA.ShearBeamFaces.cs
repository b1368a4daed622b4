/*
 * Builds a set of surfaces from line curves that already exist in the shared data store, picking
 * each surface's boundary by curve index. Each call wraps a list of four or five curves with
 * GmSurface.Create and passes the result to the singleton SurfacesByEdgesCreateCommand. Many
 * curves appear in more than one list, so the created surfaces meet along common edges. The curves
 * with every index used here must already be present before this method runs.
 */
using System.Collections.Generic;

using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;



namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Takes no input and returns nothing; its only effect comes through the surface-creation
        /// commands it runs against the shared DataCenter instance.
        /// </summary>
        private static void ShearBeam_Faces()
        {
            // Curves are looked up by fixed numeric index, so a change in how or in what order the
            // curves are created upstream would change which edges each surface receives.
            var curves = DataCenter.Instance.GmCurves;
            var surfaces = DataCenter.Instance.GmSurfaces;

            // Each element is cast to GmLineCurve; a stored curve of another type makes the cast
            // throw InvalidCastException and stops any later surfaces from being created.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[1], (GmLineCurve)curves[2], (GmLineCurve)curves[3], (GmLineCurve)curves[4]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[5], (GmLineCurve)curves[6], (GmLineCurve)curves[7], (GmLineCurve)curves[8]}));

            // This surface reuses curves 2 and 6, which also bound the two surfaces above, so it
            // is joined to both along those edges.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[2], (GmLineCurve)curves[11], (GmLineCurve)curves[6], (GmLineCurve)curves[10]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[4], (GmLineCurve)curves[12], (GmLineCurve)curves[8], (GmLineCurve)curves[9]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[1], (GmLineCurve)curves[10], (GmLineCurve)curves[5], (GmLineCurve)curves[9]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[3], (GmLineCurve)curves[12], (GmLineCurve)curves[7], (GmLineCurve)curves[11]}));

            // Curve 19 appears in this list and the next one, making it the edge shared by this
            // pair.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[13], (GmLineCurve)curves[19], (GmLineCurve)curves[17], (GmLineCurve)curves[18]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[14], (GmLineCurve)curves[15], (GmLineCurve)curves[16], (GmLineCurve)curves[19]}));

            // Curves 20 to 27 follow the same pattern: one four-edge loop, then two loops that
            // each share one curve with it.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[20], (GmLineCurve)curves[21], (GmLineCurve)curves[22], (GmLineCurve)curves[23]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[15], (GmLineCurve)curves[26], (GmLineCurve)curves[21], (GmLineCurve)curves[25]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[18], (GmLineCurve)curves[27], (GmLineCurve)curves[23], (GmLineCurve)curves[24]}));

            // This boundary has five edges rather than four; the command receives whatever number
            // of curves is in the list.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[13], (GmLineCurve)curves[14], (GmLineCurve)curves[25], (GmLineCurve)curves[20], (GmLineCurve)curves[24]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[17], (GmLineCurve)curves[16], (GmLineCurve)curves[26], (GmLineCurve)curves[22], (GmLineCurve)curves[27]}));

            // Curves 28 to 43 form another group, built with the same mix of four- and five-edge
            // boundaries.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[28], (GmLineCurve)curves[29], (GmLineCurve)curves[30], (GmLineCurve)curves[31]}));
            // Curves 38 and 39 are listed here and in the next surface, giving the two a common
            // two-edge border.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[32], (GmLineCurve)curves[38], (GmLineCurve)curves[39], (GmLineCurve)curves[36], (GmLineCurve)curves[37]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[33], (GmLineCurve)curves[34], (GmLineCurve)curves[35], (GmLineCurve)curves[39], (GmLineCurve)curves[38]}));
            // Curve 29 links this surface back to the four-edge surface from curves 28 to 31.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[29], (GmLineCurve)curves[42], (GmLineCurve)curves[34], (GmLineCurve)curves[41]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[31], (GmLineCurve)curves[43], (GmLineCurve)curves[37], (GmLineCurve)curves[40]}));
            // Curves 28, 41, 33, 32 and 40 each already bound an earlier surface in this group, so
            // this face is attached along all five of its edges.
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[28], (GmLineCurve)curves[41], (GmLineCurve)curves[33], (GmLineCurve)curves[32], (GmLineCurve)curves[40]}));
            SurfacesByEdgesCreateCommand.Instance.Execute(
                GmSurface.Create(new List<GmLineCurve>() {(GmLineCurve)curves[30], (GmLineCurve)curves[42], (GmLineCurve)curves[35], (GmLineCurve)curves[36], (GmLineCurve)curves[43]}));
        }
    }
}
