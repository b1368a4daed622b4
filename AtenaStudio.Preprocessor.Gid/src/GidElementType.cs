/*
 * Builds one analysis element type from a dictionary of string fields read for a single material
 * entry and registers it in the global DataCenter store. CreateElementType is the entry point: it
 * picks an idealisation token from the Idealisation and Material_Prototype fields, adjusted for
 * the space type, and dispatches to one Load method. That method constructs the concrete element
 * type and its geometry object and fills geometry settings from further fields. CreateElementType
 * then sets the name, id and common flags and adds the object to DataCenter.Instance.ElementTypes.
 * AssignMaterial can be called on the result afterwards. Static flags shared by every instance let
 * each finite-element-type change message appear only once.
 */
namespace AtenaStudio.Preprocessor.Gid
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using AtenaStudio.Preprocessor.Data.AnalyticModel;
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Preprocessor.Data.GeometricModel;
    using AtenaStudio.Preprocessor.Data.Materials;
    using AtenaStudio.Preprocessor.Data.Storage;
    using AtenaStudio.Preprocessor.Helpers;
    using AtenaStudio.Preprocessor.Messaging;
    using AtenaStudio.Preprocessor.Settings;

    public sealed class GidElementType : GidImport
    {
        /// <summary>
        /// Holds the element type built by the last Load method. It is null on a new instance and
        /// is set back to null when the idealisation matches no case.
        /// </summary>
        public ElementType elementType;

        /// <summary>
        /// Field name to raw text value for one entry. The reference passed to the constructor is
        /// stored as is, so later changes the caller makes to the dictionary are visible here.
        /// MaterialName and Id are read with the indexer in several places, so those keys must
        /// exist or a KeyNotFoundException is thrown.
        /// </summary>
        private Dictionary<string, string> DataFromFile;

        /// <summary>
        /// Upper-cased idealisation token chosen by CreateElementType and used only by its switch.
        /// A null value leads to the default case, which means nothing is created.
        /// </summary>
        private string Idealisation;

        public GidElementType(Dictionary<string, string> dataFromFile)
        {
            this.DataFromFile = dataFromFile;
        }

        /// <summary>
        /// Spring element types get the material on their GeometrySpring. Beam and shell geometries
        /// are left untouched because their materials are held as SolidMaterialIds filled during
        /// loading. Every other type goes through SetMaterial. When elementType is null, no branch
        /// has any effect.
        /// </summary>
        public void AssignMaterial(Material newMaterial)
        {
            // The spring test is on the element type itself and runs before the geometry tests.
            // The cast assumes every SpringType carries a GeometrySpring, otherwise the assignment
            // dereferences null.
            if (this.elementType is SpringType)
            {
                (this.elementType.Geometry as GeometrySpring).Material1 = newMaterial;
            }
            else if (this.elementType?.Geometry is GeometryBeam)
            {
            }
            else if (this.elementType?.Geometry is GeometryShell)
            {
            }
            else
            {
                // The null-conditional call makes this a no-op when no element type was created.
                this.elementType?.SetMaterial(newMaterial, null);
            }
        }

        /// <summary>
        /// Returns true only when an element type was built and added to the global store. Fields
        /// missing from the file keep the defaults of the constructed objects, and most such cases
        /// only log a warning or error.
        /// </summary>
        public bool CreateElementType(SpaceType spaceType)
        {
            // Without this key, Idealisation keeps its current value, which is null on a fresh
            // instance, unless Material_Prototype sets it below.
            if (this.DataFromFile.ContainsKey("Idealisation"))
            {
                // Upper-casing makes the switch below case-insensitive, so "Plane_Stress" and
                // "PLANE_STRESS" pick the same loader.
                this.Idealisation = this.DataFromFile["Idealisation"].ToUpper();
                // Only the Atena3D space keeps 3D, shell and beam idealisations. For other spaces,
                // 3D becomes plane stress and shells and beams are dropped, so LoadBeam and
                // LoadShell run only for Atena3D.
                if (spaceType != SpaceType.Atena3D)
                {
                    if (this.Idealisation == "3D")
                    {
                        this.Idealisation = "PLANE_STRESS"; // for modules other than 3D, treat as PLANE_STRESS
                    }
                    else if (this.Idealisation == "SHELL")
                    {
                        this.Idealisation = null; // cannot create
                    }
                    else if (this.Idealisation == "BEAM1D" || this.Idealisation == "BEAM3D")
                    {
                        this.Idealisation = null; // cannot create
                    }
                }
            }

            // This runs after the space-type remapping and overrides it. A spring or interface
            // prototype therefore wins even when Idealisation was missing or set to null above.
            // The comparison is an exact, case-sensitive match.
            if (DataFromFile.TryGetValue("Material_Prototype", out string mat))
            {
                if (mat == "CCSpringMaterial")
                {
                    this.Idealisation = "SPRING";
                }
                else if (mat == "CC3DInterface" || mat == "CC2DInterface")
                {
                    this.Idealisation = "INTERFACE";
                }
            }

            // The bool returned by each Load method is ignored here. Whether the type gets
            // registered depends only on elementType being non-null afterwards.
            switch (this.Idealisation)
            {
                case "3D":
                    this.Load3DSolid();
                    break;
                case "PLANE_STRESS":
                case "PLANE_STRAIN":
                case "AXISYMMETRIC":
                    this.Load2DSolid();
                    break;
                case "BEAM1D":
                case "BEAM3D":
                    this.LoadBeam();
                    break;
                case "1D":
                    this.LoadReinforcement();
                    break;
                case "SHELL":
                    this.LoadShell();
                    break;
                case "SPRING":
                    this.LoadSpring();
                    break;
                case "INTERFACE":
                    this.LoadInterface();
                    break;
                // Also reached when Idealisation is null, because a switch on a null string
                // matches no string case.
                default:
                    this.elementType = null;
                    return false;
            }

            // A Load method that returns early without assigning leaves elementType unchanged, so
            // on a fresh instance this check fails and false is returned.
            if (this.elementType != null)
            {
                // AutomaticName is cleared before Name is taken from MaterialName, so the name
                // read from the file is the one kept.
                this.elementType.AutomaticName = false;
                this.elementType.Name = this.DataFromFile["MaterialName"];

                // ImportedId stays at its default when Id does not parse. LoadBeam later looks up
                // the reinforcement material by this same Id value.
                if (ParserHelper.TryParse(this.DataFromFile["Id"], out int id))
                {
                    this.elementType.ImportedId = id;
                }

                // Any value other than "LINEAR" in any letter case selects Nonlinear. For example
                // "Linear" gives Linear, while "TL" or "nonlinear" give Nonlinear.
                if (this.DataFromFile.ContainsKey("Geometrical_Non-Linearity"))
                    this.elementType.Linearity = this.DataFromFile["Geometrical_Non-Linearity"].ToUpper() == "LINEAR"
                                                     ? GeometricalLinearity.Linear
                                                     : GeometricalLinearity.Nonlinear;

                // Only the exact text "1" yields true. "true", "yes" or "01" all give false. The
                // same rule applies to the negative Jacobian flag below.
                if (this.DataFromFile.ContainsKey("Inactive_elements_with_error"))
                    this.elementType.IgnoreElementTypeException = this.DataFromFile["Inactive_elements_with_error"] == "1"
                                                                ? true : false;
                if (this.DataFromFile.ContainsKey("Ignore_negative_Jacobian"))
                    this.elementType.IgnoreNegativeJacobian = this.DataFromFile["Ignore_negative_Jacobian"] == "1"
                                                            ? true : false;
                // Each successful call adds the current object to the global list. Calling this
                // twice on one instance without a new load adds the same object twice.
                DataCenter.Instance.ElementTypes.Add(this.elementType);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Plain 3D solid element type. No further fields are read. elementType must be assigned
        /// before the geometry is constructed, because the geometry constructor takes the owning
        /// element type.
        /// </summary>
        private bool Load3DSolid()
        {
            this.elementType              = new BEProxyType();
            this.elementType.TargetGmType = GmObjectType.Solid;
            this.elementType.Geometry = new Geometry3D(this.elementType);

            return true;
        }

        /// <summary>
        /// Plane stress, plane strain and axisymmetric all map to the same surface-based type here.
        /// The specific idealisation is not stored by this method.
        /// </summary>
        private bool Load2DSolid()
        {
            this.elementType              = new BEProxyType();
            this.elementType.TargetGmType = GmObjectType.Surface;
            this.elementType.Geometry
                                 = new Geometry2D(this.elementType);

            // The same raw string feeds both ConvertToDouble and ExtractUnit, so the thickness
            // value and its unit come from one field. Without the key, the Geometry2D defaults
            // stay.
            if (DataFromFile.TryGetValue("Element_Thickness", out string thicck))
            {
                (this.elementType.Geometry as Geometry2D).Thickness = ConvertToDouble(thicck);
                (this.elementType.Geometry as Geometry2D).ThicknessUnit = ExtractUnit(thicck);
            }
            return true;
        }

        /// <summary>
        /// Only reached for the Atena3D space, since other spaces drop beam idealisations in
        /// CreateElementType. It builds a beam type, reads its local axes and cell counts, then
        /// optionally builds the material grid, fiber cells and reinforcement bars.
        /// </summary>
        private bool LoadBeam()
        {
            this.elementType = new BEProxyType();
            // This compares the raw field, not the upper-cased Idealisation. Only the exact text
            // "Beam3D" picks the 3D beam. "BEAM3D", "beam3d" and Beam1D all take the 1D branch.
            if (this.DataFromFile["Idealisation"] == "Beam3D")
            {
                this.elementType.Geometry = new GeometryBeam3D(this.elementType);
                this.elementType.TargetGmType = GmObjectType.Solid;

                // All three components must be present and parse with the invariant culture, where
                // "0.5" works but "0,5" fails. Otherwise LocalAxisX keeps its default. Only 3D
                // beams read V1.
                if (this.DataFromFile.TryGetValue("V1x", out var v1x) && double.TryParse(v1x, CultureInfo.InvariantCulture, out var v1Xd) &&
                    this.DataFromFile.TryGetValue("V1y", out var v1y) && double.TryParse(v1y, CultureInfo.InvariantCulture, out var v1Yd) &&
                    this.DataFromFile.TryGetValue("V1z", out var v1z) && double.TryParse(v1z, CultureInfo.InvariantCulture, out var v1Zd))
                {
                    (this.elementType.Geometry as GeometryBeam3D).LocalAxisX = new CALMENO.GeometryLibrary.CcVector3d(v1Xd, v1Yd, v1Zd);
                }
            }
            else
            {
                this.elementType.Geometry = new GeometryBeam1D(this.elementType);
                elementType.TargetGmType = GmObjectType.Curve;
            }

            // Both branches above create a GeometryBeam subclass, so this cast gives a non-null
            // beam that the rest of the method relies on.
            GeometryBeam beam = this.elementType.Geometry as GeometryBeam;


            // The V3 vector is read for both beam kinds and follows the same all-or-nothing
            // parsing rule as V1.
            if (this.DataFromFile.TryGetValue("V3x", out var v3x) && double.TryParse(v3x, CultureInfo.InvariantCulture, out var v3Xd) &&
                this.DataFromFile.TryGetValue("V3y", out var v3y) && double.TryParse(v3y, CultureInfo.InvariantCulture, out var v3Yd) &&
                this.DataFromFile.TryGetValue("V3z", out var v3z) && double.TryParse(v3z, CultureInfo.InvariantCulture, out var v3Zd))
            {
                beam.LocalAxisZ = new CALMENO.GeometryLibrary.CcVector3d(v3Xd, v3Yd, v3Zd);
            }

            if (this.DataFromFile.TryGetValue("Definition_by", out string def))
            {
                // Only the exact value "Fiber_Rastr" sets true. Any other value sets false, and a
                // missing key leaves the default.
                beam.IsFiberRaster =  def == "Fiber_Rastr" ? true : false;
            }

            // A missing or non-integer count leaves SolidHeightsNumber at its default, which then
            // feeds the grid size below.
            if (this.DataFromFile.TryGetValue("Cell_Number_in_t", out var nCellsT) &&
                int.TryParse(nCellsT, out var cellsT))
            {
                beam.SolidHeightsNumber = cellsT;
            }

            if (this.DataFromFile.TryGetValue("Cell_Number_in_s", out var nCellsS) &&
                int.TryParse(nCellsS, out var cellsS))
            {
                beam.SolidWidthsNumber = cellsS;
            }
            // The solid cell grid holds SolidHeightsNumber times SolidWidthsNumber cells, and each
            // starts with the base material id. For example, 4 cells in t and 3 in s gives 12
            // entries. The cell counts must therefore be parsed before this step. If no material
            // has that name, the grid and reference sizes are not read and an error is logged.
            if (this.DataFromFile.TryGetValue("Use_Base_Material", out string baseMaterial) &&
                DataCenter.Instance.Materials.Any(m => m.Name == baseMaterial))
            {
                // Names are matched exactly. If several materials share the name, the first in the
                // store is used.
                Material material = DataCenter.Instance.Materials.Where(m => m.Name == baseMaterial).FirstOrDefault();
                int size = beam.SolidHeightsNumber * beam.SolidWidthsNumber;
                beam.SolidMaterialIds = Enumerable.Repeat(material.Id, size).ToList();
                // The string is split on single spaces, and the first two tokens are skipped.
                // Tokens from the third onward are 1-based cell numbers, and a "0" in the third
                // position means no cells are listed. At least three tokens must exist and no
                // doubled spaces may appear, since an empty token fails int.Parse.
                if (this.DataFromFile.TryGetValue("Inactive_Cells", out string ADCellsString))
                {
                    string[] tokens = ADCellsString.Trim().Split(' ');

                    if (tokens[2] != "0")
                    {
                        for (int i = 2; i < tokens.Length; i++)
                        {
                            int index = int.Parse(tokens[i]);
                            // Converts the 1-based cell number to a list index. For example, "a b
                            // 3 7" sets entries 2 and 6 to id 0. A number larger than the grid
                            // size throws ArgumentOutOfRangeException.
                            beam.SolidMaterialIds[index-1] = 0;
                        }
                    }
                }
                // Both reference sizes write ReferenceUnit. The s field is read second, so its
                // unit is the one kept when both fields are present.
                if (this.DataFromFile.TryGetValue("Beam_Ref_Size_t", out string refSize_t))
                {
                    beam.ReferenceHeight = ConvertToDouble(refSize_t);
                    beam.ReferenceUnit = ExtractUnit(refSize_t);
                }
                else
                {
                    ActiveState.Log.Error("Unknown Beam Ref Size t, default value used.");
                }

                if (this.DataFromFile.TryGetValue("Beam_Ref_Size_s", out string refSize_s))
                {
                    beam.ReferenceWidth = ConvertToDouble(refSize_s);
                    beam.ReferenceUnit = ExtractUnit(refSize_s);
                }
                else
                {
                    ActiveState.Log.Error("Unknown Beam Ref Size s, default value used.");
                }
            }
            else
            {
                // Reached when Use_Base_Material is missing or names no material. SolidMaterialIds
                // and the reference sizes are then not set here.
                ActiveState.Log.Error("Unknown base material or number of layers, default value used.");
            }
            // This block runs whether or not the base material was found. It uses the baseMaterial
            // text from the earlier lookup, and cellMaterial is null when no material has that
            // name; it is passed to BeamCell as is.
            if (this.DataFromFile.TryGetValue("Fiber_Cords", out string cellCords))
            {
                Material cellMaterial = DataCenter.Instance.Materials.Where(m => m.Name == baseMaterial).FirstOrDefault();
                string[] tokens = cellCords.Trim().Split(' ');
                int cellNumber = 1;
                // The first two tokens are skipped, then each x y z triple becomes one fiber cell
                // numbered from 1. For example, "p q 0 0.1 0.2 0 0.3 0.2" gives cell 1 at (0, 0.1,
                // 0.2) and cell 2 at (0, 0.3, 0.2). The token count after the first two must be a
                // multiple of three.
                for (int j = 2; j < tokens.Length; j += 3)
                {
                    double x = double.Parse(tokens[j], CultureInfo.InvariantCulture);
                    double y = double.Parse(tokens[j + 1], CultureInfo.InvariantCulture);
                    double z = double.Parse(tokens[j + 2], CultureInfo.InvariantCulture);
                    beam.SolidCell.Add(new BeamCell(beam, false, cellNumber++, cellMaterial, x, y, z, true));
                }
            }
            
            // Both keys must be present for bars to be read.
            if (this.DataFromFile.TryGetValue("Reinf_Profiles", out string reinfcords) && this.DataFromFile.TryGetValue("Reinf_Material_Prototype", out string reinfmat))
            {
                // Unlike the TryParse in CreateElementType, int.Parse throws a FormatException
                // when Id is not an integer.
                int id = int.Parse(this.DataFromFile["Id"]);
                // The reinforcement material is found by ImportedId equal to this entry's Id, not
                // by name. When no material has that ImportedId, no bars are added.
                Material reinfMaterial = DataCenter.Instance.Materials.Where(m => m.ImportedId == id).FirstOrDefault();
                if (reinfMaterial != null)
                {
                    string[] tokens = reinfcords.Trim().Split(' ');
                    int reinfNumber = 1;
                    // After the two skipped tokens, values come in groups of four: x, y, z and a
                    // flag where "1" sets the cable argument. For example, "p q 0 0.02 0.03 1"
                    // adds bar 1 at (0, 0.02, 0.03) with cable set to true.
                    for (int j = 2; j < tokens.Length; j += 4)
                    {
                        double x = double.Parse(tokens[j], CultureInfo.InvariantCulture);
                        double y = double.Parse(tokens[j + 1], CultureInfo.InvariantCulture);
                        double z = double.Parse(tokens[j + 2], CultureInfo.InvariantCulture);
                        bool cable = tokens[j + 3] == "1" ? true : false;
                        beam.ReinforcementBars.Add(new BeamCell(beam, true, reinfNumber++, reinfMaterial, x, y, z, cable));
                    }
                }
            }
            
            return true;
        }

        /// <summary>
        /// Only reached for the Atena3D space. Element_Type is required. It chooses the preferred
        /// FE type, then the 2D or 3D shell geometry, the local axes and the layer materials.
        /// </summary>
        public bool LoadShell()
        {
            if (this.DataFromFile.TryGetValue("Element_Type", out string type))
            {
                this.elementType = new BEProxyType();
                // Branches use substring matching, so the first branch whose text appears in the
                // value wins. Reordering the branches can change the result for names that share
                // text.
                if (type.Contains("AhmadElement"))
                {
                    this.elementType.PreferredFeType = FeType.CCIsoShellBrick16x;
                    if (AhmadElement)
                    {
                        // The static flag is cleared before the message, so this change notice is
                        // shown once for all instances rather than once per shell entry. The same
                        // pattern is used in the branches below.
                        AhmadElement = false;
                        RegularMessages.ChangedFETypeInformation("CCAhmadElement", "CCIsoShellBrick<xxxxxxxxxxxxxxxxxxxx>(20 nodes)", MessageDisplayType.MLCenter);
                    }
                }
                else if (type.Contains("ShellBrick<xxxxxxxxxxxxxxxx>"))
                {
                    this.elementType.PreferredFeType = FeType.CCIsoShellBrick16x;
                    if (ShellBrick16)
                    {
                        ShellBrick16 = false;
                        RegularMessages.ChangedFETypeInformation("CCIsoShellBrick<xxxxxxxxxxxxxxxx> (16 nodes)", "CCIsoShellBrick<xxxxxxxxxxxxxxxxxxxx> (20 nodes)", MessageDisplayType.MLCenter);
                    }
                }
                else if (type.Contains("ShellWedge<xxxxxxxxxxxx>"))
                {
                    this.elementType.PreferredFeType = FeType.CCIsoShellWedge12x;
                    if (ShellWedge12)
                    {
                        ShellWedge12 = false;
                        RegularMessages.ChangedFETypeInformation("CCIsoShellWedge<xxxxxxxxxxxx> (12 nodes)", "CCIsoShellWedge<xxxxxxxxxxxxxxx> (15 nodes)", MessageDisplayType.MLCenter);
                    }
                }
                else if (type.Contains("ShellQuad<xxxxxxxx>"))
                {
                    // This type and the triangle type in the next branch are kept as they are,
                    // with no change notice.
                    this.elementType.PreferredFeType = FeType.CCIsoShellQuad8x;
                }
                else if (type.Contains("ShellTriangle<xxxxxx>"))
                {
                    this.elementType.PreferredFeType = FeType.CCIsoShellTriangle6x;
                }


                else if (type.Contains("ShellBrick<xxxxxxxx>"))
                {
                    this.elementType.PreferredFeType = FeType.CCIsoShellBrick16x;
                    if (ShellBrick8)
                    {
                        ShellBrick8 = false;
                        RegularMessages.ChangedFETypeInformation("CCIsoShellBrick<xxxxxxxx> (8 nodes)", "CCIsoShellBrick<xxxxxxxxxxxxxxxxxxxx> (20 nodes)", MessageDisplayType.MLCenter);
                    }
                }
                else if (type.Contains("ShellWedge<xxxxxx>"))
                {
                    this.elementType.PreferredFeType = FeType.CCIsoShellWedge12x;
                    if (ShellWedge6)
                    {
                        ShellWedge6 = false;
                        RegularMessages.ChangedFETypeInformation("CCIsoShellWedge<xxxxxx> (6 nodes)", "CCIsoShellWedge<xxxxxxxxxxxxxxx> (15 nodes)", MessageDisplayType.MLCenter);
                    }
                }
                else if (type.Contains("CCIsoShellQuad<xxxx>"))
                {
                    this.elementType.PreferredFeType = FeType.CCIsoShellQuad8x;
                    if (ShellQuad4)
                    {
                        ShellQuad4 = false;
                        RegularMessages.ChangedFETypeInformation("CCIsoShellQuad<xxxx> (4 nodes)", "CCIsoShellBrick<xxxxxxxx> (8 nodes)", MessageDisplayType.MLCenter);
                    }
                }
                else if (type.Contains("CCIsoShellTriangle<xxx>"))
                {
                    this.elementType.PreferredFeType = FeType.CCIsoShellTriangle6x;
                    if (ShellTriangle3)
                    {
                        ShellTriangle3 = false;
                        RegularMessages.ChangedFETypeInformation("CCIsoShellTriangle<xxx> (3 nodes)", "CCIsoShellBrick<xxxxxx> (6 nodes)", MessageDisplayType.MLCenter);
                    }
                }
                else
                {
                    // An unrecognised Element_Type is logged and the method stops before any
                    // geometry is assigned.
                    ActiveState.Log.Error("Unknown preferred FE type");
                    return false;
                }
                // Every accepted Element_Type ends up as one of four FE types. The quad and
                // triangle types get a surface-based 2D shell, while the brick and wedge types get
                // a solid-based 3D shell.
                if (this.elementType.PreferredFeType == FeType.CCIsoShellQuad8x || this.elementType.PreferredFeType == FeType.CCIsoShellTriangle6x)
                {
                    this.elementType.Geometry = new GeometryShell2D(this.elementType);
                    this.elementType.TargetGmType = GmObjectType.Surface;

                }
                else
                {
                    this.elementType.Geometry = new GeometryShell3D(this.elementType);
                    this.elementType.TargetGmType = GmObjectType.Solid;
                }

                GeometryShell shell = this.elementType.Geometry as GeometryShell;
                // "Automatic" and "By_Vector" are exact matches. Any other value is treated as a
                // definition by two node ids, and a missing key leaves the shell's default axis
                // definition.
                if (this.DataFromFile.TryGetValue("Define_Local_Axis_X", out string def))
                {
                    if (def == "Automatic")
                    {
                        shell.LocalAxisXDefinition = AxisDefinition.Automatic;
                    }
                    else if (def == "By_Vector")
                    {
                        shell.LocalAxisXDefinition = AxisDefinition.ByVector;
                        // When any V1 component is missing or does not parse, the definition stays
                        // ByVector but LocalAxisX keeps its default.
                        if (this.DataFromFile.TryGetValue("V1x", out var v1x) && double.TryParse(v1x, CultureInfo.InvariantCulture, out var v1Xd) &&
                            this.DataFromFile.TryGetValue("V1y", out var v1y) && double.TryParse(v1y, CultureInfo.InvariantCulture, out var v1Yd) &&
                            this.DataFromFile.TryGetValue("V1z", out var v1z) && double.TryParse(v1z, CultureInfo.InvariantCulture, out var v1Zd))
                        {
                            shell.LocalAxisX = new CALMENO.GeometryLibrary.CcVector3d(v1Xd, v1Yd, v1Zd);
                        }
                    }
                    else
                    {
                        // The definition starts as Automatic and switches to ByVector only when
                        // both node ids parse and both points exist. Missing or non-integer node
                        // fields keep Automatic without any warning.
                        shell.LocalAxisXDefinition = AxisDefinition.Automatic;
                        if (this.DataFromFile.TryGetValue("V1_Node_1", out string node1str) && int.TryParse(node1str, out var node1) &&
                            this.DataFromFile.TryGetValue("V1_Node_2", out string node2str) && int.TryParse(node2str, out var node2))
                        {
                            // Points are matched by the id they had in the imported file.
                            // FirstOrDefault gives null when no point matches, which the checks
                            // below handle.
                            GmPoint n1 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == node1).FirstOrDefault();
                            GmPoint n2 = DataCenter.Instance.GmPoints.Where(p => p.ImportedId == node2).FirstOrDefault();

                            if (n1 != null)
                            {
                                if (n2 != null)
                                {
                                    shell.LocalAxisXDefinition = AxisDefinition.ByVector;
                                    // The axis is the vector from the first node to the second.
                                    // For example, n1 at (1, 0, 0) and n2 at (3, 0, 2) give (2, 0,
                                    // 2).
                                    shell.LocalAxisX = new CALMENO.GeometryLibrary.CcVector3d(n2.X - n1.X, n2.Y - n1.Y, n2.Z - n1.Z);
                                }
                                else
                                {
                                    ActiveState.Log.Warning($"Point (id={node2}) not found. Vector V1 will be defined automatically.", $"No point with id={node2} was found while loading Shell ElementType. Therefore, the vector definition was changed to automatic.");
                                    shell.LocalAxisXDefinition = AxisDefinition.Automatic;
                                }
                            }
                            else
                            {
                                ActiveState.Log.Warning($"Point (id={node1}) not found. Vector V1 will be defined automatically.", $"No point with id={node1} was found while loading Shell ElementType. Therefore, the vector definition was changed to automatic.");
                                shell.LocalAxisXDefinition = AxisDefinition.Automatic;
                            }
                        }
                    }
                }
                // Both the base material name and an integer Layers count are needed, otherwise
                // the layer setup is skipped with an error.
                if (this.DataFromFile.TryGetValue("Use_Base_Material", out string baseMaterial) &&
                    this.DataFromFile.TryGetValue("Layers", out string layersStr) && int.TryParse(layersStr, out var layers))
                {
                    Material material = DataCenter.Instance.Materials.Where(m => m.Name == baseMaterial).FirstOrDefault();
                    if (material != null)
                    {
                        // One material id per layer. For example, Layers = 5 gives a list of five
                        // copies of the base material id.
                        shell.SolidMaterialIds = Enumerable.Repeat(material.Id, layers).ToList();
                        // Unlike in LoadBeam, V3 is read only when the base material exists, so a
                        // shell without a valid base material never gets LocalAxisZ from the file.
                        if (this.DataFromFile.TryGetValue("V3x", out var v3x) && double.TryParse(v3x, CultureInfo.InvariantCulture, out var v3Xd) &&
                            this.DataFromFile.TryGetValue("V3y", out var v3y) && double.TryParse(v3y, CultureInfo.InvariantCulture, out var v3Yd) &&
                            this.DataFromFile.TryGetValue("V3z", out var v3z) && double.TryParse(v3z, CultureInfo.InvariantCulture, out var v3Zd))
                        {
                            shell.LocalAxisZ = new CALMENO.GeometryLibrary.CcVector3d(v3Xd, v3Yd, v3Zd);
                        }
                        // UpdateLayers is called only after ReferenceThickness and ReferenceUnit
                        // are set, and only when the thickness field exists.
                        if (this.DataFromFile.TryGetValue("Solid_Ref_Thick", out string refThickStr))
                        {
                            shell.ReferenceThickness = ConvertToDouble(refThickStr);
                            shell.ReferenceUnit = ExtractUnit(refThickStr);
                            shell.UpdateLayers(layers);
                        }
                        else
                        {
                            ActiveState.Log.Error("Unknown Solid Ref Thick, default value used.");
                        }
                    }
                    else
                    {
                        ActiveState.Log.Error("Material with name \"" + baseMaterial + "\" could not be found.");
                    }
                }
                else
                {
                    ActiveState.Log.Error("Unknown base material or number of layers, default value used.");
                }
                // Returns true even when the material or thickness steps only logged errors.
                return true;
            }
            // Without Element_Type, nothing is created and elementType keeps its previous value.
            return false;
        }

        /// <summary>
        /// Handles the 1D idealisation. Geom_Type decides both the element class and whether a
        /// truss or cable geometry is used. Cable geometries then read bond, friction, anchor and
        /// dependency-function fields, each logging a warning when absent.
        /// </summary>
        private bool LoadReinforcement()
        {
            if (this.DataFromFile.TryGetValue("Geom_Type", out string geom_type))
            {
                geom_type = geom_type.ToUpper();
                // In axisymmetric mode, every bar becomes circumferential whatever Geom_Type says.
                // This depends on static state held by PrbFileImporter, which must be set before
                // this call.
                if (PrbFileImporter.IsAxisymmetric)
                    this.elementType = new RECircumferentialBarType();
                else
                {
                    // A substring test, so "INTERNAL_CABLE" also produces an RETendonType here.
                    if (geom_type.Contains("CABLE"))
                    {
                        this.elementType = new RETendonType();
                    }
                    else
                    {
                        this.elementType = new REBarType();
                    }
                }

                // The code casts with as and dereferences the result directly, so each of the
                // three constructed classes must be an REType and an RECurveType or a
                // NullReferenceException follows. Only "1" sets IsCalculator.
                if (this.DataFromFile.TryGetValue("Calculator", out string calculatorStr))
                    (this.elementType as REType).IsCalculator = calculatorStr == "1" ? true : false;

                if (this.DataFromFile.TryGetValue("Profile", out string profileStr))
                {
                    (this.elementType as RECurveType).ProfileDiameter = ConvertToDouble(profileStr);
                    (this.elementType as RECurveType).ProfileDiameterUnit = ExtractUnit(profileStr);
                }

                // The count is left unchanged when the field is missing or does not parse.
                if (this.DataFromFile.TryGetValue("Number_of_Profiles", out string numStr) &&
                    ParserHelper.TryParse(numStr, out int num))
                    (this.elementType as RECurveType).NumProfiles = num;

                // This is tested before the cable kinds, so a value containing NORMAL always gets
                // a perfect-bond truss.
                if (geom_type.Contains("NORMAL"))
                {
                    this.elementType.Geometry = new GeometryTruss(this.elementType);
                    (this.elementType as RECurveType).ReBondType = REBondType.PerfectBond;
                    if (this.DataFromFile.TryGetValue("Area", out string areaString))
                    {
                        (this.elementType as RECurveType).GeometryTruss.CrossSectionArea = ConvertToDouble(areaString);
                        (this.elementType as RECurveType).GeometryTruss.CrossSectionAreaUnit = ExtractUnit(areaString);
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Area value could not be read.");
                    }
                }
                else if (geom_type.Contains("BAR_WITH_BOND") || geom_type.Contains("CABLE") || geom_type.Contains("BAR_WITH_MEMORY_BOND") || geom_type.Contains("INTERNAL_CABLE"))
                {
                    // Reached for any value containing one of the four texts, such as
                    // "INTERNAL_CABLE" or "BAR_WITH_MEMORY_BOND".
                    this.elementType.Geometry = new GeometryCable(this.elementType);
                    // The map needs the whole upper-cased value to match a key exactly. A value
                    // like "CABLE_X" passes the substring test above but misses the map, leaving
                    // ReBondType at its default. Cable_is_injected equal to "1" then forces Bond
                    // in place of the mapped kind.
                    if (ReBondTypeMap.TryGetValue(geom_type.ToUpper(), out REBondType bond))
                    {

                        if (this.DataFromFile.TryGetValue("Cable_is_injected", out string value) && value == "1")
                        {
                            (this.elementType as RECurveType).ReBondType = REBondType.Bond;
                        }
                        else
                        {
                            (this.elementType as RECurveType).ReBondType = bond;
                        }
                    }

                    if (this.DataFromFile.TryGetValue("Area", out string areaString))
                    {
                        (this.elementType as RECurveType).GeometryCable.CrossSectionArea = ConvertToDouble(areaString);
                        (this.elementType as RECurveType).GeometryCable.CrossSectionAreaUnit = ExtractUnit(areaString);
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Area value could not be read.");
                    }
                    // Minimum sets MinimumFESegmentLength, with its unit taken from the same
                    // string.
                    if (this.DataFromFile.TryGetValue("Minimum", out string minString))
                    {
                        (this.elementType as RECurveType).MinimumFESegmentLength = ConvertToDouble(minString);
                        (this.elementType as RECurveType).MinimumFESegmentLengthUnit = ExtractUnit(minString);
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Friction_unload_coefficient value could not be read.");
                    }
                    if (this.DataFromFile.TryGetValue("Friction_unload_coefficient", out string frictionUnloadCoefString))
                    {
                        (this.elementType as RECurveType).GeometryCable.SlipUnloadCoefficient = ConvertToDouble(frictionUnloadCoefString);
                        (this.elementType as RECurveType).GeometryCable.SlipUnloadCoefficientUnit = ExtractUnit(frictionUnloadCoefString);
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Friction_unload_coefficient value could not be read.");
                    }
                    if (this.DataFromFile.TryGetValue("Wobble_Coefficient", out string wobbleCoefString))
                        (this.elementType as RECurveType).GeometryCable.WobbleCoefficient = ConvertToDouble(wobbleCoefString);
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Wobble_Coefficient value could not be read.");
                    }
                    if (this.DataFromFile.TryGetValue("Bond_Friction_Coefficient", out string friCoefString))
                        (this.elementType as RECurveType).GeometryCable.FrictionCoefficient = ConvertToDouble(friCoefString);
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Bond_Friction_Coefficient value could not be read.");
                    }

                    // Both this field and Bond_Friction_Coefficient write FrictionCoefficient.
                    // This one runs second, so its value is kept when both are present.
                    if (this.DataFromFile.TryGetValue("Friction", out string frictionConString))
                        (this.elementType as RECurveType).GeometryCable.FrictionCoefficient = ConvertToDouble(frictionConString);
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Friction value could not be read.");
                    }

                    if (this.DataFromFile.TryGetValue("Cohesion", out string cohesionString))
                    {
                        (this.elementType as RECurveType).GeometryCable.FrictionConstant = ConvertToDouble(cohesionString);
                        (this.elementType as RECurveType).GeometryCable.FrictionConstantUnit = ExtractUnit(cohesionString);
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Cohesion value could not be read.");

                    }

                    // Anchor values must match a key exactly, such as "START". An unknown value
                    // leaves AnchorType unchanged without any warning. Bar_End below works the
                    // same way.
                    if (this.DataFromFile.TryGetValue("Active_Anchor", out string anchorString))
                    {
                        if (ReAnchorMap.TryGetValue(anchorString, out REAnchorType reanchor))
                        {
                            (this.elementType as RECurveType).GeometryCable.AnchorType = reanchor;
                        }
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Active_Anchor value could not be read.");

                    }

                    if (this.DataFromFile.TryGetValue("Bar_End", out string barString))
                    {
                        if (REBarEndMap.TryGetValue(barString, out REBarEnd reEnd))
                        {
                            (this.elementType as RECurveType).GeometryCable.BarEnd = reEnd;
                        }
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Bar_End value could not be read.");
                    }


                    if (this.DataFromFile.TryGetValue("Max_Bond_Strength", out string maxbondString))
                    {
                        (this.elementType as RECurveType).GeometryCable.MaxBondStrength = ConvertToDouble(maxbondString);
                        (this.elementType as RECurveType).GeometryCable.MaxBondStrengthUnit = ExtractUnit(maxbondString);
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Max_Bond_Strength value could not be read.");
                    }

                    // The function name carries the entry's Id, so Id "7" gives
                    // "Function_for_Bond_Strength_7". The new function is also added to the global
                    // function list, and each dependency function below is named and stored the
                    // same way.
                    if (this.DataFromFile.TryGetValue("Function_for_Bond_Slip", out string funcString))
                    {
                        AmFunction amFunc = CreateFunction("Function_for_Bond_Strength_" + this.DataFromFile["Id"], funcString, "Strength", "MPa", "Stress", null);
                        (this.elementType as RECurveType).GeometryCable.FunctionForBondStrength = amFunc;
                        DataCenter.Instance.AmFunctions.Add(amFunc);
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Function_for_Bond_Slip could not be read.");
                    }
                    // Only "1" activates the dependency. The flag stays true even when the
                    // function field is missing, in which case only a warning is logged.
                    if (this.DataFromFile.TryGetValue("Activate_temperature_dependancy", out string tempString) && tempString == "1")
                    {
                        (this.elementType as RECurveType).GeometryCable.IsActiveTemperature = true;
                        if (this.DataFromFile.TryGetValue("Function_temperature_dependancy", out string funcTemp))
                        {
                            AmFunction amFunc = CreateFunction("Function_for_temperature_dependancy_" + this.DataFromFile["Id"], funcTemp, "Temperature", "°C", "Coefficient", null);
                            (this.elementType as RECurveType).GeometryCable.FunctionForTemperature = amFunc;
                            DataCenter.Instance.AmFunctions.Add(amFunc);
                        }
                        else
                        {
                            ActiveState.Log.Warning("Read warning", "Function_temperature_dependancy could not be read.");
                        }
                    }
                    if (this.DataFromFile.TryGetValue("Activate_corrosion_dependancy", out string corString) && corString == "1")
                    {
                        (this.elementType as RECurveType).GeometryCable.IsActiveCorrosion = true;
                        if (this.DataFromFile.TryGetValue("Function_corrosion_dependancy", out string funcCor))
                        {
                            AmFunction amFunc = CreateFunction("Function_for_corrosion_dependancy_" + this.DataFromFile["Id"], funcCor, "Corrosion", null, "Coefficient", null);
                            (this.elementType as RECurveType).GeometryCable.FunctionForCorrosion = amFunc;
                            DataCenter.Instance.AmFunctions.Add(amFunc);
                        }
                        else
                        {
                            ActiveState.Log.Warning("Read warning", "Function_corrosion_dependancy could not be read.");
                        }
                    }
                    if (this.DataFromFile.TryGetValue("Activate_location_dependancy", out string locString) && locString == "1")
                    {
                        (this.elementType as RECurveType).GeometryCable.IsActiveLocation = true;
                        if (this.DataFromFile.TryGetValue("Function_location_dependancy", out string funcLoc))
                        {
                            AmFunction amFunc = CreateFunction("Function_for_Location_dependancy_" + this.DataFromFile["Id"], funcLoc, "Location", "m", "Coefficient", null);
                            (this.elementType as RECurveType).GeometryCable.FunctionForLocation = amFunc;
                            DataCenter.Instance.AmFunctions.Add(amFunc);
                        }
                        else
                        {
                            ActiveState.Log.Warning("Read warning", "Function_Location_dependancy could not be read.");
                        }
                    }
                    if (this.DataFromFile.TryGetValue("Bar_Perimeter", out string perimeString))
                    {
                        (this.elementType as RECurveType).GeometryCable.ReinforcementPerimeter = ConvertToDouble(perimeString);
                        (this.elementType as RECurveType).GeometryCable.ReinforcementPerimeterUnit = ExtractUnit(perimeString);
                    }
                    else
                    {
                        ActiveState.Log.Warning("Read warning", "Bar_Perimeter could not be read.");
                    }
                }
                else
                {
                    // Any other Geom_Type text falls back to a perfect-bond truss with no area or
                    // other fields read.
                    this.elementType.Geometry = new GeometryTruss(this.elementType);
                    (this.elementType as RECurveType).ReBondType = REBondType.PerfectBond;
                }
            }
            else
            {
                // The message reads MaterialName with the indexer, so that key must exist here as
                // well.
                ActiveState.Log.Error("Geom Type not found in " + this.DataFromFile["MaterialName"]);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reached through Idealisation SPRING or the spring material prototype. Spring_Type is
        /// matched ignoring case, and each kind sets the element class, geometry, FE type and
        /// target object together.
        /// </summary>
        private bool LoadSpring()
        {
            if (this.DataFromFile.TryGetValue("Spring_Type", out string springType))
            {
                // "CCSpring", "ccspring" and "CCSPRING" all match. The point, line and plane
                // spring kinds differ only in the classes, FE type and target object kind.
                if (springType.ToUpper() == "CCSPRING")
                {
                    this.elementType          = new SpringPointType();
                    this.elementType.Geometry = new GeometryPointSpring(this.elementType);
                    this.elementType.PreferredFeType = FeType.CCSpring;
                    this.elementType.TargetGmType = GmObjectType.Point;
                    return true;
                }

                if (springType.ToUpper() == "CCLINESPRING")
                {
                    this.elementType              = new SpringCurveType();
                    this.elementType.Geometry     = new GeometryCurveSpring(this.elementType);
                    this.elementType.PreferredFeType = FeType.CCLineSpring;
                    this.elementType.TargetGmType = GmObjectType.Curve;
                    return true;
                }

                if (springType.ToUpper() == "CCPLANESPRING")
                {
                    this.elementType = new SpringSurfaceType();
                    this.elementType.Geometry = new GeometrySurfaceSpring(this.elementType);
                    this.elementType.PreferredFeType = FeType.CCPlaneSpring;
                    this.elementType.TargetGmType    = GmObjectType.Surface;
                    return true;
                }

                ActiveState.Log.Error("Unknown spring type");
                return false;
            }

            // A missing Spring_Type returns false without logging, while an unknown value logs an
            // error first.
            return false;
        }
        /// <summary>
        /// This reads the raw Idealisation field, not the remapped one, so it ignores both the
        /// upper-casing and the space-type remapping. "3D" gives a 3D interface even outside the
        /// Atena3D space. Only the exact texts "3D" and "PLANE_STRESS" create a type.
        /// </summary>
        private bool LoadInterface()
        {
            if (DataFromFile.TryGetValue("Idealisation", out string idea))
            {
                if (idea == "3D")
                {
                    this.elementType = new Interface3DType();
                    this.elementType.Geometry = new Geometry3D(this.elementType);
                    this.elementType.TargetGmType = GmObjectType.Interface3d;
                    return true;
                }
                else if (idea == "PLANE_STRESS")
                {
                    this.elementType = new Interface2DType();
                    this.elementType.Geometry = new Geometry2D(this.elementType);
                    this.elementType.TargetGmType = GmObjectType.Interface2d;
                    // Only the 2D interface reads a thickness, using the same field and rules as
                    // Load2DSolid.
                    if (DataFromFile.TryGetValue("Element_Thickness", out string thicck))
                    {
                        (this.elementType.Geometry as Geometry2D).Thickness = ConvertToDouble(thicck);
                        (this.elementType.Geometry as Geometry2D).ThicknessUnit = ExtractUnit(thicck);
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each flag is cleared the first time its change notice is shown. Because they are static,
        /// one notice covers every instance and every entry for as long as the flag stays false.
        /// </summary>
        static bool AhmadElement = true;
        static bool ShellBrick16 = true;
        static bool ShellWedge12 = true;
        static bool ShellBrick8 = true;
        static bool ShellWedge6 = true;
        static bool ShellQuad4 = true;
        static bool ShellTriangle3 = true;
        /// <summary>
        /// Keys are upper case to match the upper-cased Geom_Type, and a lookup must match the
        /// whole value exactly.
        /// </summary>
        static Dictionary<string, REBondType> ReBondTypeMap = new Dictionary<string, REBondType>()
        {
            { "NORMAL", REBondType.PerfectBond },
            { "BAR_WITH_BOND", REBondType.Bond },
            { "CABLE", REBondType.ExternalCable },
            { "BAR_WITH_MEMORY_BOND", REBondType.CyclicBond },
            { "INTERNAL_CABLE", REBondType.UnbondedTendon }
        };

        /// <summary>
        /// Keys mix upper and lower case and are compared with the raw Bar_End text, so
        /// "FIXED_START" does not match.
        /// </summary>
        static Dictionary<string, REBarEnd> REBarEndMap = new Dictionary<string, REBarEnd>()
        {
            { "Fixed_START", REBarEnd.FixedStart },
            { "Fixed_END", REBarEnd.FixedEnd },
            { "Fixed_BOTH", REBarEnd.FixedBoth },
            { "Fixed_NONE", REBarEnd.FixedNone }
        };

        /// <summary>
        /// Compared with the raw Active_Anchor text, so only upper-case values such as "BOTH" are
        /// recognised.
        /// </summary>
        static Dictionary<string, REAnchorType> ReAnchorMap = new Dictionary<string, REAnchorType>()
        {
            { "START", REAnchorType.Start },
            { "END", REAnchorType.End },
            { "BOTH", REAnchorType.Both }
        };

    }
}
