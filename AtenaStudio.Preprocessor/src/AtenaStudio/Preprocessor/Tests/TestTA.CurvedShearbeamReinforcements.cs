/*
 * Builds small 3D test models by writing a geometry script one command per line and handing the
 * whole text to ScriptExecuteCommand for execution. Each of the five click handlers calls
 * initClear first and then appends the same base sequence. That sequence sets the global parameter
 * diff, draws a side outline at y = 0 with a lowered end, extrudes it 0.19 across the width, and
 * builds a separate closed solid near the top between x 1.06 and 1.16. The handlers differ in the
 * curved bottom edge, either two circular arcs or one cubic NURBS curve, and in how the two
 * stirrup paths at y 0.05 and y 0.14 are drawn. Commands refer to earlier entities by number,
 * including ids that no command here declares, so every script depends on the exact order of its
 * lines.
 */
using AtenaStudio.Preprocessor.Commands;
using System.Windows;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Draws the curved bottom with two arcs and each stirrup as two straight segments that
        /// break at x 0.7, so the stirrups follow the lowered end only in a straight slope.
        /// </summary>
        private static void Arcs_compositeLinesReinforcementsItem_Click(object sender, RoutedEventArgs e)
        {
            // Runs before any script text is built; the fixed entity numbers in the script below
            // are only meaningful relative to the model state this call leaves.
            initClear();
            //使用 StringBuilder 提高序列化效率
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            //末梁参数
            sb.AppendLine("globalParameter(equation = \"diff = -0.15\") # id = 1");

            //材料控制面1上顶点
            sb.AppendLine("point(location = [0, 0, 0]) # id = 1");
            //材料控制面2上顶点
            sb.AppendLine("point(location = [0, 0, 0.32]) # id = 2");
            //材料控制面3上顶点  tan = 0.1119596133
            sb.AppendLine("point(location = [1.275, 0, 0.32]) # id = 3");
            //材料控制面4上顶点
            sb.AppendLine("point(location = [1.275, 0, \"diff\"]) # id = 4");
            //弯起筋（腹筋）5~9点：图cs000054
            sb.AppendLine("point(location = [0.25, 0, 0]) # id = 5");
            // Points 5 to 9 outline a 0.10 by 0.03 rectangle just below z = 0, from x 0.25 to
            // 0.35. Point 8 sits at x 0.3, midway along the lower edge, so that edge is drawn as
            // two lines instead of one.
            sb.AppendLine("point(location = [0.35, 0, 0]) # id = 6");
            sb.AppendLine("point(location = [0.35, 0, -0.03]) # id = 7");
            sb.AppendLine("point(location = [0.3, 0, -0.03]) # id = 8");
            sb.AppendLine("point(location = [0.25, 0, -0.03]) # id = 9");
            //钢筋插入点坐标
            sb.AppendLine("point(location = [1.06, 0, 0.32]) # id = 10");
            // Points 10 and 11 lie on the top face at z 0.32 and are 0.10 apart in x. Their
            // midpoint, x 1.11, is reused later for the centre point of the slot.
            sb.AppendLine("point(location = [1.16, 0, 0.32]) # id = 11");

            //注释：控制面参数同上
            sb.AppendLine("line(startPoint = 2, endPoint = 3) # id = 1");
            sb.AppendLine("line(startPoint = 3, endPoint = 4) # id = 2");
            sb.AppendLine("line(startPoint = 2, endPoint = 1) # id = 3");

            //注释：弯起筋（腹筋）
            sb.AppendLine("line(startPoint = 5, endPoint = 6) # id = 4");
            sb.AppendLine("line(startPoint = 6, endPoint = 7) # id = 5");
            sb.AppendLine("line(startPoint = 7, endPoint = 8) # id = 6");
            sb.AppendLine("line(startPoint = 8, endPoint = 9) # id = 7");
            sb.AppendLine("line(startPoint = 9, endPoint = 5) # id = 8");

            sb.AppendLine("line(startPoint = 1, endPoint = [0.5, 0, 0]) # id = 9");
            // With diff = -0.15, this arc's interior point is at z -0.10 and its end at [1, 0,
            // -0.20]. Because createCircle and createCircularSurface are false, only the arc curve
            // itself is added, as edge 10.
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 12, interiorPoint = [0.9, 0, \"diff+0.05\"], endPoint = [1, 0, \"diff-0.05\"], createCircle = \"False\", createCircularSurface = \"False\") # id = 10");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 13, interiorPoint = [1.2, 0, \"diff-0.05\"], endPoint = 4, createCircle = \"False\", createCircularSurface = \"False\") # id = 11");

            //侧面几何生成腹筋闭合面
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 11, 10, 9, 3]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [7, 8, 4, 5, 6]) # id = 2");
            //	//绿2 = 绿2 + ((1.06, 0.19, 0.32) - (1.06, 0, 0.32))  拉伸长度：0.19
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.19, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [10, 11], surfaces = [1, 2])");
            //	//绿3 = 绿3 + ((1.06, 0, 0.35) - (1.06, 0, 0.32))  拉伸长度：0.03
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.03], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [25, 10, 11, 26])");

            //绘制腹筋弯起点中心
            sb.AppendLine("point(location = [1.11, 0, 0.35]) # id = 31");
            //平移拉出长槽
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [31])");
            //图cs000054
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\")");
            //补充长圆形中心点  650  1125.5
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [32])");//插入点
            //绘制腹筋弯起点线段
            sb.AppendLine("line(startPoint = 27, endPoint = 33) # id = 42");
            // Point 31 at [1.11, 0, 0.35] sits at x midway between 1.06 and 1.16, and at z = 0.32
            // + 0.03, the height reached by the 0.03 extrusion. The 0.095 shifts are half of the
            // 0.19 width. Points 27 to 33 used by these lines come from the translate steps, not
            // from point() calls, so they rely on the engine's numbering.
            sb.AppendLine("line(startPoint = 33, endPoint = 30) # id = 43");
            sb.AppendLine("line(startPoint = 30, endPoint = 29) # id = 44");
            sb.AppendLine("line(startPoint = 29, endPoint = 31) # id = 45");
            sb.AppendLine("line(startPoint = 31, endPoint = 28) # id = 46");
            sb.AppendLine("line(startPoint = 28, endPoint = 27) # id = 47");

            sb.AppendLine("surfaceByEdges(edges = [42, 41, 40, 46, 47]) # id = 16");
            sb.AppendLine("surfaceByEdges(edges = [43, 44, 45, 40, 41]) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [44, 38, 35, 39]) # id = 18");
            sb.AppendLine("line(startPoint = 10, endPoint = 11) # id = 48");
            sb.AppendLine("line(startPoint = 25, endPoint = 26) # id = 49"); //图cs000054
            sb.AppendLine("surfaceByEdges(edges = [49, 39, 43, 42, 36]) # id = 19");
            sb.AppendLine("surfaceByEdges(edges = [48, 38, 45, 46, 37]) # id = 20");
            sb.AppendLine("surfaceByEdges(edges = [34, 36, 47, 37]) # id = 21");
            sb.AppendLine("surfaceByEdges(edges = [34, 49, 35, 48]) # id = 22");
            // Joins the seven faces 16 to 22 into one boundary-represented solid, the closed piece
            // near the top between x 1.06 and 1.16.
            sb.AppendLine("solidBrep(surfaces = [16, 19, 21, 20, 17, 18, 22]) # id = 3");

            //按正常的 RC 梁算法绘制箍筋
            sb.AppendLine("point(location = [0.05, 0.14, 0.05]) # id = 34");
            // Stirrup points at y 0.05 and 0.14 keep 0.05 from both side faces of the 0.19 width
            // (0.19 − 0.14 = 0.05). They start at z 0.05 above the bottom at z 0. The pair at x
            // 0.7 marks where the path changes slope.
            sb.AppendLine("point(location = [0.05, 0.05, 0.05]) # id = 35");
            sb.AppendLine("point(location = [0.7, 0.14, 0.05]) # id = 36");
            sb.AppendLine("point(location = [0.7, 0.05, 0.05]) # id = 37");
            // With diff = -0.15, "0.05+diff" evaluates to -0.10. That is 0.05 above point 4, so
            // the stirrup end keeps the same cover over the lowered bottom.
            sb.AppendLine("point(location = [1.275, 0.14, \"0.05+diff\"]) # id = 38");
            sb.AppendLine("point(location = [1.275, 0.05, \"0.05+diff\"]) # id = 39");

            //箍筋直线
            sb.AppendLine("line(startPoint = 34, endPoint = 36) # id = 50");
            // Each face gets a two-segment path, 34→36→38 at y 0.14 and 35→37→39 at y 0.05. Each
            // path stays level from x 0.05 to 0.7, then falls 0.15 over the remaining 0.575.
            sb.AppendLine("line(startPoint = 36, endPoint = 38) # id = 51");
            sb.AppendLine("line(startPoint = 35, endPoint = 37) # id = 52");
            sb.AppendLine("line(startPoint = 37, endPoint = 39) # id = 53");

            // Nothing reaches the engine before this call. The whole text runs as one script in
            // the order it was appended, which is what lets later commands refer to entities made
            // by earlier ones.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }
        /// <summary>
        /// Same model as the composite-lines handler, but each stirrup is a single level line along
        /// the full length. The stirrups do not follow the lowered end.
        /// </summary>
        private static void Arcs_singleLinesReinforcementsItem_Click(object sender, RoutedEventArgs e)
        {
            // Everything from here up to the stirrup points is the same text as in the
            // composite-lines and arcs handlers. The handlers share no helper, so an edit to the
            // shared geometry must be repeated in each of them.
            initClear();
            //使用 StringBuilder 提高序列化效率
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            //末梁参数
            sb.AppendLine("globalParameter(equation = \"diff = -0.15\") # id = 1");

            //材料控制面1上顶点
            sb.AppendLine("point(location = [0, 0, 0]) # id = 1");
            //材料控制面2上顶点
            sb.AppendLine("point(location = [0, 0, 0.32]) # id = 2");
            //材料控制面3上顶点  tan = 0.1119596133
            sb.AppendLine("point(location = [1.275, 0, 0.32]) # id = 3");
            //材料控制面4上顶点
            sb.AppendLine("point(location = [1.275, 0, \"diff\"]) # id = 4");
            //弯起筋（腹筋）5~9点：图cs000054
            sb.AppendLine("point(location = [0.25, 0, 0]) # id = 5");
            sb.AppendLine("point(location = [0.35, 0, 0]) # id = 6");
            sb.AppendLine("point(location = [0.35, 0, -0.03]) # id = 7");
            sb.AppendLine("point(location = [0.3, 0, -0.03]) # id = 8");
            sb.AppendLine("point(location = [0.25, 0, -0.03]) # id = 9");
            //钢筋插入点坐标
            sb.AppendLine("point(location = [1.06, 0, 0.32]) # id = 10");
            sb.AppendLine("point(location = [1.16, 0, 0.32]) # id = 11");

            //注释：控制面参数同上
            sb.AppendLine("line(startPoint = 2, endPoint = 3) # id = 1");
            sb.AppendLine("line(startPoint = 3, endPoint = 4) # id = 2");
            sb.AppendLine("line(startPoint = 2, endPoint = 1) # id = 3");

            //注释：弯起筋（腹筋）
            sb.AppendLine("line(startPoint = 5, endPoint = 6) # id = 4");
            sb.AppendLine("line(startPoint = 6, endPoint = 7) # id = 5");
            sb.AppendLine("line(startPoint = 7, endPoint = 8) # id = 6");
            sb.AppendLine("line(startPoint = 8, endPoint = 9) # id = 7");
            sb.AppendLine("line(startPoint = 9, endPoint = 5) # id = 8");

            sb.AppendLine("line(startPoint = 1, endPoint = [0.5, 0, 0]) # id = 9");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 12, interiorPoint = [0.9, 0, \"diff+0.05\"], endPoint = [1, 0, \"diff-0.05\"], createCircle = \"False\", createCircularSurface = \"False\") # id = 10");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 13, interiorPoint = [1.2, 0, \"diff-0.05\"], endPoint = 4, createCircle = \"False\", createCircularSurface = \"False\") # id = 11");

            //侧面几何生成腹筋闭合面
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 11, 10, 9, 3]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [7, 8, 4, 5, 6]) # id = 2");
            //	//绿2 = 绿2 + ((1.06, 0.19, 0.32) - (1.06, 0, 0.32))  拉伸长度：0.19
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.19, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [10, 11], surfaces = [1, 2])");
            //	//绿3 = 绿3 + ((1.06, 0, 0.35) - (1.06, 0, 0.32))  拉伸长度：0.03
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.03], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [25, 10, 11, 26])");


            //绘制腹筋弯起点中心
            sb.AppendLine("point(location = [1.11, 0, 0.35]) # id = 31");
            //平移拉出长槽
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [31])");
            //图cs000054
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\")");
            //补充长圆形中心点  650  1125.5
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [32])");//插入点
            //绘制腹筋弯起点线段
            sb.AppendLine("line(startPoint = 27, endPoint = 33) # id = 42");
            sb.AppendLine("line(startPoint = 33, endPoint = 30) # id = 43");
            sb.AppendLine("line(startPoint = 30, endPoint = 29) # id = 44");
            sb.AppendLine("line(startPoint = 29, endPoint = 31) # id = 45");
            sb.AppendLine("line(startPoint = 31, endPoint = 28) # id = 46");
            sb.AppendLine("line(startPoint = 28, endPoint = 27) # id = 47");

            sb.AppendLine("surfaceByEdges(edges = [42, 41, 40, 46, 47]) # id = 16");
            sb.AppendLine("surfaceByEdges(edges = [43, 44, 45, 40, 41]) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [44, 38, 35, 39]) # id = 18");
            sb.AppendLine("line(startPoint = 10, endPoint = 11) # id = 48");
            sb.AppendLine("line(startPoint = 25, endPoint = 26) # id = 49"); //图cs000054
            sb.AppendLine("surfaceByEdges(edges = [49, 39, 43, 42, 36]) # id = 19");
            sb.AppendLine("surfaceByEdges(edges = [48, 38, 45, 46, 37]) # id = 20");
            sb.AppendLine("surfaceByEdges(edges = [34, 36, 47, 37]) # id = 21");
            sb.AppendLine("surfaceByEdges(edges = [34, 49, 35, 48]) # id = 22");
            sb.AppendLine("solidBrep(surfaces = [16, 19, 21, 20, 17, 18, 22]) # id = 3");

            //按正常的 RC 梁算法绘制箍筋
            sb.AppendLine("point(location = [0.05, 0.14, 0.05]) # id = 34");
            sb.AppendLine("point(location = [0.05, 0.05, 0.05]) # id = 35");
            sb.AppendLine("point(location = [1.275, 0.14, 0.05]) # id = 36");
            sb.AppendLine("point(location = [1.275, 0.05, 0.05]) # id = 37");

            //箍筋
            sb.AppendLine("line(startPoint = 34, endPoint = 36) # id = 54");
            sb.AppendLine("line(startPoint = 35, endPoint = 37) # id = 55");

            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }
        /// <summary>
        /// Makes the stirrups follow the curved bottom by translating copies of the two arcs
        /// instead of drawing straight lines.
        /// </summary>
        private static void Arcs_arcsReinforcementsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            //使用 StringBuilder 提高序列化效率
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            //末梁参数
            sb.AppendLine("globalParameter(equation = \"diff = -0.15\") # id = 1");

            //材料控制面1上顶点
            sb.AppendLine("point(location = [0, 0, 0]) # id = 1");
            //材料控制面2上顶点
            sb.AppendLine("point(location = [0, 0, 0.32]) # id = 2");
            //材料控制面3上顶点  tan = 0.1119596133
            sb.AppendLine("point(location = [1.275, 0, 0.32]) # id = 3");
            //材料控制面4上顶点
            sb.AppendLine("point(location = [1.275, 0, \"diff\"]) # id = 4");
            //弯起筋（腹筋）5~9点：图cs000054
            sb.AppendLine("point(location = [0.25, 0, 0]) # id = 5");
            sb.AppendLine("point(location = [0.35, 0, 0]) # id = 6");
            sb.AppendLine("point(location = [0.35, 0, -0.03]) # id = 7");
            sb.AppendLine("point(location = [0.3, 0, -0.03]) # id = 8");
            sb.AppendLine("point(location = [0.25, 0, -0.03]) # id = 9");
            //钢筋插入点坐标
            sb.AppendLine("point(location = [1.06, 0, 0.32]) # id = 10");
            sb.AppendLine("point(location = [1.16, 0, 0.32]) # id = 11");

            //注释：控制面参数同上
            sb.AppendLine("line(startPoint = 2, endPoint = 3) # id = 1");
            sb.AppendLine("line(startPoint = 3, endPoint = 4) # id = 2");
            sb.AppendLine("line(startPoint = 2, endPoint = 1) # id = 3");

            //注释：弯起筋（腹筋）
            sb.AppendLine("line(startPoint = 5, endPoint = 6) # id = 4");
            sb.AppendLine("line(startPoint = 6, endPoint = 7) # id = 5");
            sb.AppendLine("line(startPoint = 7, endPoint = 8) # id = 6");
            sb.AppendLine("line(startPoint = 8, endPoint = 9) # id = 7");
            sb.AppendLine("line(startPoint = 9, endPoint = 5) # id = 8");

            sb.AppendLine("line(startPoint = 1, endPoint = [0.5, 0, 0]) # id = 9");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 12, interiorPoint = [0.9, 0, \"diff+0.05\"], endPoint = [1, 0, \"diff-0.05\"], createCircle = \"False\", createCircularSurface = \"False\") # id = 10");
            sb.AppendLine("circularArc(method=\"StartInteriorEnd\", startPoint = 13, interiorPoint = [1.2, 0, \"diff-0.05\"], endPoint = 4, createCircle = \"False\", createCircularSurface = \"False\") # id = 11");

            //侧面几何生成腹筋闭合面
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 11, 10, 9, 3]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [7, 8, 4, 5, 6]) # id = 2");
            //	//绿2 = 绿2 + ((1.06, 0.19, 0.32) - (1.06, 0, 0.32))  拉伸长度：0.19
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.19, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [10, 11], surfaces = [1, 2])");
            //	//绿3 = 绿3 + ((1.06, 0, 0.35) - (1.06, 0, 0.32))  拉伸长度：0.03
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.03], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [25, 10, 11, 26])");

            //绘制腹筋弯起点中心
            sb.AppendLine("point(location = [1.11, 0, 0.35]) # id = 31");
            //平移拉出长槽
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [31])");
            //图cs000054
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\")");
            //补充长圆形中心点  650  1125.5
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", points = [32])");//插入点
            //绘制腹筋弯起点线段
            sb.AppendLine("line(startPoint = 27, endPoint = 33) # id = 42");
            sb.AppendLine("line(startPoint = 33, endPoint = 30) # id = 43");
            sb.AppendLine("line(startPoint = 30, endPoint = 29) # id = 44");
            sb.AppendLine("line(startPoint = 29, endPoint = 31) # id = 45");
            sb.AppendLine("line(startPoint = 31, endPoint = 28) # id = 46");
            sb.AppendLine("line(startPoint = 28, endPoint = 27) # id = 47");

            sb.AppendLine("surfaceByEdges(edges = [42, 41, 40, 46, 47]) # id = 16");
            sb.AppendLine("surfaceByEdges(edges = [43, 44, 45, 40, 41]) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [44, 38, 35, 39]) # id = 18");
            sb.AppendLine("line(startPoint = 10, endPoint = 11) # id = 48");
            sb.AppendLine("line(startPoint = 25, endPoint = 26) # id = 49"); //图cs000054
            sb.AppendLine("surfaceByEdges(edges = [49, 39, 43, 42, 36]) # id = 19");
            sb.AppendLine("surfaceByEdges(edges = [48, 38, 45, 46, 37]) # id = 20");
            sb.AppendLine("surfaceByEdges(edges = [34, 36, 47, 37]) # id = 21");
            sb.AppendLine("surfaceByEdges(edges = [34, 49, 35, 48]) # id = 22");
            sb.AppendLine("solidBrep(surfaces = [16, 19, 21, 20, 17, 18, 22]) # id = 3");

            //按正常的 RC 梁算法绘制箍筋
            sb.AppendLine("point(location = [0.05, 0.14, 0.05]) # id = 34");
            sb.AppendLine("point(location = [0.05, 0.05, 0.05]) # id = 35");
            // Points 36 and 37 are placed at z -0.10, matching the end of the translated arcs. The
            // first translate moves [1.275, 0, -0.15] onto [1.275, 0.05, -0.10].
            sb.AppendLine("point(location = [1.275, 0.14, \"0.05+diff\"]) # id = 36");
            sb.AppendLine("point(location = [1.275, 0.05, \"0.05+diff\"]) # id = 37");


            //箍筋用线条 会有拐角类型的 又会有坡度类型的
            sb.AppendLine("translate(startPoint = [1.275, 0, \"diff\"], endPoint = [1.275, 0.05, \"0.05+diff\"], copies = 1, collapse = \"True\", extrude = \"False\", curves = [10, 11])");
            // Curves 51 and 50 are not declared by any command here; they rely on the numbering
            // given to the copies from the previous step. Shifting them by (0, 0.09, 0) moves the
            // path from y 0.05 to y 0.14.
            sb.AppendLine("translate(startPoint = [1.275, 0.05, \"0.05+diff\"], endPoint = [1.275, 0.14, \"0.05+diff\"], copies = 1, collapse = \"True\", extrude = \"False\", curves = [51, 50])");

            //箍筋
            sb.AppendLine("line(startPoint = 34, endPoint = 43) # id = 54");
            sb.AppendLine("line(startPoint = 38, endPoint = 35) # id = 55");

            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }
        /// <summary>
        /// Replaces the two arcs with one cubic NURBS bottom edge. This shifts the numbering of
        /// every later entity, so the ids below differ from those in the arc handlers. Later
        /// extrusions create no faces or solids, and the slot faces are built explicitly. Only this
        /// handler calls addShearbeamEnd afterwards.
        /// </summary>
        private static void Nurbs_SingleNurbsReinforcementsItem_Click(object sender, RoutedEventArgs e)
        {
            initClear();
            //使用 StringBuilder 提高序列化效率
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            //末梁参数
            sb.AppendLine("globalParameter(equation = \"diff = -0.15\") # id = 1");

            //材料控制面1上顶点
            sb.AppendLine("point(location = [0, 0, 0]) # id = 1");
            //材料控制面2上顶点
            sb.AppendLine("point(location = [0, 0, 0.32]) # id = 2");
            //材料控制面3上顶点  tan = 0.1119596133
            sb.AppendLine("point(location = [1.275, 0, 0.32]) # id = 3");
            //材料控制面4上顶点
            sb.AppendLine("point(location = [1.275, 0, \"diff\"]) # id = 4");
            //弯起筋（腹筋）5~9点：图cs000054
            sb.AppendLine("point(location = [0.25, 0, 0]) # id = 5");
            sb.AppendLine("point(location = [0.35, 0, 0]) # id = 6");
            sb.AppendLine("point(location = [0.35, 0, -0.03]) # id = 7");
            sb.AppendLine("point(location = [0.3, 0, -0.03]) # id = 8");
            sb.AppendLine("point(location = [0.25, 0, -0.03]) # id = 9");
            //钢筋插入点坐标
            sb.AppendLine("point(location = [1.06, 0, 0.32]) # id = 10");
            sb.AppendLine("point(location = [1.16, 0, 0.32]) # id = 11");

            //注释：控制面参数同上
            sb.AppendLine("line(startPoint = 2, endPoint = 3) # id = 1");
            sb.AppendLine("line(startPoint = 3, endPoint = 4) # id = 2");
            sb.AppendLine("line(startPoint = 2, endPoint = 1) # id = 3");

            //注释：弯起筋（腹筋）
            sb.AppendLine("line(startPoint = 5, endPoint = 6) # id = 4");
            sb.AppendLine("line(startPoint = 6, endPoint = 7) # id = 5");
            sb.AppendLine("line(startPoint = 7, endPoint = 8) # id = 6");
            sb.AppendLine("line(startPoint = 8, endPoint = 9) # id = 7");
            sb.AppendLine("line(startPoint = 9, endPoint = 5) # id = 8");

            sb.AppendLine($"line(startPoint = 1, endPoint = [0.5, 0, 0]) # id = 9");//0.9 - 0.4
            // A degree-3 curve through point 12, two fixed points and point 4 stands in for both
            // arcs as a single edge. That is why surface 1 below lists five edges, using 10 for
            // this curve, where the arc handlers list six.
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[12],[0.7, 0, -0.019],[0.86, 0, -0.1],[4]])");

            //侧面几何生成腹筋闭合面

            sb.AppendLine("surfaceByEdges(edges = [1, 2, 10, 9, 3]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [6, 7, 8, 4, 5]) # id = 2");

            //绿2 = 绿2 + ((1.06, 0.19, 0.32) - (1.06, 0, 0.32))  拉伸长度：0.19
            sb.AppendLine("line(startPoint = 10, endPoint = 11) # id = 11");
            // The arc handlers pass points 10 and 11 here. This one instead extrudes curve 11, the
            // line just drawn between them, together with surfaces 1 and 2, by 0.19 in y.
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.19, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [11], surfaces = [1, 2])");

            ////绿3 = 绿3 + ((1.06, 0, 0.35) - (1.06, 0, 0.32))  拉伸长度：0.03
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.03], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"False\", createSolids = \"False\", points = [24, 23, 10, 11])");

            //绘制腹筋弯起点中心
            sb.AppendLine("point(location = [1.11, 0, 0.35]) # id = 29");
            //平移拉出长槽
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"False\", createSolids = \"False\", points = [29])");
            // Two successive 0.095 shifts in y add up to 0.19, the width of the first extrusion.
            // With createSurfaces and createSolids false, the slot faces come only from the
            // explicit surfaceByEdges commands below.
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"False\", createSolids = \"False\", points = [30])");

            //绘制腹筋弯起点线段
            sb.AppendLine("line(startPoint = 25, endPoint = 27) # id = 41");
            sb.AppendLine("line(startPoint = 27, endPoint = 29) # id = 42");
            sb.AppendLine("line(startPoint = 29, endPoint = 28) # id = 43");
            sb.AppendLine("line(startPoint = 28, endPoint = 26) # id = 44");
            sb.AppendLine("line(startPoint = 26, endPoint = 31) # id = 45");
            sb.AppendLine("line(startPoint = 31, endPoint = 25) # id = 46");

            // Faces 16 to 21 reuse edges 32 to 40 and edge 11, which the extrusions and line above
            // produced. They must exist before these commands run.
            sb.AppendLine("surfaceByEdges(edges = [46, 35, 33, 36, 45]) # id = 16");
            sb.AppendLine("surfaceByEdges(edges = [46, 41, 42, 39, 40]) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [45, 40, 39, 43, 44]) # id = 18");
            sb.AppendLine("surfaceByEdges(edges = [44, 36, 32, 38]) # id = 19");
            sb.AppendLine("surfaceByEdges(edges = [43, 38, 11, 37, 42]) # id = 20");
            sb.AppendLine("surfaceByEdges(edges = [41, 37, 34, 35]) # id = 21");

            // Face 15 is not created by any surfaceByEdges command in this script. It comes from
            // the earlier extrusion, so this solid depends on that numbering as well.
            sb.AppendLine("solidBrep(surfaces = [18, 17, 20, 15, 21, 16, 19]) # id = 3");

            //按正常的 RC 梁算法绘制箍筋
            sb.AppendLine("point(location = [0.05, 0.14, 0.05]) # id = 32");
            // Same stirrup layout as in the arc handlers, but numbered 32 to 35 because this
            // script's numbering differs. The end pair again sits at z -0.10, that is,
            // "0.05+diff".
            sb.AppendLine("point(location = [0.05, 0.05, 0.05]) # id = 33");
            sb.AppendLine("point(location = [1.275, 0.14, \"0.05+diff\"]) # id = 34");
            sb.AppendLine("point(location = [1.275, 0.05, \"0.05+diff\"]) # id = 35");

            // The y 0.05 stirrup runs from point 33 at z 0.05 down to point 35 at z -0.10 through
            // three fixed intermediate points. This replaces the straight or arc-based paths of
            // the other handlers.
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[33],[0.50917406559968, 0.0500000000000114, 0.0562715123398512],[0.729977978823712, 0.0500000000000114, 0.0522333804338757],[0.906104099382659, 0.0500000000000114, -0.0559885453684608],[35]])");

            // Copies curve 47, the id expected for the NURBS stirrup just created, by (0, 0.09,
            // 0). The copy gives the matching stirrup at y 0.14.
            sb.AppendLine("translate(startPoint = [0.05, 0.05, 0.05], endPoint = [0.05, 0.14, 0.05], copies = 1, collapse = \"True\", extrude = \"False\", curves = [47])");

            ScriptExecuteCommand.Instance.Execute(sb.ToString());

            // Called only after the script has executed, so it operates on the model this script
            // built.
            addShearbeamEnd();
        }
        /// <summary>
        /// Combines the NURBS bottom and slot of the previous handler with the two-segment straight
        /// stirrups of the composite arc handler.
        /// </summary>
        private static void Nurbs_CompositeLinesReinforcementsItem_Click1(object sender, RoutedEventArgs e)
        {
            initClear();
            //使用 StringBuilder 提高序列化效率
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            //末梁参数
            sb.AppendLine("globalParameter(equation = \"diff = -0.15\") # id = 1");

            //材料控制面1上顶点
            sb.AppendLine("point(location = [0, 0, 0]) # id = 1");
            //材料控制面2上顶点
            sb.AppendLine("point(location = [0, 0, 0.32]) # id = 2");
            //材料控制面3上顶点
            sb.AppendLine("point(location = [1.275, 0, 0.32]) # id = 3");
            //材料控制面4上顶点
            sb.AppendLine("point(location = [1.275, 0, \"diff\"]) # id = 4");
            //弯起筋（腹筋）5~9点
            sb.AppendLine("point(location = [0.25, 0, 0]) # id = 5");
            sb.AppendLine("point(location = [0.35, 0, 0]) # id = 6");
            sb.AppendLine("point(location = [0.35, 0, -0.03]) # id = 7");
            sb.AppendLine("point(location = [0.3, 0, -0.03]) # id = 8");
            sb.AppendLine("point(location = [0.25, 0, -0.03]) # id = 9");
            //钢筋插入点坐标
            sb.AppendLine("point(location = [1.06, 0, 0.32]) # id = 10");
            sb.AppendLine("point(location = [1.16, 0, 0.32]) # id = 11");

            //注释：控制面参数同上
            sb.AppendLine("line(startPoint = 2, endPoint = 3) # id = 1");
            sb.AppendLine("line(startPoint = 3, endPoint = 4) # id = 2");
            sb.AppendLine("line(startPoint = 2, endPoint = 1) # id = 3");

            //注释：弯起筋（腹筋）
            sb.AppendLine("line(startPoint = 5, endPoint = 6) # id = 4");
            sb.AppendLine("line(startPoint = 6, endPoint = 7) # id = 5");
            sb.AppendLine("line(startPoint = 7, endPoint = 8) # id = 6");
            sb.AppendLine("line(startPoint = 8, endPoint = 9) # id = 7");
            sb.AppendLine("line(startPoint = 9, endPoint = 5) # id = 8");

            sb.AppendLine("line(startPoint = 1, endPoint = [0.5, 0, 0]) # id = 9");
            // The same cubic bottom curve as the single-NURBS handler, so the entity numbering
            // below matches that handler up to the solid.
            sb.AppendLine("nurbsCurveThroughPoints(degree = 3, points = [[12],[0.7, 0, -0.019],[0.86, 0, -0.1],[4]])");

            //侧面几何生成腹筋闭合面
            sb.AppendLine("surfaceByEdges(edges = [1, 2, 10, 9, 3]) # id = 1");
            sb.AppendLine("surfaceByEdges(edges = [6, 7, 8, 4, 5]) # id = 2");

            //拉伸长度：0.19
            sb.AppendLine("line(startPoint = 10, endPoint = 11) # id = 11");
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.19, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"True\", createSolids = \"True\", curves = [11], surfaces = [1, 2])");

            //拉伸长度：0.03
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0, 0.03], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"False\", createSolids = \"False\", points = [24, 23, 10, 11])");

            //绘制腹筋弯起点中心
            sb.AppendLine("point(location = [1.11, 0, 0.35]) # id = 29");
            //平移拉出长槽
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"False\", createSolids = \"False\", points = [29])");
            sb.AppendLine("translate(startPoint = [0, 0, 0], endPoint = [0, 0.095, 0], copies = 1, collapse = \"False\", extrude = \"True\", keepParametric = \"True\", createSurfaces = \"False\", createSolids = \"False\", points = [30])");

            //绘制腹筋弯起点线段
            sb.AppendLine("line(startPoint = 25, endPoint = 27) # id = 41");
            sb.AppendLine("line(startPoint = 27, endPoint = 29) # id = 42");
            sb.AppendLine("line(startPoint = 29, endPoint = 28) # id = 43");
            sb.AppendLine("line(startPoint = 28, endPoint = 26) # id = 44");
            sb.AppendLine("line(startPoint = 26, endPoint = 31) # id = 45");
            sb.AppendLine("line(startPoint = 31, endPoint = 25) # id = 46");

            sb.AppendLine("surfaceByEdges(edges = [46, 35, 33, 36, 45]) # id = 16");
            sb.AppendLine("surfaceByEdges(edges = [46, 41, 42, 39, 40]) # id = 17");
            sb.AppendLine("surfaceByEdges(edges = [45, 40, 39, 43, 44]) # id = 18");
            sb.AppendLine("surfaceByEdges(edges = [44, 36, 32, 38]) # id = 19");
            sb.AppendLine("surfaceByEdges(edges = [43, 38, 11, 37, 42]) # id = 20");
            sb.AppendLine("surfaceByEdges(edges = [41, 37, 34, 35]) # id = 21");

            sb.AppendLine("solidBrep(surfaces = [18, 17, 20, 15, 21, 16, 19]) # id = 3");

            //按正常的 RC 梁算法绘制箍筋
            sb.AppendLine("point(location = [0.05, 0.14, 0.05]) # id = 32");
            sb.AppendLine("point(location = [0.05, 0.05, 0.05]) # id = 33");
            // The stirrup breaks at x 0.7, the same x as the curve's fixed point [0.7, 0, -0.019].
            // The stirrup at z 0.05 sits 0.069 above the bottom there.
            sb.AppendLine("point(location = [0.7, 0.14, 0.05]) # id = 34");
            sb.AppendLine("point(location = [0.7, 0.05, 0.05]) # id = 35");
            sb.AppendLine("point(location = [1.275, 0.14, \"0.05+diff\"]) # id = 36");
            sb.AppendLine("point(location = [1.275, 0.05, \"0.05+diff\"]) # id = 37");

            //箍筋直线
            sb.AppendLine("line(startPoint = 32, endPoint = 34) # id = 49");
            sb.AppendLine("line(startPoint = 33, endPoint = 35) # id = 50");
            sb.AppendLine("line(startPoint = 34, endPoint = 36) # id = 49");
            sb.AppendLine("line(startPoint = 35, endPoint = 37) # id = 50");

            // Unlike the single-NURBS handler, nothing runs after the script.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }
    }
}
