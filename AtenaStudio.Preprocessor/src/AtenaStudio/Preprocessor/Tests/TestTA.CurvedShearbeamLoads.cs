/*
 * Builds command scripts for a shear beam model as text and runs them through the shared script
 * executor, then refreshes the preprocessor view. The load-case script and the conditions script
 * are each collected line by line in a StringBuilder and passed to
 * ScriptExecuteCommand.Instance.Execute in a single call. The scripts address load cases,
 * conditions and monitors by their current names, so each line depends on the names set by the
 * lines before it. addShearbeamEnd fixes the call order: load cases are defined before the
 * conditions that name them.
 */
using System.Text;
using AtenaStudio.Preprocessor.Commands;
using AtenaStudio.Preprocessor.UserInterface;

namespace AtenaStudio.Preprocessor.Tests
{
    public static partial class TestTA
    {
        /// <summary>
        /// Defines the load cases for the model and one static task with a single interval. The
        /// whole script runs once, at the end of the method.
        /// </summary>
        private static void ShearBeam_LoadCases2()
        {
            StringBuilder sb = new StringBuilder();

            // Only the first two cases get ApplyInAllSubsteps set to True. Every other case keeps
            // whatever the default is.
            sb.AppendLine("loadCase(name = \"Body force 1\", loadType = \"BodyForce\", loadCategory = \"DeadLoad\") # id = 1");
            sb.AppendLine("loadCaseEdit(name = \"Body force 1\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 1.\")");
            sb.AppendLine("loadCaseEdit(name = \"Body force 1\", parameter = \"ApplyInAllSubsteps\", value = \"True\")");
            sb.AppendLine("loadCase(name = \"Supports 1\", loadType = \"Supports\", loadCategory = \"Undefined\") # id = 2");
            sb.AppendLine("loadCaseEdit(name = \"Supports 1\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 2.\")");
            sb.AppendLine("loadCaseEdit(name = \"Supports 1\", parameter = \"ApplyInAllSubsteps\", value = \"True\")");
            sb.AppendLine("loadCase(name = \"Forces 1\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 3");
            sb.AppendLine("loadCaseEdit(name = \"Forces 1\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 3.\")");
            // Cases 4 to 10 all follow the same pattern. A new case is created as "Forces 2" with
            // type Forces and renamed right away, which frees the name "Forces 2" for the next
            // loadCase line. If a rename were removed, the next loadCase would ask for a name that
            // is still taken.
            sb.AppendLine("loadCase(name = \"Forces 2\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 4");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 4.\")");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Name\", value = \"Prescribed deformation 1\")");
            // Once the rename has run, the case can only be reached by its new name. That is why
            // the LoadType and LoadCategory edits must come after the Name edit and use the new
            // name.
            sb.AppendLine("loadCaseEdit(name = \"Prescribed deformation 1\", parameter = \"LoadType\", value = \"PrescribedDeformation\")");
            sb.AppendLine("loadCaseEdit(name = \"Prescribed deformation 1\", parameter = \"LoadCategory\", value = \"Undefined\")");
            sb.AppendLine("loadCase(name = \"Forces 2\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 5");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 5.\")");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Name\", value = \"Temperature 1\")");
            sb.AppendLine("loadCaseEdit(name = \"Temperature 1\", parameter = \"LoadType\", value = \"Temperature\")");
            sb.AppendLine("loadCaseEdit(name = \"Temperature 1\", parameter = \"LoadCategory\", value = \"Temperature\")");
            sb.AppendLine("loadCase(name = \"Forces 2\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 6");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 6.\")");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Name\", value = \"Shrinkage 1\")");
            sb.AppendLine("loadCaseEdit(name = \"Shrinkage 1\", parameter = \"LoadType\", value = \"Shrinkage\")");
            sb.AppendLine("loadCaseEdit(name = \"Shrinkage 1\", parameter = \"LoadCategory\", value = \"Undefined\")");
            sb.AppendLine("loadCase(name = \"Forces 2\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 7");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 7.\")");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Name\", value = \"Prestressing 1\")");
            sb.AppendLine("loadCaseEdit(name = \"Prestressing 1\", parameter = \"LoadType\", value = \"Prestressing\")");
            sb.AppendLine("loadCaseEdit(name = \"Prestressing 1\", parameter = \"LoadCategory\", value = \"Prestressing\")");
            sb.AppendLine("loadCase(name = \"Forces 2\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 8");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 8.\")");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Name\", value = \"Snow 1\")");
            sb.AppendLine("loadCaseEdit(name = \"Snow 1\", parameter = \"LoadType\", value = \"Snow\")");
            sb.AppendLine("loadCaseEdit(name = \"Snow 1\", parameter = \"LoadCategory\", value = \"Snow\")");
            sb.AppendLine("loadCase(name = \"Forces 2\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 9");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 9.\")");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Name\", value = \"Wind 1\")");
            sb.AppendLine("loadCaseEdit(name = \"Wind 1\", parameter = \"LoadType\", value = \"Wind\")");
            sb.AppendLine("loadCaseEdit(name = \"Wind 1\", parameter = \"LoadCategory\", value = \"Wind\")");
            sb.AppendLine("loadCase(name = \"Forces 2\", loadType = \"Forces\", loadCategory = \"LiveLoad\") # id = 10");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Description\", value = \"This is programmatically generated testing LoadCase 10.\")");
            sb.AppendLine("loadCaseEdit(name = \"Forces 2\", parameter = \"Name\", value = \"General 1\")");
            sb.AppendLine("loadCaseEdit(name = \"General 1\", parameter = \"LoadType\", value = \"General\")");
            sb.AppendLine("loadCaseEdit(name = \"General 1\", parameter = \"LoadCategory\", value = \"Undefined\")");
            // The interval parameters name "Solution parameters 1", which must already exist when
            // this line runs. In addShearbeamEnd, ShearBeam_SolutionParameters2 is called before
            // this method.
            sb.AppendLine("task(name = \"Task 1\")");
            sb.AppendLine("interval(task = \"Task 1\", interval = \"Interval 1\")");
            sb.AppendLine("intervalParametersSet(task = \"Task 1\", interval = \"Interval 1\", parameters = \"Solution parameters 1\")");
            sb.AppendLine("taskEdit(name = \"Task 1\", parameter = \"Description\", value = \"Static task\")");
            // The interval is renamed to "Load" before its other edits. Every later interval line
            // addresses it by that name.
            sb.AppendLine("intervalEdit(task = \"Task 1\", interval = \"Interval 1\", parameter = \"Name\", value = \"Load\")");
            sb.AppendLine("intervalEdit(task = \"Task 1\", interval = \"Load\", parameter = \"NumberOfSteps\", value = 40)");
            sb.AppendLine("intervalEdit(task = \"Task 1\", interval = \"Load\", parameter = \"Multiplier\", value = 40)");
            // Only "Supports 1", "Prescribed deformation 1" and "General 1" are attached to the
            // interval. The conditions built in ShearBeam2_Static_Conditions2 are assigned to
            // these same three cases.
            sb.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Load\", loadCases = \"Supports 1\")");
            sb.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Load\", loadCases = \"Prescribed deformation 1\")");
            sb.AppendLine("intervalLoadCasesAdd(task = \"Task 1\", interval = \"Load\", loadCases = \"General 1\")");

            // Each AppendLine ends its line with a newline, so the executor gets one command per
            // line, run in the order they were appended.
            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }


        /// <summary>
        /// Creates the supports, the prescribed displacement, four fixed contact conditions and two
        /// point monitors, then runs them as one script. Load case names must match the ones
        /// created in ShearBeam_LoadCases2. Every curve, surface and point id used here must
        /// already exist in the model's geometry.
        /// </summary>
        private static void ShearBeam2_Static_Conditions2()
        {
            StringBuilder sb = new StringBuilder();
            // Each condition is created with a default name such as "Support 1" and renamed right
            // away. This keeps the default name free for the next condition. Skipping a rename
            // would make the next condition line reuse a name that is still in use.
            sb.AppendLine("condition(name = \"Support 1\", subjectType = \"Curve\", conditionType = \"Constraint\", loadCase = \"Supports 1\")");
            sb.AppendLine("conditionEdit(name = \"Support 1\", parameter = \"Name\", value = \"Podpora linie\")");
            sb.AppendLine("conditionEdit(name = \"Podpora linie\", parameter = \"ActivateConstraintY\", value = \"True\")");
            sb.AppendLine("conditionEdit(name = \"Podpora linie\", parameter = \"ActivateConstraintZ\", value = \"True\")");
            // Curve 27 is constrained in Y and Z only.
            sb.AppendLine("conditionToGeometryAssign(name = \"Podpora linie\", curves = 27)");
           
            sb.AppendLine("condition(name = \"Support 1\", subjectType = \"Surface\", conditionType = \"Constraint\", loadCase = \"Supports 1\")");
            sb.AppendLine("conditionEdit(name = \"Support 1\", parameter = \"Name\", value = \"Podpora surface\")");
            sb.AppendLine("conditionEdit(name = \"Podpora surface\", parameter = \"ActivateConstraintX\", value = \"True\")");
            // Surface 5 is constrained in X only.
            sb.AppendLine("conditionToGeometryAssign(name = \"Podpora surface\", surfaces = 5)");

            // The displacement belongs to "Prescribed deformation 1", one of the cases attached to
            // the "Load" interval.
            sb.AppendLine("condition(name = \"Displacement 1\", subjectType = \"Point\", conditionType = \"Displacement\", loadCase = \"Prescribed deformation 1\")");
            sb.AppendLine("conditionEdit(name = \"Displacement 1\", parameter = \"Name\", value = \"Bod posun\")");
            sb.AppendLine("conditionEdit(name = \"Bod posun\", parameter = \"ActivateDisplacementZ\", value = \"True\")");
            // A fixed Z displacement of -0.0001 is applied at point 30. The "Reaction" monitor
            // below reads point 30 as well.
            sb.AppendLine("conditionEdit(name = \"Bod posun\", parameter = \"DisplacementZ\", value = -0.0001)");
            sb.AppendLine("conditionToGeometryAssign(name = \"Bod posun\", points = 30)");





            // Each contact surface is first created as a Constraint and then switched to
            // FixedContact. The type change gives it the name "Fixed contact 1", and the next edit
            // renames it. That rename frees both "Support 1" and "Fixed contact 1" for the next
            // block.
            sb.AppendLine("condition(name = \"Support 1\", subjectType = \"Surface\", conditionType = \"Constraint\", loadCase = \"General 1\")");
            sb.AppendLine("conditionTypeChange(name = \"Support 1\", newType = \"FixedContact\", newName = \"Fixed contact 1\")");
            sb.AppendLine("conditionEdit(name = \"Fixed contact 1\", parameter = \"Name\", value = \"Master Top\")");
            // Conditions are paired by ContactName. "Master Top" on surface 4 and "Slave Top" on
            // surface 15 share the name "Top".
            sb.AppendLine("conditionEdit(name = \"Master Top\", parameter = \"ContactName\", value = \"Top\")");
            sb.AppendLine("conditionToGeometryAssign(name = \"Master Top\", surfaces = 4)");

            sb.AppendLine("condition(name = \"Support 1\", subjectType = \"Surface\", conditionType = \"Constraint\", loadCase = \"General 1\")");
            sb.AppendLine("conditionTypeChange(name = \"Support 1\", newType = \"FixedContact\", newName = \"Fixed contact 1\")");
            sb.AppendLine("conditionEdit(name = \"Fixed contact 1\", parameter = \"Name\", value = \"Slave Top\")");
            sb.AppendLine("conditionEdit(name = \"Slave Top\", parameter = \"ContactName\", value = \"Top\")");
            // Only the slave of each pair has TypeOfCondition set. Its partner keeps the type it
            // was created with.
            sb.AppendLine("conditionEdit(name = \"Slave Top\", parameter = \"TypeOfCondition\", value = \"Slave\")");
            sb.AppendLine("conditionToGeometryAssign(name = \"Slave Top\", surfaces = 15)");

            sb.AppendLine("condition(name = \"Support 1\", subjectType = \"Surface\", conditionType = \"Constraint\", loadCase = \"General 1\")");
            sb.AppendLine("conditionTypeChange(name = \"Support 1\", newType = \"FixedContact\", newName = \"Fixed contact 1\")");
            sb.AppendLine("conditionEdit(name = \"Fixed contact 1\", parameter = \"Name\", value = \"Master Bottom\")");
            // The "Bottom" pair works the same way, using surface 7 and surface 13.
            sb.AppendLine("conditionEdit(name = \"Master Bottom\", parameter = \"ContactName\", value = \"Bottom\")");
            sb.AppendLine("conditionToGeometryAssign(name = \"Master Bottom\", surfaces = 7)");

            sb.AppendLine("condition(name = \"Support 1\", subjectType = \"Surface\", conditionType = \"Constraint\", loadCase = \"General 1\")");
            sb.AppendLine("conditionTypeChange(name = \"Support 1\", newType = \"FixedContact\", newName = \"Fixed contact 1\")");
            sb.AppendLine("conditionEdit(name = \"Fixed contact 1\", parameter = \"Name\", value = \"Slave Bottom\")");
            sb.AppendLine("conditionEdit(name = \"Slave Bottom\", parameter = \"ContactName\", value = \"Bottom\")");
            sb.AppendLine("conditionEdit(name = \"Slave Bottom\", parameter = \"TypeOfCondition\", value = \"Slave\")");
            sb.AppendLine("conditionToGeometryAssign(name = \"Slave Bottom\", surfaces = 13)");


            // Monitors use the same create-then-rename pattern. "Monitor 1" is reused as the
            // default name for both monitors.
            sb.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Point\") # id = 1");
            sb.AppendLine("monitorEdit(name = \"Monitor 1\", parameter = \"Name\", value = \"Displ Z\")");
            sb.AppendLine("monitorEdit(name = \"Displ Z\", parameter = \"Component3\", value = \"True\")");
            // NearestElement is set to Node for this monitor only.
            sb.AppendLine("monitorEdit(name = \"Displ Z\", parameter = \"NearestElement\", value = \"Node\")");
            // This monitor sits on point 4, which is separate from point 30 where the displacement
            // is applied.
            sb.AppendLine("monitorToGeometryAssign(name = \"Displ Z\", points = 4)");
            
            sb.AppendLine("monitor(name = \"Monitor 1\", subjectType = \"Point\") # id = 2");
            sb.AppendLine("monitorEdit(name = \"Monitor 1\", parameter = \"Name\", value = \"Reaction\")");
            sb.AppendLine("monitorEdit(name = \"Reaction\", parameter = \"Component3\", value = \"True\")");
            // Setting OutputDataType to Reactions makes this monitor report reactions, not the
            // default output type.
            sb.AppendLine("monitorEdit(name = \"Reaction\", parameter = \"OutputDataType\", value = \"Reactions\")");
            sb.AppendLine("monitorToGeometryAssign(name = \"Reaction\", points = 30)");





            ScriptExecuteCommand.Instance.Execute(sb.ToString());
        }

        /// <summary>
        /// Runs the setup scripts in a fixed order, then refreshes the UI and fits the view. Load
        /// cases must come before conditions because the conditions name them. Materials, BE types
        /// and solution parameters come first.
        /// </summary>
        private static void addShearbeamEnd()
        {
            ShearBeam_Static_Materials2();
            ShearBeam_BETypes2();
            ShearBeam_SolutionParameters2();
            ShearBeam_LoadCases2();
            ShearBeam2_Static_Conditions2();

            // The collection view model may not exist, for example when no collection window is
            // open. In that case the switch update is skipped.
            if (PreWindowManager.Instance.CollectionVM != null)
            {
                PreWindowManager.Instance.CollectionVM.UpdateAllSwitches();
            }

            // The view is fitted last, after all scripts have run.
            ViewFitAllCommand.Instance.Execute(false);
   
        }

    }
 
}
