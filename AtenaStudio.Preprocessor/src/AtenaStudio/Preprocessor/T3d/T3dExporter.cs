/*
 * Builds a T3D input text from the geometric model held by DataCenter and writes it to one fixed
 * file in the roaming data folder. CreateSource assembles the sections in a set order: task
 * header, then (when meshing) material, element types, geometries and element groups, then the
 * T3D_GENERATE argument line, vertices, curves, surfaces and regions, and finally T3D_END or
 * RETURN. The solid id list is state shared by the private builders: GeometriesSource fills it,
 * ElementGroupsSource and RegionsSource read it, and RegionsSource fills it itself when it is
 * still empty. CreateSource clears that list both before and after building. CreateEmptySource
 * writes a minimal file instead.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using CALMENO.GeometryLibrary;

using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Data.T3d;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.T3d
{
    public sealed class T3dExporter : ObservableObject
    {
        #region Private ViewModel Data

        /// <summary>
        /// Shared instance created once by the static constructor; the public constructor still
        /// allows separate instances, each with its own id list.
        /// </summary>
        private static readonly T3dExporter _instance;
        /// <summary>
        /// Both CreateEmptySource and CreateSource overwrite this same path, so the last call
        /// decides the file content.
        /// </summary>
        private readonly string _t3dFileName = AppFoldersHelper.PreprocessorRoamingDataFolder + "\\t3d.inp";

        private string _t3dSource;
        /// <summary>
        /// Solid ids collected during one CreateSource call; their order sets the order of the
        /// element group blocks and of the region lines.
        /// </summary>
        private List<int> _solidsIds = new List<int>();
        #endregion


        #region Constructors

        static T3dExporter()
        {
            _instance = new T3dExporter();
        }

        public T3dExporter()
        {

        }
        #endregion


        #region Public ViewModel Data

        public static T3dExporter Instance
        {
            get { return _instance; }
        }

        public string T3dFileName
        {
            get { return _t3dFileName; }
        }

        public string T3dSource
        {
            get { return _t3dSource; }
            // Settable only from inside the class, through the base class SetProperty with the
            // property name "T3dSource".
            private set
            {
                SetProperty(ref _t3dSource, value, "T3dSource");
            }
        }

        #endregion


        #region Public Actions

        /// <summary>
        /// Writes only a header, an empty T3D_GENERATE argument string and RETURN; T3dSource is
        /// left unchanged.
        /// </summary>
        public void CreateEmptySource()
        {
            var tsb = new StringBuilder();
            tsb.AppendLine("TASK DIMENSION 3");
            tsb.AppendLine("T3D_GENERATE \"" + "" + "\"");
            tsb.AppendLine("RETURN");

            File.WriteAllText(_t3dFileName, tsb.ToString());
            return;
        }

        public string CreateSource(bool createMesh = false)
        {
            var sb = new StringBuilder();
            // Clearing first keeps ids from an earlier call from being written twice.
            ClearLists();

            // Assembling data
            sb.AppendLine("TASK DIMENSION 3");
            sb.AppendLine();

            // Order matters here: GeometriesSource must run before ElementGroupsSource, because it
            // is what fills the solid id list that the element groups are built from.
            if (createMesh)
            {
                sb.AppendLine("// Material definition");
                sb.AppendLine("MATERIAL ID 1 NAME \"DUMMY\" TYPE \"CC3DElastIsotropic\"");
                sb.AppendLine();

                sb.AppendLine("// Element type definition");
                // Element type ids 1 to 4 match the offsets +1 to +4 used for group ids in
                // ElementGroupsSource and in the elemgroup part of RegionsSource.
                sb.AppendLine("ELEMENT TYPE ID 1 NAME \"Tetra elements\" TYPE \"CCIsoTetra<xxxx>\"");
                sb.AppendLine("ELEMENT TYPE ID 2 NAME \"Pyram.elements\" TYPE \"CCIsoBrick<xxxxxxxx>\"");
                sb.AppendLine("ELEMENT TYPE ID 3 NAME \"Wedge elements\" TYPE \"CCIsoWedge<xxxxxx>\"");
                sb.AppendLine("ELEMENT TYPE ID 4 NAME \"Hexa, i.e.brick elements\" TYPE \"CCIsoBrick<xxxxxxxx>\"");
                sb.AppendLine();

                sb.AppendLine("// Geometry definition");
                sb.Append(GeometriesSource());
                sb.AppendLine();

                sb.AppendLine("// Element group definition");
                sb.Append(ElementGroupsSource());
            }

            sb.Append(T3dParamsSource(createMesh));
            sb.AppendLine();

            sb.Append(VertexesSource(createMesh));
            sb.AppendLine();

            sb.Append(CurvesSource(createMesh));
            sb.AppendLine();

            sb.Append(SurfacesSource(createMesh));
            // No blank line is added between these two sections; SurfacesSource already ends each
            // non-empty block with one.
            sb.Append(RegionsSource(createMesh));
            sb.AppendLine();

            // A meshing file is closed with T3D_END and an end comment, while a geometry-only file
            // ends with RETURN.
            if (createMesh)
            {
                sb.AppendLine("T3D_END");
                sb.AppendLine(Environment.NewLine + "/* End of File*/");
            }
            else
            {
                sb.AppendLine("RETURN");
            }

            T3dSource = sb.ToString();
            File.WriteAllText(_t3dFileName, T3dSource);

            // Cleared again so the list is empty between calls; RegionsSource then refills it
            // itself on a geometry-only run.
            ClearLists();
            return T3dSource;
        }
        #endregion

        #region Private Actions

        private void ClearLists()
        {
            _solidsIds.Clear();
        }

        private string GeometriesSource()
        {
            var sb = new StringBuilder();
            foreach (var item in DataCenter.Instance.GmSolids)
            {
                // One GEOMETRY line per solid, and each id is remembered for the later element
                // groups and regions.
                sb.AppendFormat("GEOMETRY ID {0} NAME \"{1}\" TYPE \"3D\"{2}", item.Id, item.Name, Environment.NewLine);
                _solidsIds.Add(item.Id);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Writes four groups per solid, one per element type, with id solid*100 + type; for
        /// example solid 3 gives groups 301 to 304 with TYPE 1 to 4, followed by a blank line.
        /// </summary>
        private string ElementGroupsSource()
        {
            var sb = new StringBuilder();
            foreach (var item in _solidsIds)
            {
                for (int i = 1; i < 5; i++)
                {
                    sb.AppendFormat("ELEMENT GROUP ID {0} TYPE {1} MATERIAL 1 GEOMETRY {2}{3}", item*100 + i, i, item, Environment.NewLine);
                }
                sb.AppendLine();
            }
            return sb.ToString();
        }

        /// <summary>
        /// Flags are appended each with a leading space and the result is trimmed. For example,
        /// silent mode and suppressed warnings with no meshing and epsilon 0.001 give T3D_GENERATE
        /// "-Q -W -e 0.001".
        /// </summary>
        private string T3dParamsSource(bool createMesh)
        {
            var settings = T3dGlobalOptions.Instance;

            var args = "";
            if (settings.SilentMode.Value)
            {
                args += " -Q";
            }
            if (settings.SuppressWarnings.Value)
            {
                args += " -W";
            }

            if (createMesh)
            {
                if (settings.IncludeVirtualEntities.Value)
                {
                    args += " -V";
                }
                if (settings.EnableCurvatureViolation.Value)
                {
                    args += " -C";
                }
                // -B is written only when boundary conforming is on and the element degree is
                // above 1.
                if (settings.BoundaryConforming.Value && settings.ElementDegree.Value > 1)
                {
                    args += " -B";
                }
                if(settings.DisableDefaultDesignation.Value)
                {
                    args += " -A";
                }
                if (settings.DisableNodalSmoothing.Value)
                {
                    args += " -S";
                }
                if (settings.DisableQuadAndHexa.Value)
                {
                    args += " -H";
                }
                if (settings.EnableConvexityCheck.Value)
                {
                    args += " -K";
                }

                // Numeric options are written only when enabled, with -k also requiring a
                // non-default degree. Invariant culture keeps a dot as the decimal separator
                // whatever the user locale.
                if (settings.ElementDegree.IsEnabled && !settings.ElementDegree.IsDefault)
                {
                    args += " -k " + settings.ElementDegree.Value;
                }
                if (settings.DefaultMeshSize.IsEnabled)
                {
                    args += " -d " + settings.DefaultMeshSize.Value.ToString(CultureInfo.InvariantCulture);
                }
                if (settings.UniformMeshSize.IsEnabled)
                {
                    args += " -u " + settings.UniformMeshSize.Value.ToString(CultureInfo.InvariantCulture);
                }
                if (settings.DefaultCurvatureRate.IsEnabled)
                {
                    args += " -c " + settings.DefaultCurvatureRate.Value.ToString(CultureInfo.InvariantCulture);
                }
                if (settings.CurvatureRateMultFactor.IsEnabled)
                {
                    args += " -w " + settings.CurvatureRateMultFactor.Value.ToString(CultureInfo.InvariantCulture);
                }
                if (settings.DefaultCurveDensity.IsEnabled)
                {
                    args += " -t " + settings.DefaultCurveDensity.Value.ToString(CultureInfo.InvariantCulture);
                }
                if (settings.MeshSizeMultFactor.IsEnabled)
                {
                    args += " -v " + settings.MeshSizeMultFactor.Value.ToString(CultureInfo.InvariantCulture);
                }

                // These two depend only on IsDefault, not on IsEnabled, and write the integer form
                // of the choice.
                if (!settings.MeshQualityReport.IsDefault)
                {
                    args += " -q " + settings.MeshQualityReport.IntValue.ToString();
                }
                if(!settings.Weighting.IsDefault)
                {
                    args += " -s " + settings.Weighting.IntValue.ToString();
                }
            }

            // Epsilon is written on every run, with or without meshing.
            args += " -e " + settings.UserDefinedEpsilon.Value.ToString(CultureInfo.InvariantCulture);

            return "T3D_GENERATE \"" + args.Trim() + "\"";
        }

        private string VertexesSource(bool createMesh)
        {
            var sb = new StringBuilder();
            foreach (var item in DataCenter.Instance.GmPoints)
            {
                // Each point formats its own line, and the format depends on whether a mesh is
                // requested.
                sb.AppendLine(item.T3dString(createMesh));
            }
            return sb.ToString();
        }

        private string CurvesSource(bool createMesh)
        {
            var sb = new StringBuilder();
            // Only GmLineCurve items with a null ElementType are written; any other curve is
            // skipped.
            foreach (var item in DataCenter.Instance.GmCurves.OfType<GmLineCurve>().Where(l => l.ElementType is null))
            {
                sb.AppendLine(item.T3dString(createMesh));
            }
            return sb.ToString();
        }

        private string SurfacesSource(bool createMesh)
        {
            var sb = new StringBuilder();

            // All patch faces are written before all surface faces, and each group is followed by
            // a blank line only when it has at least one face.
            var patchFaces = DataCenter.Instance.GmSurfaces.Where(s => s.CcSurface.T3dFaceType == T3dFaceType.Patch);
            var surfaceFaces = DataCenter.Instance.GmSurfaces.Where(s => s.CcSurface.T3dFaceType == T3dFaceType.Surface);

            if (patchFaces.Count() > 0)
            {
                foreach (var item in patchFaces)
                {
                    sb.AppendLine(item.T3dString(createMesh));
                }
                sb.AppendLine();
            }
            if (surfaceFaces.Count() > 0)
            {
                foreach (var item in surfaceFaces)
                {
                    sb.AppendLine(item.T3dString(createMesh));
                }
                sb.AppendLine();
            }

            return sb.ToString();
        }

        private string RegionsSource(bool createMesh)
        {
            var sb = new StringBuilder();

            // On a geometry-only run GeometriesSource was not called, so the list is filled here
            // from every solid; with no solids, no region lines are written.
            if (_solidsIds.Count == 0)
            {
                foreach (var item in DataCenter.Instance.GmSolids)
                {
                    _solidsIds.Add(item.Id);
                }            
            }

            foreach (var item in _solidsIds)
            {
                var solid = DataCenter.Instance.GmSolids[item];
                // Faces of the solid's outer boundary are split by face type the same way as in
                // SurfacesSource.
                var patchFaces = solid.OuterBoundary.Faces.Where(s => s.CcSurface.T3dFaceType == T3dFaceType.Patch);
                var surfaceFaces = solid.OuterBoundary.Faces.Where(s => s.CcSurface.T3dFaceType == T3dFaceType.Surface);

                sb.AppendFormat("region {0}", item);
                if ( patchFaces.Count() > 0)
                {
                    sb.Append(" boundary patch");
                    foreach (var face in patchFaces)
                    {
                        // The orientation flag is taken from FacesOrientations at the face's
                        // position in Faces. For a patch, true writes the id as is and false
                        // prefixes "-".
                        sb.AppendFormat(" {0}{1}", solid.OuterBoundary.FacesOrientations[solid.OuterBoundary.Faces.IndexOf(face)] ? "" : "-", face.Id);
                    }
                }
                if (surfaceFaces.Count() > 0)
                {
                    sb.Append(" boundary surface");
                    foreach (var face in surfaceFaces)
                    {
                        // The sign is reversed for surface faces: a face with id 7 and orientation
                        // true is written as -7 here, but as 7 in the patch list.
                        sb.AppendFormat(" {0}{1}", solid.OuterBoundary.FacesOrientations[solid.OuterBoundary.Faces.IndexOf(face)] ? "-" : "", face.Id);
                    }
                }
                if (createMesh)
                {
                    // Lists the four group ids made by ElementGroupsSource for this solid; for
                    // example solid 2 gives elemgroup 201 202 203 204.
                    sb.AppendFormat(" elemgroup {0} {1} {2} {3}", item*100 + 1, item*100 + 2, item*100 + 3, item*100 + 4);
                }
                sb.AppendLine();
            }

            return sb.ToString();
        }
        #endregion
    }
}
