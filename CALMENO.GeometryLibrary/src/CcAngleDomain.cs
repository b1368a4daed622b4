namespace CALMENO.GeometryLibrary
{
	/// <summary>
	/// Represents an angle-domain as a structure.
	/// </summary>
	public struct CcAngleDomain
	{
		#region fields

		/// <summary>
		/// Internal code may write these fields directly, which skips the normalization done by
		/// MakeValid.
		/// </summary>
		internal double _t0;
		internal double _t1;

		#endregion fields

		/// <summary>
		/// Initializes a new instance of the <see cref="CcAngleDomain"/> struct.
		/// </summary>
		/// <param name="startAngle">The start angle.</param>
		/// <param name="endAngle">The end angle.</param>
		public CcAngleDomain(double startAngle, double endAngle)
		{
			// Both ends are assigned before MakeValid runs, because the start-after-end test needs
			// the two final values.
			_t0 = startAngle;
			_t1 = endAngle;
			MakeValid();
		}

		#region properties

		/// <summary>
		/// Gets or sets the start parameter.
		/// </summary>
		/// <value>The start parameter value.</value>
		public double T0
		{
			get { return _t0; }
			// Setting a single end renormalizes both ends, so T0 can shift by 2*PI when the new
			// value passes the other end.
			internal set
			{
				_t0 = value;
				MakeValid();
			}
		}

		/// <summary>
		/// Gets or sets the start angle.
		/// </summary>
		/// <value>The start angle.</value>
		public double StartAngle
		{
			get { return _t0; }
			internal set
			{
				_t0 = value;
				MakeValid();
			}
		}

		/// <summary>
		/// Gets or sets the start angle in degrees.
		/// </summary>
		/// <value>The start angle in degrees.</value>
		public double StartAngleDegrees
		{
			get { return _t0 * CcAngle.RadiansToDegreesFactor; }
			internal set
			{
				_t0 = value * CcAngle.DegreesToRadiansFactor;
				MakeValid();
			}
		}

		/// <summary>
		/// Gets or sets the end parameter.
		/// </summary>
		/// <value>The end parameter.</value>
		public double T1
		{
			get { return _t1; }
			internal set
			{
				_t1 = value;
				MakeValid();
			}
		}

		/// <summary>
		/// Gets or sets the end angle.
		/// </summary>
		/// <value>The end angle.</value>
		public double EndAngle
		{
			get { return _t1; }
			internal set
			{
				_t1 = value;
				MakeValid();
			}
		}

		/// <summary>
		/// Gets or sets the end angle in degrees.
		/// </summary>
		/// <value>The end angle in degrees.</value>
		public double EndAngleDegrees
		{
			get { return _t1 * CcAngle.RadiansToDegreesFactor; }
			internal set
			{
				_t1 = value * CcAngle.DegreesToRadiansFactor;
				MakeValid();
			}
		}

		/// <summary>
		/// Gets the minimum value of the interval.
		/// </summary>
		/// <value>The minimum value.</value>
		public double Min => _t0;

		/// <summary>
		/// Gets the maximum value of the interval.
		/// </summary>
		/// <value>The maximum value.</value>
		public double Max => _t1;

		/// <summary>
		/// Gets the middle value of the interval.
		/// </summary>
		/// <value>The middle value.</value>
		public double Mid => (_t0 == _t1) ? _t0 : 0.5 * (_t0 + _t1);

		/// <summary>
		/// Gets the angle of the interval.
		/// </summary>
		/// <value>The angle.</value>
		public double Angle => _t1 - _t0;

		/// <summary>
		/// Gets the angle in degrees of the interval.
		/// </summary>
		/// <value>The angle in degrees.</value>
		public double AngleDegrees => (_t1 - _t0) * CcAngle.RadiansToDegreesFactor;

		/// <summary>
		/// Gets a value indicating whether this instance is unset.
		/// </summary>
		/// <value><c>true</c> if this instance is unset; otherwise, <c>false</c>.</value>
		public bool IsUnset => _t0 == CcMath.UnsetDouble && _t1 == CcMath.UnsetDouble;

		/// <summary>
		/// Gets a value indicating whether this instance is valid.
		/// </summary>
		/// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
		public bool IsValid => CcMath.IsValidDouble(_t0) && CcMath.IsValidDouble(_t1);

		/// <summary>
		/// Gets a unset instance of the <see cref="CcAngleDomain"/> struct.
		/// </summary>
		/// <value>The unset.</value>
		public CcAngleDomain Unset
		{
			get
			{
				// The object initializer leaves MakeValid out, so the unset marker values stay
				// unchanged and IsUnset can detect them.
				return new CcAngleDomain
				{
					_t0 = CcMath.UnsetDouble,
					_t1 = CcMath.UnsetDouble
				};
			}
		}
		#endregion properties

		#region methods

		/// <summary>
		/// Makes the start/end angle valid.
		/// </summary>
		private void MakeValid()
		{
			// CcAngle.Correct is applied first, so the wrap checks below only handle a value of at
			// most one full turn past 2*PI.
			this._t0 = CcAngle.Correct(_t0);
			this._t1 = CcAngle.Correct(_t1);
			// A value equal to 2*PI also wraps, so an end at 2*PI is stored as 0, except after a
			// start of 0, where it keeps the full turn. The end goes first, so a start of 2*PI is
			// not yet 0 there.
			if (_t1 >= CcAngle.DoublePI && _t0 != 0)
				_t1 -= CcAngle.DoublePI;
			if (_t0 >= CcAngle.DoublePI)
				_t0 -= CcAngle.DoublePI;
			// The domain always runs from start to end counter-clockwise, so a start past the end
			// is moved one turn back and T0 may become negative. For example, start 5.0 and end
			// 1.0 give T0 = 5.0 - 2*PI (about -1.283) and T1 = 1.0.
			if (_t0 > _t1)
				_t0 -= CcAngle.DoublePI;
		}

		/// <summary>
		/// Reverses this instance.
		/// </summary>
		public void Reverse()
		{
			// After the swap MakeValid runs again, so reversing (1.0, 5.0) gives (5.0 - 2*PI,
			// 1.0). The domain then covers the complementary arc rather than the same arc in
			// reverse.
			double temp = _t0;
			_t0 = _t1;
			_t1 = temp;
			MakeValid();
		}

		#endregion methods
	}
}
