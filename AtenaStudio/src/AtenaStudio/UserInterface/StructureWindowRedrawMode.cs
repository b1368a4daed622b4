/*
 * When the structure window redraws during analysis: after each iteration, after each step, or
 * manually.
 */
using RennoVex;

namespace AtenaStudio.UserInterface
{
    public enum StructureWindowRedrawMode
    {
        [DisplayStringAttribute("After Iteration")]
        AfterIteration,

        [DisplayStringAttribute("After Step")]
        AfterStep,

        [DisplayStringAttribute("Manually")]
        Manual,
    }
}
