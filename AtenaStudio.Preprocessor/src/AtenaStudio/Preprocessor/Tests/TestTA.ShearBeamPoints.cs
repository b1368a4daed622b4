/*
 * Builds the point set for a rectangular block model with a thin layer below it and another above
 * it, passing each coordinate triple to the point-creation command in turn. All 29 calls run in
 * one fixed sequence, so the points are created in source order.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

#pragma warning disable IDE0060

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
       
        /// <summary>
        /// Within each group, consecutive calls walk around a rectangle's edge, so neighbouring
        /// calls give neighbouring points.
        /// </summary>
        private static void ShearBeam_Points()
        {
            var points = DataCenter.Instance.GmPoints;
            
            // Eight corners of the 1.275 by 0.19 by 0.32 block: four at z = 0, then the same four
            // at z = 0.32.
            PointsCreateCommand.Instance.Execute(new GmPoint(0.0d, 0.0d, 0.0d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.275d, 0.0d, 0.0d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.275d, 0.19d, 0.0d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.0d, 0.19d, 0.0d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.0d, 0.0d, 0.32d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.275d, 0.0d, 0.32d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.275d, 0.19d, 0.32d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.0d, 0.19d, 0.32d));

            // Underside of a layer 0.03 below the block's bottom face, spanning x 0.25 to 0.35
            // across the full 0.19 width, with a midpoint at x 0.3 on each long edge.
            PointsCreateCommand.Instance.Execute(new GmPoint(0.25d, 0.0d, -0.03d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.3d, 0.0d, -0.03d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.35d, 0.0d, -0.03d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.35d, 0.19d, -0.03d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.3d, 0.19d, -0.03d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.25d, 0.19d, -0.03d));

            // Same x and y corners at z = 0, on the block's bottom face, closing that lower layer.
            PointsCreateCommand.Instance.Execute(new GmPoint(0.25d, 0.0d, 0.0d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.35d, 0.0d, 0.0d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.35d, 0.19d, 0.0d));
            PointsCreateCommand.Instance.Execute(new GmPoint(0.25d, 0.19d, 0.0d));

            // Footprint on the block's top face from x 1.06 to 1.16, matched at z = 0.35 by the
            // next six points to form a layer 0.03 thick.
            PointsCreateCommand.Instance.Execute(new GmPoint(1.06d, 0.0d, 0.32d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.16d, 0.0d, 0.32d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.16d, 0.19d, 0.32d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.06d, 0.19d, 0.32d));

            PointsCreateCommand.Instance.Execute(new GmPoint(1.06d, 0.0d, 0.35d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.11d, 0.0d, 0.35d));

            PointsCreateCommand.Instance.Execute(new GmPoint(1.16d, 0.0d, 0.35d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.16d, 0.19d, 0.35d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.11d, 0.19d, 0.35d));
            PointsCreateCommand.Instance.Execute(new GmPoint(1.06d, 0.19d, 0.35d));
            // Centre of the upper layer's top face: x midway between 1.06 and 1.16, y half of
            // 0.19.
            PointsCreateCommand.Instance.Execute(new GmPoint(1.11d, 0.095d, 0.35d));
        }
    }
}
