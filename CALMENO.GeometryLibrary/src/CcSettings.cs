using System;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Some properties and methods defining the tolerances (precision of calculations).
    /// </summary>
    public static class CcSettings
    {
        /// <summary>
        /// The defaults are assigned once on first access. Any value changed later stays until
        /// SetDefaultValues is called again.
        /// </summary>
        static CcSettings()
        {
            SetDefaultValues();
        }

        #region Calculation precision - Tolerances

        /// <summary>Global geometrical tolerance [0.001].</summary>
        public static double MinimalLength;

        /// <summary>Global angular tolerance in degrees [deg].</summary>
        public static double MinimalAngleDegrees;

        /// <summary>Minimum angle between 2D vectors [rad]. For creating coordinate system we need 2 2D vectors [x-axis and y-axis]. If units are changed, you have to set angle tolerance manually.</summary>
        public static double AngleTolerance;

        /// <summary>Smallest meaningful delta between two double coordinates.</summary>
        public static double CoordinateTolerance;

        /// <summary>Maximal relative difference [1/100'000].</summary>
        public static double FractionalTolerance;

        /// <summary>Maximum perpendicular distance that a vertex may deviate from a best-fit plane in order to be considered planar. The best-fit plane is constructed by fitting a plane to the sample points as described in chapter 4 of Mathematics for 3D Game Programming and Computer Graphics, Eric Lengyel. http://www.amazon.com/3rd-ed-Game-Programming-Computer/dp/1435458869.</summary>
        public static double PlanarityTolerance;

        /// <summary>Absolute tolerance for solution of equations, unit independent.</summary>
        public static double ZeroTolerance;

        /// <summary>
        /// Tolerance with which doubles are rounded when converting them to string by <see cref="CcText.ToText(double, int)"/>.
        /// Value must lie in the interval (0, 1). Once the value is set it finds the appropriate rounding precision and puts
        /// the corresponding number to <see cref="CcSettings.RoundingErrorTolerance_FractionalDigits"/>.
        /// <para>Default value: 1e-15.</para>
        /// </summary>
        public static double RoundingErrorTolerance
        {
            get { return _roundingErrorTolerance; }
            set
            {
                // The fractional digit count is recomputed only when the tolerance actually
                // changes.
                if (_roundingErrorTolerance != value)
                {
                    _roundingErrorTolerance = value;

                    // Values outside (0, 1) switch rounding off (-1) rather than producing zero or
                    // negative digit counts.
                    if (_roundingErrorTolerance >= 1 || _roundingErrorTolerance <= 0)
                        RoundingErrorTolerance_FractionalDigits = -1;

                    else
                        RoundingErrorTolerance_FractionalDigits = -(int)Math.Log10(value);
                }
            }
        }

        /// <summary>
        /// Its starting value of 0 makes sure the first assignment in SetDefaultValues differs and
        /// sets the digit count.
        /// </summary>
        private static double _roundingErrorTolerance;

        /// <summary>
        /// This is a number of fractional digits to which all doubles will be rounded before converting to string.
        /// It is set automatically everytime when <see cref="CcSettings.RoundingErrorTolerance"/> gets a new value.
        /// <para>The value -1 means no limit.</para>
        /// </summary>
        public static int RoundingErrorTolerance_FractionalDigits { get; private set; } = -1;

        /// <summary>
        /// Sets the default values into the tolerances.
        /// </summary>
        public static void SetDefaultValues()
        {
            MinimalLength = CcMath.MinimalLength;
            MinimalAngleDegrees = CcAngle.MinimalAngleDegrees;
            AngleTolerance = CcAngle.AngleTolerance;
            CoordinateTolerance = CcMath.CoordinateTolerance;
            FractionalTolerance = CcMath.FractionalTolerance;
            PlanarityTolerance = CcMath.PlanarityTolerance;
            // This value equals 2^-32.
            ZeroTolerance = CcMath.ZeroTolerance;
            // This goes through the property setter so that
            // RoundingErrorTolerance_FractionalDigits is set to 15.
            RoundingErrorTolerance = CcMath.RoundingErrorTolerance;
            AccurateNumSegments = DefaultAccurateNumSegments;
            InaccurateNumSegments = DefaultInaccurateNumSegments;
            MaxTrianglesInBvhLeaf = DefaultMaxTrianglesInBvhLeaf;
            MaxBvhDepth = DefaultMaxBvhDepth;
            OutlineRatio = DefaultOutlineRatio;
            OutlineOffset = DefaultOutlineOffset;
            OutlineMode = DefaultOutlineMode;
            SmoothingQuality = DefaultSmoothingQuality;
            // These assignments copy the default arrays. An element changed through a public
            // array does not change the default, so a later SetDefaultValues restores it.
            Beam3dLCSsAtNormT = (double[])DefaultBeam3dLCSsAtNormT.Clone();
            Beam3dLCSsAtNormU = (double[])DefaultBeam3dLCSsAtNormU.Clone();
            Beam3dLCSsAtNormV = (double[])DefaultBeam3dLCSsAtNormV.Clone();
            Shell2dLCSsAtNormU = (double[])DefaultShell2dLCSsAtNormU.Clone();
            Shell2dLCSsAtNormV = (double[])DefaultShell2dLCSsAtNormV.Clone();
            Shell3dLCSsAtNormU = (double[])DefaultShell3dLCSsAtNormU.Clone();
            Shell3dLCSsAtNormV = (double[])DefaultShell3dLCSsAtNormV.Clone();
            // Unlike the other tolerances, this is stored in radians, so it holds one degree,
            // about 0.01745.
            VectorAngleTolerance = CcAngle.ToRadians(1);
            ProfilesRadiuses = CcProfilesRadiuses.Apply;
            ImportInProgress = false;
        }
        #endregion

        #region Representation accuracy - Tessellation

        /// <summary>
        /// The defaults are constants, so SetDefaultValues always restores the same segment counts
        /// and BVH limits.
        /// </summary>
        internal const int DefaultAccurateNumSegments = 2048;

        /// <summary>
        /// Gets or sets the accurate number of segments. Used for the accurate representation.
        /// Default value: 2048.
        /// </summary>
        public static int AccurateNumSegments;
        internal const int DefaultInaccurateNumSegments = 256;

        /// <summary>
        /// Gets or sets the inaccurate number of segments. Used for the inaccurate representation.
        /// Default value: 256.
        /// </summary>
        public static int InaccurateNumSegments;
        internal const int DefaultMaxTrianglesInBvhLeaf = 30;

        /// <summary>
        /// Gets or sets the maximum triangles in BVH leaf.
        /// Default value: 30.
        /// </summary>
        public static int MaxTrianglesInBvhLeaf;
        internal const int DefaultMaxBvhDepth = 15;

        /// <summary>
        /// Gets or sets the maximum BVH depth.
        /// Default value: 15.
        /// </summary>
        public static int MaxBvhDepth;
        #endregion

        #region Outline splitting

        /// <summary>The default value of <see cref="CcSettings.OutlineRatio"/>.</summary>
        public const double DefaultOutlineRatio = 0.1;

        /// <summary>
        /// Gets or sets the outline ratio. Used with <see cref="CcOutlineMode.Ratio"/>.
        /// Default value: <see cref="CcSettings.DefaultOutlineRatio"/>.
        /// </summary>
        public static double OutlineRatio;

        /// <summary>The default value of <see cref="CcSettings.OutlineOffset"/>.</summary>
        public const double DefaultOutlineOffset = 0.1;

        /// <summary>
        /// Gets or sets the outline offset. Used with <see cref="CcOutlineMode.Offset"/>.
        /// Default value: <see cref="CcSettings.DefaultOutlineOffset"/>.
        /// </summary>
        /// <value>The outline offset.</value>
        public static double OutlineOffset;

        /// <summary>The default value of <see cref="CcSettings.OutlineMode"/>.</summary>
        public const CcOutlineMode DefaultOutlineMode = CcOutlineMode.Ratio;

        /// <summary>
        /// Gets or sets the outline mode used for splitting.
        /// Default value: <see cref="CcSettings.DefaultOutlineMode"/>.
        /// </summary>
        public static CcOutlineMode OutlineMode;
        #endregion

        #region Smoothing of solid faces

        /// <summary>The default value of <see cref="CcSettings.SmoothingQuality"/>.</summary>
        public const SmoothingQuality DefaultSmoothingQuality = SmoothingQuality.Normal;

        /// <summary>
        /// Gets or sets the quality of the smoothing of solid faces. The higher the quality, the more
        /// vertex normals are used.
        /// Default value: <see cref="CcSettings.DefaultSmoothingQuality"/>.
        /// </summary>
        public static SmoothingQuality SmoothingQuality;
        #endregion

        #region Default values of local coordinate systems

        /// <summary>The default value of <see cref="CcSettings.IsZAxisInverted"/>.</summary>
        public const bool DefaultIsZAxisInverted = false;

        /// <summary>
        /// Gets or sets a value indicating whether <see cref="CcBoxCrossSection"/>, <see cref="CcIBeamCrossSection" />,
        /// <see cref="CcAngleCrossSection"/> and <see cref="CcTCrossSection"/> have inverted (mirrored) Z-axis.
        /// Default value: <see cref="CcSettings.DefaultIsZAxisInverted "/>.
        /// </summary>
        public static bool IsZAxisInverted = false;

        /// <summary>
        /// Gets or sets the angle tolerance between vectors [rad].
        /// </summary>
        public static double VectorAngleTolerance;
        /// <summary>
        /// This default is also the initial value of the public field, so before any reassignment
        /// both names point to the same array.
        /// </summary>
        internal static double[] DefaultBeam3dLCSsAtNormT = { 0.1, 0.5, 0.9 };

        /// <summary>
        /// Gets or sets the default values of the local coordinate systems
        /// (LCSs) tangent at normalized t-param. <see cref="CcBeamGeometry.Lcs3dAtNormT"/>.
        /// </summary>
        public static double[] Beam3dLCSsAtNormT = DefaultBeam3dLCSsAtNormT;
        internal static double[] DefaultShell2dLCSsAtNormU = { 0.1, 0.5, 0.9 };

        /// <summary>
        /// Gets or sets the default values of the local coordinate systems (LCSs)
        /// tangent at normalized u-param. <see cref="CcShellPlanarGeometry.Lcs2dAtNormU"/>.
        /// </summary>
        public static double[] Shell2dLCSsAtNormU = DefaultShell2dLCSsAtNormU;
        internal static double[] DefaultShell2dLCSsAtNormV = { 0.1, 0.5, 0.9 };

        /// <summary>
        /// Gets or sets the default values of the local coordinate systems (LCSs)
        /// tangent at normalized v-param. <see cref="CcShellPlanarGeometry.Lcs2dAtNormV"/>.
        /// </summary>
        public static double[] Shell2dLCSsAtNormV = DefaultShell2dLCSsAtNormV;

        /// <summary>
        /// The default values of <see cref="CcSettings.Beam3dLCSsAtNormU"/>.
        /// </summary>
        internal static double[] DefaultBeam3dLCSsAtNormU = { 0.5, 0.5, 0.5 };

        /// <summary>
        /// Gets or sets the default values of the local coordinate systems (LCSs) tangent at normalized
        /// u-param. <see cref="CcBeamRingGeometry.Lcs3dAtNormU"/>.
        /// </summary>
        public static double[] Beam3dLCSsAtNormU = DefaultBeam3dLCSsAtNormU;

        /// <summary>The default values of <see cref="CcSettings.Beam3dLCSsAtNormV"/>.</summary>
        internal static double[] DefaultBeam3dLCSsAtNormV = { 0.1, 0.5, 0.9 };

        /// <summary>
        /// Gets or sets the default values of the local coordinate systems (LCSs) tangent at normalized
        /// v-param. <see cref="CcBeamRingGeometry.Lcs3dAtNormV"/>.
        /// </summary>
        public static double[] Beam3dLCSsAtNormV = DefaultBeam3dLCSsAtNormV;

        /// <summary>The default values of <see cref="CcSettings.Shell3dLCSsAtNormU"/>.</summary>
        internal static double[] DefaultShell3dLCSsAtNormU = { 0.1, 0.1, 0.9, 0.9, 0.5 };

        /// <summary>
        /// Gets or sets the default values of the local coordinate systems (LCSs) tangent at normalized
        /// u-param. <see cref="CcShellSpatialGeometry.Lcs3dAtNormU"/>.
        /// </summary>
        public static double[] Shell3dLCSsAtNormU = DefaultShell3dLCSsAtNormU;

        /// <summary>The default values of <see cref="CcSettings.Shell3dLCSsAtNormV"/>.</summary>
        internal static double[] DefaultShell3dLCSsAtNormV = { 0.1, 0.9, 0.1, 0.9, 0.5 };

        /// <summary>
        /// Gets or sets the default values of the local coordinate systems (LCSs) tangent at normalized
        /// v-param. <see cref="CcShellSpatialGeometry.Lcs3dAtNormV"/>.
        /// </summary>
        public static double[] Shell3dLCSsAtNormV = DefaultShell3dLCSsAtNormV;
        #endregion

        #region Centerline adaption

        /// <summary>
        /// This property is evaluated if modes: "Extend to centerline" and "Extend to centerline and trim at axis" is selected.
        /// </summary>
        public static CcProfilesRadiuses ProfilesRadiuses;
        #endregion

        #region Union

        /// <summary>
        /// This boolean value is checked in a body modification union constructor.
        /// </summary>
        public static bool ImportInProgress;

        #endregion

        #region Other

        /// <summary>Minimal angle in radians, determines which angles are visualized.</summary>
        public static double MinimalAngle => MinimalAngleDegrees * CcAngle.DegreesToRadiansFactor;

        /// <summary>
        /// Value is positive AND greater than <see cref="CcSettings.ZeroTolerance"/>.
        /// </summary>
        public static bool IsValidPositiveDouble(double value)
            => CcMath.IsValidDouble(value) && value >= ZeroTolerance;

        /// <summary>
        /// Value is non zero AND greater than <see cref="CcSettings.ZeroTolerance"/>.
        /// </summary>
        public static bool IsValidNonZeroDouble(double value)
            => CcMath.IsValidDouble(value) && Math.Abs(value) >= ZeroTolerance;

        /// <summary>
        /// Value is non zero AND greater than <see cref="CcSettings.CoordinateTolerance"/>.
        /// </summary>
        public static bool IsValidCoordinateDouble(double value)
            => CcMath.IsValidDouble(value) && Math.Abs(value) >= CoordinateTolerance;

        #endregion
    }
}
