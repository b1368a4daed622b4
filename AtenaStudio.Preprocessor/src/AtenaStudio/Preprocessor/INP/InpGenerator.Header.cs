/*
 * Builds the text that opens the generated input file: a boxed comment banner with model
 * statistics, heading helpers, the TASK block and the UNITS block. Each Create method reads the
 * generator's id collections, the project singleton or the task settings, reports start and end
 * progress through an optional BackgroundWorker, and returns a string for the caller to
 * concatenate. The statistics show the collections as they are at the moment of the call.
 * CreateTask uses InsertTitle for its analysis-type heading.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Collections;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.AnalyticModel;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Materials;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;

namespace AtenaStudio.Preprocessor.INP
{
  public sealed partial class InpGenerator : ObservableObject
  {
    /// <summary>
    /// Returns the banner as comment lines; worker may be null, since every progress report goes
    /// through the null-conditional operator.
    /// </summary>
    private string CreateComment(BackgroundWorker worker)
    {
      string progressDescription = "Creating initial comment";
      worker?.ReportProgress(0, progressDescription);

      StringBuilder commentsSb = new StringBuilder();
      // Fixed vertices come from three separate lists. For example, 2 fixed on vertices, 1 on
      // curves and 0 on surfaces gives 3.
      int verticesPhysicalFixedCount = _verticesFixedOnVerticesIds.Count + _verticesFixedOnCurvesIds.Count + _verticesFixedOnSurfacesIds.Count;
      // The total adds plain, fixed and virtual vertices; with 10 plain, 3 fixed and 3 virtual the
      // total is 16.
      int verticesCount = _verticesIds.Count + verticesPhysicalFixedCount + _verticesVirtualIds.Count;

      int curvesPhysicalFixedCount = _curvesFixedOnCurvesIds.Count + _curvesFixedOnSurfacesIds.Count;
      // Curves from _curvesPostVerticesIds count as physical here and in the table row below.
      int curvesCount = _curvesIds.Count + _curvesPostVerticesIds.Count + curvesPhysicalFixedCount + _curvesVirtualIds.Count;

      // Each face id is looked up in DataCenter.Instance.GmSurfaces and sorted by its T3dFaceType.
      // A face in _facesIds whose type is not Patch, Surface or Shell adds to none of these
      // counts.
      int facesCount = _facesIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Patch) + _facesHoleIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Patch);
      // Surfaces take their second list from _facesVirtualIds, while patches and shells take
      // theirs from _facesHoleIds; the table rows follow the same split.
      int surfacesCount = _facesIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Surface) + _facesVirtualIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Surface);
      int shellsCount = _facesIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Shell) + _facesHoleIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Shell);
      int regionsCount = _regionsIds.Count + _regionsHoleIds.Count;
      int interfacesCount = _interfaces2dIds.Count + _interfaces3dIds.Count;

      // The banner lines are written verbatim; their trailing "==" only lines up while the text
      // keeps its current length.
      commentsSb.FormatInvariantAppendLine("// ==============================================================================================", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==            █████╗ ████████╗███████╗███╗  ██╗ █████╗      ██╗███╗  ██╗██████╗             ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==           ██╔══██╗╚══██╔══╝██╔════╝████╗ ██║██╔══██╗     ██║████╗ ██║██╔══██╗            ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==           ███████║   ██║   █████╗  ██╔██╗██║███████║     ██║██╔██╗██║██████╔╝            ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==           ██╔══██║   ██║   ██╔══╝  ██║╚████║██╔══██║     ██║██║╚████║██╔═══╝             ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==           ██║  ██║   ██║   ███████╗██║ ╚███║██║  ██║     ██║██║ ╚███║██║                 ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==           ╚═╝  ╚═╝   ╚═╝   ╚══════╝╚═╝  ╚══╝╚═╝  ╚═╝     ╚═╝╚═╝  ╚══╝╚═╝                 ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==============================================================================================", new object[0]);
      // The current year is filled in at generation time, not stored.
      commentsSb.FormatInvariantAppendLine("// ==                               ATENA Preprocessor {0}                                    ==", new object[] { DateTime.Today.Year.ToString() });
      commentsSb.FormatInvariantAppendLine("// ==============================================================================================", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==   Copyright Example Engineering 2016-{0} ATENA Pre Inp generator                        ==", new object[] { DateTime.Today.Year.ToString() });
      commentsSb.FormatInvariantAppendLine("// ==                                  e-mail: mail@company.example                            ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==                                  Please contact us in case of problems.                  ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==                                                                                          ==", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==   Template build: {0,5}                                             ==", new object[] { "8.0.0 Build 26026" });
      commentsSb.FormatInvariantAppendLine("// ==                                                                                          ==", new object[0]);
      // The "R" format gives the fixed RFC 1123 pattern, so the timestamp does not depend on
      // culture.
      commentsSb.FormatInvariantAppendLine("// ==   Generating starting time:  {0}                               ==", new object[] { DateTime.Now.ToString("R") });
      commentsSb.FormatInvariantAppendLine("// ==============================================================================================", new object[0]);
      commentsSb.FormatInvariantAppendLine("// ==                                                  Total   Physical  Fixed  Virtual  Holes ==", new object[0]);
      // The columns are total, physical, fixed and virtual; vertices leave only the holes column
      // as a dash.
      commentsSb.FormatInvariantAppendLine("// == Number of vertices                            {0,8}   {1,8} {2,6}   {3,6}      - ==", new object[] { verticesCount, _verticesIds.Count, verticesPhysicalFixedCount, _verticesVirtualIds.Count });
      // Only the fixed count fills the Fixed column; the fourth argument (virtual curves) has no
      // placeholder in this line, so it is not printed.
      commentsSb.FormatInvariantAppendLine("// == Number of curves                              {0,8}   {1,8} {2,6}        -      - ==", new object[] { curvesCount, _curvesIds.Count + _curvesPostVerticesIds.Count, curvesPhysicalFixedCount, _curvesVirtualIds.Count });
      // These counts repeat the filters used for facesCount, so the total always equals the
      // physical plus hole columns.
      commentsSb.FormatInvariantAppendLine("// == Number of patches                             {0,8}   {1,8}      -        - {2,6} ==", new object[] { facesCount, _facesIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Patch), _facesHoleIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Patch) });
      // The second count appears under the Virtual column, not Holes.
      commentsSb.FormatInvariantAppendLine("// == Number of surfaces                            {0,8}   {1,8}      -   {2,6}      - ==", new object[] { surfacesCount, _facesIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Surface), _facesVirtualIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Surface) });
      commentsSb.FormatInvariantAppendLine("// == Number of shells                              {0,8}   {1,8}      -        - {2,6} ==", new object[] { shellsCount, _facesIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Shell), _facesHoleIds.Count(f => DataCenter.Instance.GmSurfaces[f].CcSurface.T3dFaceType == T3dFaceType.Shell) });
      commentsSb.FormatInvariantAppendLine("// == Number of regions                             {0,8}   {1,8}      -        - {2,6} ==", new object[] { regionsCount, _regionsIds.Count, _regionsHoleIds.Count });
      // The total is passed twice, so the physical column always equals the total.
      commentsSb.FormatInvariantAppendLine("// == Number of interfaces                          {0,8}   {1,8}      -        -      - ==", new object[] { interfacesCount, interfacesCount });
      commentsSb.FormatInvariantAppendLine("// ==                                                                                          ==", new object[0]);
      // Reinforcement figures are the sizes of their collections, with no split into columns.
      commentsSb.FormatInvariantAppendLine("// == Number of reinforcement curves                {0,8}                                   ==", new object[] { _reinforcementCurves.Count });
      commentsSb.FormatInvariantAppendLine("// ==    reinforced surfaces                        {0,8}                                   ==", new object[] { _reinforcedSurfaces.Count });
      commentsSb.FormatInvariantAppendLine("// ==    reinforced solids                          {0,8}                                   ==", new object[] { _reinforcedSolids.Count });
      commentsSb.FormatInvariantAppendLine("// ==============================================================================================", new object[0]);

      // The end report reuses the description, so the worker sees both reports under the same
      // label.
      worker?.ReportProgress(100, progressDescription);

      return commentsSb.ToString();
    }
    /// <summary>
    /// Centres the title between "// ==" and "==" inside a fixed field of 85 characters and puts a
    /// blank line and a border line above it and below it.
    /// </summary>
    private string InsertTitle(string title)
    {
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendLine("");
      // Left padding is the floor of half the free space. A 30-character title gives floor(55 / 2)
      // = 27, and the right padding gets the remaining 28, so any odd spare space goes to the
      // right.
      int width = (int)Math.Floor((85 - title.Length) / (double)2);
      int width2 = 85 - title.Length - width;
      stringBuilder.AppendLine("// ==============================================================================================");
      // The padding widths are spliced into the format string, and a single space is aligned into
      // each field. A title longer than 85 characters makes the widths negative, which composite
      // formatting reads as left alignment, so the line grows wider.
      stringBuilder.FormatInvariantAppendLine("// == {0," + width.ToString() + "} " + title + "  {0," + width2.ToString() + "} ==", " ");
      stringBuilder.AppendLine("// ==============================================================================================");
      return stringBuilder.ToString();
    }
    /// <summary>
    /// Returns the title and a dashed rule with no line break after the rule, so the caller decides
    /// what follows.
    /// </summary>
    private string InsertSubTitle(string title)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // Uses an explicit "\n" instead of AppendLine, so this break does not follow the platform's
      // newline.
      stringBuilder.AppendFormat("// {0}\n", title);
      stringBuilder.Append("// ----------------------------------------------------------------------------------------------");
      return stringBuilder.ToString();
    }
    /// <summary>
    /// Builds the TASK block; the restore lines and MODULE TYPE are written only when _fullInp is
    /// set.
    /// </summary>
    private string CreateTask(BackgroundWorker worker)
    {
      string progressDescription = "Creating task section";

      worker?.ReportProgress(0, progressDescription);

      var sb = new StringBuilder();

      // Without a full input, the output starts directly at TASK.
      if (_fullInp)
      {
        sb.AppendLine("// -- Restore from --");
        if (Task.ActivateRestartAnalysis)
        {
          // The stored step is padded to four digits, so step 12 gives RESTORE FROM "Name.0012"
          // and JUMP TO LABEL "STEP_RESTORE_0012".
          string storedStep = Task.StoredStepForRestart.ToString("D4");
          sb.FormatInvariantAppendLine("   RESTORE FROM \"{0}.{1}\"", PreProject.Instance.Name, storedStep);
          sb.FormatInvariantAppendLine("   JUMP TO LABEL \"STEP_RESTORE_{0}\"", storedStep);
        }
        else
        {
          // With restart off, the same two commands are still written, but commented out and
          // pointing at step 0000.
          sb.FormatInvariantAppendLine("// RESTORE FROM \"{0}.0000\"", PreProject.Instance.Name);
          sb.AppendLine("// JUMP TO LABEL \"STEP_RESTORE_0000\"");
        }
        sb.AppendLine("// -- Restore from --");
        // The heading text comes from the enum name of the analysis type.
        sb.AppendLine(InsertTitle("This is a " + PreProject.Instance.AnalysisType.ToString() + " task"));
        string moduleType = null;
        // Any unlisted analysis type leaves moduleType null. The MODULE TYPE line is
        // still written, but with an empty name between the quotes.
        switch (PreProject.Instance.AnalysisType)
        {
          case AnalysisType.Static:            
            moduleType = "CCStructures";            
            break;
          case AnalysisType.Dynamic:
            moduleType = "CCStructuresDynamic";
            break;
          case AnalysisType.Transport:
            moduleType = "CCStructuresTransport";
            break;
          case AnalysisType.Creep:
            moduleType = "CCStructuresCreep";
            break;
          default:
            break;
        }
        // This is written after the title block and before TASK, so it comes first among the
        // full-input commands.
        sb.FormatAppendLine("MODULE TYPE \"{0}\" CHECK", moduleType);
        sb.AppendLine();
      }

      sb.AppendLine("TASK");
      sb.FormatAppendLine("   NAME \"{0}\"", PreProject.Instance.Name);
      sb.FormatAppendLine("   TITLE \"TODO description of model\"");

      // This switch has no default, so any other SpaceType leaves space null and the SPACE line
      // has no value.
      string space = null;
      switch (PreProject.Instance.SpaceType)
      {
        case SpaceType.Atena2D:
          space = "2D";
          break;
        case SpaceType.Atena3D:
          space = "3D";
          break;
        case SpaceType.Axisymmetric:
          space = "AXISYMMETRIC";
          break;
      }

      sb.FormatAppendLine("   SPACE {0}", space);
      // The lone semicolon written after the settings ends the TASK entry.
      sb.AppendLine("   ;");
      worker?.ReportProgress(100, progressDescription);
      return sb.ToString();
    }
    /// <summary>
    /// Builds the UNITS block from the project's base unit system and the coordinate tolerance;
    /// like the others, it works with a null worker.
    /// </summary>
    private string CreateUnits(BackgroundWorker worker)
    {
      string progressDescription = "Creating units section";

      worker?.ReportProgress(0, progressDescription);
      

      var sb = new StringBuilder();

      // The name of the unit system goes after "//" on the UNITS line, so it appears in the output
      // only as a comment.
      sb.FormatInvariantAppendLine("UNITS // Units system: {0}", PreProject.Instance.UnitsBaseSystem);
      // The unit definitions come from UnitsConverter as one preformatted piece of text, passed
      // through "{0}" without changes.
      sb.FormatInvariantAppendLine("{0}", UnitsConverter.GetInpUnitSet(PreProject.Instance.UnitsBaseSystem));
      // The negligible size is taken from CcSettings.CoordinateTolerance, so changing that setting
      // changes this value in the output.
      sb.FormatInvariantAppendLine("SET ABSOLUTE NEGLIGIBLE_SIZE {0}", CcSettings.CoordinateTolerance);

      worker?.ReportProgress(100, progressDescription);

      return sb.ToString();
    }
  }
}
