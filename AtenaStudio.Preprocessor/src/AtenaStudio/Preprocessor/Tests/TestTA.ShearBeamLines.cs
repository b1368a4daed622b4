/*
 * Builds a fixed set of straight line curves between geometric points that already exist in the
 * shared data center. Each edge is wrapped in a new line curve and passed to the line-creation
 * command singleton, so every edge goes through the same command path. The edges form three
 * groups, each made of two closed point loops joined by connecting edges.
 */
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.Data.Collections;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;

namespace AtenaStudio.Preprocessor.Tests;

public static partial class TestTA
{
    /// <summary>
    /// Issues 43 line commands in a fixed order, one per point pair.
    /// </summary>
    private static void ShearBeam_Lines()
    {
        // Points are read through the collection's indexer with the values 1 to 29, so points
        // under those values must be loaded before this runs.
        GmPointsCollection gmPoints = DataCenter.Instance.GmPoints;
        var gmCurve = DataCenter.Instance.GmCurves;

        // First group: points 1 to 4 form a closed loop (4 back to 1), and 5 to 8 form a second
        // closed loop. Four edges then pair 1-5, 2-6, 3-7 and 4-8, so each point of the first loop
        // meets its counterpart in the second.
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[1], gmPoints[2]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[2], gmPoints[3]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[3], gmPoints[4]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[4], gmPoints[1]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[5], gmPoints[6]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[6], gmPoints[7]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[7], gmPoints[8]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[8], gmPoints[5]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[1], gmPoints[5]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[2], gmPoints[6]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[3], gmPoints[7]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[4], gmPoints[8]));
        // Points 9 to 14 form a six-point closed loop, and the edge 10-13 adds a chord across it.
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[9], gmPoints[10]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[10], gmPoints[11]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[11], gmPoints[12]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[12], gmPoints[13]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[13], gmPoints[14]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[14], gmPoints[9]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[10], gmPoints[13]));
        // Points 15 to 18 close a four-point loop, and the next four edges tie it to 9, 11, 12 and
        // 14; points 10 and 13 connect only through the chord.
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[15], gmPoints[16]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[16], gmPoints[17]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[17], gmPoints[18]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[18], gmPoints[15]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[9], gmPoints[15]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[11], gmPoints[16]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[12], gmPoints[17]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[14], gmPoints[18]));
        // The third group has a four-point loop on 19 to 22 and a six-point loop on 23 to 28.
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[19], gmPoints[20]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[20], gmPoints[21]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[21], gmPoints[22]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[22], gmPoints[19]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[23], gmPoints[24]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[24], gmPoints[25]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[25], gmPoints[26]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[26], gmPoints[27]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[27], gmPoints[28]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[28], gmPoints[23]));
        // Point 29 joins only 24 and 27, which hold the same loop positions as 10 and 13, the ends
        // of the chord in the previous group.
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[24], gmPoints[29]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[27], gmPoints[29]));
        // The connecting edges pair 19-23, 20-25, 21-26 and 22-28, so 24 and 27 link only through
        // point 29.
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[19], gmPoints[23]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[20], gmPoints[25]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[21], gmPoints[26]));
        LinesCreateCommand.Instance.Execute(new GmLineCurve(gmPoints[22], gmPoints[28]));
    }
}
