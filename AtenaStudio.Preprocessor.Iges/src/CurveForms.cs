/*
 * Names the form numbers that tell curve kinds apart, from General to HyperbolicArc.
 */
namespace AtenaStudio.Preprocessor.Iges
{
    public enum CurveForms
    {
        General = 0,
        Line = 1,
        CircularArc = 2,
        EllipticalArc = 3,
        ParabolicArc = 4,
        HyperbolicArc = 5
    }
}
