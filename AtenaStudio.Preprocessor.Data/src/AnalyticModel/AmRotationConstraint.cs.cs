/*
 * Models a rotation constraint condition that either fixes the rotational degrees of freedom 4, 5
 * and 6 of assigned geometry in the global system, or ties them together along an inclined plane
 * or line. The inclined cases are driven by three coefficients, F1 to F3, which the Vector setter
 * derives from a direction vector. InpString turns the settings into SUPPORT SIMPLE or SUPPORT
 * COMPLEX lines for each assigned geometry item. Serialize and DeserializeFrom round-trip the same
 * settings as XML attributes. Changes to the coordinate system or the axis flags also raise a
 * change notice for the BaseParameters summary text.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.AnalyticModel.Conditions;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor;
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
    /// The serialize name is read back by Serialize through AttributeHelper, so the XML element is
    /// named AmRotationConstraint.
    /// </summary>
    [SerializeName("AmRotationConstraint")]
    [ClassDisplayString("Rotation constraint condition")]
    public sealed class AmRotationConstraint : AmCondition, IBcHasInclinedLCS
    {
        #region Ctors

        /// <summary>
        /// The constraint starts with all axis flags false, a zero vector and zero coefficients,
        /// unless SetDefault, run by the base, fills them in.
        /// </summary>
        public AmRotationConstraint(ConditionSubject subjectType)
            : base(subjectType, ConditionType.Rotation)
        {
            // Chooses the torus badge symbol used to draw this condition.
            SymbolType = GraphicsSymbolType.Badge_WithTorus;
        }

        /// <summary>
        /// Copies settings from an existing constraint, leaving shared state to the base copy
        /// constructor.
        /// </summary>
        public AmRotationConstraint(AmRotationConstraint rotationConstraint, CloneTypes cloneType)
            : base(rotationConstraint, cloneType)
        {
            // Writes the backing fields directly rather than through the properties. This raises
            // no change notices and does not run the Vector setter, so the copied F1 to F3
            // coefficients are kept as they are.
            _coordinateSystem = rotationConstraint.CoordinateSystem;
            _activateRotationConstraintX = rotationConstraint.ActivateRotationConstraintX;
            _activateRotationConstraintY = rotationConstraint.ActivateRotationConstraintY;
            _activateRotationConstraintZ = rotationConstraint.ActivateRotationConstraintZ;
            _definitionByVector = rotationConstraint.DefinitionByVector;
            _vector = rotationConstraint.Vector;
            _f1Coefficient = rotationConstraint.F1Coefficient;
            _f2Coefficient = rotationConstraint.F2Coefficient;
            _f3Coefficient = rotationConstraint.F3Coefficient;
            // DisplacementDirection is an auto-property, so it is the one value here set through
            // its property.
            DisplacementDirection = rotationConstraint.DisplacementDirection;
        }

        #endregion Ctors

        #region Properties

        /// <summary>
        /// Selects between Global, InclinedPlane and InclinedLine output in InpString and
        /// BaseParameters.
        /// </summary>
        private BcCoordinateSystem _coordinateSystem;

        public BcCoordinateSystem CoordinateSystem
        {
            get { return _coordinateSystem; }
            set
            {
                // SetProperty returns true only when the value really changed, so the summary text
                // is refreshed only then.
                if (SetProperty(ref _coordinateSystem, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        /// <summary>
        /// When the system is global, this flag tells InpString to fix rotation about X, which is
        /// written as dof 4.
        /// </summary>
        private bool _activateRotationConstraintX;

        public bool ActivateRotationConstraintX
        {
            get { return _activateRotationConstraintX; }
            set
            {
                if (SetProperty(ref _activateRotationConstraintX, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        /// <summary>
        /// When the system is global, this flag tells InpString to fix rotation about Y, which is
        /// written as dof 5.
        /// </summary>
        private bool _activateRotationConstraintY;

        public bool ActivateRotationConstraintY
        {
            get { return _activateRotationConstraintY; }
            set
            {
                if (SetProperty(ref _activateRotationConstraintY, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        /// <summary>
        /// When the system is global, this flag tells InpString to fix rotation about Z, which is
        /// written as dof 6.
        /// </summary>
        private bool _activateRotationConstraintZ;

        public bool ActivateRotationConstraintZ
        {
            get { return _activateRotationConstraintZ; }
            set
            {
                if (SetProperty(ref _activateRotationConstraintZ, value))
                    RaisePropertyChanged(() => BaseParameters);
            }
        }

        /// <summary>
        /// Stored and serialized only; no other member shown here reads it.
        /// </summary>
        private bool _definitionByVector;

        public bool DefinitionByVector
        {
            get { return _definitionByVector; }
            set { SetProperty(ref _definitionByVector, value); }
        }

        /// <summary>
        /// Direction that defines the inclined plane or line. Its setter recomputes F1 to F3 from
        /// it.
        /// </summary>
        private CcVector3d _vector;

        public CcVector3d Vector
        {
            get { return _vector; }
            set
            {
                // Recomputes only on a real change. Assigning the same vector again leaves any
                // hand-edited coefficients alone.
                if (_vector != value)
                {
                    _vector = value;

                    // The first nonzero component is scaled to -1 and the other two are divided by
                    // it. For example, (2, 4, 6) gives F1 = -1, F2 = 2 and F3 = 3.
                    if (_vector.X != 0)
                    {
                        F1Coefficient = -1;
                        F2Coefficient = _vector.Y / _vector.X;
                        F3Coefficient = _vector.Z / _vector.X;
                    }
                    else if (_vector.Y != 0)
                    {
                        F1Coefficient = _vector.X / _vector.Y;
                        F2Coefficient = -1;
                        F3Coefficient = _vector.Z / _vector.Y;
                    }
                    else if (_vector.Z != 0)
                    {
                        F1Coefficient = _vector.X / _vector.Z;
                        F2Coefficient = _vector.Y / _vector.Z;
                        F3Coefficient = -1;
                    }
                    else
                    {
                        // A zero vector leaves no pivot, so all three coefficients are cleared.
                        F1Coefficient = 0;
                        F2Coefficient = 0;
                        F3Coefficient = 0;
                    }

                    // Raises the coefficient notices again after the setters above. A setter that
                    // found its value unchanged raises nothing, so these calls still report all
                    // three coefficients.
                    RaisePropertyChanged(() => F1Coefficient);
                    RaisePropertyChanged(() => F2Coefficient);
                    RaisePropertyChanged(() => F3Coefficient);
                }
            }
        }

        /// <summary>
        /// Coefficient for the rotation about X. It can be set on its own, and doing so does not
        /// update Vector.
        /// </summary>
        private double _f1Coefficient;

        public double F1Coefficient
        {
            get { return _f1Coefficient; }
            set { SetProperty(ref _f1Coefficient, value); }
        }

        private double _f2Coefficient;

        public double F2Coefficient
        {
            get { return _f2Coefficient; }
            set { SetProperty(ref _f2Coefficient, value); }
        }

        private double _f3Coefficient;

        public double F3Coefficient
        {
            get { return _f3Coefficient; }
            set { SetProperty(ref _f3Coefficient, value); }
        }

        public RotationDisplacementDirection DisplacementDirection { get; set; }

        /// <summary>
        /// Maps the rotation-specific direction enum to the shared DisplacementDirection enum used
        /// by the IBcHasInclinedLCS interface. Any value other than ux, uy or uz throws.
        /// </summary>
        public DisplacementDirection IDisplacementDirection
        {
            get
            {
                if (DisplacementDirection == RotationDisplacementDirection.ux)
                    return AtenaStudio.Preprocessor.Settings.DisplacementDirection.ux;
                else if (DisplacementDirection == RotationDisplacementDirection.uy)
                    return AtenaStudio.Preprocessor.Settings.DisplacementDirection.uy;
                else if (DisplacementDirection == RotationDisplacementDirection.uz)
                    return AtenaStudio.Preprocessor.Settings.DisplacementDirection.uz;
                else
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Builds the drawn directions from the three axis flags through the base
        /// SetupVectorDirections helper.
        /// </summary>
        public override List<CcVector3d> VectorDirections
        {
            get
            {
                return SetupVectorDirections(ActivateRotationConstraintX,
                                             ActivateRotationConstraintY,
                                             ActivateRotationConstraintZ);
            }
        }

        /// <summary>
        /// Only the global case asks for the extra direction symbols.
        /// </summary>
        public override bool RepresentVectorDirectionWithMoreSymbols
        {
            get { return CoordinateSystem == BcCoordinateSystem.Global; }
        }

        #endregion Properties

        #region Parameters

        /// <summary>
        /// Summary text for the condition. For a global constraint it lists the active axes; for an
        /// inclined one it is just the enum name.
        /// </summary>
        public override string BaseParameters
        {
            get
            {
                // Each active axis adds "X, ", "Y, " or "Z,", and then Trim and TrimEnd(',')
                // remove the trailing separator. With X and Z active, "Global: X, Z," becomes
                // "Global: X, Z". With no axis active, the result is "Global:".
                if (CoordinateSystem == BcCoordinateSystem.Global)
                    return $"{CoordinateSystem}: {(ActivateRotationConstraintX ? "X, " : string.Empty)}{(ActivateRotationConstraintY ? "Y, " : string.Empty)}{(ActivateRotationConstraintZ ? "Z," : string.Empty)}".Trim().TrimEnd(',');
                else
                    return CoordinateSystem.ToString();
            }
        }

        #endregion Parameters

        #region Rules & Other

        /// <summary>
        /// Adds the rotation-specific rule text after the base rules so both are kept.
        /// </summary>
        protected override void SetRules()
        {
            base.SetRules();
            _rules.Append(AmConditionConstants.RulesRotationConstraint);
        }

        /// <summary>
        /// Adds nothing beyond the base labels.
        /// </summary>
        protected override void SetLabels()
        {
            base.SetLabels();
        }

        /// <summary>
        /// Applies the rotation-constraint default value set through the SetDefaultValues
        /// extension.
        /// </summary>
        protected override void SetDefault()
        {
            this.SetDefaultValues(AmConditionConstants.DefaultValuesRotationConstraint);
        }

        #endregion Rules & Other

        #region Copy, Create , Serialization, Inp

        /// <summary>
        /// Clones through the copy constructor, so the copied coefficients are kept rather than
        /// derived again from Vector.
        /// </summary>
        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            return new AmRotationConstraint(this, cloneType);
        }

        /// <summary>
        /// Builds the input text for all assigned geometry: a header, then one block per item
        /// sorted by Id, so the output order is stable.
        /// </summary>
        public override string InpString()
        {
            var inpString = new StringBuilder();
            InpStringHeader(ConditionType, inpString);
            // Number format from the project settings, used for every coefficient written below.
            var format = ProjectSettings.Instance.InpValuesFormat;

            foreach (var item in AssignedGeometry.OrderBy(g => g.Id))
            {
                // When the condition is limited to a selection, the element type check is skipped.
                // Otherwise, geometry without an element type gets the missing-element-type text
                // instead of support lines.
                if (CanAssignOnlyToSelection ||
                    GetGeometryWithElType(item) != null) // if selection do not check elType
                {
                    string elTypeStrSurf = String.Empty;
                    // The suffix is added only for non-point geometry that is not a surface with a
                    // macro-element selection name, and only when the item has no AmSelection or
                    // the condition is not limited to a selection.
                    if (item.GmObjectType != GmObjectType.Point)
                    {
                        if (((item as GmSurface)?.MacroElementSelectionName) == null)
                        {
                            if (item.AmSelection == null || !CanAssignOnlyToSelection)
                                elTypeStrSurf = "_&T";
                        }
                    }

                    if (CoordinateSystem == BcCoordinateSystem.Global)
                    {
                        #region GCS,

                        // In the global case, each active axis fixes one rotational dof to 0.00: X
                        // is dof 4, Y is dof 5 and Z is dof 6. With no axis active, nothing is
                        // written for the item.
                        if (ActivateRotationConstraintX)
                            inpString.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}{1}\" dof 4 const 0.00", item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);

                        if (ActivateRotationConstraintY)
                            inpString.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}{1}\" dof 5 const 0.00", item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);

                        if (ActivateRotationConstraintZ)
                            inpString.FormatInvariantAppendLine("   SUPPORT SIMPLE SELECTION \"{0}{1}\" dof 6 const 0.00", item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);

                        #endregion GCS
                    }
                    else if (CoordinateSystem == BcCoordinateSystem.InclinedPlane)
                    {
                        #region InclinedPlane

                        // An inclined plane becomes one SUPPORT COMPLEX whose master line lists
                        // the weighted other rotational dofs. The dof for the chosen
                        // DisplacementDirection then appears on the slave line with VALUE 0.0.
                        inpString.FormatInvariantAppendLine("   SUPPORT COMPLEX          // inclined plane");
                        inpString.FormatInvariantAppend("      master node SELECTION \"{0}{1}\" ", item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);

                        // For ux, each weight is minus the other coefficient divided by F1. With
                        // F1 = -1, F2 = 2 and F3 = 3, this writes "dof 5 * 2" and "dof 6 * 3".
                        if (DisplacementDirection == RotationDisplacementDirection.ux)
                        {
                            // A term whose coefficient is zero is left out, so a vector along X
                            // produces a master line holding only VALUE 0.0.
                            if (F2Coefficient != 0)
                                inpString.FormatInvariantAppend("dof 5 * {0:" + format + "} ", -1 * F2Coefficient / F1Coefficient);

                            if (F3Coefficient != 0)
                                inpString.FormatInvariantAppend("dof 6 * {0:" + format + "} ", -1 * F3Coefficient / F1Coefficient);

                            // Ends the master line that the FormatInvariantAppend calls above
                            // built piece by piece.
                            inpString.FormatAppendLine("VALUE 0.0");
                            inpString.FormatInvariantAppendLine("      slave node  SELECTION \"{0}{1}\" dof 4 VALUE 0.0", item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);
                        }
                        else if (DisplacementDirection == RotationDisplacementDirection.uy)
                        {
                            if (F1Coefficient != 0)
                                inpString.FormatInvariantAppend("dof 4 * {0:" + format + "} ", -1 * F1Coefficient / F2Coefficient);

                            if (F3Coefficient != 0)
                                inpString.FormatInvariantAppend("dof 6 * {0:" + format + "} ", -1 * F3Coefficient / F2Coefficient);

                            inpString.FormatAppendLine("VALUE 0.0");
                            inpString.FormatInvariantAppendLine("      slave node  SELECTION \"{0}{1}\" dof 5 VALUE 0.0", item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);
                        }
                        else if (DisplacementDirection == RotationDisplacementDirection.uz)
                        {
                            if (F1Coefficient != 0)
                                inpString.FormatInvariantAppend("dof 4 * {0:" + format + "} ", -1 * F1Coefficient / F3Coefficient);

                            if (F2Coefficient != 0)
                                inpString.FormatInvariantAppend("dof 5 * {0:" + format + "} ", -1 * F2Coefficient / F3Coefficient);

                            inpString.FormatAppendLine("VALUE 0.0");
                            inpString.FormatInvariantAppendLine("      slave node  SELECTION \"{0}{1}\" dof 6 VALUE 0.0", item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);
                        }

                        #endregion InclinedPlane
                    }
                    else if (CoordinateSystem == BcCoordinateSystem.InclinedLine)
                    {
                        #region InclinedLine

                        // An inclined line becomes two SUPPORT COMPLEX blocks. Each block links
                        // the dof of the chosen direction to one of the other two rotational dofs.
                        // Unlike the plane case, zero coefficients are still written.
                        inpString.FormatInvariantAppendLine("   SUPPORT COMPLEX          // inclined line");

                        if (DisplacementDirection == RotationDisplacementDirection.ux)
                        {
                            // The ux weights are -(F2/F1) for the pair with dof 5 and -(F3/F1) for
                            // the pair with dof 6. With F1 = -1, F2 = 2 and F3 = 3, these are 2
                            // and 3.
                            inpString.FormatInvariantAppendLine("      master node SELECTION \"{0}{1}\" dof 4 * {2:" + format + "} ",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf, -1 * (F2Coefficient / F1Coefficient));

                            inpString.FormatInvariantAppendLine("      slave node SELECTION \"{0}{1}\" dof 5 VALUE  0.0",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);

                            // Second block, linking dof 4 to dof 6 in the same way.
                            inpString.FormatInvariantAppendLine("   SUPPORT COMPLEX");

                            inpString.FormatInvariantAppendLine("      master node SELECTION \"{0}{1}\" dof 4 * {2:" + format + "} ",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf, -1 * (F3Coefficient / F1Coefficient));

                            inpString.FormatInvariantAppendLine("      slave node SELECTION \"{0}{1}\" dof 6 VALUE  0.0",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);
                        }
                        else if (DisplacementDirection == RotationDisplacementDirection.uy)
                        {
                            // For uy, dof 5 is the master in both blocks, weighted by -(F1/F2)
                            // against dof 4 and by -(F3/F2) against dof 6.
                            inpString.FormatInvariantAppendLine("      master node SELECTION \"{0}{1}\" dof 5 * {2:" + format + "} ",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf, -1 * (F1Coefficient / F2Coefficient));

                            inpString.FormatInvariantAppendLine("      slave node SELECTION \"{0}{1}\" dof 4 VALUE  0.0",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);

                            inpString.FormatInvariantAppendLine("   SUPPORT COMPLEX");

                            inpString.FormatInvariantAppendLine("      master node SELECTION \"{0}{1}\" dof 5 * {2:" + format + "} ",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf, -1 * (F3Coefficient / F2Coefficient));

                            inpString.FormatInvariantAppendLine("      slave node SELECTION \"{0}{1}\" dof 6 VALUE  0.0",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);
                        }
                        else if (DisplacementDirection == RotationDisplacementDirection.uz)
                        {
                            // For uz, dof 6 is the master, weighted by -(F1/F3) against dof 4 and
                            // by -(F2/F3) against dof 5.
                            inpString.FormatInvariantAppendLine("      master node SELECTION \"{0}{1}\" dof 6 * {2:" + format + "} ",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf, -1 * (F1Coefficient / F3Coefficient));

                            inpString.FormatInvariantAppendLine("      slave node SELECTION \"{0}{1}\" dof 4 VALUE  0.0",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);

                            inpString.FormatInvariantAppendLine("   SUPPORT COMPLEX");

                            inpString.FormatInvariantAppendLine("      master node SELECTION \"{0}{1}\" dof 6 * {2:" + format + "} ",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf, -1 * (F2Coefficient / F3Coefficient));

                            inpString.FormatInvariantAppendLine("      slave node SELECTION \"{0}{1}\" dof 5 VALUE  0.0",
                                item.SelectionName(CanAssignOnlyToSelection), elTypeStrSurf);
                        }

                        #endregion InclinedLine
                    }
                }
                else
                    InpStringMissingElType(item, inpString);
            }

            return inpString.ToString();
        }

        /// <summary>
        /// Writes one element named from the SerializeName attribute. The base attributes go first,
        /// followed by this constraint's settings as attributes.
        /// </summary>
        public override void Serialize(XmlWriter writer)
        {
            var attribute = AttributeHelper.GetAttribute<SerializeNameAttribute>(GetType());
            writer.WriteStartElement(attribute.Name);
            base.Serialize(writer);
            writer.WriteAttributeString("CoordinateSystem", CoordinateSystem.ToString());
            writer.WriteAttributeString("ActivateX", ActivateRotationConstraintX.ToString());
            writer.WriteAttributeString("ActivateY", ActivateRotationConstraintY.ToString());
            writer.WriteAttributeString("ActivateZ", ActivateRotationConstraintZ.ToString());
            writer.WriteAttributeString("DefinitionByVector", DefinitionByVector.ToString());

            // The vector is written only when it is set, as three comma-separated values, so an
            // unset vector leaves no attribute to read back.
            if (Vector != CcVector3d.Unset)
                writer.WriteAttributeString("Vector",
                            new[] { Vector.X, Vector.Y, Vector.Z }.ToStringSeparatedByComma());
            // Coefficients are written with the invariant culture so the file reads back the same
            // under any locale.
            writer.WriteAttributeString("F1Coefficient", F1Coefficient.ToInvariantString());
            writer.WriteAttributeString("F2Coefficient", F2Coefficient.ToInvariantString());
            writer.WriteAttributeString("F3Coefficient", F3Coefficient.ToInvariantString());
            writer.WriteAttributeString("DisplacementDirection", DisplacementDirection.ToString());

            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns null when the base cannot read the subject type needed by the constructor.
        /// Otherwise it builds the constraint and fills it from the element.
        /// </summary>
        public static AmRotationConstraint DeserializeFromProject(XElement element)
        {
            if (TryDeserializeConstructorParameters(element, out ConditionSubject cSubjectType))
            {
                var rConstraint = new AmRotationConstraint(cSubjectType);
                rConstraint.DeserializeFrom(element);
                return rConstraint;
            }
            return null;
        }

        /// <summary>
        /// Each attribute is optional. A missing or unparsable attribute leaves the current value,
        /// which may be the default set at construction.
        /// </summary>
        public override void DeserializeFrom(XElement element)
        {
            base.DeserializeFrom(element);
            XAttribute attr;

            if ((attr = element.Attribute("CoordinateSystem")) != null &&
                attr.Value.TryParse(out BcCoordinateSystem bcCoordSystem))
                CoordinateSystem = bcCoordSystem;
            if ((attr = element.Attribute("ActivateX")) != null &&
                attr.Value.TryParse(out bool aX))
                ActivateRotationConstraintX = aX;
            if ((attr = element.Attribute("ActivateY")) != null &&
                attr.Value.TryParse(out bool aY))
                ActivateRotationConstraintY = aY;
            if ((attr = element.Attribute("ActivateZ")) != null &&
                attr.Value.TryParse(out bool aZ))
                ActivateRotationConstraintZ = aZ;

            if ((attr = element.Attribute("DefinitionByVector")) != null &&
                attr.Value.TryParse(out bool defByVec))
                DefinitionByVector = defByVec;
            // Vector is read before the coefficients on purpose. Its setter overwrites F1 to F3,
            // and the stored coefficient attributes below then replace those derived values.
            if ((attr = element.Attribute("Vector")) != null &&
                attr.Value.TryParseArraySeparatedByComma(out double[] vector))
            {
                // A vector needs exactly three values. Any other count reports an error and leaves
                // Vector and the coefficients unchanged.
                if (vector.Length == 3)
                    Vector = new CcVector3d(vector[0], vector[1], vector[2]);
                else
                    RegularMessages.ErrorWrongNumberOfValues(vector.Length, 3);
            }
            if ((attr = element.Attribute("F1Coefficient")) != null &&
                attr.Value.TryParse(out double f1C))
                F1Coefficient = f1C;
            if ((attr = element.Attribute("F2Coefficient")) != null &&
                attr.Value.TryParse(out double f2C))
                F2Coefficient = f2C;
            if ((attr = element.Attribute("F3Coefficient")) != null &&
                attr.Value.TryParse(out double f3C))
                F3Coefficient = f3C;
            // DisplacementDirection is read last, and it does not change any other value.
            if ((attr = element.Attribute("DisplacementDirection")) != null &&
                attr.Value.TryParse(out RotationDisplacementDirection dispDir))
                DisplacementDirection = dispDir;
        }

        #endregion Copy, Create , Serialization, Inp
    }
}
