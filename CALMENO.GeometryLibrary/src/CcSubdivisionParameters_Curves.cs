/*
 * Holds the settings for subdividing curves: a method selector plus count, point, parameter and
 * length values.
 */
namespace CALMENO.GeometryLibrary
{
    public class CcSubdivisionParameters_Curves
    {
        #region Constructors

        /// <summary>
        /// The defaults select no method (None), two divisions, the zero point as near point, 0.5
        /// for both parameters and for relative length, a length of 1.0 and a step length of 0.1.
        /// </summary>
        public CcSubdivisionParameters_Curves()
        {
            Method = CcSubdivisionMethod_Curves.None;

            Divisions = 2;
            NearPoint = CcPoint3d.Zero;
            NormalizedParameter = 0.5;
            Parameter = 0.5;
            RelativeLength = 0.5;
            Length = 1.0;
            StepLength = 0.1;
        }

        #endregion

        #region Properties

        public int Divisions { get; set; }

        public CcPoint3d NearPoint { get; set; }

        public double NormalizedParameter { get; set; }

        public double Parameter { get; set; }

        public double RelativeLength { get; set; }

        public double Length { get; set; }

        public double StepLength { get; set; }

        public CcSubdivisionMethod_Curves Method { get; set; }

        #endregion
    }
}
