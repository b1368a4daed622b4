/*
 * Ways a diagram can be displayed, each paired with the label shown to the user.
 */
using RennoVex;

namespace AtenaStudio.ViewModel
{
    public enum DiagramDisplayType
    {
        [DisplayStringAttribute("Normal")]
        Normal = 0,

        [DisplayStringAttribute("Growing")]
        Growing = 1,

        [DisplayStringAttribute("Moving point")]
        MovingPoint = 2
    }
}
