/*
 * Holds one curve as an open profile, valid while that curve is set and valid. CreateCurve returns
 * a transformed duplicate and leaves the stored curve unchanged. Both CreateSurface overloads only
 * log an error and return null, with errors set to null. CreateDerived makes a new profile whose
 * curve is scaled and placed on the derived plane, or null when this profile is invalid.
 */
namespace CALMENO.GeometryLibrary
{
    public class CcArbitraryOpenProfile : CcProfile
    {
        #region Variables
        /// <summary>
        /// Public and may be null; IsValid reports false in that case.
        /// </summary>
        public CcCurve Curve;
        #endregion

        #region Constructors
        public CcArbitraryOpenProfile(CcProfileResultingType resultingType, string name = null) : 
            base(resultingType, name)
        {
        }

        #endregion

        #region Properties
        public override CcProfileType ProfileType => CcProfileType.ArbitraryOpen;
        public override bool IsValid
        {
            get
            {
                if (Curve != null && Curve.IsValid)
                {
                    // All is good
                    return true;
                }
                else
                {
                    // The curve is missing or invalid
                    return false;
                }
            }
        }
        #endregion

        #region Creatlion

        public override CcCurve CreateCurve(CcLocalPlacement placement)
        {
            if (!IsValid)
            {
                return null;
            }

            var tMatrix = placement.ToTMatrix();

            return CreateCurve(ref tMatrix);
        }

        /// <summary>
        /// Has no validity check of its own. Both callers in this file check IsValid before calling
        /// it.
        /// </summary>
        public override CcCurve CreateCurve(ref CcTMatrix tMatrix)
        {
            // Duplicate to prevent changing the original
            CcCurve profCurve = Curve.DuplicateCurve();

            // Transform
            if (tMatrix != CcTMatrix.Identity)
            {
                // Translation (easier to compute) and other transformations
                if (tMatrix.IsPureTranslation)
                {
                    CcVector3d moveVector = tMatrix.TranslationVector;

                    profCurve.Translate(moveVector);
                }
                else
                {
                    profCurve.Transform(ref tMatrix);
                }
            }

            // Some output
            return profCurve;
        }

        #endregion

        /// <summary>
        /// The copy holds the curve scaled about the local origin and placed on the derived plane.
        /// </summary>
        internal override CcProfile CreateDerived(CcPlane plane, double scale)
        {
            CcPlane newPlane = GetDerivedPlane(plane);
            var tMatrix = CcTMatrix.CreateScale(scale) * CcTMatrix.CreateOrthonormalFromXY(newPlane.Origin, newPlane.XAxis, newPlane.YAxis);
            // An invalid source still gives a new profile object, but one whose Curve is null and
            // which is therefore invalid.
            return new CcArbitraryOpenProfile(ResultingType, Name) { Curve = IsValid ? CreateCurve(ref tMatrix) : null };
        }

        #region Methods - Suface

        public override CcSurface CreateSurface(CcLocalPlacement placement, out string errors)
        {
            // Set to null, not to an empty string; the message goes only to the message log.
            errors = null;

            ReportInvalidMethod("CcArbitraryOpenProfile", "CreateSurface", out var details);

            return null;
        }

        public override CcSurface CreateSurface(ref CcTMatrix tMatrix, out string errors)
        {
            errors = null;

            ReportInvalidMethod("CcArbitraryOpenProfile", "CreateSurface", out var details);

            return null;
        }

        /// <summary>
        /// Starts a log entry under the method name and adds one error. The out parameter is always
        /// null, so callers get the text only from CcMessageLog.
        /// </summary>
        private void ReportInvalidMethod(string profileName, string methodName, out string errors)
        {
            errors = null;
            CcMessageLog.Init(methodName);
            CcMessageLog.AddError("Metod " + methodName + " is not allowed for " + profileName + " profile");
        }

        #endregion
    }
}
