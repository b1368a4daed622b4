/*
 * Diagram layout options: the flow direction, and a placement in an inside corner or on an outside
 * side; placements carry display labels.
 */
using RennoVex;

namespace AtenaStudio.UserInterface
{
    public enum DiagramFlowDirectionType
    {
        Horizontal = 0,
        Vertical = 1,
    }

    public enum DiagramLocationType
    {
        /// <summary>
        /// Values 0–3 are inside corners; 4–5 are outside left or right.
        /// </summary>
        [DisplayStringAttribute("Left-top inside")]
        LeftTopInside = 0,

        [DisplayStringAttribute("Left-bottom inside")]
        LeftBottomInside = 1,

        [DisplayStringAttribute("Right-top inside")]
        RightTopInside = 2,

        [DisplayStringAttribute("Right-bottom inside")]
        RightBottomInside = 3,

        [DisplayStringAttribute("Left outside")]
        LeftOutside = 4,

        [DisplayStringAttribute("Right outside")]
        RightOutside = 5,
    }
}
