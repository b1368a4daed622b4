using CALMENO.GeometryLibrary.Interfaces;

namespace CALMENO.GeometryLibrary
{
  /// <summary>
  /// Represents a 2D (two-dimensional) geometry layer within a Cartesian (rectangular) coordinate system 
  /// with coordinates X and Y.
  /// </summary>
  public struct CcVector2d : IValidated
    {
        #region Member data
        /// <summary>
        /// The fields are internal so that CcPoint2d operators can read them directly. Writes to
        /// them skip the NeedToValidate flag.
        /// </summary>
        internal double _x;
        internal double _y;

        private bool _isValid;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <c>CcVector2d</c> class.
        /// </summary>
        /// <param name="x">X coordinate of a vector.</param>
        /// <param name="y">Y coordinate of a vector.</param>
        public CcVector2d(double x, double y)
        {
            _x = x;
            _y = y;
            _isValid = false;
            NeedToValidate = true;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Obtain a x coordinate of a vector
        /// </summary>
        public double X
        {
            get => _x;
            // Setting a coordinate marks the cached validity as out of date.
            set
            {
                _x = value;
                NeedToValidate = true;
            }
        }

        /// <summary>
        /// Obtain a y coordinate of a vector
        /// </summary>
        public double Y
        {
            get => _y;
            set
            {
                _y = value;
                NeedToValidate = true;
            }
        }

        #endregion
        #region Methods
        /// <summary>
        /// Returns true if vector objects are valid.
        /// </summary>
        public bool IsValid
        {
            // The lazy cache works as in CcPoint2d; a struct copy keeps its own cached value.
            get
            {
                if (NeedToValidate || !_isValid)
                {
                    _isValid = GetIsValid();
                    NeedToValidate = false;
                }
                return _isValid;
            }
        }

        public bool NeedToValidate { get; private set; }

        #endregion
        #region Private methods
        public bool GetIsValid()
        {
            return CcMath.IsValidDouble(_x) && CcMath.IsValidDouble(_y);
        }
        #endregion
    }
}
