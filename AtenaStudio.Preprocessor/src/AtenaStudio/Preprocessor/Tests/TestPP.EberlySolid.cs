/*
 * Builds a closed faceted solid in the shared DataCenter: a ten-sided outline at z = 0 is repeated
 * at z = 5, and the two outlines are joined into a prism. Points are made first, then line curves
 * that reference those points, then surfaces from curve loops, then one solid from the surfaces,
 * so each level is built only from objects of the level below. Each object is also added to its
 * matching DataCenter collection. Link ids are then refreshed and the view is fitted to the
 * result.
 */
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using System.Collections.Generic;
using System.Windows;

using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestPP
    {
        /// <summary>
        /// Handler for a routed event that ignores sender and e and rebuilds the whole test model
        /// each time it runs.
        /// </summary>
        private static void GmFacetedBrepSolidEberlyTest_Click(object sender, RoutedEventArgs e)
        {
            DataCenter cps = DataCenter.Instance;
            // Clear runs before anything is added, so the collections filled below start from this
            // call's state.
            cps.Clear(true, true);

            // Define the vertices of the prism.

            GmPoint A = new GmPoint(new CcPoint3d(0, 3, 0));
            // A to J run in order around the bottom outline at z = 0. The outline is non-convex:
            // at B the turn is left, since AB = (6, -3) and BC = (4, 5) give the cross product 6*5
            // - (-3)*4 = 42. At C the turn is right, since BC = (4, 5) and CD = (4, -2) give
            // 4*(-2) - 5*4 = -28.
            GmPoint B = new GmPoint(new CcPoint3d(6, 0, 0));
            GmPoint C = new GmPoint(new CcPoint3d(10, 5, 0));
            GmPoint D = new GmPoint(new CcPoint3d(14, 3, 0));
            GmPoint E = new GmPoint(new CcPoint3d(16, 8, 0));
            GmPoint F = new GmPoint(new CcPoint3d(12, 7, 0));
            GmPoint G = new GmPoint(new CcPoint3d(10, 10, 0));
            GmPoint H = new GmPoint(new CcPoint3d(7, 3, 0));
            GmPoint I = new GmPoint(new CcPoint3d(2, 4, 0));
            GmPoint J = new GmPoint(new CcPoint3d(3, 9, 0));
            cps.GmPoints.Add(A);
            cps.GmPoints.Add(B);
            cps.GmPoints.Add(C);
            cps.GmPoints.Add(D);
            cps.GmPoints.Add(E);
            cps.GmPoints.Add(F);
            cps.GmPoints.Add(G);
            cps.GmPoints.Add(H);
            cps.GmPoints.Add(I);
            cps.GmPoints.Add(J);

            // K to T repeat the x and y of A to J at z = 5, so K lies above A, L above B, and so
            // on. The vertical edges and side faces below rely on this pairing.
            GmPoint K = new GmPoint(new CcPoint3d(0, 3, 5));
            GmPoint L = new GmPoint(new CcPoint3d(6, 0, 5));
            GmPoint M = new GmPoint(new CcPoint3d(10, 5, 5));
            GmPoint N = new GmPoint(new CcPoint3d(14, 3, 5));
            GmPoint O = new GmPoint(new CcPoint3d(16, 8, 5));
            GmPoint P = new GmPoint(new CcPoint3d(12, 7, 5));
            GmPoint Q = new GmPoint(new CcPoint3d(10, 10, 5));
            GmPoint R = new GmPoint(new CcPoint3d(7, 3, 5));
            GmPoint S = new GmPoint(new CcPoint3d(2, 4, 5));
            GmPoint T = new GmPoint(new CcPoint3d(3, 9, 5));
            cps.GmPoints.Add(K);
            cps.GmPoints.Add(L);
            cps.GmPoints.Add(M);
            cps.GmPoints.Add(N);
            cps.GmPoints.Add(O);
            cps.GmPoints.Add(P);
            cps.GmPoints.Add(Q);
            cps.GmPoints.Add(R);
            cps.GmPoints.Add(S);
            cps.GmPoints.Add(T);

            // Define the edges of the prism.

            GmLineCurve AB = new GmLineCurve(A, B);
            // Consecutive bottom points are joined and JA closes the loop. These curve objects are
            // reused in the side faces, so each edge exists once rather than as a copy per face.
            GmLineCurve BC = new GmLineCurve(B, C);
            GmLineCurve CD = new GmLineCurve(C, D);
            GmLineCurve DE = new GmLineCurve(D, E);
            GmLineCurve EF = new GmLineCurve(E, F);
            GmLineCurve FG = new GmLineCurve(F, G);
            GmLineCurve GH = new GmLineCurve(G, H);
            GmLineCurve HI = new GmLineCurve(H, I);
            GmLineCurve IJ = new GmLineCurve(I, J);
            GmLineCurve JA = new GmLineCurve(J, A);
            cps.GmCurves.Add(AB);
            cps.GmCurves.Add(BC);
            cps.GmCurves.Add(CD);
            cps.GmCurves.Add(DE);
            cps.GmCurves.Add(EF);
            cps.GmCurves.Add(FG);
            cps.GmCurves.Add(GH);
            cps.GmCurves.Add(HI);
            cps.GmCurves.Add(IJ);
            cps.GmCurves.Add(JA);

            // The top loop follows the same order as the bottom one, with TK closing it.
            GmLineCurve KL = new GmLineCurve(K, L);
            GmLineCurve LM = new GmLineCurve(L, M);
            GmLineCurve MN = new GmLineCurve(M, N);
            GmLineCurve NO = new GmLineCurve(N, O);
            GmLineCurve OP = new GmLineCurve(O, P);
            GmLineCurve PQ = new GmLineCurve(P, Q);
            GmLineCurve QR = new GmLineCurve(Q, R);
            GmLineCurve RS = new GmLineCurve(R, S);
            GmLineCurve ST = new GmLineCurve(S, T);
            GmLineCurve TK = new GmLineCurve(T, K);
            cps.GmCurves.Add(KL);
            cps.GmCurves.Add(LM);
            cps.GmCurves.Add(MN);
            cps.GmCurves.Add(NO);
            cps.GmCurves.Add(OP);
            cps.GmCurves.Add(PQ);
            cps.GmCurves.Add(QR);
            cps.GmCurves.Add(RS);
            cps.GmCurves.Add(ST);
            cps.GmCurves.Add(TK);

            // Each vertical edge joins a bottom point to the point directly above it, a length of
            // 5.
            GmLineCurve AK = new GmLineCurve(A, K);
            GmLineCurve BL = new GmLineCurve(B, L);
            GmLineCurve CM = new GmLineCurve(C, M);
            GmLineCurve DN = new GmLineCurve(D, N);
            GmLineCurve EO = new GmLineCurve(E, O);
            GmLineCurve FP = new GmLineCurve(F, P);
            GmLineCurve GQ = new GmLineCurve(G, Q);
            GmLineCurve HR = new GmLineCurve(H, R);
            GmLineCurve IS = new GmLineCurve(I, S);
            GmLineCurve JT = new GmLineCurve(J, T);
            cps.GmCurves.Add(AK);
            cps.GmCurves.Add(BL);
            cps.GmCurves.Add(CM);
            cps.GmCurves.Add(DN);
            cps.GmCurves.Add(EO);
            cps.GmCurves.Add(FP);
            cps.GmCurves.Add(GQ);
            cps.GmCurves.Add(HR);
            cps.GmCurves.Add(IS);
            cps.GmCurves.Add(JT);

            // Define the twelve faces of the prism.
            GmSurface sf1 = GmSurface.Create(new List<GmLineCurve>() { AB, BC, CD, DE, EF, FG, GH, HI, IJ, JA });
            // Each side face is a four-edge loop: a bottom edge, the vertical edge at its end, the
            // matching top edge and the vertical edge at its start, e.g. sf3 runs A-B-L-K. Each of
            // the 30 curves appears in exactly two faces, e.g. AB in sf1 and sf3 and AK in sf3 and
            // sf12. As a result the twelve faces bound a volume with no open edge.
            GmSurface sf2 = GmSurface.Create(new List<GmLineCurve>() { KL, LM, MN, NO, OP, PQ, QR, RS, ST, TK });
            GmSurface sf3 = GmSurface.Create(new List<GmLineCurve>() { AB, BL, KL, AK });
            GmSurface sf4 = GmSurface.Create(new List<GmLineCurve>() { BC, CM, LM, BL });
            GmSurface sf5 = GmSurface.Create(new List<GmLineCurve>() { CD, DN, MN, CM });
            GmSurface sf6 = GmSurface.Create(new List<GmLineCurve>() { DE, EO, NO, DN });
            GmSurface sf7 = GmSurface.Create(new List<GmLineCurve>() { EF, FP, OP, EO });
            GmSurface sf8 = GmSurface.Create(new List<GmLineCurve>() { FG, GQ, PQ, FP });
            GmSurface sf9 = GmSurface.Create(new List<GmLineCurve>() { GH, HR, QR, GQ });
            GmSurface sf10 = GmSurface.Create(new List<GmLineCurve>() { HI, IS, RS, HR });
            GmSurface sf11 = GmSurface.Create(new List<GmLineCurve>() { IJ, JT, ST, IS });
            GmSurface sf12 = GmSurface.Create(new List<GmLineCurve>() { JA, AK, TK, JT });

            // The surfaces are registered in the same order as they are passed to GmSolid.Create
            // below.
            cps.GmSurfaces.Add(sf1);
            cps.GmSurfaces.Add(sf2);
            cps.GmSurfaces.Add(sf3);
            cps.GmSurfaces.Add(sf4);
            cps.GmSurfaces.Add(sf5);
            cps.GmSurfaces.Add(sf6);
            cps.GmSurfaces.Add(sf7);
            cps.GmSurfaces.Add(sf8);
            cps.GmSurfaces.Add(sf9);
            cps.GmSurfaces.Add(sf10);
            cps.GmSurfaces.Add(sf11);
            cps.GmSurfaces.Add(sf12);

            // Create a solid from the created surfaces.
            GmSolid sld = GmSolid.Create(new List<GmSurface> { sf1, sf2, sf3, sf4, sf5, sf6, sf7, sf8, sf9, sf10, sf11, sf12 });
            // The solid is added only after all points, curves and surfaces it is built from are
            // in their collections.
            cps.GmSolids.Add(sld);

            // Called once, after every object of the model has been added.
            cps.UpdateAllLinkIds();

            // Fits the view to the newly built model.
            ViewFitAllCommand.Instance.Execute(false);
        }
    }
}
