using System;
using System.Linq;
using AtenaStudio.Common.Validation;

namespace AtenaStudio.Preprocessor.Collections {
    /// <summary>
    /// The class implements X:Y series of data with domain and range bounds
    /// </summary>
    public sealed class FunctionXY : AVLObservableDictionary<double, double> {

        /// <summary>
        /// The default constructor
        /// </summary>
        public FunctionXY( ) : this( "X", "Y" ) {
        }

        /// <summary>
        /// Local domain bounds
        /// </summary>
        Interval<double> _rangeX = new Interval<double>( Double.MinValue, Double.MaxValue );

        /// <summary>
        /// Local range bounds
        /// </summary>
        Interval<double> _rangeY = new Interval<double>( Double.MinValue, Double.MaxValue );

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="nameX">X-axis name</param>
        /// <param name="nameY">Y-axis name</param>
        public FunctionXY( string nameX, string nameY ) {
            // The axis names are fixed after construction because the setters are private.
            NameX = nameX;
            NameY = nameY;
        }

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="nameX">X-axis name</param>
        /// <param name="nameY">Y-axis name</param>
        /// <param name="xRange">X-axis value interval</param>
        /// <param name="yRange">Y-axis value interval</param>
        public FunctionXY( string nameX, string nameY, Interval<double> xRange,
                Interval<double> yRange ) : this( nameX, nameY ) {
            // These replace the default unbounded intervals, which span Double.MinValue to
            // Double.MaxValue.
            _rangeX = xRange;
            _rangeY = yRange;
        }

        /// <summary>
        /// Gets the X-axis name
        /// </summary>
        public string NameX { get; private set; }

        /// <summary>
        /// Gets the Y-axis name
        /// </summary>
        public string NameY { get; private set; }

        /// <summary>
        /// Gets the X-values interval
        /// </summary>
        public Interval<double> RangeX {
            get {
                return _rangeX;
            }
        }

        /// <summary>
        /// Gets the Y-values interval
        /// </summary>
        public Interval<double> RangeY {
            get {
                return _rangeY;
            }
        }

        /// <summary>
        /// Checks if the function data are valid
        /// </summary>
        public bool IsValid {
            get {
                return Validate( );
            }
        }

        /// <summary>
        /// Validation function
        /// </summary>
        /// <returns>True if the function is valid</returns>
        private bool Validate( ) {
            // Check the bounds of the set data
            if( Count == 1 ) {
                // A single point cannot define a series, so it is invalid. An empty series is
                // treated as valid.
                return false;
            } else if( Count >= 2 ) {
                // Only the extreme keys and values are checked. If they fall within the ranges,
                // every point does.
                if( !RangeX.Contains( this.Keys.Min( ) ) ) return false;
                if( !RangeX.Contains( this.Keys.Max( ) ) ) return false;
                if( !RangeY.Contains( this.Values.Min( ) ) ) return false;
                if( !RangeY.Contains( this.Values.Max( ) ) ) return false;
            }
            return true;
        }

        /// <summary>
        /// Tries to add a new pair of X:Y values
        /// </summary>
        /// <param name="x">The X value</param>
        /// <param name="y">The Y value</param>
        /// <param name="message">Returned validation message</param>
        /// <returns>True if (x, y) has been added</returns>
        private bool TryAdd( double x, double y, out string message ) {
            // The message is always returned as null. Callers tell failures apart only by the
            // false result.
            message = null;

            // Don't allow for adding values with existing key
            if( this.ContainsKey( x ) ) return false;

            // Check the bounds
            if( !RangeX.Contains( x ) ) return false;
            // A point is rejected when X is a duplicate or out of range, or when Y is out of
            // range. The series is left unchanged.
            if( !RangeY.Contains( y ) ) return false;

            this.Add( x, y );
            return true;
        }

        /// <summary>
        /// Gets the Y value at the specified X point with the linear interpolation
        /// </summary>
        /// <param name="x">X-value</param>
        /// <returns>The corresponging Y-value</returns>
        public double ValueAt( double x ) {
            // If there are less than two points, return NaN
            if( this.Count < 2 ) {
                // Fewer than two points give no segment to interpolate on, even when x matches the
                // only key.
                return Double.NaN;
            }

            // If the point exists, return the right value
            if( this.ContainsKey( x ) ) {
                // An exact key returns its stored value directly, with no interpolation.
                return this[x];
            }

            // If the point is outside of the bounds, return NaN
            if( x < this.Keys.Min( ) || x > this.Keys.Max( ) ) {
                // Values outside the key range are not extrapolated.
                return Double.NaN;
            }

            // Determine the closest points before and after the specified X
            double pred = this.Keys.Where( k => k < x ).Last( );
            double next = this.Keys.Where( k => k > x ).First( );

            double dy = ( this[next] - this[pred] );        // Y-Difference
            // On a flat segment the neighbour's Y is returned directly.
            if( dy == 0 ) {
                return this[pred];
            }
            // dx is never zero because pred is below x and next is above it. For example, points
            // (1, 10) and (3, 20) at x = 2 give 10 + 10 / 2 × 1 = 15.
            double dx = ( next - pred );                    // X-Difference

            // Return the linear interpolated result
            return this[pred] + dy / dx * ( x - pred );
        }
    }
}
