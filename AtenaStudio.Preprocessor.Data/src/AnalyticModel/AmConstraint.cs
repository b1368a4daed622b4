/*
 * Models a constraint (support) condition on analytic-model geometry: which degrees of freedom are
 * fixed, in which coordinate system, how the condition shows in the parameters grid, and how it is
 * written to the analysis input text and to and from project XML. Setting Vector derives three
 * coefficients F1 to F3, scaled so that the first nonzero component among X, Y and Z gets -1. For
 * inclined-plane and inclined-line supports, InpString divides pairs of these coefficients to
 * build the complex support equations. The coordinate system and the X/Y/Z flags drive
 * BaseParameters, VectorDirections and the Global branch of InpString, so their setters also raise
 * a BaseParameters change. Serialize and DeserializeFrom share the same attribute names, and
 * DeserializeFrom applies Vector before the stored coefficients, so saved F values replace the
 * derived ones.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Common;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// Analytic model preprocessor class AmConstraint which represents constraint condition
    /// </summary>
    [SerializeName("AmConstraint")]
    [ClassDisplayString("Constraint condition")]
    public sealed class AmConstraint : AmCondition, IBcHasInclinedLCS
    {
        #region Public constructor

        /// <summary>
        /// Constructor of AmConstraint
        /// </summary>
        /// <param name="subjectType">Condition subject type</param>
        public AmConstraint(ConditionSubject subjectType) :
            base(subjectType, ConditionType.Constraint)
        {
            // Constraint conditions are drawn with the badge symbol; the condition type is fixed
            // to Constraint through the base constructor.
            SymbolType = GraphicsSymbols.GraphicsSymbolType.Badge;
        }

        /// <summary>
        /// Copy constructor of AmConstraint class
        /// </summary>
        /// <param name="constraint">AmConstraint to clone from</param>
        /// <param name="cloneType">Clone type</param>
        public AmConstraint(AmConstraint constraint, CloneTypes cloneType)
            : base(constraint, cloneType)
        {
            // Fields are copied directly rather than through the setters, so no change
            // notifications are raised. The F coefficients are taken exactly as stored and are not
            // recomputed from the copied vector.
            _coordinateSystem = constraint.CoordinateSystem;
            _activateConstraintX = constraint.ActivateConstraintX;
            _activateConstraintY = constraint.ActivateConstraintY;
            _activateConstraintZ = constraint.ActivateConstraintZ;
            _definitionByVector = constraint.DefinitionByVector;
            _vector = constraint.Vector;
            _f1Coefficient = constraint.F1Coefficient;
            _f2Coefficient = constraint.F2Coefficient;
            _f3Coefficient = constraint.F3Coefficient;
            // DisplacementDirection is an auto-property, so this is the only member copied through
            // its property.
            DisplacementDirection = constraint.DisplacementDirection;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Coordinate system in which the constraint condition is defined
        /// </summary>
        public BcCoordinateSystem CoordinateSystem
        {
            get
            {
                return _coordinateSystem;
            }
            set
            {
                // BaseParameters text depends on the coordinate system, so a change notification
                // for it follows only when SetProperty reports that the value actually changed.
                if (SetProperty(ref _coordinateSystem, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Flag which determines if the constraint will be set in X direction, 
        /// in local coordinate system
        /// </summary>
        public bool ActivateConstraintX
        {
            get
            {
                return _activateConstraintX;
            }
            set
            {
                // The X flag is part of the BaseParameters text in the Global case, so the grid
                // summary is refreshed when the flag changes.
                if (SetProperty(ref _activateConstraintX, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Flag which determines if the constraint will be set in Y direction, 
        /// in local coordinate system
        /// </summary>
        public bool ActivateConstraintY
        {
            get
            {
                return _activateConstraintY;
            }
            set
            {
                // Same rule as X: a change to the Y flag refreshes the BaseParameters summary.
                if (SetProperty(ref _activateConstraintY, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Flag which determines if the constraint will be set in Z direction, 
        /// in local coordinate system
        /// </summary>
        public bool ActivateConstraintZ
        {
            get
            {
                return _activateConstraintZ;
            }
            set
            {
                // Same rule as X: a change to the Z flag refreshes the BaseParameters summary.
                if (SetProperty(ref _activateConstraintZ, value))
                {
                    RaisePropertyChanged(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Flag which determines if the constraint is defined by vector
        /// </summary>
        public bool DefinitionByVector
        {
            get
            {
                return _definitionByVector;
            }
            set 
            {
                // Stored with a plain SetProperty call; unlike the coordinate system and the
                // flags, this flag raises no BaseParameters notification.
                SetProperty(ref _definitionByVector, value);
            }
        }

        /// <summary>
        /// Constraint vector
        /// </summary>
        public CcVector3d Vector
        {
            get
            {
                return _vector;
            }
            set
            {
                // The coefficients are recomputed only when the new vector differs from the stored
                // one. The division branches check X, then Y, then Z, and the first nonzero
                // component becomes the divisor with coefficient -1.
                if (_vector != value)
                {
                    _vector = value;

                    // Calculate coefficients f1, f2 and f3
                    if (_vector.X != 0) 
                    {
                        // Example: vector (2, 4, 6) has X nonzero, giving F1 = -1, F2 = 4/2 = 2,
                        // F3 = 6/2 = 3.
                        F1Coefficient = -1;
                        F2Coefficient = _vector.Y / _vector.X;
                        F3Coefficient = _vector.Z / _vector.X;
                    }
                    else if (_vector.Y != 0)
                    {
                        // Reached only when X is zero. Example: vector (0, 5, 10) gives F1 = 0, F2
                        // = -1, F3 = 2.
                        F1Coefficient = _vector.X / _vector.Y;
                        F2Coefficient = -1;
                        F3Coefficient = _vector.Z / _vector.Y;
                    }
                    else if (_vector.Z != 0)
                    {
                        // Reached only when X and Y are both zero. Example: vector (0, 0, 5) gives
                        // F1 = 0, F2 = 0, F3 = -1.
                        F1Coefficient = _vector.X / _vector.Z;
                        F2Coefficient = _vector.Y / _vector.Z;
                        F3Coefficient = -1;
                    }
                    else
                    {
                        // A zero vector leaves no divisor, so all three coefficients are set to
                        // zero.
                        F1Coefficient = 0;
                        F2Coefficient = 0;
                        F3Coefficient = 0;
                    }

                    // Notifications for all three coefficients are raised explicitly after the
                    // assignments, in addition to whatever the coefficient setters raise through
                    // SetProperty.
                    RaisePropertyChanged(() => F1Coefficient);
                    RaisePropertyChanged(() => F2Coefficient);
                    RaisePropertyChanged(() => F3Coefficient);
                }
            }
        }

        /// <summary>
        /// Constraint f1 coefficient
        /// </summary>
        public double F1Coefficient
        {
            get
            {
                return _f1Coefficient;
            }
            set
            {
                // Also written by the Vector setter and by deserialization. InpString divides by
                // this value when the displacement direction is ux.
                SetProperty(ref _f1Coefficient, value);
            }
        }

        /// <summary>
        /// Constraint f2 coefficient
        /// </summary>
        public double F2Coefficient
        {
            get
            {
                return _f2Coefficient;
            }
            set
            {
                // Divisor in InpString when the displacement direction is uy.
                SetProperty(ref _f2Coefficient, value);
            }
        }

        /// <summary>
        /// Constraint f3 coefficient
        /// </summary>
        public double F3Coefficient
        {
            get
            {
                return _f3Coefficient;
            }
            set
            {
                // Divisor in InpString when the displacement direction is uz.
                SetProperty(ref _f3Coefficient, value);
            }
        }

        /// <summary>
        /// Constraint direction for definition by inclined plane or by inclined line
        /// </summary>
        public DisplacementDirection DisplacementDirection { get; set; }

        /// <summary>
        /// Constraint direction for definition by inclined plane or by inclined line
        /// </summary>
        public DisplacementDirection IDisplacementDirection
        {
            get
            {
                // Read-only view of DisplacementDirection under a second name; it has no separate
                // storage.
                return this.DisplacementDirection;
            }
        }

        /// <summary>
        /// Specific property for analysis conditions -> direction of constraint force
        /// </summary>
        public override List<CcVector3d> VectorDirections
        {
            get
            {
                // Only the three X/Y/Z activation flags are passed to the shared base helper, and
                // the remaining three arguments are null.
                return SetupVectorDirections(
                    ActivateConstraintX,
                    ActivateConstraintY,
                    ActivateConstraintZ,
                    null,
                    null,
                    null);
            }
        }

        // 287065
        /// <summary>
        /// When true, it is shown all properties in Vector direction column in 
        /// Parameters grid.
        /// </summary>
        public override bool RepresentVectorDirectionWithMoreSymbols
        {
            get
            {
                // The extra symbols are shown only for the Global coordinate system, which is also
                // the only case in which the per-axis flags appear in BaseParameters.
                return CoordinateSystem == BcCoordinateSystem.Global;
            }
        }

        /// <summary>
        /// Override property for representing base parameters
        /// </summary>
        public override string BaseParameters
        {
            get
            {
                // For Global, the active axes are listed after the system name. Example: X and Y
                // active gives "Global: X, Y, ", which Trim turns into "Global: X, Y," and
                // TrimEnd(',') turns into "Global: X, Y". With no axis active the result is
                // "Global:".
                if (CoordinateSystem == BcCoordinateSystem.Global)
                {
                    return string.Format(
                        "{0}: {1}{2}{3}",
                        this.CoordinateSystem,
                        ActivateConstraintX ? "X, " : string.Empty,
                        ActivateConstraintY ? "Y, " : string.Empty,
                        ActivateConstraintZ ? "Z" : string.Empty)
                        .Trim()
                        .TrimEnd(',');
                }
                else
                {
                    // Inclined systems show only the coordinate-system name, because their
                    // direction lives in the coefficients rather than in the flags.
                    return this.CoordinateSystem.ToString();
                }
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Set generic validation rules for all analytical conditions.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();

            // Constraint-specific rules are appended after the base rules have been set up, so
            // both sets apply.
            _rules.Append(AmConditionConstants.RulesConstraint);
        }

        /// <summary>
        /// Set headers for properties
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
        }

        /// <summary>
        /// Set default values for properties.
        /// </summary>
        protected override void SetDefault()
        {
            // Fills properties from the constraint default-value set.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesConstraint);
        }
        /// <summary>
        /// Create clone using given clone type
        /// </summary>
        /// <param name="cloneType"><see cref="CloneTypes"/></param>
        /// <returns><see cref="AmCondition"/></returns>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            // Cloning goes through the copy constructor, so the clone shares the same
            // field-by-field copy rules.
            return new AmConstraint(this, cloneType);
        }

        /// <summary>
        /// Convert object to Inp format
        /// </summary>
        /// <returns>Represented object in Inp format as string</returns>
        public override string InpString()
        {
            StringBuilder stringBuilder = new StringBuilder();

            // The common header for this condition type is written before any support lines.
            InpStringHeader(this.ConditionType, stringBuilder);

            // This is the project-wide numeric format string. It is spliced into the placeholders
            // below as "{0:" + format + "}" to control how the coefficient ratios are printed.
            string valuesFormat = ProjectSettings.Instance.InpValuesFormat;

            // Geometry is processed in ascending Id order, so the generated text is stable between
            // runs.
            foreach (GmObject assignedGeometryElement in this.AssignedGeometry.OrderBy(g => g.Id))
            {
                // Geometry is written when the condition may be assigned only to selections or
                // when an element type can be resolved for it. Otherwise a missing-element-type
                // entry is written instead.
                if (CanAssignOnlyToSelection || GetGeometryWithElType(assignedGeometryElement) != null)
                {
                    // 400680 - TDATA in the default TDATA file doesn't work -> use extra TDATA file
                    string extraTdataString = string.Empty;
                    // The "_&T" suffix is appended inside the quoted selection name for geometry
                    // that is not a point, not a surface with a macro-element selection name, and
                    // either has no AmSelection or is not restricted to selection-only assignment.
                    if (assignedGeometryElement.GmObjectType != GmObjectType.Point &&
                        ((assignedGeometryElement as GmSurface)?.MacroElementSelectionName == null) &&
                        ((assignedGeometryElement.AmSelection == null) || !CanAssignOnlyToSelection))
                        extraTdataString = "_&T";

                    // Global constraints become one SUPPORT SIMPLE line per active axis, each
                    // fixing that dof to 0.00.
                    if (CoordinateSystem == BcCoordinateSystem.Global)
                    {
                        // Selection operation __SELECTION__ is allowed only when selecting points
                        // in any other selection, the operations "FROMPOINTS" and "TOPOINTS" are allowed
                        if (ActivateConstraintX)
                        {
                            // dof 1 corresponds to the X flag.
                            stringBuilder.FormatInvariantAppendLine(
                               "   SUPPORT SIMPLE SELECTION \"{0}{1}\" dof 1 const 0.00",
                               assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                               extraTdataString);
                        }
                        if (ActivateConstraintY)
                        {
                            // dof 2 corresponds to the Y flag.
                            stringBuilder.FormatInvariantAppendLine(
                                "   SUPPORT SIMPLE SELECTION \"{0}{1}\" dof 2 const 0.00",
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);
                        }
                        // The Z dof is written only in a 3D project, even when the Z flag is set.
                        if ((ActivateConstraintZ) && (PreProject.Instance.SpaceType == SpaceType.Atena3D))
                        {
                            stringBuilder.FormatInvariantAppendLine(
                                "   SUPPORT SIMPLE SELECTION \"{0}{1}\" dof 3 const 0.00",
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);
                        }
                    }
                    else if (CoordinateSystem == BcCoordinateSystem.InclinedPlane)
                    {
                        // Selection operation __SELECTION__ is allowed only when selecting points
                        // in any other selection, the operations "FROMPOINTS" and "TOPOINTS" are allowed

                        stringBuilder.FormatInvariantAppendLine(
                           "   SUPPORT COMPLEX          // inclined plane");
                        // An inclined plane produces one SUPPORT COMPLEX block. The master line
                        // starts here and stays open until the dof terms and "VALUE 0.0" are
                        // appended below.
                        stringBuilder.FormatInvariantAppend(
                           "      master node SELECTION \"{0}{1}\" ",
                           assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                           extraTdataString);

                        // definition dof of master node:
                        if (this.DisplacementDirection == DisplacementDirection.ux)
                        {
                            // For ux, each other dof whose coefficient is nonzero gets the factor
                            // -Fi/F1. Example: vector (2, 4, 6) gives F1 = -1, F2 = 2, F3 = 3, so
                            // the line ends "dof 2 * 2 dof 3 * 3 VALUE 0.0" (shown before
                            // formatting).
                            if (F2Coefficient != 0)
                            {
                                stringBuilder.FormatInvariantAppend("dof 2 * {0:" + valuesFormat + "} ", -1 * F2Coefficient / F1Coefficient);
                            }
                            if (F3Coefficient != 0)
                            {
                                stringBuilder.FormatInvariantAppend("dof 3 * {0:" + valuesFormat + "} ", -1 * F3Coefficient / F1Coefficient);
                            }
                            // Closes the master line that was built up with Append calls.
                            stringBuilder.FormatAppendLine("VALUE 0.0");

                            // The slave is the same selection on dof 1, the direction whose
                            // coefficient served as divisor.
                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node  SELECTION \"{0}{1}\" dof 1 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);
                        }
                        else if (this.DisplacementDirection == DisplacementDirection.uy)
                        {
                            // For uy, the terms use -F1/F2 and -F3/F2, skipping zero coefficients.
                            if (F1Coefficient != 0)
                            {
                                stringBuilder.FormatInvariantAppend("dof 1 * {0:" + valuesFormat + "} ", -1 * F1Coefficient / F2Coefficient);
                            }
                            if (F3Coefficient != 0)
                            {
                                stringBuilder.FormatInvariantAppend("dof 3 * {0:" + valuesFormat + "} ", -1 * F3Coefficient / F2Coefficient);
                            }
                            stringBuilder.FormatAppendLine("VALUE 0.0");

                            // The slave fixes dof 2, matching the uy direction.
                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node  SELECTION \"{0}{1}\" dof 2 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);
                        }
                        else if (this.DisplacementDirection == DisplacementDirection.uz)
                        {
                            // For uz, the terms use -F1/F3 and -F2/F3, skipping zero coefficients.
                            if (F1Coefficient != 0)
                            {
                                stringBuilder.FormatInvariantAppend("dof 1 * {0:" + valuesFormat + "} ", -1 * F1Coefficient / F3Coefficient);
                            }
                            if (F2Coefficient != 0)
                            {
                                stringBuilder.FormatInvariantAppend("dof 2 * {0:" + valuesFormat + "} ", -1 * F2Coefficient / F3Coefficient);
                            }
                            stringBuilder.FormatAppendLine("VALUE 0.0");

                            // The slave fixes dof 3, matching the uz direction.
                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node  SELECTION \"{0}{1}\" dof 3 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);
                        }
                    }
                    else if (CoordinateSystem == BcCoordinateSystem.InclinedLine)
                    {
                        // Selection operation __SELECTION__ is allowed only when selecting points
                        // in any other selection, the operations "FROMPOINTS" and "TOPOINTS" are allowed

                        // definition dof of master node:
                        stringBuilder.FormatInvariantAppendLine(
                            "   SUPPORT COMPLEX          // inclined line");
                        // An inclined line produces two SUPPORT COMPLEX blocks, one per remaining
                        // dof. Each block ties the chosen direction's dof on the master to one
                        // other dof on the slave.
                        if (this.DisplacementDirection == DisplacementDirection.ux)
                        {
                            // First block for ux relates dof 1 to dof 2 with factor -F2/F1.
                            // Example: F1 = -1 and F2 = 2 give factor 2.
                            stringBuilder.FormatInvariantAppendLine(
                                "      master node SELECTION \"{0}{1}\" dof 1 * {2:" + valuesFormat + "} ", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString,
                                -1 * F2Coefficient / F1Coefficient);

                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node  SELECTION \"{0}{1}\" dof 2 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);


                            // Second block for ux relates dof 1 to dof 3 with factor -F3/F1. This
                            // term is written even when F3 is zero, unlike in the plane case.
                            stringBuilder.FormatInvariantAppendLine(
                                "   SUPPORT COMPLEX");
                            stringBuilder.FormatInvariantAppendLine(
                                "      master node SELECTION \"{0}{1}\" dof 1 * {2:" + valuesFormat + "} ", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString,
                                -1 * F3Coefficient / F1Coefficient);

                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node  SELECTION \"{0}{1}\" dof 3 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);
                        }
                        else if (this.DisplacementDirection == DisplacementDirection.uy)
                        {
                            // First block for uy relates dof 2 to dof 1 with factor -F1/F2.
                            stringBuilder.FormatInvariantAppendLine(
                                "      master node SELECTION \"{0}{1}\" dof 2 * {2:" + valuesFormat + "} ", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString,
                                -1 * F1Coefficient / F2Coefficient);

                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node  SELECTION \"{0}{1}\" dof 1 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);



                            // Second block for uy relates dof 2 to dof 3 with factor -F3/F2.
                            stringBuilder.FormatInvariantAppendLine(
                                "   SUPPORT COMPLEX");
                            stringBuilder.FormatInvariantAppendLine(
                                "      master node SELECTION \"{0}{1}\" dof 2 * {2:" + valuesFormat + "} ", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString,
                                -1 * F3Coefficient / F2Coefficient);

                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node SELECTION \"{0}{1}\" dof 3 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);
                        }
                        else if (this.DisplacementDirection == DisplacementDirection.uz)
                        {
                            // First block for uz relates dof 3 to dof 1 with factor -F1/F3.
                            stringBuilder.FormatInvariantAppendLine(
                                "      master node SELECTION \"{0}{1}\" dof 3 * {2:" + valuesFormat + "} ", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString,
                                -1 * F1Coefficient / F3Coefficient);

                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node  SELECTION \"{0}{1}\" dof 1 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);


                            // Second block for uz relates dof 3 to dof 2 with factor -F2/F3.
                            stringBuilder.FormatInvariantAppendLine(
                                "   SUPPORT COMPLEX");
                            stringBuilder.FormatInvariantAppendLine(
                                "      master node SELECTION \"{0}{1}\" dof 3 * {2:" + valuesFormat + "} ", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString,
                                -1 * F2Coefficient / F3Coefficient);

                            stringBuilder.FormatInvariantAppendLine(
                                "      slave node  SELECTION \"{0}{1}\" dof 2 VALUE 0.0", 
                                assignedGeometryElement.SelectionName(CanAssignOnlyToSelection),
                                extraTdataString);
                        }
                    }
                }
                else
                {
                    // Writes the base class's entry for geometry that has no resolvable element
                    // type.
                    InpStringMissingElType(assignedGeometryElement, stringBuilder);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Write the Serialize information into xml format for later deserialization
        /// </summary>
        /// <param name="writer">Xml Writer</param>
        public override void Serialize(XmlWriter writer)
        {
            // The element name comes from the SerializeName attribute found on the runtime type.
            // For this class it is "AmConstraint".
            var AttributeExt = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType(), true);
            writer.WriteStartElement(AttributeExt.Name);
            // Base attributes are written first, inside the same element, before the
            // constraint-specific ones.
            base.Serialize(writer);
            writer.WriteAttributeString("CoordinateSystem", CoordinateSystem.ToString());
            writer.WriteAttributeString("DefinitionByVector", DefinitionByVector.ToString());
            // The vector is written only when it differs from CcVector3d.Unset. On load, a missing
            // Vector attribute therefore leaves the vector as it was.
            if (Vector != CcVector3d.Unset)
            {
                writer.WriteAttributeString("Vector", new[] { Vector.X, Vector.Y, Vector.Z }.ToStringSeparatedByComma());
            }
            // Coefficients are written with invariant formatting, so files read the same in any
            // culture. They are saved separately from the vector, which keeps values entered
            // directly.
            writer.WriteAttributeString("F1Coefficient", F1Coefficient.ToInvariantString());            
            writer.WriteAttributeString("F2Coefficient", F2Coefficient.ToInvariantString());
            writer.WriteAttributeString("F3Coefficient", F3Coefficient.ToInvariantString());
            // Attribute names ActivateX/Y/Z differ from the property names and must stay in step
            // with DeserializeFrom.
            writer.WriteAttributeString("ActivateX", ActivateConstraintX.ToString());
            writer.WriteAttributeString("ActivateY", ActivateConstraintY.ToString());
            writer.WriteAttributeString("ActivateZ", ActivateConstraintZ.ToString());
            writer.WriteAttributeString("DisplacementDirection", DisplacementDirection.ToString());
            writer.WriteEndElement();
        }

        #endregion

        #region Static methods

        /// <summary>
        /// Create an instance of this object from xml element (deserialization)
        /// </summary>
        /// <param name="element">Xml element from which is created this object</param>
        /// <returns>The newly created instance of the object. null if creation was not successful</returns>
        public static AmConstraint DeserializeFromProject(XElement element)
        {
            ConditionSubject subjectType;
            // Returns null when the constructor parameters cannot be read from the element, so no
            // partly built object is returned.
            if (!TryDeserializeConstructorParameters(element, out subjectType))
            {
                return null;
            }

            AmConstraint amConstraint = new AmConstraint(subjectType);
            // The new instance is filled in from the same element after construction.
            amConstraint.DeserializeFrom(element);
            return amConstraint;
        }
        
        /// <summary>
        /// Convert the serialized xml element into this class
        /// </summary>
        /// <param name="element">Element to convert from</param>
        public override void DeserializeFrom(XElement element)
        {
            // Base attributes are read first, mirroring Serialize. Each attribute below is
            // optional, and a missing or unparsable value leaves the current property unchanged.
            base.DeserializeFrom(element);

            // Coordinate system
            XAttribute attribute = element.Attribute("CoordinateSystem");
            BcCoordinateSystem coordinateSystem;
            if (attribute != null && attribute.Value.TryParse(out coordinateSystem, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                // Assigned through the property, so a BaseParameters notification follows when the
                // value changes.
                CoordinateSystem = coordinateSystem;
            }

            // Definition by vector
            attribute = element.Attribute("DefinitionByVector");
            bool definitionByVector;
            if (attribute != null && attribute.Value.TryParse(out definitionByVector, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                DefinitionByVector = definitionByVector;
            }

            // Vector
            attribute = element.Attribute("Vector");
            double[] vectorValues;
            if (attribute != null && attribute.Value.TryParseArraySeparatedByComma(out vectorValues, (MessageDisplayType.MLCenter | MessageDisplayType.Box)))
            {
                // A vector needs exactly three comma-separated values. Any other count reports an
                // error and leaves Vector unchanged.
                if (vectorValues.Length != 3)
                {
                    RegularMessages.ErrorWrongNumberOfValues(vectorValues.Length, 3, (MessageDisplayType.MLCenter | MessageDisplayType.Box));
                }
                else
                {
                    // Setting Vector recomputes F1 to F3. This happens before the coefficient
                    // attributes are read, so the saved coefficients then replace the computed
                    // ones.
                    Vector = new CcVector3d(vectorValues[0], vectorValues[1], vectorValues[2]);
                }
            }

            // F1 coefficient
            attribute = element.Attribute("F1Coefficient");
            double f1Coefficient;
            if (attribute != null && attribute.Value.TryParse(out f1Coefficient, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                // Overrides the F1 computed by the Vector setter when the attribute is present.
                F1Coefficient = f1Coefficient;
            }

            // F2 coefficient
            attribute = element.Attribute("F2Coefficient");
            double f2Coefficient;
            if (attribute != null && attribute.Value.TryParse(out f2Coefficient, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                // Overrides the F2 computed by the Vector setter when the attribute is present.
                F2Coefficient = f2Coefficient;
            }

            // F3 coefficient
            attribute = element.Attribute("F3Coefficient");
            double f3Coefficient;
            if (attribute != null && attribute.Value.TryParse(out f3Coefficient, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                // Overrides the F3 computed by the Vector setter when the attribute is present.
                F3Coefficient = f3Coefficient;
            }

            // Activate in X
            attribute = element.Attribute("ActivateX");
            bool activateX;
            if (attribute != null && attribute.Value.TryParse(out activateX, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                // Read from "ActivateX", the name written by Serialize.
                ActivateConstraintX = activateX;
            }

            // Activate in Y
            attribute = element.Attribute("ActivateY");
            bool activateY;
            if (attribute != null && attribute.Value.TryParse(out activateY, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                ActivateConstraintY = activateY;
            }

            // Activate in Z
            attribute = element.Attribute("ActivateZ");
            bool activateZ;
            if (attribute != null && attribute.Value.TryParse(out activateZ, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                ActivateConstraintZ = activateZ;
            }

            // Displacement direction
            attribute = element.Attribute("DisplacementDirection");
            DisplacementDirection displacementDirection;
            if (attribute != null && attribute.Value.TryParse(out displacementDirection, (MessageDisplayType.MLCenter | MessageDisplayType.Box), true))
            {
                // Parsed by enum name, matching the ToString output written by Serialize.
                DisplacementDirection = displacementDirection;
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Coordinate system in which the constraint condition is defined
        /// </summary>
        private BcCoordinateSystem _coordinateSystem;

        /// <summary>
        /// Flag which determines if the constraint will be set in X direction, 
        /// in local coordinate system
        /// </summary>
        private bool _activateConstraintX;

        /// <summary>
        /// Flag which determines if the constraint will be set in Y direction, 
        /// in local coordinate system
        /// </summary>
        private bool _activateConstraintY;

        /// <summary>
        /// Flag which determines if the constraint will be set in Z direction, 
        /// in local coordinate system
        /// </summary>
        private bool _activateConstraintZ;

        /// <summary>
        /// Flag which determines if the constraint is defined by vector
        /// </summary>
        private bool _definitionByVector;

        /// <summary>
        /// Constraint vector
        /// </summary>
        private CcVector3d _vector;

        /// <summary>
        /// Constraint f1 coefficient
        /// </summary>
        private double _f1Coefficient;

        /// <summary>
        /// Constraint f2 coefficient
        /// </summary>
        private double _f2Coefficient;

        /// <summary>
        /// Constraint f3 coefficient
        /// </summary>
        private double _f3Coefficient;

        #endregion
    }
}
