/*
 * Parses one space-separated line of five numbers: start and end point ids, control point count,
 * degree and length. IsValid becomes true only when there are exactly five tokens and all of them
 * parse. Otherwise some fields may already be set, and the object must not be used.
 */
using System;

namespace AtenaStudio.Preprocessor.Gid
{
    class GidNurbsCurveParams
    {
        internal int StartPointId;
        internal int EndPointId;
        internal int ControlPointsCount;
        internal int Degree;
        internal double Length;
        internal bool IsValid;

        internal GidNurbsCurveParams(string paramsLine)
        {
            try
            {
                var paramsArray = paramsLine.Trim().Split(' ');
                // Repeated inner spaces produce empty tokens, so such a line has more than five
                // tokens and is rejected.
                if (paramsArray.Length != 5)
                    return;

                StartPointId = int.Parse(paramsArray[0]);
                EndPointId = int.Parse(paramsArray[1]);
                ControlPointsCount = int.Parse(paramsArray[2]);
                Degree = int.Parse(paramsArray[3]);
                Length = double.Parse(paramsArray[4], System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return;
            }

            IsValid = true;
        }
    }
}
