using System;
using System.Collections.Generic;

namespace RennoVex
{
    /// <summary>
    /// Places a series of planes parallel to a reference plane: PlanesToGenerate planes evenly
    /// from the start point to the end point, or, over the whole model, along the direction across
    /// the model's bounding box (kept minOffset inside it).
    /// </summary>
    public class PlanesGenerator
    {
        private readonly PlaneDefinition referencePlane;
        private readonly List<PlaneDefinition> generatedPlanes;

        public PlanesGenerator(PlaneDefinition referencePlane)
        {
            this.referencePlane = referencePlane;
            generatedPlanes = new List<PlaneDefinition>();
            IsEnabled = false;
            IsValid = true;
            PlanesToGenerate = 10;
            WasDefinitionChanged = true;
        }

        public PlaneDefinition ReferencePlane => referencePlane;
        public List<PlaneDefinition> GeneratedPlanes => generatedPlanes;

        public bool IsEnabled { get; set; }
        public bool IsValid { get; set; }
        public bool WasDefinitionChanged { get; set; }
        public bool WasVisibilityChanged { get; set; }
        public bool AreShownGeneratedPlanes { get; set; }
        public bool GenerateOverWholeModel { get; set; }
        public int PlanesToGenerate { get; set; }

        public double GenerateDirectionX { get; set; }
        public double GenerateDirectionY { get; set; }
        public double GenerateDirectionZ { get; set; }
        public double GenerateStartX { get; set; }
        public double GenerateStartY { get; set; }
        public double GenerateStartZ { get; set; }
        public double GenerateEndX { get; set; }
        public double GenerateEndY { get; set; }
        public double GenerateEndZ { get; set; }

        /// <summary>
        /// Replaces the generated planes. Each keeps the reference plane's normal and tangent and
        /// passes through its own point of the series; the IDs are negative so they never meet the
        /// IDs of user planes.
        /// </summary>
        public void GeneratePlanes(double xMin, double xMax, double yMin, double yMax, double zMin, double zMax, double minOffset)
        {
            generatedPlanes.Clear();
            if (PlanesToGenerate < 1)
                return;

            double sx, sy, sz, ex, ey, ez;
            if (GenerateOverWholeModel)
            {
                double length = Math.Sqrt(GenerateDirectionX * GenerateDirectionX + GenerateDirectionY * GenerateDirectionY + GenerateDirectionZ * GenerateDirectionZ);
                if (length == 0)
                    return;
                double dx = GenerateDirectionX / length, dy = GenerateDirectionY / length, dz = GenerateDirectionZ / length;
                // The span of the bounding box along the direction, measured from the box centre.
                double cx = (xMin + xMax) / 2, cy = (yMin + yMax) / 2, cz = (zMin + zMax) / 2;
                double half = (Math.Abs(dx) * (xMax - xMin) + Math.Abs(dy) * (yMax - yMin) + Math.Abs(dz) * (zMax - zMin)) / 2 - minOffset;
                if (half < 0)
                    half = 0;
                sx = cx - half * dx; sy = cy - half * dy; sz = cz - half * dz;
                ex = cx + half * dx; ey = cy + half * dy; ez = cz + half * dz;
            }
            else
            {
                sx = GenerateStartX; sy = GenerateStartY; sz = GenerateStartZ;
                ex = GenerateEndX; ey = GenerateEndY; ez = GenerateEndZ;
            }

            referencePlane.GetNormalVector(out double nx, out double ny, out double nz);
            referencePlane.GetTangentVector(out double tx, out double ty, out double tz);
            for (int i = 0; i < PlanesToGenerate; i++)
            {
                double t = PlanesToGenerate == 1 ? 0 : (double)i / (PlanesToGenerate - 1);
                PlaneDefinition plane = new PlaneDefinition(-(referencePlane.ID * 1000 + i + 1));
                plane.PlaneDefinitionType = PlaneDefinitionTypes.ByOriginAndNormal;
                plane.IsShown = AreShownGeneratedPlanes;
                plane.PointOnPlaneX = sx + t * (ex - sx);
                plane.PointOnPlaneY = sy + t * (ey - sy);
                plane.PointOnPlaneZ = sz + t * (ez - sz);
                plane.NormalDirectionX = nx; plane.NormalDirectionY = ny; plane.NormalDirectionZ = nz;
                plane.TangentDirectionX = tx; plane.TangentDirectionY = ty; plane.TangentDirectionZ = tz;
                generatedPlanes.Add(plane);
            }
            WasDefinitionChanged = false;
        }
    }
}
