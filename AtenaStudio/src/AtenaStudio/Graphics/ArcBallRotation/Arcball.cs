/*
 * Turns mouse clicks and drags in a viewport into a 3D rotation using an arcball, and draws helper
 * geometry with immediate-mode OpenGL. Click maps the pointer onto a unit sphere and snapshots the
 * current orientation. Each Drag maps the new pointer, builds a quaternion from the two sphere
 * points and multiplies it onto that snapshot. The result lives in ThisRot and is mirrored, column
 * by column, into a flat 16-float array for OpenGL; fillRotationMatrix refreshes that array and
 * raises RotationMatrixChanged. Bounds must be set before mapping, and Click must precede Drag.
 * Matrix4f, Vector3f, Quat4f and Point2f are minimal math helpers for these steps.
 */
using OpenTK.Graphics.OpenGL;
using System;
using System.Drawing;
using System.Linq;
using CALMENO.GeometryLibrary;

namespace AtenaStudio.Graphics.ArcBallRotation
{
    /// <summary>
    /// Arcball - pomocnicza klasa do symulowania rotacji obiektów 3D przy wykorzystaniu myszki.
    /// </summary>

    public class Arcball
    {
        /// <summary>
        /// Threshold below which the cross product in Drag counts as zero, so nearly identical
        /// points yield no rotation.
        /// </summary>
        private const float Epsilon = 0.00001f;
        /// <summary>
        /// Point on the unit sphere under the pointer at Click; Drag measures rotation from it.
        /// </summary>
        private Vector3f StVec; //Pobierany wektor
        /// <summary>
        /// Point on the unit sphere under the pointer at the latest Drag.
        /// </summary>
        private Vector3f EnVec; //Odk³adany wektor
        /// <summary>
        /// Viewport size in pixels used by adjustCoordinates; SetBounds must be called whenever the
        /// viewport resizes.
        /// </summary>
        private float width, height;
        /// <summary>
        /// Column-major copy of ThisRot for GL.LoadMatrix. GetRotationMatrixInArray hands out this
        /// same array, so holders see later updates until DeserializeFromString swaps in a new one.
        /// </summary>
        private float[] rotationMatrix;

        //Macierz reprezentuj¹ca orientacjê
        private Matrix4f LastRot; //Ostatnia znana obrotowa macierz dla punktu "odrapu" 
        private Matrix4f ThisRot; //Aktualna obrotowa macierz


        #region Events

        /// <summary>
        /// Raised by fillRotationMatrix after every orientation change, and once more at the end of
        /// UpdateArcball.
        /// </summary>
        public event EventHandler RotationMatrixChanged;

        #endregion Events

        #region Constants

        public static double PI = Math.PI;
        public static double HalfPI = 1.5707963267948966d;
        public static double DoublePI = Math.Tau;
        public static float PIf = MathF.PI;
        public static float HalfPIf = 1.5707963267948966f;
        public static float DoublePIf = MathF.Tau;
        /// <summary>
        /// Equals sin 45°, which is √2/2.
        /// </summary>
        public static float Sinus45Deg = 0.70710677f;

        #endregion Constants

        #region Utility methods

        //Funkcja dostarczaj¹ca wartoœci y=x^2

        private static float sqr(float x) => x * x;

        /// <summary>
        /// Emits a wireframe torus around the Y axis as a single triangle strip of 20 rings by 20
        /// tube segments. It must be called outside any other GL.Begin, and the polygon mode stays
        /// Line after it returns.
        /// </summary>
        public static void DrawTorus(float minorRadius, float majorRadius)
        {
            GL.PolygonMode(MaterialFace.FrontAndBack, PolygonMode.Line);
            GL.Begin(PrimitiveType.TriangleStrip);

            // i walks the 20 rings; each emitted pair of vertices joins ring i with ring i + 1 at
            // the same tube angle.
            for (var i = 0; i < 20; i++)
            {
                // Starting at -1 adds a leading pair. In C#, -1 % 20 is -1, so p1 is -0.05, which
                // is the same tube angle as j = 19; this closes the strip around the tube.
                for (var j = -1; j < 20; j++)
                {
                    // Fraction of a full turn around the tube; for example, j = 5 gives 0.25.
                    var p1 = j % 20 / (float)20;
                    var legacyRewriteRad = (float)DoublePI * p1;

                    var cosRad = (float)Math.Sin(legacyRewriteRad);
                    var sinRad = (float)Math.Cos(legacyRewriteRad);

                    // Distance from the Y axis for this tube angle: majorRadius plus the tube's
                    // radial offset.
                    var legacyRewriteTemp = majorRadius + minorRadius * sinRad;

                    // The ring angle is offset by p1/20, so consecutive strip vertices advance
                    // slightly around the Y axis rather than lying on a flat ring.
                    GL.Normal3(
                        (float)Math.Sin(DoublePI * (i % 20 + p1) / 20d) * sinRad,
                        cosRad,
                        (float)Math.Cos(DoublePI * (i % 20 + p1) / 20d) * sinRad);
                    GL.Vertex3(
                        (float)Math.Sin(DoublePI * (i % 20 + p1) / 20d) * legacyRewriteTemp,
                        minorRadius * cosRad,
                        (float)Math.Cos(DoublePI * (i % 20 + p1) / 20d) * legacyRewriteTemp);
                    GL.Normal3(
                        (float)Math.Sin(DoublePI * (i + 1 + p1) / 20d) * sinRad,
                        cosRad,
                        (float)Math.Cos(DoublePI * (i + 1 + p1) / 20d) * sinRad);
                    GL.Vertex3(
                        (float)Math.Sin(DoublePI * (i + 1 + p1) / 20d) * legacyRewriteTemp,
                        minorRadius * cosRad,
                        (float)Math.Cos(DoublePI * (i + 1 + p1) / 20d) * legacyRewriteTemp);
                }
            }

            GL.End();
        }

        #endregion Utility methods

        #region Main methods

        /// <summary>
        /// Konstruktor. UWAGA: punkt 0,0 dla arcball'a to œrodek ekranu,
        /// nie lewy górny naro¿nik
        /// </summary>
        public Arcball(float NewWidth, float NewHeight, bool xAxisIsInverted = false)
        {
            XAxisIsInverted = xAxisIsInverted;
            // Both orientations start as identity, because Matrix4f's default constructor calls
            // setIdentity.
            LastRot = new Matrix4f();
            ThisRot = new Matrix4f();
            AdjustToSquareArea = false;
            rotationMatrix = new float[16];

            // Fills rotationMatrix at construction time; no handlers can be attached yet, so the
            // event goes nowhere.
            fillRotationMatrix();
            StVec = new Vector3f();
            EnVec = new Vector3f();
            SetBounds(NewWidth, NewHeight);
        }

        /// <summary>
        /// Konstruktor kopiuj¹cy na podstawie samego siebie
        /// </summary>
        public Arcball(Arcball arcball)
        {
            // All fields are still null here, so UpdateArcball allocates rotationMatrix and both
            // vectors. The source's event subscribers are not copied.
            UpdateArcball(arcball);
        }

        /// <summary>
        /// Aktualizuje ustawienia na podstawie wprowadzonego Arcball'a
        /// </summary>
        public void UpdateArcball(Arcball arcball)
        {
            XAxisIsInverted = arcball.XAxisIsInverted;
            // The copy constructor copies element by element, so the two arcballs never share
            // matrix storage, unlike Matrix4f.set.
            LastRot = new Matrix4f(arcball.LastRot);
            ThisRot = new Matrix4f(arcball.ThisRot);
            AdjustToSquareArea = arcball.AdjustToSquareArea;

            if (rotationMatrix == null)
            {
                rotationMatrix = new float[16];
            }

            // Runs before the vectors and bounds are copied, so listeners of this first event see
            // the new matrix but the old StVec, EnVec and size.
            fillRotationMatrix();
            if (StVec == null)
            {
                StVec = new Vector3f();
            }

            // Copied field by field into this instance's own vectors rather than sharing the
            // source's objects.
            StVec.x = arcball.StVec.x;
            StVec.y = arcball.StVec.y;
            StVec.z = arcball.StVec.z;
            if (EnVec == null)
            {
                EnVec = new Vector3f();
            }

            EnVec.x = arcball.EnVec.x;
            EnVec.y = arcball.EnVec.y;
            EnVec.z = arcball.EnVec.z;
            width = arcball.Width;
            height = arcball.Height;
            RotationMatrixChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool AdjustToSquareArea { get; set; }
        public bool XAxisIsInverted { get; set; }
        public float Width => width;
        public float Height => height;

        /// <summary>
        /// Mapowanie wektora przesuniêcia myszki na wektor w 3D 
        /// </summary>
        /// <param name="point">Aktualny punkt klikniêcia myszk¹</param>
        /// <param name="vector">Znormalizowany wektor</param>
        private void mapToSphere(Point point, ref Vector3f vector)
        {
            // Mirrors the pointer horizontally before mapping; for example, with width 200, X = 30
            // becomes 170.
            if (XAxisIsInverted)
            {
                point.X = (int)(width - point.X);
            }
            //Dopasowanie wektora 
            var vec = adjustCoordinates(ref point);

            //Kwadrat d³ugoœci wektora
            var length = vec.x * vec.x + vec.y * vec.y;

            //Kiedy d³ugoœæ wektora jest wiêksza od 1
            if (length > sqr(1.0f))
            {
                // A point outside the unit disc is pulled to the sphere's rim. For example, (3, 4)
                // has squared length 25 and norm 0.2, giving (0.6, 0.8, 0).
                var norm = (float)(1.0 / Math.Sqrt(length));
                vector.x = vec.x * norm;
                vector.y = vec.y * norm;
                vector.z = 0f;
            }
            else
            {
                // A point inside the disc is lifted onto the front hemisphere. For example, (0.6,
                // 0) gets z = √(1 − 0.36) = 0.8, so the result is always unit length.
                vector.x = vec.x;
                vector.y = vec.y;
                vector.z = (float)Math.Sqrt(sqr(1) - length);
            }
        }

        //Dopasowuje koordynaty na podstawie statusu startowego
        private Point2f adjustCoordinates(ref Point point)
        {
            // Maps pixels to about [-1, 1] with Y pointing up. For width 201, x = 0, 100 and 200
            // become -1, 0 and 1; y = 0 becomes +1.
            Point2f tempPt = new Point2f(point.X, point.Y);
            float fAdjust = 1.0f / ((width - 1.0f) * 0.5f);
            float fAdjust2 = 1.0f / ((height - 1.0f) * 0.5f);

            tempPt.x = tempPt.x * fAdjust - 1.0f;
            tempPt.y = 1.0f - (tempPt.y * fAdjust2);

            // Stretches the longer axis by the aspect ratio, so the unit disc stays circular and
            // spans the shorter side. For a 400×200 viewport, the right edge maps to x ≈ 2, which
            // lies outside the sphere.
            if (AdjustToSquareArea && width > 0 && height > 0)
            {
                if (width > height)
                {
                    float fAdjust3 = width / height;
                    tempPt.x *= fAdjust3;
                }
                else if (width < height)
                {
                    float fAdjust3 = height / width;
                    tempPt.y *= fAdjust3;
                }
            }
            return tempPt;
        }

        //Stworzenie kwarternionu z wykorzystaniem osi i k¹ta przychy³u 
        private Quat4f createRotationQuaternion(OpenTK.Vector3 axis, float angle)
        {
            // Builds the quaternion for a rotation of angle about axis, normalising the axis by
            // dividing the sine by its length. The half angle is negated, which flips the sense of
            // rotation.
            Quat4f quaternion = new Quat4f();
            double halfAngle;
            double sin;
            float norm = axis.Length;
            halfAngle = -0.5f * angle;
            sin = Math.Sin(halfAngle) / norm;
            quaternion.x = (float)sin * axis.X;
            quaternion.y = (float)sin * axis.Y;
            quaternion.z = (float)sin * axis.Z;
            quaternion.w = (float)Math.Cos(halfAngle);
            return quaternion;
        }

        /// <summary>
        /// Ustawia bounding box (dla u¿ywania w przypadku przesuwania ekranu)
        /// </summary>
        public void SetBounds(float NewWidth, float NewHeight)
        {
            // Only stores the size; nothing is remapped, and the new size takes effect at the next
            // Click or Drag.
            width = NewWidth;
            height = NewHeight;
        }

        /// <summary>
        /// Reakcja na klikniêcie myszk¹ - ustawia punkt StVec (startVector)
        /// </summary>
        /// <param name="NewPt">Aktualny punkt myszki</param>
        public void Click(Point NewPt)
        {
            //Ustawienie rotacji na podstawie aktualnej
            LastRot.set(ThisRot);
            // StVec is set only here, so every Drag until the next Click measures rotation from
            // this point.
            mapToSphere(NewPt, ref StVec);
        }

        /// <summary>
        /// Reakcja na poruszenie myszki (przeci¹gniêcie)
        /// Tworzy macierz rotacji Affine (ThisRot) oraz 
        /// tworzy tablice wartoœci flotowych z macierzy (rotationMatrix) dla OpenGL
        /// oraz ustawia rotationMatrix
        /// </summary>
        /// <param name="NewPt">Aktualny punkt myszki</param>
        public void Drag(Point NewPt)
        {
            // Each Drag recomputes the result from the click snapshot LastRot and the
            // StVec-to-EnVec rotation, so no error accumulates across drag events.
            Quat4f ThisQuat = new Quat4f();
            mapToSphere(NewPt, ref EnVec);
            if (ThisQuat != null)
            {
                Vector3f Perp = new Vector3f();
                // For unit vectors, the quaternion (StVec × EnVec, StVec · EnVec) rotates by twice
                // the angle between them. Points 90° apart therefore yield a 180° rotation.
                Vector3f.cross(Perp, StVec, EnVec);
                //Utworzenie kwaternionu, czyli czterowymiarowej liczby zespolonej
                if (Perp.length() > Epsilon)
                {
                    ThisQuat.x = Perp.x;
                    ThisQuat.y = Perp.y;
                    ThisQuat.z = Perp.z;
                    ThisQuat.w = Vector3f.dot(StVec, EnVec);
                }
                else
                {
                    // A zero quaternion makes the Rotation setter use s = 0, which produces the
                    // identity matrix; a click without movement leaves the orientation at LastRot.
                    ThisQuat.x = ThisQuat.y = ThisQuat.z = ThisQuat.w = 0f;
                }
            }
            // The setter allocates a new array, detaching ThisRot from LastRot, which Click made
            // share storage.
            ThisRot.Rotation = ThisQuat;

            //Modyfikuje ostateczn¹ macierz rotacji (mno¿enie kwaternionów)
            ThisRot.mul(ThisRot, LastRot);
            // ThisRot now holds the drag rotation multiplied by LastRot; fillRotationMatrix
            // publishes it to the flat array and listeners.
            fillRotationMatrix();
        }


        /// <summary>
        /// Zwraca macierz rotacji w postaci tablicy
        /// </summary>
        public float[] GetRotationMatrixInArray()
        {
            // Returns the live array, not a copy.
            return rotationMatrix;
        }

        /// <summary>
        /// Zwraca macierz rotacji dla aktualnej sytuacji
        /// </summary>
        public OpenTK.Matrix4 GetRotationMatrix()
        {
            // Passes the column-major array in as rows, so the OpenTK matrix is the transpose of
            // ThisRot.
            return new OpenTK.Matrix4(
                rotationMatrix[0], rotationMatrix[1], rotationMatrix[2], rotationMatrix[3],
                rotationMatrix[4], rotationMatrix[5], rotationMatrix[6], rotationMatrix[7],
                rotationMatrix[8], rotationMatrix[9], rotationMatrix[10], rotationMatrix[11],
                rotationMatrix[12], rotationMatrix[13], rotationMatrix[14], rotationMatrix[15]);
        }

        /// <summary>
        /// Rysuje sferę arcballa.
        /// </summary>
        public void DrawSphere(bool highlight)
        {
            // Draws three unit great circles in the XY, XZ and YZ planes, rotated by the current
            // orientation. The fixed -1..1 orthographic box makes the sphere fill the viewport
            // whatever the scene's projection.
            GL.MatrixMode(MatrixMode.Projection);

            GL.PushMatrix();
            GL.LoadIdentity();
            GL.Ortho(-1, 1, -1, 1, 1, -1);

            GL.MatrixMode(MatrixMode.Modelview);
            GL.PushMatrix();
            // Replaces the modelview instead of multiplying it, so the scene's camera transforms
            // do not affect the sphere.
            GL.LoadMatrix(rotationMatrix);

            GL.Scale(1, -1, 1);

            bool lighting = GL.IsEnabled(EnableCap.Lighting);
            bool light0 = GL.IsEnabled(EnableCap.Light0);
            bool depthtest = GL.IsEnabled(EnableCap.DepthTest);
            bool lineSmooth = GL.IsEnabled(EnableCap.LineSmooth);
            
            // Lighting, light 0, depth test and line smoothing are switched on only if they were
            // off, and the restore block switches off only those same ones. Blend is switched on
            // and off together with line smoothing.
            if (!depthtest) GL.Enable(EnableCap.DepthTest);
            if (!lighting) GL.Enable(EnableCap.Lighting);
            if (!light0) GL.Enable(EnableCap.Light0);
            if (!lineSmooth)
            {
                GL.Enable(EnableCap.LineSmooth);
                GL.Enable(EnableCap.Blend);
            }

            // Saved so the width can be restored after drawing; highlight draws at 1.0 instead of
            // 0.5.
            GL.GetInteger(GetPName.LineWidth, out int oldLineWidth);
            if (highlight)
            {
                GL.LineWidth(1.0f);
            }
            else
            {
                GL.LineWidth(0.5f);
            }

            GL.Color3(Color.Gray);

            // Uses 50 steps per full turn. Normals equal positions because the radius is 1.
            var steps = (float)DoublePI / 50f;
            GL.Begin(PrimitiveType.LineLoop);
            for (var i = 0f; i < DoublePI; i += steps)
            {
                var cosRad = (float)Math.Cos(i);
                var sinRad = (float)Math.Sin(i);
                GL.Normal3(cosRad, sinRad, 0);
                GL.Vertex3(cosRad, sinRad, 0);
            }
            GL.End();
            GL.Begin(PrimitiveType.LineLoop);
            for (var i = 0f; i < DoublePI; i += steps)
            {
                var cosRad = (float)Math.Cos(i);
                var sinRad = (float)Math.Sin(i);
                GL.Normal3(cosRad, 0, sinRad);
                GL.Vertex3(cosRad, 0, sinRad);
            }
            GL.End();
            GL.Begin(PrimitiveType.LineLoop);
            for (var i = 0f; i < DoublePI; i += steps)
            {
                var cosRad = (float)Math.Cos(i);
                var sinRad = (float)Math.Sin(i);
                GL.Normal3(0, cosRad, sinRad);
                GL.Vertex3(0, cosRad, sinRad);
            }
            GL.End();

            // Restore old settings.
            if (!lighting) GL.Disable(EnableCap.Lighting);
            if (!light0) GL.Disable(EnableCap.Light0);
            if (!depthtest) GL.Disable(EnableCap.DepthTest);
            if (!lineSmooth)
            {
                GL.Disable(EnableCap.Blend);
                GL.Disable(EnableCap.LineSmooth);
            }
            // Modelview is popped first, then projection; the matrix mode is left on Projection
            // when the method returns.
            GL.LineWidth(oldLineWidth);
            GL.PopMatrix();

            // Ustawiamy widok macierzowy powrotem
            GL.MatrixMode(MatrixMode.Projection);
            GL.PopMatrix();
        }

        /// <summary>
        /// Konwersja k¹tów
        /// </summary>
        public static float DegToRad(float degrees) => (float)(Math.PI * degrees / 180.0);

        /// <summary>
        /// Ustawia predefiniowaną projekcję.
        /// </summary>
        public void SetPredefinedProjection(CcPredefinedProjection projection)
        {
            // Loads a preset orientation and also makes it the click snapshot, so a following Drag
            // starts from the preset.
            var matrix = CcProjectionMatrix.GetArcBallMatrix(projection);
            ThisRot.set(matrix);
            LastRot.set(ThisRot);
            fillRotationMatrix();
        }
        /// <summary>
        /// Convert ArcBall matrix to semicolon separated values.
        /// </summary>
        /// <returns>Serialized Arcball.</returns>
        public string SerializeToString()
        {
            // Writes ThisRot row by row in invariant culture as 16 values joined by ';'.
            // DeserializeFromString reads the same row order through set(float[]).
            var values = ThisRot.ToArray();
            var parts = new System.Collections.Generic.List<string>();
            foreach (var v in values)
            {
                parts.Add(v.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            return string.Join(";", parts);
        }

        /// <summary>
        /// Deserialize semicolon separated values to ArcBall.
        /// </summary>
        /// <param name="source">Values to deserialize.</param>
        public void DeserializeFromString(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return;
            }
            var parts = source.Split(';');
            // Any other count is ignored. An unparsable value throws inside ToArray before
            // rotationMatrix is assigned, and the exception is swallowed, so the state stays
            // unchanged.
            if (parts != null && parts.Length == 16)
            {
                try
                {
                    // The parsed row-major array briefly becomes rotationMatrix;
                    // fillRotationMatrix then overwrites it in column-major order.
                    rotationMatrix = parts.Select(part => float.Parse(part, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    ThisRot.set(rotationMatrix);
                    LastRot.set(ThisRot);
                    fillRotationMatrix();
                }
                catch (Exception) { }
            }
        }

        #endregion Main methods

        #region Additional methods
        public void SetRotationMatrix(float[] matrix)
        {
            // Accepts the column-major layout that GetRotationMatrixInArray returns, so the two
            // round-trip.
            ThisRot.setTransposed(matrix);
            LastRot.set(ThisRot);
            fillRotationMatrix();
        }

        /// <summary>
        /// Wype³nia macierz rotacji
        /// </summary>
        private void fillRotationMatrix()
        {
            // Every path that changes ThisRot ends here, which keeps rotationMatrix in sync and
            // notifies listeners.
            ThisRot.get(rotationMatrix);
            RotationMatrixChanged?.Invoke(this, EventArgs.Empty);
        }
        #endregion Additional methods
    }

    /// <summary>
    /// Pozosta³e struktury potrzebne do obliczeñ
    /// </summary>

    public class Quat4f
    {
        /// <summary>
        /// Mutable quaternion with vector part x, y, z and scalar w. It need not be unit length,
        /// since the Rotation setter divides by its norm.
        /// </summary>
        public float x;
        public float y;
        public float z;
        public float w;
    }

    public class Point2f
    {
        public float x;
        public float y;
        public Point2f(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public class Vector3f
    {
        public float x;
        public float y;
        public float z;

        /// <summary>
        /// Writes v1 × v2 into Result. Result must be a separate object from v1 and v2, because
        /// Result.x is written before v1.x and v2.x are read for y and z.
        /// </summary>
        public static void cross(Vector3f Result, Vector3f v1, Vector3f v2)
        {
            Result.x = (v1.y * v2.z) - (v1.z * v2.y);
            Result.y = (v1.z * v2.x) - (v1.x * v2.z);
            Result.z = (v1.x * v2.y) - (v1.y * v2.x);
        }

        public static float dot(Vector3f v1, Vector3f v2)
        {
            return (v1.x * v2.x) + (v1.y * v2.y) + (v1.z * v2.z);
        }

        public float length()
        {
            return (float)Math.Sqrt(x * x + y * y + z * z);
        }
    }

    /// <summary>
    /// Macierz 4x4
    /// Na podstawie Matrix4f
    /// </summary>
    public class Matrix4f
    {
        /// <summary>
        /// Row-major 4×4 storage; set(Matrix4f) shares this array with another instance instead of
        /// copying it.
        /// </summary>
        private float[,] M;
        public Matrix4f()
        {
            //Matryca jednostkowa
            setIdentity();
        }

        /// <summary>
        /// Konstruktor kopiuj¹cy
        /// </summary>
        public Matrix4f(Matrix4f matrix)
        {
            // M is always null here, so a fresh array is allocated and then filled element by
            // element.
            if (M == null)
            {
                M = new float[4, 4];
            }

            for (var idx = 0; idx <= 3; idx++)
            {
                for (var jdx = 0; jdx <= 3; jdx++)
                {
                    M[idx, jdx] = matrix.M[idx, jdx];
                }
            }
        }

        /// <summary>
        /// Exports the matrix to flat array of values.
        /// </summary>
        /// <returns>Flat array of float values.</returns>
        public System.Collections.Generic.IEnumerable<float> ToArray()
        {
            // Yields values row by row and lazily, so they reflect M at enumeration time.
            for (var idx = 0; idx <= 3; idx++)
            {
                for (var jdx = 0; jdx <= 3; jdx++)
                {
                    yield return M[idx, jdx];
                }
            }
        }

        /// <summary>
        /// Copies a matrix into flat array.
        /// </summary>
        public void get(float[] dest)
        {
            // Writes column by column, dest[4 * col + row], which is the layout GL.LoadMatrix
            // expects.
            var index = 0;
            for (var idx = 0; idx <= 3; idx++)
            {
                for (var jdx = 0; jdx <= 3; jdx++)
                {
                    dest[index] = M[jdx, idx];
                    index++;
                }
            }
        }

        /// <summary>
        /// Zeruje macierz
        /// </summary>
        public void setZero()
        {
            // Allocates a new zero array, so instances that shared the old array keep their
            // values.
            M = new float[4, 4];
        }

        /// <summary>
        /// Ustawia macierz na jednostkow¹ (diagonala)
        /// </summary>
        public void setIdentity()
        {
            M = new float[4, 4];
            for (var idx = 0; idx <= 3; idx++)
            {
                M[idx, idx] = 1f;
            }
        }

        /// <summary>
        /// Ustawia nowe wartoœci macierzy
        /// </summary>
        public void set(Matrix4f m1)
        {
            // Shares m1's array, so later in-place changes through either instance, such as
            // set(float[]) or mul, show in both.
            M = m1.M;
        }

        /// <summary>
        /// Ustawia wartości macierzy z płaskiej tablicy
        /// </summary>
        public void set(float[] m)
        {
            // Row-major: m[4 * row + col]. Writes into the existing array, which may be shared
            // with another instance.
            M[0, 0] = m[0];
            M[0, 1] = m[1];
            M[0, 2] = m[2];
            M[0, 3] = m[3];
            M[1, 0] = m[4];
            M[1, 1] = m[5];
            M[1, 2] = m[6];
            M[1, 3] = m[7];
            M[2, 0] = m[8];
            M[2, 1] = m[9];
            M[2, 2] = m[10];
            M[2, 3] = m[11];
            M[3, 0] = m[12];
            M[3, 1] = m[13];
            M[3, 2] = m[14];
            M[3, 3] = m[15];
        }

        /// <summary>
        /// Sets the values of this matrix from transposed flat array.
        /// </summary>
        /// <param name="m">Transposed float[16] array.</param>
        public void setTransposed(float[] m)
        {
            // Column-major: m[4 * col + row], the inverse of get.
            M[0, 0] = m[0];
            M[1, 0] = m[1];
            M[2, 0] = m[2];
            M[3, 0] = m[3];
            M[0, 1] = m[4];
            M[1, 1] = m[5];
            M[2, 1] = m[6];
            M[3, 1] = m[7];
            M[0, 2] = m[8];
            M[1, 2] = m[9];
            M[2, 2] = m[10];
            M[3, 2] = m[11];
            M[0, 3] = m[12];
            M[1, 3] = m[13];
            M[2, 3] = m[14];
            M[3, 3] = m[15];
        }

        /// <summary>
        /// Mnoży macierze m1 i m2, a wynik zapisuje w macierzy m1
        /// </summary>
        public void mul(Matrix4f m1, Matrix4f m2)
        {
            // Builds the product in a temporary first, because m1 is read while the product is
            // formed. The result is stored in m1, whichever instance the method is called on.
            var m1m2 = new float[16];
            var temp = 0f;
            var k = 0;

            for (var idx = 0; idx <= 3; idx++)
            {
                for (var jdx = 0; jdx <= 3; jdx++)
                {
                    for (var idx2 = 0; idx2 <= 3; idx2++)
                    {
                        temp += m1.M[idx, idx2] * m2.M[idx2, jdx];
                    }
                    m1m2[k] = temp;
                    temp = 0f;
                    k += 1;
                }
            }

            k = 0;
            for (var idx = 0; idx <= 3; idx++)
            {
                for (var jdx = 0; jdx <= 3; jdx++)
                {
                    m1.M[idx, jdx] = m1m2[k];
                    k += 1;
                }
            }
        }

        /// <summary>
        /// Ustawia macierz rotacji na podstawie kwaternionu
        /// </summary>
        public Quat4f Rotation
        {
            set
            {
                // A fresh zero array drops the old storage and any sharing, and leaves translation
                // zero with M[3,3] = 1.
                M = new float[4, 4];
                var norm = value.x * value.x + value.y * value.y + value.z * value.z + value.w * value.w;
                // s = 2 / |q|² normalises a non-unit quaternion; a zero quaternion gives s = 0 and
                // therefore the identity.
                var s = norm > 0f ? 2.0f / norm : 0;
                var xs = value.x * s;
                var ys = value.y * s;
                var zs = value.z * s;
                var wx = value.w * xs;
                var wy = value.w * ys;
                var wz = value.w * zs;
                var xx = value.x * xs;
                var xy = value.x * ys;
                var xz = value.x * zs;
                var yy = value.y * ys;
                var yz = value.y * zs;
                var zz = value.z * zs;

                M[0, 0] = 1.0f - (yy + zz);
                M[0, 1] = xy - wz;
                M[0, 2] = xz + wy;

                M[1, 0] = xy + wz;
                M[1, 1] = 1.0f - (xx + zz);
                M[1, 2] = yz - wx;

                M[2, 0] = xz - wy;
                M[2, 1] = yz + wx;
                M[2, 2] = 1.0f - (xx + yy);

                M[3, 3] = 1.0f;
            }
        }
    };
}
