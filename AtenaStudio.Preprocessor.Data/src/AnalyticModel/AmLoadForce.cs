/*
 * Models a force load assigned to points, curves or surfaces, and turns it into summary text,
 * solver input commands and XML. Each axis has an enable flag, a constant component and three
 * linear coefficients, and there are two sample points A and B with a value per axis. Setters go
 * through SetProperty, and the setters behind the summary also raise BaseParameters. While
 * ActivateCalculator is on, any edit of a sample coordinate or value reruns CalculateEquations,
 * which refits the coefficients and constants through the public setters. InpString walks the
 * assigned geometry and hands curve and face output to WriteInpString, and DeserializeFrom must
 * read each unit before the numbers saved in it.
 */
using AtenaStudio.Common;
using AtenaStudio.Preprocessor.Attributes;
using AtenaStudio.Preprocessor.Base;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor.Helpers;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;
using AtenaStudio.Preprocessor.Common;
using CALMENO.GeometryLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using AtenaStudio.Preprocessor.Data.GraphicsSymbols;

namespace AtenaStudio.Preprocessor.Data.AnalyticModel
{
    /// <summary>
    /// This is a force load on points, lines or faces. It holds constant components plus optional
    /// linear coefficients per axis, which can be derived from two sampled points.
    /// </summary>
    [SerializeNameAttribute("AmLoadForce"), ClassDisplayString("Load force condition")]
    public sealed class AmLoadForce : AmCondition, IBcHasLocalLCS
    {
        //***********************************************************
        //**** PRIVATE MEMBERS
        //***********************************************************

        private BcCoordinateSystem _coordinateSystem;
        /// <summary>
        /// The reference vector. It is written as REF_V1_VECTOR only in full 3D output, and
        /// Serialize leaves it out while it equals CcVector3d.Unset.
        /// </summary>
        private CcVector3d _vectorV1;
        /// <summary>
        /// Per-axis enable flags. Together they decide which components BaseParameters shows, which
        /// commands InpString and WriteInpString emit, and which axes CalculateEquations refits.
        /// </summary>
        private bool _activateForceX;
        private bool _activateForceY;
        private bool _activateForceZ;
        /// <summary>
        /// When true, each sample point or value setter refits the coefficients and constants of
        /// the active axes. When false, those setters only store the number.
        /// </summary>
        private bool _activateCalculator;
        /// <summary>
        /// Linear coefficients. The digit picks the coordinate they multiply (1 for x, 2 for y, 3
        /// for z) and the letter picks the force component, so _f2XCoefficient is the y term of the
        /// X field. WriteInpString writes them as coeff_x, coeff_y and coeff_z, and only for the
        /// two linear coordinate systems.
        /// </summary>
        private double _f1XCoefficient;
        private double _f2XCoefficient;
        private double _f3XCoefficient;
        private double _f1YCoefficient;
        private double _f2YCoefficient;
        private double _f3YCoefficient;
        private double _f1ZCoefficient;
        private double _f2ZCoefficient;
        private double _f3ZCoefficient;
        /// <summary>
        /// Constant force components in default units. DeserializeFrom converts them from FXUnit,
        /// FYUnit and FZUnit. In the linear systems each one is the const term of its axis field,
        /// and CalculateEquations may overwrite it with a fitted value.
        /// </summary>
        private double _forceX;
        private double _forceY;
        private double _forceZ;
        /// <summary>
        /// Coordinates of sample point A in default units. DeserializeFrom converts them from
        /// PointUnit, and Serialize converts them back to it.
        /// </summary>
        private double _axPoint;
        private double _ayPoint;
        private double _azPoint;
        /// <summary>
        /// Coordinates of sample point B. B must differ from A, or CalculateEquations cannot fit a
        /// slope and leaves everything unchanged.
        /// </summary>
        private double _bxPoint;
        private double _byPoint;
        private double _bzPoint;
        /// <summary>
        /// Per-axis sample values at A in default units, converted from ValueAtPointUnit on load.
        /// The fitted field reproduces these values exactly at A.
        /// </summary>
        private double _axValue;
        private double _ayValue;
        private double _azValue;
        /// <summary>
        /// Per-axis sample values at B. Together with the values at A, they fix the slope along
        /// B−A.
        /// </summary>
        private double _bxValue;
        private double _byValue;
        private double _bzValue;
        /// <summary>
        /// Per-axis display units. The matching constant and coefficients are converted with them
        /// in BaseParameters, Serialize and DeserializeFrom. CoeffXUnit and the UnitX write both
        /// call methods on the unit, so they throw while it is null.
        /// </summary>
        private string _fxUnit;
        private string _fyUnit;
        private string _fzUnit;

        //***********************************************************
        //**** CONSTRUCTORS & CLEANUP
        //***********************************************************
        public AmLoadForce(ConditionSubject subjectType)
            : base(subjectType, ConditionType.LoadForce)
        {
            // The opposite-arrow symbol is used when a component is negative.
            SymbolType = GraphicsSymbolType.LoadForce;
            NegativeSymbolType = GraphicsSymbolType.ArrowOpposite_OriginAtStart;
        }

        /// <summary>
        /// This copy constructor copies fields directly, so no change notifications or
        /// recalculation are triggered while cloning. Units and coordinate units are copied through
        /// their properties.
        /// </summary>
        public AmLoadForce(AmLoadForce force, CloneTypes cloneType)
            : base(force, cloneType)
        {
            _coordinateSystem = force.CoordinateSystem;
            _vectorV1 = force.VectorV1;
            _activateForceX = force.ActivateForceX;
            _activateForceY = force.ActivateForceY;
            _activateForceZ = force.ActivateForceZ;
            _activateCalculator = force.ActivateCalculator;
            _f1XCoefficient = force.F1XCoefficient;
            _f2XCoefficient = force.F2XCoefficient;
            _f3XCoefficient = force.F3XCoefficient;
            _f1YCoefficient = force.F1YCoefficient;
            _f2YCoefficient = force.F2YCoefficient;
            _f3YCoefficient = force.F3YCoefficient;
            _f1ZCoefficient = force.F1ZCoefficient;
            _f2ZCoefficient = force.F2ZCoefficient;
            _f3ZCoefficient = force.F3ZCoefficient;
            _forceX = force.ForceX;
            _forceY = force.ForceY;
            _forceZ = force.ForceZ;
            _axPoint = force.AXPoint;
            _ayPoint = force.AYPoint;
            _azPoint = force.AZPoint;
            _bxPoint = force.BXPoint;
            _byPoint = force.BYPoint;
            _bzPoint = force.BZPoint;
            _axValue = force.AXValue;
            _ayValue = force.AYValue;
            _azValue = force.AZValue;
            _bxValue = force.BXValue;
            _byValue = force.BYValue;
            _bzValue = force.BZValue;
            // Unlike the field copies above, these assignments run the setters, so a unit that
            // differs on the new object raises its own change and a BaseParameters change during
            // construction.
            FXUnit = force.FXUnit;
            FYUnit = force.FYUnit;
            FZUnit = force.FZUnit;
            PointUnit = force.PointUnit;
            ValueAtPointUnit = force.ValueAtPointUnit;
            CoordinateUnits = force.CoordinateUnits;
        }

        /// <summary>
        /// This returns the default unit for LENGTH, not for FORCE, despite the name.
        /// </summary>
        public string DefaultForceUnit
        {
            get { return UnitsConverter.GetDefaultUnitsFor("LENGTH"); }
        }

        /// <summary>
        /// The system selects the branch in BaseParameters and the command layout in
        /// WriteInpString, so a real change also refreshes the summary.
        /// </summary>
        public BcCoordinateSystem CoordinateSystem
        {
            get { return _coordinateSystem; }
            set
            {
                if (SetProperty(ref _coordinateSystem, value,
                    () => CoordinateSystem))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Changing the vector does not raise BaseParameters, because the summary never shows it.
        /// It affects only the REF_V1_VECTOR lines of the solver input.
        /// </summary>
        public CcVector3d VectorV1
        {
            get { return _vectorV1; }
            set
            {
                SetProperty(ref _vectorV1, value,
                    () => VectorV1);
            }
        }

        /// <summary>
        /// Toggling an axis does not rerun CalculateEquations. A newly enabled axis keeps its old
        /// coefficients and constant until the next sample edit, and a disabled axis keeps its
        /// numbers but is left out of the output.
        /// </summary>
        public bool ActivateForceX
        {
            get { return _activateForceX; }
            set
            {
                if (SetProperty(ref _activateForceX, value,
                      () => ActivateForceX))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        public bool ActivateForceY
        {
            get { return _activateForceY; }
            set
            {
                if (SetProperty(ref _activateForceY, value,
                      () => ActivateForceY))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        public bool ActivateForceZ
        {
            get { return _activateForceZ; }
            set
            {
                if (SetProperty(ref _activateForceZ, value,
                      () => ActivateForceZ))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// These read-only aliases expose the same flags and values under axis-neutral names.
        /// </summary>
        public bool ActivateXAxis
        {
            get { return ActivateForceX; }
        }

        public bool ActivateYAxis
        {
            get { return ActivateForceY; }
        }

        public bool ActivateZAxis
        {
            get { return ActivateForceZ; }
        }

        /// <summary>
        /// Switching the calculator on does not refit anything by itself. The fit first happens on
        /// the next sample point or value edit, or in DeserializeFrom after the samples are loaded.
        /// </summary>
        public bool ActivateCalculator
        {
            get { return _activateCalculator; }
            set
            {
                SetProperty(ref _activateCalculator, value,
                    () => ActivateCalculator);
            }
        }

        /// <summary>
        /// Coefficient setters raise only their own change and not BaseParameters, because the
        /// summary shows constants and never coefficients. CalculateEquations assigns all three
        /// coefficients of an axis through these setters.
        /// </summary>
        public double F1XCoefficient
        {
            get { return _f1XCoefficient; }
            set
            {
                SetProperty(ref _f1XCoefficient, value,
                    () => F1XCoefficient);
            }
        }

        public double F2XCoefficient
        {
            get { return _f2XCoefficient; }
            set
            {
                SetProperty(ref _f2XCoefficient, value,
                    () => F2XCoefficient);
            }
        }

        public double F3XCoefficient
        {
            get { return _f3XCoefficient; }
            set
            {
                SetProperty(ref _f3XCoefficient, value,
                    () => F3XCoefficient);
            }
        }

        public double F1YCoefficient
        {
            get { return _f1YCoefficient; }
            set
            {
                SetProperty(ref _f1YCoefficient, value,
                    () => F1YCoefficient);
            }
        }

        public double F2YCoefficient
        {
            get { return _f2YCoefficient; }
            set
            {
                SetProperty(ref _f2YCoefficient, value,
                    () => F2YCoefficient);
            }
        }

        public double F3YCoefficient
        {
            get { return _f3YCoefficient; }
            set
            {
                SetProperty(ref _f3YCoefficient, value,
                    () => F3YCoefficient);
            }
        }

        public double F1ZCoefficient
        {
            get { return _f1ZCoefficient; }
            set
            {
                SetProperty(ref _f1ZCoefficient, value,
                    () => F1ZCoefficient);
            }
        }

        public double F2ZCoefficient
        {
            get { return _f2ZCoefficient; }
            set
            {
                SetProperty(ref _f2ZCoefficient, value,
                    () => F2ZCoefficient);
            }
        }

        public double F3ZCoefficient
        {
            get { return _f3ZCoefficient; }
            set
            {
                SetProperty(ref _f3ZCoefficient, value,
                     () => F3ZCoefficient);
            }
        }

        /// <summary>
        /// Users set this directly, and CalculateEquations also sets it as the fitted constant
        /// term. With the calculator on, the next sample edit replaces a typed value.
        /// </summary>
        public double ForceX
        {
            get { return _forceX; }
            set
            {
                if (SetProperty(ref _forceX, value,
                         () => ForceX))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// Read-only aliases that return the force components under axis-neutral names. They raise
        /// no notifications of their own.
        /// </summary>
        public double ValueX
        {
            get { return ForceX; }
        }

        public double ValueY
        {
            get { return ForceY; }
        }

        public double ValueZ
        {
            get { return ForceZ; }
        }

        public double ForceY
        {
            get { return _forceY; }
            set
            {
                if (SetProperty(ref _forceY, value,
                         () => ForceY))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        public double ForceZ
        {
            get { return _forceZ; }
            set
            {
                if (SetProperty(ref _forceZ, value,
                         () => ForceZ))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        public double AXPoint
        {
            get { return _axPoint; }
            set
            {
                // The point and value setters call CalculateEquations even when SetProperty
                // reports no change. Every edit of a sample point or value therefore rewrites the
                // coefficients and force whenever the calculator is on.
                SetProperty(ref _axPoint, value,
                     () => AXPoint);
                CalculateEquations();
            }
        }

        public double AYPoint
        {
            get { return _ayPoint; }
            set
            {
                SetProperty(ref _ayPoint, value,
                     () => AYPoint);
                CalculateEquations();
            }
        }

        public double AZPoint
        {
            get { return _azPoint; }
            set
            {
                SetProperty(ref _azPoint, value,
                     () => AZPoint);
                CalculateEquations();
            }
        }

        public double BXPoint
        {
            get { return _bxPoint; }
            set
            {
                SetProperty(ref _bxPoint, value,
                     () => BXPoint);
                CalculateEquations();
            }
        }

        public double BYPoint
        {
            get { return _byPoint; }
            set
            {
                SetProperty(ref _byPoint, value,
                     () => BYPoint);
                CalculateEquations();
            }
        }

        public double BZPoint
        {
            get { return _bzPoint; }
            set
            {
                SetProperty(ref _bzPoint, value,
                     () => BZPoint);
                CalculateEquations();
            }
        }

        /// <summary>
        /// Value of the X component at A. With the calculator on and X active, the fitted X field
        /// returns exactly this value at A. For example, if A is the origin, ForceX becomes this
        /// value.
        /// </summary>
        public double AXValue
        {
            get { return _axValue; }
            set
            {
                SetProperty(ref _axValue, value,
                     () => AXValue);
                CalculateEquations();
            }
        }

        public double AYValue
        {
            get { return _ayValue; }
            set
            {
                SetProperty(ref _ayValue, value,
                     () => AYValue);
                CalculateEquations();
            }
        }

        public double AZValue
        {
            get { return _azValue; }
            set
            {
                SetProperty(ref _azValue, value,
                     () => AZValue);
                CalculateEquations();
            }
        }

        /// <summary>
        /// Value of the X component at B. With A's value it sets the slope. For example, values 10
        /// and 20 at points two length units apart along x give a slope of 5 per unit, that is
        /// F1X=5.
        /// </summary>
        public double BXValue
        {
            get { return _bxValue; }
            set
            {
                SetProperty(ref _bxValue, value,
                     () => BXValue);
                CalculateEquations();
            }
        }

        public double BYValue
        {
            get { return _byValue; }
            set
            {
                SetProperty(ref _byValue, value,
                     () => BYValue);
                CalculateEquations();
            }
        }

        public double BZValue
        {
            get { return _bzValue; }
            set
            {
                SetProperty(ref _bzValue, value,
                     () => BZValue);
                CalculateEquations();
            }
        }

        /// <summary>
        /// The setter raises BaseParameters on a real change, because the summary prints the X
        /// value in this unit.
        /// </summary>
        public string FXUnit
        {
            get { return _fxUnit; }
            set
            {
                if (SetProperty(ref _fxUnit, value,
                    () => FXUnit))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        public string FYUnit
        {
            get { return _fyUnit; }
            set
            {
                if (SetProperty(ref _fyUnit, value,
                         () => FYUnit))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        public string FZUnit
        {
            get { return _fzUnit; }
            set
            {
                if (SetProperty(ref _fzUnit, value,
                         () => FZUnit))
                {
                    this.RaisePropertyChanged<string>(() => BaseParameters);
                }
            }
        }

        /// <summary>
        /// A coefficient carries one extra power of length compared with the force per line or per
        /// surface. The exponent is replaced by 2 for a line and 3 for a face, so "kN/m^2" would
        /// become "kN/m^3". Only the text before the first '^' is kept, and point loads return the
        /// force unit itself. This throws if FXUnit is null.
        /// </summary>
        public string CoeffXUnit
        {
            get
            {
                // Split returns the whole string when there is no '^'. For a curve, "kN/m"
                // therefore becomes "kN/m^2", and any existing exponent is dropped before the new
                // one is added.
                string unitBase = FXUnit.Split('^')[0];
                if (SubjectType == ConditionSubject.Curve)
                {
                    return unitBase + "^2";
                }
                else if (SubjectType == ConditionSubject.Surface)
                {
                    return unitBase + "^3";
                }
                else
                {
                    return FXUnit;
                }
            }
        }

        public string CoeffYUnit
        {
            get
            {
                // Same rule as CoeffXUnit, applied to FYUnit.
                string unitBase = FYUnit.Split('^')[0];
                if (SubjectType == ConditionSubject.Curve)
                {
                    return unitBase + "^2";
                }
                else if (SubjectType == ConditionSubject.Surface)
                {
                    return unitBase + "^3";
                }
                else
                {
                    return FYUnit;
                }
            }
        }

        public string CoeffZUnit
        {
            get
            {
                // Same rule as CoeffXUnit, applied to FZUnit. A null FZUnit throws here.
                string unitBase = FZUnit.Split('^')[0];
                if (SubjectType == ConditionSubject.Curve)
                {
                    return unitBase + "^2";
                }
                else if (SubjectType == ConditionSubject.Surface)
                {
                    return unitBase + "^3";
                }
                else
                {
                    return FZUnit;
                }
            }
        }

        /// <summary>
        /// Unit in which the sample coordinates are saved. Serialize converts to it and
        /// DeserializeFrom converts from it. It has no change notification.
        /// </summary>
        public string PointUnit
        {
            get; set;
        }

        /// <summary>
        /// Unit of the sample values at A and B, used in the same way as PointUnit. It is
        /// independent of the per-axis force units.
        /// </summary>
        public string ValueAtPointUnit
        {
            get; set;
        }

        /// <summary>
        /// Length unit that the coefficients are measured per. WriteInpString and CoeffInpUnits
        /// append "^-1" to it to build the length-dependency conversion. It is copied, saved and
        /// loaded as a plain string.
        /// </summary>
        public string CoordinateUnits
        {
            get; set;
        }

        /// <summary>
        /// Line and surface loads are converted as LINEFORCE and SURFACEFORCE, since their values
        /// are per length or per area. Any subject other than Point and Line counts as a surface.
        /// </summary>
        private string QuantityForce
        {
            get
            {
                if (SubjectType == ConditionSubject.Point)
                {
                    return "FORCE";
                }
                else if (SubjectType == ConditionSubject.Curve)
                {
                    return "LINEFORCE";
                }
                else
                {
                    return "SURFACEFORCE";
                }
            }
        }

        /// <summary>
        /// The X constant converted to solver input units with the quantity that matches the
        /// subject type. Only the non-linear branch of WriteInpString reads it, and the point
        /// branch of InpString converts as FORCE instead.
        /// </summary>
        private double ForceXInpUnits
        {
            get
            {
                return UnitsConverter.ConvertToInp(
                    QuantityForce,
                    ForceX);
            }
        }

        private double ForceYInpUnits
        {
            get
            {
                return UnitsConverter.ConvertToInp(
                    QuantityForce,
                    ForceY);
            }
        }
        private double ForceZInpUnits
        {
            get
            {
                return UnitsConverter.ConvertToInp(
                    QuantityForce,
                    ForceZ);
            }
        }

        /// <summary>
        /// Recomputed on every read from the current flags and signed components through the base
        /// helper, so it never holds a stale list.
        /// </summary>
        public override List<CcVector3d> VectorDirections
        {
            get
            {
                return SetupVectorDirections(ActivateForceX, ActivateForceY,
                    ActivateForceZ, ForceX, ForceY, ForceZ);
            }
        }

        /// <summary>
        /// This is the one-line summary. Its setters raise a change for it whenever a shown value,
        /// unit, axis flag or coordinate system changes.
        /// </summary>
        public override string BaseParameters
        {
            get
            {
                // Each component is converted to its own display unit, formatted with the
                // project's view format, and printed with the unit's '^' markers swapped for
                // display characters. All three are built even when an axis is inactive.
                string parameterX = UnitsConverter
                    .ConvertToUserUnits(FXUnit, ForceX)
                    .ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) +
                    " " + ConvertHelper.ReplacePowerOfBySpecialChar(FXUnit);
                string parameterY = UnitsConverter
                    .ConvertToUserUnits(FYUnit, ForceY)
                    .ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) + 
                    " " + ConvertHelper.ReplacePowerOfBySpecialChar(FYUnit);
                string parameterZ = UnitsConverter
                    .ConvertToUserUnits(FZUnit, ForceZ)
                    .ToInvariantString(ProjectSettings.Instance.ViewValuesFormat) +
                    " " + ConvertHelper.ReplacePowerOfBySpecialChar(FZUnit);

                if (CoordinateSystem == BcCoordinateSystem.Global ||
                    CoordinateSystem == BcCoordinateSystem.Global ||
                    CoordinateSystem == BcCoordinateSystem.Local ||
                    CoordinateSystem == BcCoordinateSystem.Projection)
                {
                    // Trim and TrimEnd remove the trailing ", " left when the last active axis is
                    // not Z. With only X active the result is "Global: X=… unit".
                    return (CoordinateSystem.ToString() + ": " +
                        (ActivateForceX ? "X=" + parameterX + ", " : string.Empty) +
                        (ActivateForceY ? "Y=" + parameterY + ", " : string.Empty) +
                        (ActivateForceZ ? "Z=" + parameterZ : string.Empty)).Trim().
                        TrimEnd(',');
                }
                else if (CoordinateSystem == BcCoordinateSystem.GlobalLinear ||
                    CoordinateSystem == BcCoordinateSystem.LocalLinear)
                {
                    // Vector systems list only the active axes, because their values vary over the
                    // geometry.
                    return (CoordinateSystem.ToString() + ": " +
                        (ActivateForceX ? "X, " : string.Empty) +
                        (ActivateForceY ? "Y, " : string.Empty) +
                        (ActivateForceZ ? "Z" : string.Empty)).Trim().
                        TrimEnd(',');
                }

                // Any other coordinate system shows only the Z component, whatever the flags are.
                return string.Format("{0}: {1}", CoordinateSystem.ToString(), "Z=" + parameterZ);
            }
        }

        //***********************************************************
        //**** OTHER PROTECTED METHODS
        //***********************************************************

        protected override void SetRules()
        {
            // The base rules come first, and the load force rules are then appended to the shared
            // _rules builder, so the order of the rule text follows the class hierarchy.
            base.SetRules();
            _rules.Append(AmConditionConstants.RulesLoadForce);
        }

        protected override void SetLabels()
        {
            // This class adds no labels beyond those of the base class.
            base.SetLabels();
        }

        /// <summary>
        /// General load defaults are applied first, and then the defaults for the specific subject
        /// type override them. Subjects other than Point, Line and Face receive only the general
        /// defaults.
        /// </summary>
        protected override void SetDefault()
        {
            // Because the subject-specific sets are applied second, any key they share with the
            // general set takes the subject-specific value.
            this.SetDefaultValues(AmConditionConstants.DefaultValuesLoadForce);
            if (SubjectType == ConditionSubject.Point)
            {
                this.SetDefaultValues(
                    AmConditionConstants.DefaultValuesLoadForcePoint);
            }
            else if (SubjectType == ConditionSubject.Curve)
            {
                this.SetDefaultValues(
                    AmConditionConstants.DefaultValuesLoadForceCurve);
            }
            else if (SubjectType == ConditionSubject.Surface)
            {
                this.SetDefaultValues(
                    AmConditionConstants.DefaultValuesLoadForceSurface);
            }
        }

        //***********************************************************
        //**** GENERAL METHODS
        //***********************************************************

        public override AmCondition CreateClone(CloneTypes cloneType)
        {
            // cloneType is passed unchanged to the copy constructor, which passes it on to the
            // base copy constructor.
            return new AmLoadForce(this, cloneType);
        }

        /// <summary>
        /// Objects are emitted in order of Id, so the generated solver input is stable across runs
        /// regardless of the order of assignment.
        /// </summary>
        public override string InpString()
        {
            // Every object's commands go into one builder, which the method returns as a single
            // string. With no assigned geometry, only the header is written.
            StringBuilder builder = new StringBuilder();
            // The header for this condition type is written once, before any per-object commands.
            InpStringHeader(ConditionType, builder);
            string valueFormat = ProjectSettings.Instance.InpValuesFormat;
            foreach (GmObject geometryObject in
                AssignedGeometry.OrderBy(g => g.Id))
            {
                // A point load writes one LOAD SIMPLE line per active axis, with dof 1, 2 and 3
                // for X, Y and Z. It always converts as FORCE and does not depend on the
                // coordinate system.
                if (SubjectType == ConditionSubject.Point)
                {
                    if (ActivateForceX)
                    {
                        // Each command repeats the same selection name, built from
                        // CanAssignOnlyToSelection. With all three axes active, one point yields
                        // three lines that differ only in dof and value.
                        builder.FormatInvariantAppendLine(
                            "   LOAD SIMPLE SELECTION \"{0}\" dof 1 VALUE {1:" + valueFormat + "}", geometryObject.SelectionName(CanAssignOnlyToSelection, true, false),
                            UnitsConverter.ConvertToInp("FORCE", ForceX));
                    }
                    if (ActivateForceY)
                    {
                        builder.FormatInvariantAppendLine(
                            "   LOAD SIMPLE SELECTION \"{0}\" dof 2 VALUE {1:" + valueFormat + "}", geometryObject.SelectionName(CanAssignOnlyToSelection, true, false),
                            UnitsConverter.ConvertToInp("FORCE", ForceY));
                    }
                    if (ActivateForceZ)
                    {
                        builder.FormatInvariantAppendLine(
                            "   LOAD SIMPLE SELECTION \"{0}\" dof 3 VALUE {1:" + valueFormat + "}", geometryObject.SelectionName(CanAssignOnlyToSelection, true, false),
                            UnitsConverter.ConvertToInp("FORCE", ForceZ));
                    }
                }
                else if (SubjectType == ConditionSubject.Curve)
                {
                    // A line load is attached to the first element type found, searching first the
                    // solids of the parent surfaces, then the parent surfaces, and then the curve
                    // itself. This is why the curve must be a GmSimpleCurve.
                    IEnumerable<GmSurface> parentSurfaces =
                        (geometryObject as GmSimpleCurve).ParentSurfaces;
                    // For each parent surface this takes its first solid with an element type, and
                    // then the first surface that produced one. If the first surface has no typed
                    // solid but the second has, the second surface's solid is used.
                    GmObject parentSolid = parentSurfaces
                        .Select(s => s.ParentSolids.FirstOrDefault(
                            m => m.ElementType != null))
                        .FirstOrDefault(solid => solid != null);
                    if (parentSolid != null)
                    {
                        builder.Append(WriteInpString(parentSolid, geometryObject));
                    }
                    else
                    {
                        // Reached only when no parent solid of any parent surface has an element
                        // type. The first typed parent surface then supplies the element group.
                        GmSurface parentSurface = parentSurfaces.FirstOrDefault(
                            s => s.ElementType != null);
                        if (parentSurface != null)
                        {
                            builder.Append(WriteInpString(parentSurface, geometryObject));
                        }
                        else if (CanAssignOnlyToSelection ||
                            (geometryObject as GmSimpleCurve).ElementType != null)
                        {
                            builder.Append(WriteInpString(geometryObject, geometryObject));
                        }
                        else
                        {
                            // With no element type on the curve or any parent,
                            // InpStringMissingElType is called and no load command is written for
                            // this curve.
                            InpStringMissingElType(geometryObject, builder, false);
                        }
                    }
                }
                else if (SubjectType == ConditionSubject.Surface)
                {
                    // Face loads are written only for surface geometry. Any other assigned object
                    // type produces no output.
                    if (geometryObject.GmObjectType == GmObjectType.Surface)
                    {
                        // Only the first parent solid that has an element type is used. A face
                        // shared by two typed solids is written against the first one in
                        // ParentSolids.
                        GmObject parentSolid = (geometryObject as GmSurface).ParentSolids.FirstOrDefault(
                            s => s.ElementType != null);
                        if (parentSolid != null)
                        {
                            builder.Append(WriteInpString(parentSolid, geometryObject));
                        }
                        else
                        {
                            // As with curves, the face is its own element source when it has an
                            // element type or when CanAssignOnlyToSelection is set.
                            if (CanAssignOnlyToSelection ||
                                (geometryObject as GmSurface).ElementType != null)
                            {
                                builder.Append(WriteInpString(geometryObject, geometryObject));
                            }
                            else
                            {
                                // A face with no typed parent solid and no element type of its own
                                // produces only what InpStringMissingElType writes.
                                InpStringMissingElType(geometryObject, builder, false);
                            }
                        }
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// geometryWithElType supplies the element group range, and targetGeometry supplies the
        /// node selection and the LINE or SURFACE keyword. The two can differ when a curve inherits
        /// its element type from a parent surface or solid.
        /// </summary>
        private string WriteInpString(GmObject geometryWithElType,
            GmObject targetGeometry)
        {
            StringBuilder builder = new StringBuilder();
            // The group range comes from geometryWithElType, while every NODES selection below is
            // named from targetGeometry.
            string elementGroupRange = GetElementGroupRange(geometryWithElType);
            string valueFormat = ProjectSettings.Instance.InpValuesFormat;
            // Any geometry that is not a GmSurface is written as LINE.
            string topologicObjectType = (targetGeometry is GmSurface) ? "SURFACE" : "LINE";
            // The EDGE_NO_DUPLICATES flag is added only for curves. For surfaces the format string
            // still writes a trailing space with an empty argument.
            string edgeNoDuplicates = (targetGeometry is GmCurve) ?
                "EDGE_NO_DUPLICATES" : "";
            // In any space type other than full 3D, the solver is asked for 3D-compatible
            // handling.
            string compatible3D = (PreProject.Instance.SpaceType != SpaceType.Atena3D) ?
                " COMPATIBLE_3D" : "";
            // Vector coordinate systems need a separate command per axis, because each axis
            // carries its own linear field with a constant and coefficients. VALUE X 1.0 then
            // selects the direction with a unit factor.
            if (CoordinateSystem == BcCoordinateSystem.LocalLinear ||
                CoordinateSystem == BcCoordinateSystem.GlobalLinear)
            {
                // The factor is the conversion of 1 per CoordinateUnits into the base system. It
                // rescales the coefficients, which are per unit length of coordinate, to solver
                // length units.
                double coordinateFactor = UnitsConverter.Convert(
                "LENGTH_DEPENDENCY", CoordinateUnits + "^-1",
                1, PreProject.Instance.UnitsBaseSystem);

                // Vector-based loads are written for line and face subjects only. Any subject
                // other than Line is treated as a surface force.
                string dependencyValue = (SubjectType == ConditionSubject.Curve) ?
                    "LINEFORCE" : "SURFACEFORCE";
                // Each active axis gets its own LOAD BOUNDARY command with the same group and node
                // selection. With X and Z active, two commands are written: one ending in VALUE X
                // 1.0 and one ending in VALUE Z 1.0.
                if (ActivateForceX)
                {
                    builder.FormatInvariantAppend(
                    "   LOAD BOUNDARY GROUP {0} ", elementGroupRange);
                    // The constant and the coefficients are converted with the same line or
                    // surface force quantity. Only the coefficients are then multiplied by
                    // coordinateFactor, because only they carry the extra per-length dependency.
                    double forceX =
                    UnitsConverter.ConvertToInp(dependencyValue, ForceX);
                    double xCoefficient = coordinateFactor *
                        UnitsConverter.ConvertToInp(dependencyValue, F1XCoefficient);
                    double yCoefficient = coordinateFactor *
                        UnitsConverter.ConvertToInp(dependencyValue, F2XCoefficient);

                    // compatible3D is appended directly after the system name, because it carries
                    // its own leading space. Outside full 3D, the result reads like "<name>
                    // COMPATIBLE_3D const …".
                    builder.FormatInvariantAppend(
                        "{0}{1} const {2:" + valueFormat + "} coeff_x {3:" + valueFormat + "} coeff_y {4:" + valueFormat + "} ",
                        CoordinateSystem.GetInpName(),
                        compatible3D, forceX, xCoefficient, yCoefficient);

                    // The z coefficient exists only in full 3D. In a 2D space it is omitted, and
                    // F3 is ignored.
                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                    {
                        double zCoefficient = coordinateFactor *
                            UnitsConverter.ConvertToInp(dependencyValue, F3XCoefficient);
                        builder.FormatInvariantAppend(
                            "coeff_z {0:" + valueFormat + "} ", zCoefficient);
                    }

                    builder.FormatInvariantAppend("VALUE X 1.0 ");
                    // The node selection is the target's T3D selection name followed by the _&T
                    // suffix, inside quotes.
                    builder.FormatInvariantAppendLine("NODES \"{0}_&T\"",
                        targetGeometry.T3dSelectionName(true, false));

                    // The second line of the command carries the LINE or SURFACE keyword, together
                    // with the output and multiplicity options.
                    builder.FormatInvariantAppendLine("      {0} NO_ELEM_OUTPUT MULTIPLE YES {1}",
                     topologicObjectType, edgeNoDuplicates);

                    // The reference vector is written only for VectorProjection in full 3D.
                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D &&
                        CoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        builder.FormatInvariantAppendLine("REF_V1_VECTOR {0} {1} {2}"
                            , VectorV1.X, VectorV1.Y, VectorV1.Z);
                    }
                }
                // The Y block repeats the X block with ForceY and F1Y..F3Y, and it selects its
                // direction with VALUE Y 1.0.
                if (ActivateForceY)
                {
                    builder.FormatInvariantAppend(
                    "   LOAD BOUNDARY GROUP {0} ", elementGroupRange);
                    double forceY =
                    UnitsConverter.ConvertToInp(dependencyValue, ForceY);
                    double xCoefficient = coordinateFactor *
                        UnitsConverter.ConvertToInp(dependencyValue, F1YCoefficient);
                    double yCoefficient = coordinateFactor *
                        UnitsConverter.ConvertToInp(dependencyValue, F2YCoefficient);
                    builder.FormatInvariantAppend(
                        "{0}{1} const {2:" + valueFormat + "} coeff_x {3:" + valueFormat + "} coeff_y {4:" + valueFormat + "} ",
                        CoordinateSystem.GetInpName(),
                        compatible3D, forceY, xCoefficient, yCoefficient);

                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                    {
                        double zCoefficient = coordinateFactor *
                            UnitsConverter.ConvertToInp(dependencyValue, F3YCoefficient);
                        builder.FormatInvariantAppend(
                            "coeff_z {0:" + valueFormat + "} ", zCoefficient);
                    }

                    builder.FormatInvariantAppend("VALUE Y 1.0 ");
                    builder.FormatInvariantAppendLine("NODES \"{0}_&T\"",
                        targetGeometry.T3dSelectionName(true, false));
                    builder.FormatInvariantAppendLine("      {0} NO_ELEM_OUTPUT MULTIPLE YES {1}",
                     topologicObjectType, edgeNoDuplicates);

                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D &&
                        CoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        builder.FormatInvariantAppendLine("REF_V1_VECTOR {0} {1} {2}"
                            , VectorV1.X, VectorV1.Y, VectorV1.Z);
                    }
                }
                // The Z block repeats the X block with ForceZ and F1Z..F3Z, and it selects its
                // direction with VALUE Z 1.0.
                if (ActivateForceZ)
                {
                    builder.FormatInvariantAppend(
                    "   LOAD BOUNDARY GROUP {0} ", elementGroupRange);
                    double forceZ =
                    UnitsConverter.ConvertToInp(dependencyValue, ForceZ);
                    double xCoefficient = coordinateFactor *
                        UnitsConverter.ConvertToInp(dependencyValue, F1ZCoefficient);
                    double yCoefficient = coordinateFactor *
                        UnitsConverter.ConvertToInp(dependencyValue, F2ZCoefficient);
                    builder.FormatInvariantAppend(
                        "{0}{1} const {2:" + valueFormat + "} coeff_x {3:" + valueFormat + "} coeff_y {4:" + valueFormat + "} ",
                        CoordinateSystem.GetInpName(),
                        compatible3D, forceZ, xCoefficient, yCoefficient);

                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D)
                    {
                        double zCoefficient = coordinateFactor *
                            UnitsConverter.ConvertToInp(dependencyValue, F3ZCoefficient);
                        builder.FormatInvariantAppend(
                            "coeff_z {0:" + valueFormat + "} ", zCoefficient);
                    }

                    builder.FormatInvariantAppend("VALUE Z 1.0 ");
                    builder.FormatInvariantAppendLine("NODES \"{0}_&T\"",
                        targetGeometry.T3dSelectionName(true, false));
                    builder.FormatInvariantAppendLine("      {0} NO_ELEM_OUTPUT MULTIPLE YES {1}",
                     topologicObjectType, edgeNoDuplicates);

                    if (PreProject.Instance.SpaceType == SpaceType.Atena3D &&
                        CoordinateSystem == BcCoordinateSystem.LocalLinear)
                    {
                        builder.FormatInvariantAppendLine("REF_V1_VECTOR {0} {1} {2}"
                            , VectorV1.X, VectorV1.Y, VectorV1.Z);
                    }
                }
            }
            else
            {
                // Non-vector systems write all active components in one command, with constant
                // values only, so the F coefficients are not used.
                builder.FormatInvariantAppend(
                    "   LOAD BOUNDARY GROUP {0} {1}{2} VALUE ",
                    elementGroupRange, CoordinateSystem.GetInpName(), compatible3D);

                // Components follow VALUE in X, Y, Z order, and inactive axes are left out. For
                // example, X and Z active gives "VALUE X <fx> Z <fz> " followed by the NODES part
                // on the same line.
                if (ActivateForceX)
                {
                    builder.FormatInvariantAppend("X {0:" + valueFormat + "} ",
                        ForceXInpUnits);
                }
                if (ActivateForceY)
                {
                    builder.FormatInvariantAppend("Y {0:" + valueFormat + "} ",
                        ForceYInpUnits);
                }
                if (ActivateForceZ)
                {
                    builder.FormatInvariantAppend("Z {0:" + valueFormat + "} ",
                        ForceZInpUnits);
                }

                // The selection is appended to the same line as the values, so the whole first
                // line of the command is built from several appends.
                builder.FormatInvariantAppendLine("NODES \"{0}_&T\"",
                targetGeometry.T3dSelectionName(true, false));
                builder.FormatInvariantAppendLine("      {0} NO_ELEM_OUTPUT MULTIPLE YES {1}",
                    topologicObjectType, edgeNoDuplicates);

                // Here the reference vector follows the Projection system rather than
                // VectorProjection, and this line is indented, unlike the vector branch.
                if (PreProject.Instance.SpaceType == SpaceType.Atena3D &&
                    CoordinateSystem == BcCoordinateSystem.Projection)
                {
                    builder.FormatInvariantAppendLine("      REF_V1_VECTOR {0} {1} {2}"
                        , VectorV1.X, VectorV1.Y, VectorV1.Z);
                }

            }
            return builder.ToString();
        }

        /// <summary>
        /// This converts from the default FORCE unit and then divides by the coordinate length
        /// unit. Because the same value passes through both conversions, their order matters only
        /// if the converter is nonlinear.
        /// </summary>
        public double CoeffInpUnits(double value)
        {
            // The first step treats the value as a force in the default FORCE unit and converts it
            // to the project's base unit system.
            double forceValue = UnitsConverter.Convert(
                "FORCE", UnitsConverter.GetDefaultUnitsFor("FORCE"),
                value, PreProject.Instance.UnitsBaseSystem);
            // The second step applies the per-length dependency of CoordinateUnits.
            // CoordinateUnits.ToString() throws if CoordinateUnits is null.
            forceValue = UnitsConverter.Convert(
                "LENGTH_DEPENDENCY", CoordinateUnits.ToString() + "^-1",
                forceValue, PreProject.Instance.UnitsBaseSystem);

            return forceValue;
        }

        /// <summary>
        /// Fits a linear field f(p) = c + k·p to the two samples A and B, with k parallel to B−A.
        /// With A=(0,0,0) value 10 and B=(2,0,0) value 20 this gives x12=2, xyz1Sum=0, xyz2Sum=4,
        /// A=(10−20)/(0−4)=2.5, F1=5, F2=F3=0, force=10, so f(1,0,0)=15. It runs only while
        /// ActivateCalculator is true and only for the axes that are active, so the coefficients of
        /// inactive axes keep their previous values.
        /// </summary>
        private void CalculateEquations()
        {
            if (ActivateCalculator)
            {
                // Components of B−A. Every fitted gradient is this vector scaled by one number per
                // axis, so each field varies only along the line through A and B.
                double x12 = _bxPoint - _axPoint;
                double y12 = _byPoint - _ayPoint;
                double z12 = _bzPoint - _azPoint;
                // xyz1Sum and xyz2Sum are the projections of A and B onto B−A. Their difference is
                // −|B−A|², so it is zero when A and B coincide. No slope can be fitted then, so the
                // coefficients and the force keep their previous values.
                double xyz1Sum = _axPoint * x12 + _ayPoint * y12 + _azPoint * z12;
                double xyz2Sum = _bxPoint * x12 + _byPoint * y12 + _bzPoint * z12;
                if (xyz1Sum - xyz2Sum == 0)
                {
                    return;
                }

                if (ActivateForceX)
                {
                    // The slope along B−A is the change in value divided by the change in
                    // projection. Because both numerator and denominator use A−B order, the sign
                    // is consistent.
                    double A = (_axValue - _bxValue) / (xyz1Sum - xyz2Sum);
                    // The gradient is the vector (x12, y12, z12) times A. In the worked case,
                    // (2,0,0)·2.5 gives F1=5 and F2=F3=0.
                    F1XCoefficient = x12 * A;
                    F2XCoefficient = y12 * A;
                    F3XCoefficient = z12 * A;
                    // The constant term is set so that the field reproduces the value at A
                    // exactly. Because the coefficient setters run first, BaseParameters is raised
                    // for the new force only after the coefficients already hold their new values.
                    ForceX = _axValue - (_axPoint * F1XCoefficient + _ayPoint * F2XCoefficient + _azPoint * F3XCoefficient);
                }
                // The Y and Z blocks share the denominator with X and use their own sample values,
                // so each axis can have a different slope along the same direction.
                if (ActivateForceY)
                {
                    double A = (_ayValue - _byValue) / (xyz1Sum - xyz2Sum);
                    F1YCoefficient = x12 * A;
                    F2YCoefficient = y12 * A;
                    F3YCoefficient = z12 * A;
                    ForceY = _ayValue - (_axPoint * F1YCoefficient + _ayPoint * F2YCoefficient + _azPoint * F3YCoefficient);
                }
                if (ActivateForceZ)
                {
                    double A = (_azValue - _bzValue) / (xyz1Sum - xyz2Sum);
                    F1ZCoefficient = x12 * A;
                    F2ZCoefficient = y12 * A;
                    F3ZCoefficient = z12 * A;
                    ForceZ = _azValue - (_axPoint * F1ZCoefficient + _ayPoint * F2ZCoefficient + _azPoint * F3ZCoefficient);
                }
            }
        }

        //***********************************************************
        //**** SERIALIZATION AND DESERIALIZATION METHODS
        //***********************************************************

        public override void Serialize(XmlWriter writer)
        {
            // The element name is read from the SerializeNameAttribute on the runtime type, so the
            // saved element name follows that attribute.
            SerializeNameAttribute serializeName =
                AttributeHelper.GetAttribute<SerializeNameAttribute>(
                GetType(), true);
            writer.WriteStartElement(serializeName.Name);

            // The base attributes are written first, inside the same element, and this class's
            // attributes follow.
            base.Serialize(writer);

            // The coordinate system is saved as its ToString() text. DeserializeFrom parses it
            // back with ParserHelper.TryParse and skips the value if parsing fails.
            writer.WriteAttributeString("CoordinateSystem",
            CoordinateSystem.ToString());

            // VectorV1 is written only when it is set, so on load the property keeps its default
            // when the attribute is absent.
            if (VectorV1 != CcVector3d.Unset)
            {
                writer.WriteAttributeString("VectorV1",
                ConvertHelper.ToStringSeparatedByComma(
                        new[] { VectorV1.X, VectorV1.Y, VectorV1.Z }));
            }
            // The calculator flag is saved so that DeserializeFrom can decide whether to refit
            // after it restores the samples.
            writer.WriteAttributeString("ActivateCalculator",
            ActivateCalculator.ToString());

            writer.WriteAttributeString("PointUnit",
            PointUnit);
            writer.WriteAttributeString("ValueAtPointUnit",
            ValueAtPointUnit);
            // Values are stored in user units together with the unit name, and DeserializeFrom
            // converts them back with the same unit. A round trip is therefore consistent only if
            // the unit strings are saved alongside the values.
            writer.WriteAttributeString("AXPoint", UnitsConverter
                .ConvertToUserUnits(PointUnit, AXPoint).ToInvariantString());
            writer.WriteAttributeString("AYPoint", UnitsConverter
                .ConvertToUserUnits(PointUnit, AYPoint).ToInvariantString());
            writer.WriteAttributeString("AZPoint", UnitsConverter
                .ConvertToUserUnits(PointUnit, AZPoint).ToInvariantString());
            writer.WriteAttributeString("BXPoint", UnitsConverter
                .ConvertToUserUnits(PointUnit, BXPoint).ToInvariantString());
            writer.WriteAttributeString("BYPoint", UnitsConverter
                .ConvertToUserUnits(PointUnit, BYPoint).ToInvariantString());
            writer.WriteAttributeString("BZPoint", UnitsConverter
                .ConvertToUserUnits(PointUnit, BZPoint).ToInvariantString());
            writer.WriteAttributeString("AXValue", UnitsConverter
                .ConvertToUserUnits(ValueAtPointUnit, AXValue).ToInvariantString());
            writer.WriteAttributeString("AYValue", UnitsConverter
                .ConvertToUserUnits(ValueAtPointUnit, AYValue).ToInvariantString());
            writer.WriteAttributeString("AZValue", UnitsConverter
                .ConvertToUserUnits(ValueAtPointUnit, AZValue).ToInvariantString());
            writer.WriteAttributeString("BXValue", UnitsConverter
                .ConvertToUserUnits(ValueAtPointUnit, BXValue).ToInvariantString());
            writer.WriteAttributeString("BYValue", UnitsConverter
                .ConvertToUserUnits(ValueAtPointUnit, BYValue).ToInvariantString());
            writer.WriteAttributeString("BZValue", UnitsConverter
                .ConvertToUserUnits(ValueAtPointUnit, BZValue).ToInvariantString());

            // CoordinateUnits is a unit name and is saved as given, with no conversion.
            writer.WriteAttributeString("CoordinateUnits", CoordinateUnits);

            // Each axis is written as a group: its flag, three coefficients, constant and unit
            // name. XElement.Attribute finds an attribute by name, so the order of attributes in
            // the file does not matter when reading.
            writer.WriteAttributeString("ActivateX",
            ActivateForceX.ToString());

            // The coefficients are converted with the force unit FXUnit, not with CoeffXUnit, and
            // the load step uses the same unit.
            writer.WriteAttributeString("F1X", UnitsConverter
                .ConvertToUserUnits(FXUnit, F1XCoefficient).ToInvariantString());
            writer.WriteAttributeString("F2X", UnitsConverter
                .ConvertToUserUnits(FXUnit, F2XCoefficient).ToInvariantString());
            writer.WriteAttributeString("F3X", UnitsConverter
                .ConvertToUserUnits(FXUnit, F3XCoefficient).ToInvariantString());

            writer.WriteAttributeString("FX", UnitsConverter
                .ConvertToUserUnits(FXUnit, ForceX).ToInvariantString());
            // In the file, UnitX comes after the numbers it describes, but DeserializeFrom reads
            // it first so that it can convert those numbers.
            writer.WriteAttributeString("UnitX",
                FXUnit.ToString());
            writer.WriteAttributeString("ActivateY",
            ActivateForceY.ToString());

            writer.WriteAttributeString("F1Y", UnitsConverter
                .ConvertToUserUnits(FYUnit, F1YCoefficient).ToInvariantString());
            writer.WriteAttributeString("F2Y", UnitsConverter
                .ConvertToUserUnits(FYUnit, F2YCoefficient).ToInvariantString());
            writer.WriteAttributeString("F3Y", UnitsConverter
                .ConvertToUserUnits(FYUnit, F3YCoefficient).ToInvariantString());

            writer.WriteAttributeString("FY", UnitsConverter
                .ConvertToUserUnits(FYUnit, ForceY).ToInvariantString());
            writer.WriteAttributeString("UnitY",
                    FYUnit.ToString());

            writer.WriteAttributeString("ActivateZ",
            ActivateForceZ.ToString());
            writer.WriteAttributeString("F1Z", UnitsConverter
                .ConvertToUserUnits(FZUnit, F1ZCoefficient).ToInvariantString());
            writer.WriteAttributeString("F2Z", UnitsConverter
                .ConvertToUserUnits(FZUnit, F2ZCoefficient).ToInvariantString());
            writer.WriteAttributeString("F3Z", UnitsConverter
                .ConvertToUserUnits(FZUnit, F3ZCoefficient).ToInvariantString());

            writer.WriteAttributeString("FZ", UnitsConverter
                .ConvertToUserUnits(FZUnit, ForceZ).ToInvariantString());
            writer.WriteAttributeString("UnitZ",
                    FZUnit.ToString());
            // Everything, including the base attributes, is written inside the single element
            // started at the top.
            writer.WriteEndElement();
        }

        public static AmLoadForce DeserializeFromProject(XElement element)
        {
            ConditionSubject subjectType;
            // If the subject type cannot be read, null is returned instead of a partly built
            // condition, so callers must handle null.
            if (!TryDeserializeConstructorParameters(element,
                out subjectType))
            {
                return null;
            }
            // The constructor receives the subject type and sets the symbol types before any saved
            // attribute is applied.
            AmLoadForce condition = new AmLoadForce(subjectType);
            condition.DeserializeFrom(element);

            return condition;
        }

        public override void DeserializeFrom(XElement element)
        {
            // The base attributes are read first, and the attributes below are then applied to the
            // same object.
            base.DeserializeFrom(element);

            XAttribute coordinateSystemAttr =
                element.Attribute("CoordinateSystem");
            BcCoordinateSystem coordinateSystem;
            // Every attribute is optional. A missing or unparsable attribute leaves the value
            // already set by the constructor or by the defaults.
            if (coordinateSystemAttr != null &&
                ParserHelper.TryParse(coordinateSystemAttr.Value, out coordinateSystem))
            {
                // This runs through the setter, so a loaded system that differs raises
                // CoordinateSystem and BaseParameters changes during the load.
                CoordinateSystem = coordinateSystem;
            }

            XAttribute vectorV1Attr =
                element.Attribute("VectorV1");
            double[] vectorV1;
            // The vector is taken only when the text parses to exactly three numbers. A list of
            // two or four values leaves VectorV1 unchanged.
            if (vectorV1Attr != null &&
                ParserHelper.TryParseArraySeparatedByComma(vectorV1Attr.Value, out vectorV1) && vectorV1.Length == 3)
            {
                VectorV1 = new CcVector3d(vectorV1[0], vectorV1[1], vectorV1[2]);
            }

            XAttribute activateXAttr =
                element.Attribute("ActivateX");
            bool activateForceX;
            if (activateXAttr != null &&
                ParserHelper.TryParse(activateXAttr.Value, out activateForceX))
            {
                // The flags are set through their properties. Setting them does not trigger a fit,
                // which runs only from the sample setters or the explicit call below.
                ActivateForceX = activateForceX;
            }

            XAttribute activateYAttr =
                element.Attribute("ActivateY");
            bool activateForceY;
            if (activateYAttr != null &&
                ParserHelper.TryParse(activateYAttr.Value, out activateForceY))
            {
                ActivateForceY = activateForceY;
            }

            XAttribute activateZAttr =
                element.Attribute("ActivateZ");
            bool activateForceZ;
            if (activateZAttr != null &&
                ParserHelper.TryParse(activateZAttr.Value, out activateForceZ))
            {
                ActivateForceZ = activateForceZ;
            }

            XAttribute activateCalculatorAttr =
                element.Attribute("ActivateCalculator");
            bool activateCalculator;
            if (activateCalculatorAttr != null &&
                ParserHelper.TryParse(activateCalculatorAttr.Value, out activateCalculator))
            {
                // The calculator flag is read before the samples, so the check after the sample
                // block sees the loaded value.
                ActivateCalculator = activateCalculator;
            }

            XAttribute pointUnitAttr =
                element.Attribute("PointUnit");
            if (pointUnitAttr != null)
            {
                // Stored without checking, so a later conversion with an unknown unit name depends
                // on UnitsConverter.
                PointUnit = pointUnitAttr.Value;
            }

            XAttribute valueAtPointUnitAttr =
                element.Attribute("ValueAtPointUnit");
            if (valueAtPointUnitAttr != null)
            {
                ValueAtPointUnit = valueAtPointUnitAttr.Value;
            }

            // The points and values are converted with PointUnit and ValueAtPointUnit. Those two
            // attributes must therefore be read before this step. If an attribute is missing, the
            // unit keeps its previous value, which may be null.
            XAttribute axPointAttr =
                element.Attribute("AXPoint");
            double axPoint;
            if (axPointAttr != null &&
                ParserHelper.TryParse(axPointAttr.Value, out axPoint))
            {
                _axPoint = UnitsConverter.ConvertToDefaultUnits(PointUnit, axPoint);
            }

            XAttribute ayPointAttr =
                element.Attribute("AYPoint");
            double ayPoint;
            if (ayPointAttr != null &&
                ParserHelper.TryParse(ayPointAttr.Value, out ayPoint))
            {
                _ayPoint = UnitsConverter.ConvertToDefaultUnits(PointUnit, ayPoint);
            }

            XAttribute azPointAttr =
                element.Attribute("AZPoint");
            double azPoint;
            if (azPointAttr != null &&
                ParserHelper.TryParse(azPointAttr.Value, out azPoint))
            {
                _azPoint = UnitsConverter.ConvertToDefaultUnits(PointUnit, azPoint);
            }

            // The sample values are converted with ValueAtPointUnit, not with the per-axis force
            // units.
            XAttribute axValueAttr =
                element.Attribute("AXValue");
            double axValue;
            if (axValueAttr != null &&
                ParserHelper.TryParse(axValueAttr.Value, out axValue))
            {
                _axValue = UnitsConverter.ConvertToDefaultUnits(ValueAtPointUnit, axValue);
            }

            XAttribute ayValueAttr =
                element.Attribute("AYValue");
            double ayValue;
            if (ayValueAttr != null &&
                ParserHelper.TryParse(ayValueAttr.Value, out ayValue))
            {
                _ayValue = UnitsConverter.ConvertToDefaultUnits(ValueAtPointUnit, ayValue);
            }

            XAttribute azValueAttr =
                element.Attribute("AZValue");
            double azValue;
            if (azValueAttr != null &&
                ParserHelper.TryParse(azValueAttr.Value, out azValue))
            {
                _azValue = UnitsConverter.ConvertToDefaultUnits(ValueAtPointUnit, azValue);
            }

            XAttribute bxPointAttr =
                element.Attribute("BXPoint");
            double bxPoint;
            if (bxPointAttr != null &&
                ParserHelper.TryParse(bxPointAttr.Value, out bxPoint))
            {
                // Point B is read after the values at A, but nothing depends on that order,
                // because these assignments bypass the setters and no fit runs until all samples
                // are in.
                _bxPoint = UnitsConverter.ConvertToDefaultUnits(PointUnit, bxPoint);
            }

            XAttribute byPointAttr =
                element.Attribute("BYPoint");
            double byPoint;
            if (byPointAttr != null &&
                ParserHelper.TryParse(byPointAttr.Value, out byPoint))
            {
                _byPoint = UnitsConverter.ConvertToDefaultUnits(PointUnit, byPoint);
            }

            XAttribute bzPointAttr =
                element.Attribute("BZPoint");
            double bzPoint;
            if (bzPointAttr != null &&
                ParserHelper.TryParse(bzPointAttr.Value, out bzPoint))
            {
                _bzPoint = UnitsConverter.ConvertToDefaultUnits(PointUnit, bzPoint);
            }

            XAttribute bxValueAttr =
                element.Attribute("BXValue");
            double bxValue;
            if (bxValueAttr != null &&
                ParserHelper.TryParse(bxValueAttr.Value, out bxValue))
            {
                _bxValue = UnitsConverter.ConvertToDefaultUnits(ValueAtPointUnit, bxValue);
            }

            XAttribute byValueAttr =
                element.Attribute("BYValue");
            double byValue;
            if (byValueAttr != null &&
                ParserHelper.TryParse(byValueAttr.Value, out byValue))
            {
                _byValue = UnitsConverter.ConvertToDefaultUnits(ValueAtPointUnit, byValue);
            }


            XAttribute bzValueAttr =
                element.Attribute("BZValue");
            double bzValue;
            if (bzValueAttr != null &&
                ParserHelper.TryParse(bzValueAttr.Value, out bzValue))
            {
                _bzValue = UnitsConverter.ConvertToDefaultUnits(ValueAtPointUnit, bzValue);
            }

            // The samples above are written to the backing fields, not the properties, so that one
            // recalculation runs here rather than one per attribute. The attributes FX and
            // F1X..F3Z read afterwards then overwrite whatever this computed, which makes the
            // saved values take precedence.
            if (ActivateCalculator)
            {
                CalculateEquations();
            }

            // Each unit is read before its coefficients and force, because those numbers were
            // saved in that unit and are converted back to default units here. Reordering these
            // blocks would convert with a stale unit.
            XAttribute unitXAttr =
                element.Attribute("UnitX");
            if (unitXAttr != null)
            {
                FXUnit = unitXAttr.Value;
            }

            XAttribute f1XAttr =
                element.Attribute("F1X");
            double f1X;
            if (f1XAttr != null &&
                ParserHelper.TryParse(f1XAttr.Value, out f1X))
            {
                // The coefficient is converted from FXUnit, the same unit Serialize used to write
                // it. It goes through the property, so each coefficient raises its own change
                // notification.
                F1XCoefficient = UnitsConverter.ConvertToDefaultUnits(FXUnit, f1X);
            }

            XAttribute f2XAttr =
                element.Attribute("F2X");
            double f2X;
            if (f2XAttr != null &&
                ParserHelper.TryParse(f2XAttr.Value, out f2X))
            {
                F2XCoefficient = UnitsConverter.ConvertToDefaultUnits(FXUnit, f2X);
            }

            XAttribute f3XAttr =
                element.Attribute("F3X");
            double f3X;
            if (f3XAttr != null &&
                ParserHelper.TryParse(f3XAttr.Value, out f3X))
            {
                F3XCoefficient = UnitsConverter.ConvertToDefaultUnits(FXUnit, f3X);
            }

            XAttribute forceXAttr =
                element.Attribute("FX");
            double forceX;
            if (forceXAttr != null &&
                ParserHelper.TryParse(forceXAttr.Value, out forceX))
            {
                // This goes through the ForceX setter, so BaseParameters is raised when the loaded
                // constant differs from the current one.
                ForceX = UnitsConverter.ConvertToDefaultUnits(FXUnit, forceX);
            }

            XAttribute unitYAttr =
                element.Attribute("UnitY");
            if (unitYAttr != null)
            {
                // The unit for Y is read before its coefficients and constant, for the same reason
                // as UnitX.
                FYUnit = unitYAttr.Value;
            }

            XAttribute f1YAttr =
                element.Attribute("F1Y");
            double f1Y;
            if (f1YAttr != null &&
                ParserHelper.TryParse(f1YAttr.Value, out f1Y))
            {
                F1YCoefficient = UnitsConverter.ConvertToDefaultUnits(FYUnit, f1Y);
            }

            XAttribute f2YAttr =
                element.Attribute("F2Y");
            double f2Y;
            if (f2YAttr != null &&
                ParserHelper.TryParse(f2YAttr.Value, out f2Y))
            {
                F2YCoefficient = UnitsConverter.ConvertToDefaultUnits(FYUnit, f2Y);
            }

            XAttribute f3YAttr =
                element.Attribute("F3Y");
            double f3Y;
            if (f3YAttr != null &&
                ParserHelper.TryParse(f3YAttr.Value, out f3Y))
            {
                F3YCoefficient = UnitsConverter.ConvertToDefaultUnits(FYUnit, f3Y);
            }

            XAttribute forceYAttr =
                element.Attribute("FY");
            double forceY;
            if (forceYAttr != null &&
                ParserHelper.TryParse(forceYAttr.Value, out forceY))
            {
                ForceY = UnitsConverter.ConvertToDefaultUnits(FYUnit, forceY);
            }

            XAttribute unitZAttr =
                element.Attribute("UnitZ");
            if (unitZAttr != null)
            {
                // The unit for Z is read before its coefficients and constant, for the same reason
                // as UnitX.
                FZUnit = unitZAttr.Value;
            }

            XAttribute f1ZAttr =
                element.Attribute("F1Z");
            double f1Z;
            if (f1ZAttr != null &&
                ParserHelper.TryParse(f1ZAttr.Value, out f1Z))
            {
                F1ZCoefficient = UnitsConverter.ConvertToDefaultUnits(FZUnit, f1Z);
            }

            XAttribute f2ZAttr =
                element.Attribute("F2Z");
            double f2Z;
            if (f2ZAttr != null &&
                ParserHelper.TryParse(f2ZAttr.Value, out f2Z))
            {
                F2ZCoefficient = UnitsConverter.ConvertToDefaultUnits(FZUnit, f2Z);
            }

            XAttribute f3ZAttr =
                element.Attribute("F3Z");
            double f3Z;
            if (f3ZAttr != null &&
                ParserHelper.TryParse(f3ZAttr.Value, out f3Z))
            {
                F3ZCoefficient = UnitsConverter.ConvertToDefaultUnits(FZUnit, f3Z);
            }

            XAttribute forceZAttr =
                element.Attribute("FZ");
            double forceZ;
            if (forceZAttr != null &&
                ParserHelper.TryParse(forceZAttr.Value, out forceZ))
            {
                ForceZ = UnitsConverter.ConvertToDefaultUnits(FZUnit, forceZ);
            }

            // CoordinateUnits is read last. None of the conversions in this method depend on it,
            // but CoeffInpUnits and WriteInpString do.
            XAttribute coordinateUnitsAttr =
              element.Attribute("CoordinateUnits");
            if (coordinateUnitsAttr != null)
            {
                CoordinateUnits = coordinateUnitsAttr.Value;
            }
        }


    }
}
