/*
 * Analysis space types with display labels; the values 1, 2 and 4 are distinct bits.
 */
using RennoVex;

namespace AtenaStudio.UserInterface
{
    public enum AboutSpaceType
    {
        [DisplayStringAttribute("3D")]
        Atena3D = 1,
        [DisplayStringAttribute("2D")]
        Atena2D = 2,
        [DisplayStringAttribute("Axisymmetric")]
        Axisymmetric = 4,
    }
}
