/*
 * Holds a 3D beam's V1 and V3 vectors; the parameterless constructor zeroes both and sets
 * DefinedByCurves, while the vector constructor clears it.
 */
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Data.ElementGeometries;

public class Beam3DParams {
    public CcVector3d V1;
    public CcVector3d V3;

    public bool DefinedByCurves;

    public Beam3DParams() {
        V1 = CcVector3d.Zero;
        V3 = CcVector3d.Zero;
        DefinedByCurves = true;
    }

    public Beam3DParams(CcVector3d v1, CcVector3d v3) {
        V1 = v1;
        V3 = v3;
        DefinedByCurves = false;
    }
}
