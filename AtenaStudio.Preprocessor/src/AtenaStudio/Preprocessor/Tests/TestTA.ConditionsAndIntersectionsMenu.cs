/*
 * Adds three test helpers to the static TestTA class. One registers a fixed set of boundary
 * conditions on existing geometry and records each as a script. One builds a "Geometry
 * intersections" submenu whose items each start a click handler. One is such a handler: it builds
 * a NURBS surface and a rotated copy, then checks the two for intersections. The condition helper
 * and the NURBS handler both read and write the shared DataCenter.Instance collections, and the
 * condition helper reads fixed positions in them.
 */
using System;
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Scripting;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Commands;
using CALMENO.GeometryLibrary;
using System.Windows.Controls;
using System.Windows;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Tests
{
  public static partial class TestTA
  {
    /// <summary>
    /// Adds seven boundary conditions to the current model, with one geometry entity each: a line
    /// support, a surface support, a point displacement and four fixed-contact entries. Every block
    /// follows the same sequence: create a view model for the subject kind and load case, set the
    /// condition type, call SetLoadCase, add the condition to AmConditions, configure it, attach
    /// the entity, then turn the condition and entity pair into a script for the script history.
    /// All indexes are fixed, so the model must already hold load cases 2, 4 and 10, curve 27,
    /// point 29 and surfaces 1, 2, 5, 9 and 14.
    /// </summary>
    private static void ShearBeam2_Static_Conditions()
    {
      var points = Data.Storage.DataCenter.Instance.GmPoints;
      var curves = Data.Storage.DataCenter.Instance.GmCurves;
      var surfaces = Data.Storage.DataCenter.Instance.GmSurfaces;
      // The ConditionSubject given here must match the kind of entity attached later. Curve goes
      // with curves[27], Surface with a surfaces entry and Point with points[29].
      var viewModel = new ViewModel.AmConditionsViewModel(ConditionSubject.Curve, Data.Storage.DataCenter.Instance.AmLoadCases[2]);
      viewModel.ConditionType = ConditionType.Constraint;
      viewModel.Condition.SetLoadCase(Data.Storage.DataCenter.Instance.AmLoadCases[2], false, true);
      // The condition is added to the collection before it gets its name and constraint flags, so
      // the later assignments configure the condition already registered here.
      Data.Storage.DataCenter.Instance.AmConditions.Add(viewModel.Condition, true);
      viewModel.Name = "Podpora linie";
      // X is left free while Y and Z are fixed, all in the global coordinate system.
      viewModel.Constraint.ActivateConstraintX = false;
      viewModel.Constraint.ActivateConstraintY = true;
      viewModel.Constraint.ActivateConstraintZ = true;
      viewModel.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.Global;
      viewModel.Condition.AddGeometrySubject(curves[27], true);
      // The tuple pairs the same condition object with an array holding the one entity just
      // attached. BoundaryConditionToGeometryAssignCommand turns this pair into the script for the
      // assignment.
      var diff13_BC = new Tuple<Data.AnalyticModel.AmCondition, IEnumerable<Interfaces.IProjectEntity>>(
        viewModel.Condition,
        new Interfaces.IProjectEntity[] {
          curves[27]
        }
      );
      // The script is built only after the condition is fully configured and attached, so it
      // reflects the final state of the block.
      var script8 = Commands.BoundaryConditionToGeometryAssignCommand.Instance.ToScript(diff13_BC);
      ScriptManager.Instance.ScriptHistory.AddScript(script8, true, true);



      // The variable viewModel is reused, so from here on it refers to the new surface-support
      // condition and no longer to the curve one.
      viewModel = new ViewModel.AmConditionsViewModel(ConditionSubject.Surface, Data.Storage.DataCenter.Instance.AmLoadCases[2]);
      viewModel.ConditionType = ConditionType.Constraint;
      viewModel.Condition.SetLoadCase(Data.Storage.DataCenter.Instance.AmLoadCases[2], false, true);
      Data.Storage.DataCenter.Instance.AmConditions.Add(viewModel.Condition, true);
      viewModel.Name = "Podpora surface";
      // This is the reverse of the line support above: only X is fixed and Y and Z are left free.
      viewModel.Constraint.ActivateConstraintX = true;
      viewModel.Constraint.ActivateConstraintY = false;
      viewModel.Constraint.ActivateConstraintZ = false;
      viewModel.Constraint.SelectedCoordinateSystem = BcCoordinateSystem.Global;
      viewModel.Condition.AddGeometrySubject(surfaces[5], true);
      var diff4_BC = new Tuple<Data.AnalyticModel.AmCondition, IEnumerable<Interfaces.IProjectEntity>>(
        viewModel.Condition,
        new Interfaces.IProjectEntity[] {
          surfaces[5]
        }
      );
      var script4 = Commands.BoundaryConditionToGeometryAssignCommand.Instance.ToScript(diff4_BC);
      ScriptManager.Instance.ScriptHistory.AddScript(script4, true, true);

      // This block uses load case 4 and a Displacement condition rather than a Constraint.
      viewModel = new ViewModel.AmConditionsViewModel(ConditionSubject.Point, Data.Storage.DataCenter.Instance.AmLoadCases[4]);
      viewModel.ConditionType = ConditionType.Displacement;
      viewModel.Condition.SetLoadCase(Data.Storage.DataCenter.Instance.AmLoadCases[4], false, true);
      Data.Storage.DataCenter.Instance.AmConditions.Add(viewModel.Condition, true);
      viewModel.Name = "Bod posun";
      // Only the Z displacement is switched on, set to a prescribed -0.0001 in global coordinates,
      // while X and Y are left as the view model sets them.
      viewModel.Displacement.ActivateDisplacementZ = true;
      viewModel.Displacement.DisplacementZ = -0.0001;
      viewModel.Displacement.SelectedCoordinateSystem = BcCoordinateSystem.Global;
      viewModel.Condition.AddGeometrySubject(points[29], true);
      var cond3_BC = new Tuple<Data.AnalyticModel.AmCondition, IEnumerable<Interfaces.IProjectEntity>>(
        viewModel.Condition,
        new Interfaces.IProjectEntity[] {
          points[29]
        }
      );
      var script3 = Commands.BoundaryConditionToGeometryAssignCommand.Instance.ToScript(cond3_BC);
      ScriptManager.Instance.ScriptHistory.AddScript(script3, true, true);

      // The four contact blocks use ConditionType.LoadForce together with the FixedContact
      // settings, and all of them are in load case 10.
      viewModel = new ViewModel.AmConditionsViewModel(ConditionSubject.Surface, Data.Storage.DataCenter.Instance.AmLoadCases[10]);
      viewModel.ConditionType = ConditionType.LoadForce;

      viewModel.Condition.SetLoadCase(Data.Storage.DataCenter.Instance.AmLoadCases[10], false, true);

      Data.Storage.DataCenter.Instance.AmConditions.Add(viewModel.Condition, true);

      viewModel.Name = "Master Top";
      // Master and slave entries are tied together by ContactName. "Top" joins surfaces[1] as
      // master with surfaces[9] as slave.
      viewModel.FixedContact.ContactName = "Top";
      viewModel.FixedContact.TypeOfCondition = BcMasterSlave.Master;

      viewModel.Condition.AddGeometrySubject(surfaces[1], true);


      var cond1_BC = new Tuple<Data.AnalyticModel.AmCondition, IEnumerable<Interfaces.IProjectEntity>>(
        viewModel.Condition,
        new Interfaces.IProjectEntity[] { 
          surfaces[1]
        }
      );

      var script1 = Commands.BoundaryConditionToGeometryAssignCommand.Instance.ToScript(cond1_BC);
      ScriptManager.Instance.ScriptHistory.AddScript(script1, true, true);

      viewModel = new ViewModel.AmConditionsViewModel(ConditionSubject.Surface, Data.Storage.DataCenter.Instance.AmLoadCases[10]);
      viewModel.ConditionType = ConditionType.LoadForce;

      viewModel.Condition.SetLoadCase(Data.Storage.DataCenter.Instance.AmLoadCases[10], false, true);

      Data.Storage.DataCenter.Instance.AmConditions.Add(viewModel.Condition, true);

      viewModel.Name = "Slave Top";
      viewModel.FixedContact.ContactName = "Top";
      viewModel.FixedContact.TypeOfCondition = BcMasterSlave.Slave;

      viewModel.Condition.AddGeometrySubject(surfaces[9], true);


      var cond2_BC = new Tuple<Data.AnalyticModel.AmCondition, IEnumerable<Interfaces.IProjectEntity>>(
        viewModel.Condition,
        new Interfaces.IProjectEntity[] {
          surfaces[9]
        }
      );

      var script2 = Commands.BoundaryConditionToGeometryAssignCommand.Instance.ToScript(cond2_BC);
      ScriptManager.Instance.ScriptHistory.AddScript(script2, true, true);


      viewModel = new ViewModel.AmConditionsViewModel(ConditionSubject.Surface, Data.Storage.DataCenter.Instance.AmLoadCases[10]);
      viewModel.ConditionType = ConditionType.LoadForce;

      viewModel.Condition.SetLoadCase(Data.Storage.DataCenter.Instance.AmLoadCases[10], false, true);

      Data.Storage.DataCenter.Instance.AmConditions.Add(viewModel.Condition, true);


      // "Bottom" pairs surfaces[2] as master with surfaces[14] as slave, in the same way as the
      // "Top" pair.
      viewModel.Name = "Master Bottom";
      viewModel.FixedContact.ContactName = "Bottom";
      viewModel.FixedContact.TypeOfCondition = BcMasterSlave.Master;

      viewModel.Condition.AddGeometrySubject(surfaces[2], true);


      var cond4_BC = new Tuple<Data.AnalyticModel.AmCondition, IEnumerable<Interfaces.IProjectEntity>>(
        viewModel.Condition,
        new Interfaces.IProjectEntity[] {
          surfaces[2]
        }
      );

      // The names script4_BC and script6_BC differ from script4 above, so the locals do not clash
      // within the method.
      var script4_BC = Commands.BoundaryConditionToGeometryAssignCommand.Instance.ToScript(cond4_BC);
      ScriptManager.Instance.ScriptHistory.AddScript(script4_BC, true, true);


      viewModel = new ViewModel.AmConditionsViewModel(ConditionSubject.Surface, Data.Storage.DataCenter.Instance.AmLoadCases[10]);
      viewModel.ConditionType = ConditionType.LoadForce;

      viewModel.Condition.SetLoadCase(Data.Storage.DataCenter.Instance.AmLoadCases[10], false, true);

      Data.Storage.DataCenter.Instance.AmConditions.Add(viewModel.Condition, true);


      viewModel.Name = "Slave Bottom";
      viewModel.FixedContact.ContactName = "Bottom";
      viewModel.FixedContact.TypeOfCondition = BcMasterSlave.Slave;

      viewModel.Condition.AddGeometrySubject(surfaces[14], true);


      var cond6_BC = new Tuple<Data.AnalyticModel.AmCondition, IEnumerable<Interfaces.IProjectEntity>>(
        viewModel.Condition,
        new Interfaces.IProjectEntity[] {
          surfaces[14]
        }
      );

      var script6_BC = Commands.BoundaryConditionToGeometryAssignCommand.Instance.ToScript(cond6_BC);
      ScriptManager.Instance.ScriptHistory.AddScript(script6_BC, true, true);
    }

    /// <summary>
    /// Adds a single "Geometry intersections" entry to the given menu and fills it with nine test
    /// items. Separators split them into groups: triangles, polygons, circles, then NURBS surfaces.
    /// Each item only subscribes a Click handler, so no geometry is built until an item is chosen.
    /// </summary>
    private static void createSubmenusToIntersections(System.Windows.Controls.MenuItem menuItem)
    {
      var submenu_int = new System.Windows.Controls.MenuItem();
      submenu_int.Header = "Geometry intersections";
      // The submenu is attached to the parent first and filled afterwards. WPF item collections
      // accept this order, and the result is the same as filling it first.
      menuItem.Items.Add(submenu_int);

      var submenu_int_tritri_nocoplanar_item = new System.Windows.Controls.MenuItem();
      submenu_int_tritri_nocoplanar_item.Header = "Triangles - non-planar";

      submenu_int_tritri_nocoplanar_item.Click += TritriNonCoplanarItem_Click;

      submenu_int.Items.Add(submenu_int_tritri_nocoplanar_item);


      var submenu_int__tritri_coplanar_item = new System.Windows.Controls.MenuItem();
      submenu_int__tritri_coplanar_item.Header = "Triangles - coplanar";

      submenu_int__tritri_coplanar_item.Click += TritriCoplanarItem_Click;

      submenu_int.Items.Add(submenu_int__tritri_coplanar_item);

      // Separators are plain Separator controls inserted between the groups in the same Items
      // collection.
      submenu_int.Items.Add(new Separator());

      var submenu_int__polygon_convex_noncoplanar_item = new System.Windows.Controls.MenuItem();

    submenu_int__polygon_convex_noncoplanar_item.Header = "Polygons - convex non-planar";

    submenu_int__polygon_convex_noncoplanar_item.Click += ConvexNonplanarPolygonsItem_Click;

    submenu_int.Items.Add(submenu_int__polygon_convex_noncoplanar_item);



    var submenu_int__polygon_concave_noncoplanar_item = new System.Windows.Controls.MenuItem();

    submenu_int__polygon_concave_noncoplanar_item.Header = "Polygons - concave non-planar";

    submenu_int__polygon_concave_noncoplanar_item.Click += ConcaveNonPlanarPolygonsItem_Click;

    submenu_int.Items.Add(submenu_int__polygon_concave_noncoplanar_item);

    var submenu_int__polygon_concave_coplanar_item = new System.Windows.Controls.MenuItem();

    submenu_int__polygon_concave_coplanar_item.Header = "Polygons - concave coplanar";

    submenu_int__polygon_concave_coplanar_item.Click += ConcaveCoplanarPolygonsItem_Click;

    submenu_int.Items.Add(submenu_int__polygon_concave_coplanar_item);

    submenu_int.Items.Add(new Separator());

    var submenu_int_circles_item = new System.Windows.Controls.MenuItem();
    submenu_int_circles_item.Header = "Circles - coplanar and non-planar";

    submenu_int_circles_item.Click += CirclesItem_Click;

    submenu_int.Items.Add(submenu_int_circles_item);

    submenu_int.Items.Add(new Separator());

    // The three NURBS items share one layout and differ only in header and handler.
    var submenu_int_Nurbs1_item = new System.Windows.Controls.MenuItem();
    submenu_int_Nurbs1_item.Header = "NURBS surfaces #1";

    submenu_int_Nurbs1_item.Click += NurbsSurfaces1Item_Click;

    submenu_int.Items.Add(submenu_int_Nurbs1_item);

    var submenu_int_Nurbs2_item = new System.Windows.Controls.MenuItem();
    submenu_int_Nurbs2_item.Header = "NURBS surfaces #2";

    submenu_int_Nurbs2_item.Click += NurbsSurfaces2Item_Click;

    submenu_int.Items.Add(submenu_int_Nurbs2_item);

    var submenu_int_Nurbs3_item = new System.Windows.Controls.MenuItem();
    submenu_int_Nurbs3_item.Header = "NURBS surfaces #3";

    submenu_int_Nurbs3_item.Click += NurbsSurfaces3Item_Click;

    submenu_int.Items.Add(submenu_int_Nurbs3_item);
    }


    /// <summary>
    /// Click handler for "NURBS surfaces #3". It resets state through initClear, builds a curved
    /// NURBS surface, adds a copy rotated 45 degrees, and passes the two to detectIntersections. It
    /// then fits the view to show the result. The arguments sender and e are not used.
    /// </summary>
    public static void NurbsSurfaces3Item_Click(
      object sender,
      RoutedEventArgs e)
    {
      // initClear runs first, so what follows starts from the state it leaves behind.
      initClear();

      // There are 15 control points: five rows at y = 0 to 4, each with three points at x = 0, 1
      // and 2. Their heights rise and fall, giving a wavy surface. Every weight is 1.0, so the
      // rational weights are uniform.
      CcControlPoint[] controlPoints = new CcControlPoint[] {
        new CcControlPoint(new CcPoint3d(0, 0, 0), 1.0),
        new CcControlPoint(new CcPoint3d(1, 0, 1), 1.0),
        new CcControlPoint(new CcPoint3d(2, 0, 0), 1.0),
        new CcControlPoint(new CcPoint3d(0, 1, 1), 1.0),
        new CcControlPoint(new CcPoint3d(1, 1, 2), 1.0),
        new CcControlPoint(new CcPoint3d(2, 1, 1), 1.0),
        new CcControlPoint(new CcPoint3d(0, 2, -1), 1.0),
        new CcControlPoint(new CcPoint3d(1, 2, 0), 1.0),
        new CcControlPoint(new CcPoint3d(2, 2, -1), 1.0),
        new CcControlPoint(new CcPoint3d(0, 3, 1), 1.0),
        new CcControlPoint(new CcPoint3d(1, 3, 2), 1.0),
        new CcControlPoint(new CcPoint3d(2, 3, 1), 1.0),
        new CcControlPoint(new CcPoint3d(0, 4, 0), 1.0),
        new CcControlPoint(new CcPoint3d(1, 4, 1), 1.0),
        new CcControlPoint(new CcPoint3d(2, 4, 0), 1.0)
      };

      // The counts 3 and 5 multiply to 15, the number of control points listed above.
      var nurbsSurface1 = CcNurbsSurface.Create(true, 3, 3, 3, 5, controlPoints);

      var originalNurbs = new Data.GeometricModel.GmNurbsSurface(nurbsSurface1, "Original");

      Data.Storage.DataCenter.Instance.GmSurfaces.Add(originalNurbs, false);

      // The rotation below is applied to crv2, the result of DuplicateSurface, and not to
      // nurbsSurface1.
      CcSurface crv2 = nurbsSurface1.DuplicateSurface(false);

      // Math.PI / 4 is 45 degrees. The axis runs parallel to Y through (1, 1, 1), which lies
      // inside the x range 0 to 2 of the grid, so the copy crosses the original.
      crv2.Rotate(Math.PI / 4, CcVector3d.YAxis, new CcPoint3d(1.0, 1.0, 1.0));

      // The as-cast gives null if crv2 is not a CcNurbsSurface.
      var nurbsSurface2 = new Data.GeometricModel.GmNurbsSurface(
        crv2 as CcNurbsSurface,
        "Rotated",
        null,
        true,
        true
      );

      Data.Storage.DataCenter.Instance.GmSurfaces.Add(nurbsSurface2, false);

      // The pair is read back by index rather than taken from originalNurbs and nurbsSurface2. It
      // picks the two new surfaces only when they sit at positions 1 and 2 after initClear and the
      // two Add calls.
      var pairs = new List<Tuple<Data.GeometricModel.GmSurface, Data.GeometricModel.GmSurface>>() {
          new Tuple<Data.GeometricModel.GmSurface, Data.GeometricModel.GmSurface>(
          Data.Storage.DataCenter.Instance.GmSurfaces[1],
          Data.Storage.DataCenter.Instance.GmSurfaces[2])
        };

      detectIntersections(pairs);

      var zfitall = Commands.ViewFitAllCommand.Instance;

      // The fit runs last so the view covers both surfaces and any intersection results added
      // before it.
      zfitall.Execute(null);
    }

  }
}
