namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// Represents an simple interval as a structure.
	/// </summary>
	public struct CcSimpleInterval
	{
		#region fields

		internal double _t0;
		internal double _t1;

		#endregion fields

		/// <summary>
		/// Initializes a new instance of the <see cref="CcSimpleInterval"/> struct.
		/// </summary>
		/// <param name="t0">The start value.</param>
		/// <param name="t1">The end value.</param>
		internal CcSimpleInterval(double t0, double t1)
		{
			// Unlike CcAngleDomain, the values are stored exactly as given, and t0 may be greater
			// than t1.
			_t0 = t0;
			_t1 = t1;
		}

		#region properties

		/// <summary>
		/// Gets or sets the start parameter.
		/// </summary>
		/// <value>The start parameter value.</value>
		public double T0
		{
			get { return _t0; }
			// There is no reordering, so Min and Max find the smaller and larger ends by
			// comparison, and Length can be negative.
			internal set { _t0 = value; }
		}

		/// <summary>
		/// Gets or sets the end parameter.
		/// </summary>
		/// <value>The end parameter.</value>
		public double T1
		{
			get { return _t1; }
			internal set { _t1 = value; }
		}

		/// <summary>
		/// Gets the minimum value of the interval.
		/// </summary>
		/// <value>The minimum value.</value>
		public double Min => _t0 <= _t1 ? _t0 : _t1;

		/// <summary>
		/// Gets the maximum value of the interval.
		/// </summary>
		/// <value>The maximum value.</value>
		public double Max => _t0 <= _t1 ? _t1 : _t0;

		/// <summary>
		/// Gets the middle value of the interval.
		/// </summary>
		/// <value>The middle value.</value>
		public double Mid => _t0 != _t1 ? 0.5 * (_t0 + _t1) : _t0;

		/// <summary>
		/// Gets the length of the interval.
		/// </summary>
		/// <value>The length.</value>
		public double Length => _t1 - _t0;

		/// <summary>
		/// Gets the normalized length domain (0,1).
		/// </summary>
		/// <value>The normalized length domain.</value>
		public static CcSimpleInterval NormalizedLengthDomain
		{
			// A new instance is returned on every call, so changes to the result never affect
			// later callers.
			get { return new CcSimpleInterval(0.0, 1.0); }
		}

		/// <summary>
		/// Gets the circular domain (0,2*PI).
		/// </summary>
		/// <value>The circular domain.</value>
		public static CcSimpleInterval CircularDomain
		{
			get { return new CcSimpleInterval(0.0, CcAngle.DoublePI); }
		}

		#endregion properties

		#region methods

		/// <summary>
		/// Reverses this instance.
		/// </summary>
		public void Reverse()
		{
			// Reversing flips the sign of Length but leaves Min, Max and Mid as they were.
			double temp = _t0;
			_t0 = _t1;
			_t1 = temp;
		}

		#endregion methods
	}
}
