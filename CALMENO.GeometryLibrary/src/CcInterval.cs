using System;
using System.Globalization;
using CALMENO.GeometryLibrary.Interfaces;
using Rhino.Geometry;

namespace CALMENO.GeometryLibrary
{
    /// <summary>
    /// Represents an interval of real numbers (curve domains, arc angle domains). The ends are
    /// kept as given: T0 may be greater than T1 (decreasing interval).
    /// </summary>
    [Serializable]
    public struct CcInterval : IEquatable<CcInterval>, IEpsilonEquatable<CcInterval>
    {
        #region fields
        internal double _t0;
        internal double _t1;
        #endregion fields

        /// <summary>
        /// Initializes a new instance of the <see cref="CcInterval"/> struct.
        /// </summary>
        /// <param name="t0">The start value.</param>
        /// <param name="t1">The end value.</param>
        public CcInterval(double t0, double t1)
        {
            _t0 = t0;
            _t1 = t1;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CcInterval"/> struct as a copy.
        /// </summary>
        public CcInterval(CcInterval other) : this(other._t0, other._t1)
        {
        }

        #region conversions
        public static implicit operator Interval(CcInterval other)
        {
            return new Interval(other._t0, other._t1);
        }

        public static implicit operator CcInterval(Interval other)
        {
            return new CcInterval(other.T0, other.T1);
        }
        #endregion conversions

        #region properties
        /// <summary>
        /// Start value.
        /// </summary>
        public double T0
        {
            get { return _t0; }
            set { _t0 = value; }
        }

        /// <summary>
        /// End value.
        /// </summary>
        public double T1
        {
            get { return _t1; }
            set { _t1 = value; }
        }

        /// <summary>
        /// The smaller of the two ends.
        /// </summary>
        public double Min => _t0 <= _t1 ? _t0 : _t1;

        /// <summary>
        /// The greater of the two ends.
        /// </summary>
        public double Max => _t0 <= _t1 ? _t1 : _t0;

        /// <summary>
        /// Middle value.
        /// </summary>
        public double Mid => _t0 != _t1 ? 0.5 * (_t0 + _t1) : _t0;

        /// <summary>
        /// Signed length T1 - T0 (negative for a decreasing interval).
        /// </summary>
        public double Length => _t1 - _t0;

        /// <summary>
        /// Both ends are valid numbers.
        /// </summary>
        public bool IsValid => CcMath.IsValidDouble(_t0) && CcMath.IsValidDouble(_t1);

        /// <summary>
        /// T0 == T1.
        /// </summary>
        public bool IsSingleton => IsValid && _t0 == _t1;

        /// <summary>
        /// T0 &lt; T1.
        /// </summary>
        public bool IsIncreasing => IsValid && _t0 < _t1;

        /// <summary>
        /// T0 &gt; T1.
        /// </summary>
        public bool IsDecreasing => IsValid && _t0 > _t1;

        /// <summary>
        /// Interval with both ends unset.
        /// </summary>
        public static CcInterval Unset => new CcInterval(CcMath.UnsetDouble, CcMath.UnsetDouble);

        /// <summary>
        /// Interval (0, 1).
        /// </summary>
        public static CcInterval Unit => new CcInterval(0.0, 1.0);
        #endregion properties

        #region methods
        /// <summary>
        /// Value at normalized parameter: 0 gives T0, 1 gives T1.
        /// </summary>
        public double ParameterAt(double normalizedParameter)
        {
            return (1.0 - normalizedParameter) * _t0 + normalizedParameter * _t1;
        }

        /// <summary>
        /// Normalized parameter of a value: T0 gives 0, T1 gives 1.
        /// </summary>
        public double NormalizedParameterAt(double intervalParameter)
        {
            if (_t0 == _t1)
            {
                return intervalParameter == _t0 ? 0.0 : double.NaN;
            }
            return (intervalParameter - _t0) / (_t1 - _t0);
        }

        /// <summary>
        /// Tests whether the value lies in the closed interval [Min, Max].
        /// </summary>
        public bool IncludesParameter(double t)
        {
            return IncludesParameter(t, false);
        }

        /// <summary>
        /// Tests whether the value lies in the interval; with strict, the ends are excluded.
        /// </summary>
        public bool IncludesParameter(double t, bool strict)
        {
            if (!IsValid || !CcMath.IsValidDouble(t))
            {
                return false;
            }
            return strict ? Min < t && t < Max : Min <= t && t <= Max;
        }

        /// <summary>
        /// Exchanges T0 and T1.
        /// </summary>
        public void Swap()
        {
            double t = _t0;
            _t0 = _t1;
            _t1 = t;
        }

        /// <summary>
        /// Changes the sign of both ends and exchanges them, e.g. (1, 3) becomes (-3, -1).
        /// </summary>
        public void Reverse()
        {
            double t = _t0;
            _t0 = -_t1;
            _t1 = -t;
        }

        /// <summary>
        /// Makes T0 the smaller end.
        /// </summary>
        public void MakeIncreasing()
        {
            if (_t0 > _t1)
            {
                Swap();
            }
        }
        #endregion methods

        #region equality
        public static bool operator ==(CcInterval a, CcInterval b)
        {
            return a._t0 == b._t0 && a._t1 == b._t1;
        }

        public static bool operator !=(CcInterval a, CcInterval b)
        {
            return !(a == b);
        }

        public bool Equals(CcInterval other)
        {
            return this == other;
        }

        public bool EpsilonEquals(CcInterval other)
        {
            return EpsilonEquals(other, CcSettings.ZeroTolerance);
        }

        public bool EpsilonEquals(CcInterval other, double epsilon)
        {
            return Math.Abs(_t0 - other._t0) <= epsilon && Math.Abs(_t1 - other._t1) <= epsilon;
        }

        public override bool Equals(object obj)
        {
            return obj is CcInterval other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(_t0, _t1);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1}", _t0, _t1);
        }
        #endregion equality
    }
}
