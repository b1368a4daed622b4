/*
 * Writes the shell parts of an INP text: geometry blocks and ELEMENT GROUP lines for 3D and 2D
 * shell element types, plus a named selection that gathers top shell surfaces. Each append method
 * walks its geometry map, appends the string produced by the element type's shell geometry, then
 * writes group lines whose IDs are the geometry id times ElementType.GroupIdMultiplier plus a
 * small offset. Solid and surface ids are recorded against their group id in dictionaries reached
 * through the ElementType class, so those entries are shared by every caller. A 3D geometry
 * defined by its top refers to the selection named SelectionNameShellTops plus the type id, which
 * CreateShell3dSelections writes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data;
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.Storage;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Messaging;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Preprocessor.INP
{
    public sealed partial class InpGenerator : ObservableObject
    {
        #region Shell3d And Shell2d properties

        private void AppendShell3dGeometriesAndGroups(StringBuilder sb, ElementType elType)
        {
            // With no 3D geometries collected, the user gets an error box and the output gets a
            // warning comment line in place of any geometry or group.
            if (_shell3DGeometries.Count == 0)
            {
                RegularMessages.ErrorNotFoundGeometryToElType(elType.Name,
                                                              elType.Geometry.GeometryType.GetDisplayName(),
                                                              (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                sb.FormatInvariantAppendLine("// Warning!: Missing geometries for element type {0}\n",
                                             elType.Name);
                return;
            }

            // Declared outside the loop and passed by ref, so whatever InpString leaves in it
            // carries over to later geometries.
            var refVector = CcVector3d.Unset;
            foreach (var geom in _shell3DGeometries)
            {
                var geomId = geom.Key;

                switch (elType.Geometry)
                {
                    case GeometryShell3D geometryShell:
                        string shellGeom;
                        // Top-defined geometries pass the shared reference vector and the top
                        // selection name; the others pass the entry's own V3 and no selection.
                        if (geom.Value.DefinedByTop)
                        {
                            shellGeom = geometryShell.InpString(geomId,
                                                                ref geom.Value.V1,
                                                                ref refVector,
                                                                true,
                                                                SelectionNameShellTops + elType.Id);
                        }
                        else
                        {
                            shellGeom = geometryShell.InpString(geomId,
                                                                ref geom.Value.V1,
                                                                ref geom.Value.V3,
                                                                false,
                                                                null);
                        }
                        sb.Append(shellGeom);
                        break;
                    // When the element type's geometry is not a GeometryShell3D, the entry is
                    // skipped entirely, so no group lines are written for it.
                    default:
                        continue;
                }

                // Every group uses the first material; First throws if the element type has no
                // materials.
                var mat = elType.AllMaterials.First();

                sb.AppendLine();

                // Example: geometry id 3 yields groups 3 × GroupIdMultiplier + 1 through + 4.
                var groupId = geomId * ElementType.GroupIdMultiplier;
                foreach (var elOid in elType.Solids
                                            .Where(t => t.ElementGeometryId == geomId)
                                            .Select(i => i.Id))
                {
                    // Only the solids that carry this geometry.
                    ElementType.ElementGroupSolidDictionary.Add(elOid, groupId);
                }

                // Four groups per geometry, i = 1 to 4, each paired with INP type BaseInpTypeId +
                // i.
                for (var i = 1; i < 5; i++)
                {
                    var name = elType.Name;
                    sb.FormatAppendLine("ELEMENT GROUP ID {0} NAME \"{1}\" TYPE {2} MATERIAL {3} GEOMETRY {4} ;"
                                      , groupId + i, name, elType.BaseInpTypeId + i, mat.GetInpId(elType.Geometry.Idealisation), geomId);
                }

                sb.AppendLine();
            }
        }

        private void CreateShell3dSelections(StringBuilder sb, BackgroundWorker worker, int typeId)
        {
            // Writes nothing when there are no top shell surfaces.
            if (_topShellSurfaces != null && _topShellSurfaces.Count > 0)
            {
                var msg = "Creating shell 3d selections";
                worker?.ReportProgress(0, msg);

                sb.FormatAppendLine($"SELECTION \"{SelectionNameShellTops}{typeId}\"");

                var k = 0;
                var count = _topShellSurfaces.Count;
                var currentProgress = 0;
                foreach (var surfaceId in _topShellSurfaces)
                {
                    var surface = DataCenter.Instance.GmSurfaces[surfaceId];

                    // Each surface contributes an include of its own T3D selection name.
                    sb.Append($"   include \"{surface.T3dSelectionName(true, false)}\"");
                    k++;
                    // Starts a new line after every ten includes to keep lines short.
                    if (k == 10)
                    {
                        k = 0;
                        sb.AppendLine();
                    }
                    currentProgress++;
                    // Progress is the share of surfaces done; 5 of 20 reports 25.
                    worker?.ReportProgress((int)(100.0 * ((double)currentProgress / count)), msg);
                }

                sb.AppendLine();
                // The semicolon closes the SELECTION statement.
                sb.AppendLine("   ;");
                sb.AppendLine();
            }
        }

        private void AppendShell2dGeometriesAndGroups(StringBuilder sb, ElementType elType)
        {
            // Same empty-map handling as the 3D path: an error message and a warning line, then
            // nothing else.
            if (_shell2DGeometries.Count == 0)
            {
                RegularMessages.ErrorNotFoundGeometryToElType(elType.Name,
                                                              elType.Geometry.GeometryType.GetDisplayName(),
                                                              (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                sb.FormatInvariantAppendLine("// Warning!: Missing geometries for element type {0}\n",
                                             elType.Name);
                return;
            }

            var refVector = CcVector3d.Unset;

            foreach (var geom in _shell2DGeometries)
            {
                // A negative key marks a top-surface geometry; key -7 gives geometry id 7 with
                // isTopSurface true.
                var geomIdKey = Math.Abs(geom.Key);
                var geomIdValue = geom.Value;
                var isTopSurface = geom.Key < 0;

                switch (elType.Geometry)
                {
                    case GeometryShell2D geometryShell:
                        var shellGeom = geometryShell.InpString(geomIdKey,
                                                                ref geomIdValue,
                                                                ref refVector,
                                                                isTopSurface,
                                                                null);
                        sb.Append(shellGeom);
                        break;
                    default:
                        continue;
                }

                var mat = elType.AllMaterials.First();

                sb.AppendLine();

                var groupId = geomIdKey * ElementType.GroupIdMultiplier;
                // Unlike the 3D path, the INP type ids come from the element type's id times
                // TypeIdMultiplier, not from BaseInpTypeId.
                var typeId = elType.Id * ElementType.TypeIdMultiplier;
                // Surfaces belong to this geometry when their normalized V1 vector equals the
                // entry's value.
                foreach (var elOid in elType.Surfaces.Where(t => t.CcSurface.ShellProperties.VectorV1Normalized == geom.Value).Select(i => i.Id))
                {
                    // A surface already mapped keeps its first group id, so matching it against a
                    // later geometry does not overwrite or add a duplicate.
                    if (!ElementType.ElementGroupSurfaceDictionary.ContainsKey(elOid))
                    {
                        ElementType.ElementGroupSurfaceDictionary.Add(elOid, groupId);
                    }
                }

                // 2D shells get two groups per geometry, offsets 1 and 2, for both group id and
                // type id.
                sb.FormatAppendLine("ELEMENT GROUP ID {0} NAME \"{1}\" TYPE {2} MATERIAL {3} GEOMETRY {4} ;"
                                  , groupId + 1, elType.Name, typeId + 1, mat.GetInpId(elType.Geometry.Idealisation), geomIdKey);

                sb.FormatAppendLine("ELEMENT GROUP ID {0} NAME \"{1}\" TYPE {2} MATERIAL {3} GEOMETRY {4} ;"
                                  , groupId + 2, elType.Name, typeId + 2, mat.GetInpId(elType.Geometry.Idealisation), geomIdKey);
                sb.AppendLine();
            }
        }
        #endregion
    }
}
