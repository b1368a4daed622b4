/*
 * Wraps a GmInterface2d for scripting, caching wrappers for its two curves and their orientation
 * flags. SwapCurves changes the model and then rebuilds that cache, so the cached values match the
 * model after a swap. ToString prints each curve's id with its orientation as 1 or 0.
 */
using System.Text;
using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Extensions;
using AtenaStudio.Preprocessor;

namespace AtenaStudio.Preprocessor.Data.Scripting
{
    public class ScriptGmInterface2d : ScriptGmObject
    {
        public ScriptGmInterface2d(GmInterface2d interface2d) : base(interface2d)
        {
            initializeProperties();
        }

        /// <summary>
        /// Rebuilds all four cached values from the model. It is called from the constructor and
        /// after every swap.
        /// </summary>
        private void initializeProperties()
        {
            FirstCurve = new ScriptGmCurve(Interface2d.FirstCurve);
            SecondCurve = new ScriptGmCurve(Interface2d.SecondCurve);
            FirstCurveOrientation = Interface2d.FirstCurveOrientation;
            SecondCurveOrientation = Interface2d.SecondCurveOrientation;
        }

        private GmInterface2d Interface2d => Entity as GmInterface2d;

        public ScriptGmCurve FirstCurve { get; private set; }

        public ScriptGmCurve SecondCurve { get; private set; }

        public bool FirstCurveOrientation { get; private set; }

        public bool SecondCurveOrientation { get; private set; }

        /// <summary>
        /// The model swap must happen before the refresh. If the refresh were dropped, FirstCurve
        /// and SecondCurve would still show the order before the swap.
        /// </summary>
        public void SwapCurves()
        {
            Interface2d.SwapCurves();
            initializeProperties();
        }

        public override string ToString()
        {
            var ret = new StringBuilder();
            ret.AppendLine("Interface 2d:");
            ret.Append(base.ToString());
            // True orientation prints as "1" and false as "0", so a curve with id 7 and true
            // orientation prints "7-1".
            ret.FormatAppendLine("First curve + orient: {0}-{1}", FirstCurve.Id, FirstCurveOrientation ? "1" : "0");
            ret.FormatAppendLine("Second curve + orient: {0}-{1}", SecondCurve.Id, SecondCurveOrientation ? "1" : "0");
            return ret.ToString();
        }
    }
}
