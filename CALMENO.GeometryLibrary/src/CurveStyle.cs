/*
 * Holds a line style as a clamped integer factor plus a 16-bit pattern, with named presets and
 * value equality over both members.
 */
namespace CALMENO.GeometryLibrary
{
    public struct CurveStyle
    {
        public CurveStyle(int factor, ushort pattern)
        {
            // Factor is clamped into 0..255; for example 256 becomes 255 and -3 becomes 0, while
            // Pattern is kept as given.
            if (factor < 0)
                Factor = 0;
            else if (factor > 255)
                Factor = 255;
            else
                Factor = factor;

            Pattern = pattern;
        }

        public int Factor { get; private set; }
        public ushort Pattern { get; private set; }

        public static CurveStyle Unset
        {
            get { return new CurveStyle(0, 0); }
        }

        public static CurveStyle Invisible
        {
            // The 256 passed here is clamped, so Invisible holds Factor 255 and Pattern 0 and
            // differs from Unset only in Factor.
            get { return new CurveStyle(256, 0); }
        }

        public static CurveStyle Solid
        {
            // Also clamped to Factor 255, the same factor as Invisible.
            get { return new CurveStyle(256, 65535); }
        }

        public static CurveStyle Dotted
        {
            get { return new CurveStyle(1, 13107); }
        }

        public static CurveStyle DottedLite
        {
            get { return new CurveStyle(1, 4369); }
        }

        public static CurveStyle DottedSparse
        {
            get { return new CurveStyle(1, 257); }
        }

        public static CurveStyle DottedUltraSparse
        {
            get { return new CurveStyle(1, 1); }
        }

        public static CurveStyle DoubleDotted
        {
            get { return new CurveStyle(1, 51); }
        }

        public static CurveStyle TripleDotted
        {
            get { return new CurveStyle(1, 819); }
        }

        public static CurveStyle Dashed
        {
            get { return new CurveStyle(1, 7967); }
        }

        public static CurveStyle DashedLong
        {
            get { return new CurveStyle(1, 4095); }
        }

        public static CurveStyle DashDot
        {
            get { return new CurveStyle(1, 6399); }
        }

        public static CurveStyle DashDotDot
        {
            // DashDotDot is the only dot or dash preset with Factor 2; the others use 1.
            get { return new CurveStyle(2, 9471); }
        }

        public static bool operator ==(CurveStyle a, CurveStyle b)
        {
            // Both operators delegate to Equals(object), so each comparison boxes the right-hand
            // value.
            return a.Equals(b);
        }

        public static bool operator !=(CurveStyle a, CurveStyle b)
        {
            return !a.Equals(b);
        }

        public override bool Equals(object obj)
        {
            if (obj is CurveStyle)
            {
                var cs = (CurveStyle)obj;
                if (Factor == cs.Factor && Pattern == cs.Pattern)
                    return true;
            }

            return false;
        }

        public override int GetHashCode()
        {
            // XORs both members, which keeps the hash consistent with Equals because equal styles
            // share Factor and Pattern.
            return Factor.GetHashCode() ^ Pattern.GetHashCode();
        }
    }
}
