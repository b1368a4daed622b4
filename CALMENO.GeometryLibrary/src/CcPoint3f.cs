using CALMENO.GeometryLibrary.Interfaces;
using OpenTK;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents a Three-Dimensional point structure with single-precision.
    /// </summary>
    // ReSharper disable once CheckNamespace
    
    public struct CcPoint3f : IValidated
    {

        internal float _x;
        internal float _y;
        internal float _z;

        private bool _isValid;

        private bool _validated;

        #region constructor

        /// <summary>
        /// Both conversions between this type and the Rhino float point are implicit because they
        /// copy floats without narrowing.
        /// </summary>
        public static implicit operator CcPoint3f(Rhino.Geometry.Point3f other)
        {
            return new CcPoint3f(other.X, other.Y, other.Z);
        }

        public static implicit operator Rhino.Geometry.Point3f(CcPoint3f other)
        {
            return new Rhino.Geometry.Point3f(other._x, other._y, other._z);
        }
        /// <summary>
        /// Constructs a new CcPoint3f.
        /// </summary>
        /// <param name="x">The x-coordinate to assign to the new point.</param>
        /// <param name="y">The y-coordinate to assign to the new point.</param>
        /// <param name="z">The z-coordinate to assign to the new point.</param>
        public CcPoint3f(float x, float y, float z)
        {
            _x = x;
            _y = y;
            _z = z;
            // Validity starts unknown. It is computed on the first read of IsValid.
            _isValid = false;
            _validated = false;
            NeedToValidate = true;
        }

        /// <summary>
        /// Constructs a new CcPoint3f.
        /// </summary>
        /// <param name="x">The x-coordinate to assign to the new point.</param>
        /// <param name="y">The y-coordinate to assign to the new point.</param>
        public CcPoint3f(float x, float y)
        {
            _x = x;
            _y = y;
            _z = 0;
            _isValid = false;
            _validated = false;
            NeedToValidate = true;
        }
        #endregion
        /// <summary>
        ///  Gets or sets the X value of this point.
        /// </summary>
        public float X
        {
            get { return _x; }
            set
            {
                _x = value;
                NeedToValidate = true;
            }
        }
        /// <summary>
        /// Gets or sets the Y value of this point.
        /// </summary>
        public float Y
        {
            get { return _y; }
            set
            {
                _y = value;
                NeedToValidate = true;
            }
        }
        /// <summary>
        /// Gets or sets the Z value of this point.
        /// </summary>
        public float Z
        {
            get { return _z; }
            set
            {
                _z = value;
                NeedToValidate = true;
            }
        }
        /// <summary>
        /// Returns true if the point is valid, false otherwise.
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Unlike the double-precision point, this does not consult the global fast mode,
                // so validity is always computed.
                if (NeedToValidate)
                {
                    _isValid = GetIsValid();
                    NeedToValidate = false;
                }
                return _isValid;
            }
        }
        /// <summary>
        /// Returns true if the IsValid property should recalculate its value.
        /// </summary>
        public bool NeedToValidate
        {
            get { return !_validated; }
            private set { _validated = !value; }
        }

        /// <summary>
        /// Returns true if the other object is a point with the same coordinates.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is CcPoint3f)) return false;
            var other = (CcPoint3f)obj;
            return _x.Equals(other._x) && _y.Equals(other._y) && _z.Equals(other._z);
        }

        /// <summary>
        ///     Gets the hash code for this point. 
        /// <para>Returns the XOR of the three coordinate values.</para>
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            // XOR of the coordinate hashes means swapped coordinates, such as (1, 2, 3) and (2, 1,
            // 3), collide.
            return X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        }


        /// <summary>
        /// Gets wether the point is valid or not.
        /// </summary>
        /// <returns>True if validated false otherwise.</returns>
        public bool GetIsValid()
        {
            // A point is valid only when all three floats pass the float validity check.
            return CcMath.IsValidFloat(_x) && CcMath.IsValidFloat(_y) && CcMath.IsValidFloat(_z);
        }
    }
}
