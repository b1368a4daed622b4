/*
 * Holds fixed view matrices for the six axis-aligned views and for eight isometric and eight
 * dimetric views, plus helpers that convert points between object, normalized device and window
 * coordinates. GetMatrix picks one of these matrices by CcPredefinedProjection. GetArcBallMatrix
 * picks the same matrix, premultiplied in some cases by a flip-and-turn matrix when
 * CcSettings.IsZAxisInverted is set, and flattens it into a float array.
 * TransformObjectCoordsToWindow and TransformWindowCoordsToObject undo each other when given an
 * MVP matrix and its inverse. TranslateInWindowCoordinates chains them to turn a window-space
 * offset into a GL.Translate on the current OpenGL matrix.
 */
using System;
using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace CALMENO.GeometryLibrary
{
    public static class CcProjectionMatrix
    {
        #region Cube faces

        /// <summary>
        /// Every cube-face matrix is a signed permutation of the axes in its upper-left 3x3 block
        /// with determinant +1, so it reorients the scene without mirroring; the fourth row and
        /// column stay (0,0,0,1).
        /// </summary>
        public static Matrix4 Back
        {
            get
            {
                return new Matrix4(-1.0f,  0.0f, 0.0f, 0.0f,
                                    0.0f,  0.0f, 1.0f, 0.0f,
                                    0.0f,  1.0f, 0.0f, 0.0f,
                                    0.0f,  0.0f, 0.0f, 1.0f);
            }
        }
        /// <summary>
        /// The double constants and their float counterparts c1f to c4f hold the same values in two
        /// precisions, and the isometric and dimetric matrices below use the float set. Each row of
        /// those matrices has unit length, e.g. c1f² + c2f² + c3f² ≈ 0.5 + 0.1667 + 0.3333 = 1 and
        /// c4f² + c3f² ≈ 0.6667 + 0.3333 = 1.
        /// </summary>
        private const double c1 = 0.70710678118654752440, c2 = 0.40824829046386301636, c3 = 0.57735026918962576451, c4 = 0.81649658092772603272;
        private const float c1f = 0.70710678f, c2f = 0.40824829f, c3f = 0.57735027f, c4f = 0.81649661f;


        /// <summary>
        /// Bottom keeps X and negates Y and Z, a half turn about the X axis.
        /// </summary>
        public static Matrix4 Bottom
        {
            get
            {
                return new Matrix4(1.0f,  0.0f,  0.0f, 0.0f,
                                   0.0f, -1.0f,  0.0f, 0.0f,
                                   0.0f,  0.0f, -1.0f, 0.0f,
                                   0.0f,  0.0f,  0.0f, 1.0f);
            }
        }

        public static Matrix4 Front
        {
            get
            {
                return new Matrix4(1.0f, 0.0f,  0.0f, 0.0f,
                                   0.0f, 0.0f, -1.0f, 0.0f,
                                   0.0f, 1.0f,  0.0f, 0.0f,
                                   0.0f, 0.0f,  0.0f, 1.0f);
            }
        }

        public static Matrix4 Left
        {
            get
            {
                return new Matrix4(0.0f,  0.0f, -1.0f, 0.0f,
                                  -1.0f,  0.0f,  0.0f, 0.0f,
                                   0.0f,  1.0f,  0.0f, 0.0f,
                                   0.0f,  0.0f,  0.0f, 1.0f);
            }
        }

        public static Matrix4 Right
        {
            get
            {
                return new Matrix4(0.0f,  0.0f,  1.0f, 0.0f,
                                   1.0f,  0.0f,  0.0f, 0.0f,
                                   0.0f,  1.0f,  0.0f, 0.0f,
                                   0.0f,  0.0f,  0.0f, 1.0f);
            }
        }

        public static Matrix4 Top
        {
            get
            {
                // Top is the identity, so coordinates pass through unchanged and its arc-ball
                // array holds only the sign changes ArcBallMatrix applies.
                return Matrix4.Identity;
            }
        }
        #endregion

        #region Isometric

        /// <summary>
        /// Returns a magic angle (Angle between EZ axis of a front view and the one of a similar view of an isometry)
        /// </summary>
        public static double MagicAngle
        {
            // asin(1/√3) ≈ 0.61548 rad, which MagicAngleDeg converts to about 35.264 degrees; the
            // F variants round the same values to float.
            get { return Math.Asin((1.0 / Math.Sqrt(3.0))); }
        }

        /// <summary>
        /// Returns a magic angle (Angle between EZ axis of a front view and the one of a similar view of an isometry) in degree
        /// </summary>
        public static double MagicAngleDeg
        {
            get { return Math.Asin((1.0 / Math.Sqrt(3.0))) * CcAngle.RadiansToDegreesFactor; }
        }

        /// <summary>
        /// Returns a magic angle (Angle between EZ axis of a front view and the one of a similar view of an isometry)
        /// </summary>
        public static float MagicAngleF
        {
            get { return (float)Math.Asin((1.0 / Math.Sqrt(3.0))); }
        }

        /// <summary>
        /// Returns a magic angle (Angle between EZ axis of a front view and the one of a similar view of an isometry) in degree
        /// </summary>
        public static float MagicAngleDegF
        {
            get { return (float)(Math.Asin((1.0 / Math.Sqrt(3.0))) * CcAngle.RadiansToDegreesFactor); }
        }

        /// <summary>
        /// All eight isometric matrices share one pattern. In the first two rows the columns hold
        /// ±c1f, ±c2f and ±c3f, and the third row is (0, c4f, c3f) for IsoNE to IsoSW and (0, c4f,
        /// -c3f) for the Under views, so they differ only in signs.
        /// </summary>
        public static Matrix4 IsoNE
        {
          get
          {
            return new Matrix4(-c1f, -c2f, c3f, 0.0f,
                                c1f, -c2f, c3f, 0.0f,
                               0.0f,  c4f, c3f, 0.0f,
                               0.0f,  0.0f, 0.0f, 1.0f);
          }
        }

        public static Matrix4 IsoNW
        {
          get
          {
            return new Matrix4(-c1f,  c2f,   -c3f, 0.0f,
                               -c1f, -c2f, c3f, 0.0f,
                               0.0f,  c4f, c3f, 0.0f,
                               0.0f,  0.0f, 0.0f, 1.0f);
          }
        }

        public static Matrix4 IsoSE
        {
          get
          {
            return new Matrix4( c1f, -c2f, c3f, 0.0f,
                                c1f,  c2f,   -c3f, 0.0f,
                               0.0f,  c4f, c3f, 0.0f,
                               0.0f,  0.0f, 0.0f, 1.0f);
          }
        }

        public static Matrix4 IsoSW
        {
          get
          {
            return new Matrix4(c1f,  c2f,   -c3f, 0.0f,
                               -c1f,  c2f,   -c3f, 0.0f,
                               0.0f,  c4f, c3f, 0.0f,
                               0.0f,  0.0f, 0.0f, 1.0f);
          }
        }

        public static Matrix4 IsoUnderNE
        {
          get
          {
            return new Matrix4(-c1f, c2f, c3f, 0.0f,
                                c1f, c2f, c3f, 0.0f,
                               0.0f, c4f, -c3f, 0.0f,
                               0.0f,  0.0f, 0.0f, 1.0f);
          }
        }

        public static Matrix4 IsoUnderNW
        {
          get
          {
            return new Matrix4(-c1f, -c2f,  -c3f, 0.0f,
                               -c1f,   c2f,  c3f, 0.0f,
                                0.0f,   c4f, -c3f, 0.0f,
                                0.0f,  0.0f,   0.0f, 1.0f);
          }
        }

        public static Matrix4 IsoUnderSE
        {
          get
          {
            return new Matrix4( c1f, c2f, c3f, 0.0f,
                                c1f, -c2f, -c3f, 0.0f,
                               0.0f, c4f, -c3f, 0.0f,
                               0.0f,  0.0f,  0.0f, 1.0f);
          }
        }

        public static Matrix4 IsoUnderSW
        {
          get
          {
            return new Matrix4(  c1f,  -c2f, -c3f, 0.0f,
                                -c1f,  -c2f, -c3f, 0.0f,
                                 0.0f,   c4f, -c3f, 0.0f,
                                 0.0f,  0.0f,  0.0f, 1.0f);
          }
        }

        #endregion

        #region Dimetric

        /// <summary>
        /// The dimetric matrices follow the same scheme with ±0.5 in place of ±c2f and ±c3f. The
        /// third row is (0, c1f, c1f) for DimNE to DimSW and (0, c1f, -c1f) for the Under views,
        /// and rows stay unit length since 0.5 + 0.25 + 0.25 = 1.
        /// </summary>
        public static Matrix4 DimNE
        {
          get
          {
            return new Matrix4( -c1f, -0.5f, 0.5f, 0.0f,
                                 c1f, -0.5f, 0.5f, 0.0f,
                                0.0f, c1f, c1f, 0.0f,
                                0.0f, 0.0f, 0.0f, 1.0f);
          }
        }

        public static Matrix4 DimNW
        {
          get
          {
            return new Matrix4( -c1f,   0.5f, -0.5f, 0.0f,
                                -c1f,  -0.5f,  0.5f, 0.0f,
                                 0.0f,  c1f,    c1f,  0.0f,
                                 0.0f,  0.0f,   0.0f, 1.0f);
          }
        }

        public static Matrix4 DimSE
        {
          get
          {
            return new Matrix4(c1f, -0.5f, 0.5f, 0.0f,
                                c1f,  0.5f,  -0.5f, 0.0f,
                                0.0f,  c1f,  c1f, 0.0f,
                                0.0f,  0.0f, 0.0f, 1.0f);
          }
        }

        public static Matrix4 DimSW
        {
          get
          {
            return new Matrix4(c1f,  0.5f,   -0.5f, 0.0f,
                               -c1f,  0.5f,   -0.5f, 0.0f,
                                0.0f,  c1f,    c1f, 0.0f,
                                0.0f,  0.0f,  0.0f, 1.0f);
          }
        }

        public static Matrix4 DimUnderNE
        {
          get
          {
            return new Matrix4(-c1f, 0.5f, 0.5f, 0.0f,
                                c1f, 0.5f, 0.5f, 0.0f,
                               0.0f, c1f, -c1f, 0.0f,
                               0.0f,  0.0f, 0.0f, 1.0f);
          }
        }

        public static Matrix4 DimUnderNW
        {
          get
          {
            return new Matrix4(-c1f, -0.5f,  -0.5f, 0.0f,
                               -c1f,   0.5f,  0.5f, 0.0f,
                                0.0f,   c1f, -c1f, 0.0f,
                                0.0f,  0.0f,   0.0f, 1.0f);
          }
        }

        public static Matrix4 DimUnderSE
        {
          get
          {
            return new Matrix4( c1f, 0.5f, 0.5f, 0.0f,
                                c1f, -0.5f, -0.5f, 0.0f,
                               0.0f, c1f, -c1f, 0.0f,
                               0.0f,  0.0f,  0.0f, 1.0f);
          }
        }

        public static Matrix4 DimUnderSW
        {
          get
          {
            return new Matrix4(c1f,  -0.5f, -0.5f, 0.0f,
                               -c1f,  -0.5f, -0.5f, 0.0f,
                                0.0f,   c1f, -c1f, 0.0f,
                                0.0f,  0.0f,  0.0f, 1.0f);
          }
        }

        #endregion

        #region Generaly used methodes and functions

        /// <summary>
        /// Flattens a view matrix for the arc-ball control by reading it column by column. The
        /// first group takes column 1 as is, the first three entries of the second and third groups
        /// come from columns 2 and 3 negated, and the last group reads column 4. With this class's
        /// matrices, whose fourth row and column are 0,0,0,1, Top gives 1,0,0,0, 0,-1,0,0,
        /// 0,0,-1,0, 0,0,0,1.
        /// </summary>
        private static float[] ArcBallMatrix(Matrix4 mat)
        {
            return new float[]  // conversion of table ViewMatrix to be used by ArcBall control
            {
                mat.M11, mat.M21, mat.M31, mat.M41,
                -mat.M12, -mat.M22, -mat.M32, mat.M42,
                -mat.M13, -mat.M23, -mat.M33, mat.M34,
                mat.M14, mat.M24, mat.M34, mat.M44
            };
        }

        public static float[] GetArcBallMatrix(CcPredefinedProjection projection)
        {
            // viewinv stays identity unless the Z axis is inverted, and it is only used in that
            // case.
            Matrix4 viewinv = Matrix4.Identity;

            // flip negates X and Z, a half turn about Y, and change maps a row vector (x, y, z) to
            // (-y, x, z), a quarter turn in the XY plane; change * flip applies change first, then
            // flip.
            if (CcSettings.IsZAxisInverted)
            {
                var flip = Matrix4.Identity;
                flip[0, 0] = -1;
                flip[2, 2] = -1;

                var change = Matrix4.Identity;
                change[0, 0] = 0.0f; change[0, 1] = 1.0f;
                change[1, 0] = -1.0f; change[1, 1] = 0.0f;

                viewinv = change * flip;
            }

            // With the Z axis inverted, only Left, Right, Back, Front and DimNE are premultiplied
            // by viewinv; Top, Bottom and the other isometric and dimetric views use their
            // matrices unchanged.
            switch (projection)
            {
                case CcPredefinedProjection.Top: return ArcBallMatrix(Top);
                case CcPredefinedProjection.Bottom: return ArcBallMatrix(Bottom);
                case CcPredefinedProjection.Left: return ArcBallMatrix(CcSettings.IsZAxisInverted ? viewinv * Left : Left);
                case CcPredefinedProjection.Right: return ArcBallMatrix(CcSettings.IsZAxisInverted ? viewinv * Right : Right);
                case CcPredefinedProjection.Back: return ArcBallMatrix(CcSettings.IsZAxisInverted ? viewinv * Back : Back);
                case CcPredefinedProjection.Front: return ArcBallMatrix(CcSettings.IsZAxisInverted ? viewinv * Front : Front);
                case CcPredefinedProjection.IsoNE: return ArcBallMatrix(IsoNE);
                case CcPredefinedProjection.IsoNW: return ArcBallMatrix(IsoNW);
                case CcPredefinedProjection.IsoSE: return ArcBallMatrix(IsoSE);
                case CcPredefinedProjection.IsoSW: return ArcBallMatrix(IsoSW);
                case CcPredefinedProjection.IsoUnderneathNE: return ArcBallMatrix(IsoUnderNE);
                case CcPredefinedProjection.IsoUnderneathNW: return ArcBallMatrix(IsoUnderNW);
                case CcPredefinedProjection.IsoUnderneathSE: return ArcBallMatrix(IsoUnderSE);
                case CcPredefinedProjection.IsoUnderneathSW: return ArcBallMatrix(IsoUnderSW);
                case CcPredefinedProjection.DimNE: return ArcBallMatrix(CcSettings.IsZAxisInverted ? viewinv * DimNE : DimNE);
                case CcPredefinedProjection.DimNW: return ArcBallMatrix(DimNW);
                case CcPredefinedProjection.DimSE: return ArcBallMatrix(DimSE);
                case CcPredefinedProjection.DimSW: return ArcBallMatrix(DimSW);
                case CcPredefinedProjection.DimUnderneathNE: return ArcBallMatrix(DimUnderNE);
                case CcPredefinedProjection.DimUnderneathNW: return ArcBallMatrix(DimUnderNW);
                case CcPredefinedProjection.DimUnderneathSE: return ArcBallMatrix(DimUnderSE);
                case CcPredefinedProjection.DimUnderneathSW: return ArcBallMatrix(DimUnderSW);
                // A projection with no case signals a breakpoint to the debugger and then returns
                // an identity array built directly. That array skips the sign changes
                // ArcBallMatrix applies, so it differs from Top's array, whose second and third
                // diagonal entries are -1.
                default:
                    System.Diagnostics.Debugger.Break();
                    return new float[] { 1, 0, 0, 0,
                                         0, 1, 0, 0,
                                         0, 0, 1, 0,
                                         0, 0, 0, 1 };
            }
        }

        /// <summary>
        /// Returns the appropriate matrix based on provided projection.
        /// </summary>
        public static Matrix4 GetMatrix(CcPredefinedProjection projection)
        {
            switch (projection)
            {
                case CcPredefinedProjection.Top: return Top;
                case CcPredefinedProjection.Bottom: return Bottom;
                case CcPredefinedProjection.Left: return Left;
                case CcPredefinedProjection.Right: return Right;
                case CcPredefinedProjection.Back: return Back;
                case CcPredefinedProjection.Front: return Front;
                case CcPredefinedProjection.IsoNE: return IsoNE;
                case CcPredefinedProjection.IsoNW: return IsoNW;
                case CcPredefinedProjection.IsoSE: return IsoSE;
                case CcPredefinedProjection.IsoSW: return IsoSW;
                case CcPredefinedProjection.IsoUnderneathNE: return IsoUnderNE;
                case CcPredefinedProjection.IsoUnderneathNW: return IsoUnderNW;
                case CcPredefinedProjection.IsoUnderneathSE: return IsoUnderSE;
                case CcPredefinedProjection.IsoUnderneathSW: return IsoUnderSW;
                case CcPredefinedProjection.DimNE: return DimNE;
                case CcPredefinedProjection.DimNW: return DimNW;
                case CcPredefinedProjection.DimSE: return DimSE;
                case CcPredefinedProjection.DimSW: return DimSW;
                case CcPredefinedProjection.DimUnderneathNE: return DimUnderNE;
                case CcPredefinedProjection.DimUnderneathNW: return DimUnderNW;
                case CcPredefinedProjection.DimUnderneathSE: return DimUnderSE;
                case CcPredefinedProjection.DimUnderneathSW: return DimUnderSW;
                // Unlisted projections get identity, the same matrix as Top, with no debugger
                // break, unlike GetArcBallMatrix.
                default: return Matrix4.Identity;
            }
        }

        /// <summary>
        /// Determines whether the specified projection is an orthographic projection.
        /// </summary>
        /// <param name="projection">The projection.</param>
        public static bool IsOrthographic(CcPredefinedProjection projection)
        {
            // Only the six axis-aligned cube-face views count here; every isometric and dimetric
            // view returns false.
            return (projection == CcPredefinedProjection.Top ||
                    projection == CcPredefinedProjection.Bottom ||
                    projection == CcPredefinedProjection.Left ||
                    projection == CcPredefinedProjection.Right ||
                    projection == CcPredefinedProjection.Back ||
                    projection == CcPredefinedProjection.Front);
        }

      /// <summary>
      /// Determines whether the specified projection is an isometric projection.
      /// </summary>
      /// <param name="projection">The projection.</param>
      public static bool IsIsometric(CcPredefinedProjection projection)
      {
        return (projection == CcPredefinedProjection.IsoNE ||
                projection == CcPredefinedProjection.IsoNW ||
                projection == CcPredefinedProjection.IsoSE ||
                projection == CcPredefinedProjection.IsoSW ||
                projection == CcPredefinedProjection.IsoUnderneathNE ||
                projection == CcPredefinedProjection.IsoUnderneathNW ||
                projection == CcPredefinedProjection.IsoUnderneathSE ||
                projection == CcPredefinedProjection.IsoUnderneathSW);
      }

      /// <summary>
      /// Determines whether the specified projection is a dimetric projection.
      /// </summary>
      /// <param name="projection">The projection.</param>
      public static bool IsDimetric(CcPredefinedProjection projection)
      {
        return (projection == CcPredefinedProjection.DimNE ||
                projection == CcPredefinedProjection.DimNW ||
                projection == CcPredefinedProjection.DimSE ||
                projection == CcPredefinedProjection.DimSW ||
                projection == CcPredefinedProjection.DimUnderneathNE ||
                projection == CcPredefinedProjection.DimUnderneathNW ||
                projection == CcPredefinedProjection.DimUnderneathSE ||
                projection == CcPredefinedProjection.DimUnderneathSW);
      }

      /// <summary>
      /// Determines whether the specified projection is a parallel projection.
      /// </summary>
      /// <param name="projection">The projection.</param>
      public static bool IsParallel(CcPredefinedProjection projection)
      {
        // Accepts exactly the 22 projections that IsOrthographic, IsIsometric and IsDimetric
        // accept together, so it gives the same answer as IsPreset for every value.
        return (projection == CcPredefinedProjection.Top ||
                projection == CcPredefinedProjection.Bottom ||
                projection == CcPredefinedProjection.Left ||
                projection == CcPredefinedProjection.Right ||
                projection == CcPredefinedProjection.Back ||
                projection == CcPredefinedProjection.Front ||
                projection == CcPredefinedProjection.IsoNE ||
                projection == CcPredefinedProjection.IsoNW ||
                projection == CcPredefinedProjection.IsoSE ||
                projection == CcPredefinedProjection.IsoSW ||
                projection == CcPredefinedProjection.IsoUnderneathNE ||
                projection == CcPredefinedProjection.IsoUnderneathNW ||
                projection == CcPredefinedProjection.IsoUnderneathSE ||
                projection == CcPredefinedProjection.IsoUnderneathSW ||
                projection == CcPredefinedProjection.DimNE ||
                projection == CcPredefinedProjection.DimNW ||
                projection == CcPredefinedProjection.DimSE ||
                projection == CcPredefinedProjection.DimSW ||
                projection == CcPredefinedProjection.DimUnderneathNE ||
                projection == CcPredefinedProjection.DimUnderneathNW ||
                projection == CcPredefinedProjection.DimUnderneathSE ||
                projection == CcPredefinedProjection.DimUnderneathSW);
      }

    /// <summary>
    /// Same 22 projections as IsParallel, which are exactly those with their own case in GetMatrix.
    /// </summary>
    public static bool IsPreset(CcPredefinedProjection projection)
    {
      return (projection == CcPredefinedProjection.Top ||
              projection == CcPredefinedProjection.Bottom ||
              projection == CcPredefinedProjection.Left ||
              projection == CcPredefinedProjection.Right ||
              projection == CcPredefinedProjection.Back ||
              projection == CcPredefinedProjection.Front ||
              projection == CcPredefinedProjection.IsoNE ||
              projection == CcPredefinedProjection.IsoNW ||
              projection == CcPredefinedProjection.IsoSE ||
              projection == CcPredefinedProjection.IsoSW ||
              projection == CcPredefinedProjection.IsoUnderneathNE ||
              projection == CcPredefinedProjection.IsoUnderneathNW ||
              projection == CcPredefinedProjection.IsoUnderneathSE ||
              projection == CcPredefinedProjection.IsoUnderneathSW ||
              projection == CcPredefinedProjection.DimNE ||
              projection == CcPredefinedProjection.DimNW ||
              projection == CcPredefinedProjection.DimSE ||
              projection == CcPredefinedProjection.DimSW ||
              projection == CcPredefinedProjection.DimUnderneathNE ||
              projection == CcPredefinedProjection.DimUnderneathNW ||
              projection == CcPredefinedProjection.DimUnderneathSE ||
              projection == CcPredefinedProjection.DimUnderneathSW);
    }

    /// <summary>
    /// Transforms source coordinates by MVP matrix and by viewport dimensions.
    /// </summary>
    /// <param name="source">The source coordinates.</param>
    /// <param name="mvpMatrix">The 4x4 MVP transformation matrix.</param>
    /// <param name="viewport">The viewport.</param>
    /// <param name="winVec">The Vector4d where the target windows coordinates will be written.</param>
    /// <returns>False in the case when the calculation fails.</returns>
    public static bool TransformObjectCoordsToWindow(Vector4d source, Matrix4d mvpMatrix, Vector4 viewport, out Vector4d winVec)
      {
        // Multiplies the homogeneous point by the MVP matrix, divides by W to reach normalized
        // device coordinates, then maps X and Y into the viewport given as (x, y, width, height);
        // Z is left in normalized form.
        Vector4d.Transform(ref source, ref mvpMatrix, out winVec);

        // A W near zero cannot be divided by, so the method returns false with winVec holding the
        // undivided product.
        if (CcMath.IsZero(winVec.W, CcMath.ZeroTolerance))
          return false;

        double invW = 1.0 / winVec.W;
        winVec.X *= invW;
        winVec.Y *= invW;
        winVec.Z *= invW;
        winVec.W = 1.0;

        // Example with viewport (0, 0, 800, 600): normalized (0, 1) becomes window (400, 0), so
        // window Y grows downward from viewport.Y.
        winVec.X = (winVec.X + 1.0) * 0.5 * viewport.Z + viewport.X;
        winVec.Y = (-winVec.Y + 1.0) * 0.5 * viewport.W + viewport.Y;

        return true;
      }

      /// <summary>
      /// Transforms source window coordinates by inverted MVP matrix and by viewport dimensions.
      /// </summary>
      /// <param name="winX">The windows x-coordinate.</param>
      /// <param name="winY">The windows y-coordinate.</param>
      /// <param name="winZ">The windows z-coordinate.</param>
      /// <param name="invMVPMatrix">Inverted 4x4 MVP transformation matrix.</param>
      /// <param name="viewport">The viewport.</param>
      /// <param name="objVec">The Vector4d where the target coordinates will be written.</param>
      /// <returns>False in the case when the calculation fails.</returns>
      public static bool TransformWindowCoordsToObject(float winX, float winY, float winZ, Matrix4d invMVPMatrix, Vector4 viewport, out Vector4d objVec)
      {
          Vector4d v;
          // Reverses the viewport mapping: with viewport (0, 0, 800, 600), window (400, 0) becomes
          // normalized (0, 1). winZ is used as a normalized Z directly, matching the unscaled Z
          // that TransformObjectCoordsToWindow returns.
          v.X = (winX - viewport.X) / (viewport.Z * 0.5) - 1.0;
          v.Y = -((winY - viewport.Y) / (viewport.W * 0.5) - 1.0);
          v.Z = winZ;
          v.W = 1.0;

          Vector4d.Transform(ref v, ref invMVPMatrix, out objVec);
          if (CcMath.IsZero(objVec.W, CcMath.ZeroTolerance))
              return false;

          // W briefly holds its own reciprocal to scale X, Y and Z, and is then reset to 1.
          objVec.W = (1.0 / objVec.W);
          objVec.X *= objVec.W;
          objVec.Y *= objVec.W;
          objVec.Z *= objVec.W;
          objVec.W = 1.0;

          return true;
      }

      /// <summary>
      /// Builds six quads for a box whose corners have X and Y at the viewport corners in
      /// normalized device units and Z equal to near or far as passed in. Corners 0 to 3 use near,
      /// and corner i + 4 has the same X and Y as corner i with far.
      /// </summary>
      public static CcPolygon[] CreateFrustumBox(Matrix4d mvpMatrix, Vector4 viewport, double near, double far)
      {
          CcVector2d[] ndc = new CcVector2d[4];

          double width = viewport[2];
          double heigth = viewport[3];

          double minWinX = 0;
          double minWinY = 0;
          double maxWinX = width;
          double maxWinY = heigth;

          // Window corners (0,0), (w,0), (w,h), (0,h) map to (-1,1), (1,1), (1,-1), (-1,-1), with
          // Y flipped as in TransformObjectCoordsToWindow; width and height cancel out, so any
          // nonzero viewport size gives these values.
          ndc[0] = new CcVector2d((2.0 * minWinX / width) - 1.0, 1.0 - (2.0 * minWinY / heigth));
          ndc[1] = new CcVector2d((2.0 * maxWinX / width) - 1.0, 1.0 - (2.0 * minWinY / heigth));
          ndc[2] = new CcVector2d((2.0 * maxWinX / width) - 1.0, 1.0 - (2.0 * maxWinY / heigth));
          ndc[3] = new CcVector2d((2.0 * minWinX / width) - 1.0, 1.0 - (2.0 * maxWinY / heigth));

          CcPoint3d[] pts = new CcPoint3d[8];
          for (int i = 0; i < 4; ++i)
          {
              Vector4d startObjCoords = new Vector4d(ndc[i].X, ndc[i].Y, near, 1.0);
              Vector4d endObjCoords = new Vector4d(ndc[i].X, ndc[i].Y, far, 1.0);
              pts[i] = new CcPoint3d(startObjCoords.X, startObjCoords.Y, startObjCoords.Z);
              pts[i + 4] = new CcPoint3d(endObjCoords.X, endObjCoords.Y, endObjCoords.Z);
          }
          // Quad 0 lies at X = -1, 1 at X = 1, 2 at Y = 1, 3 at Y = -1, 4 is the quad at Z = near
          // and 5 the quad at Z = far; the last two list their corners with opposite winding when
          // seen along Z.
          CcPolygon[] clipPlanes = new CcPolygon[6];
          clipPlanes[0] = new CcPolygon(new CcPoint3d[] { pts[0], pts[4], pts[7], pts[3] }, false); // left
          clipPlanes[1] = new CcPolygon(new CcPoint3d[] { pts[1], pts[2], pts[6], pts[5] }, false); // right
          clipPlanes[2] = new CcPolygon(new CcPoint3d[] { pts[0], pts[1], pts[5], pts[4] }, false); // top
          clipPlanes[3] = new CcPolygon(new CcPoint3d[] { pts[3], pts[7], pts[6], pts[2] }, false); // bottom
          clipPlanes[4] = new CcPolygon(new CcPoint3d[] { pts[0], pts[3], pts[2], pts[1] }, false);
          clipPlanes[5] = new CcPolygon(new CcPoint3d[] { pts[5], pts[6], pts[7], pts[4] }, false);
          return clipPlanes;
      }
      
      /// <summary>
      /// Unprojects one window point at normalized Z +1 and -1 and returns a ray from the +1 point
      /// toward the -1 point with a unit direction. For example, viewport (0, 0, 800, 600) and
      /// window (400, 300) give normalized X and Y of 0, the viewport centre.
      /// </summary>
      public static bool GetRayFromWindowCoordinates(float winX, float winY, Matrix4d invMVPMatrix, Vector4 viewport, out CcRay ray)
      {
          float normalizedX = (winX - viewport.X) / (viewport.Z * 0.5f) - 1.0f;
          float normalizedY = -((winY - viewport.Y) / (viewport.W * 0.5f) - 1.0f);
          Vector4d startObjCoords = new Vector4d(normalizedX, normalizedY, 1.0f, 1.0f);
          Vector4d endObjCoords = new Vector4d(normalizedX, normalizedY, -1.0f, 1.0f);

          Vector4d startRes;
          Vector4d.Transform(ref startObjCoords, ref invMVPMatrix, out startRes);
          Vector4d endRes;
          Vector4d.Transform(ref endObjCoords, ref invMVPMatrix, out endRes);

          // If either end has W near zero, the ray gets an unset point and vector and false is
          // returned.
          if (CcMath.IsZero(startRes.W, CcMath.ZeroTolerance) || CcMath.IsZero(endRes.W, CcMath.ZeroTolerance))
          {
              ray = new CcRay(CcPoint3d.Unset, CcVector3d.Unset);
              return false;
          }

          double invW = (1.0f / startRes.W);
          startRes.X *= invW;
          startRes.Y *= invW;
          startRes.Z *= invW;
          startRes.W = 1.0;

          invW = (1.0f / endRes.W);
          endRes.X *= invW;
          endRes.Y *= invW;
          endRes.Z *= invW;
          endRes.W = 1.0;

          CcPoint3d orig = new CcPoint3d(startRes.X, startRes.Y, startRes.Z);
          CcVector3d dir = new CcVector3d(endRes.X - startRes.X, endRes.Y - startRes.Y, endRes.Z - startRes.Z).ToUnitVector();
          ray = new CcRay(orig, dir);
          return true;
      }

      /// <summary>
      /// Moves the current OpenGL matrix so the object origin lands offsetX and offsetY window
      /// units from where it projects now, with Y growing downward; offsetZ is added to the
      /// normalized Z. mvpMatrix and invMVPMatrix must be inverses of each other, and GL.Translate
      /// needs a current OpenGL context.
      /// </summary>
      public static void TranslateInWindowCoordinates(float offsetX, float offsetY, float offsetZ, Matrix4d mvpMatrix, Matrix4d invMVPMatrix, Vector4 viewport)
      {
          Vector4d result;
          // The origin is projected first so the offset is measured from where the origin
          // currently appears on screen.
          bool success = CcProjectionMatrix.TransformObjectCoordsToWindow(new Vector4d(0.0, 0.0, 0.0, 1.0), mvpMatrix, viewport, out result);

          // If either conversion fails, the OpenGL matrix is left unchanged.
          if (success)
          {
              result.X += offsetX;
              result.Y += offsetY;
              result.Z += offsetZ;

              Vector4d res;
              bool success1 = CcProjectionMatrix.TransformWindowCoordsToObject((float)result.X, (float)result.Y, (float)result.Z, invMVPMatrix, viewport, out res);
              if (success1)
              {
                  // The unprojected point serves directly as the translation, because the starting
                  // point was the object origin, so its coordinates already are the offset in
                  // object space.
                  GL.Translate(res.X, res.Y, res.Z);
              }
          }
      }

    #endregion
    }
}
