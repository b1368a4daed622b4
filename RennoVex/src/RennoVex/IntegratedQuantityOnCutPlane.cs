/*
 * Pairs one integrated cut-plane quantity with a drawing colour and an enabled flag; one
 * constructor starts a new, enabled entry and the other copies all five values from an existing
 * entry.
 */
namespace RennoVex
{
    /// <summary>One integrated quantity of a 1D evolution, with its drawing colour (RGB 0 to 1).</summary>
    public class IntegratedQuantityOnCutPlane
    {
        public IntegratedQuantityOnCutPlane(IntegratedQuantitiesOnCutPlane quantity, double red, double green, double blue)
        {
            Quantity = quantity;
            Red = red;
            Green = green;
            Blue = blue;
            IsEnabled = true;
        }

        public IntegratedQuantityOnCutPlane(IntegratedQuantityOnCutPlane quantity)
        {
            Quantity = quantity.Quantity;
            Red = quantity.Red;
            Green = quantity.Green;
            Blue = quantity.Blue;
            IsEnabled = quantity.IsEnabled;
        }

        /// <summary>
        /// Set only by the constructors, so an entry's quantity never changes afterwards, while its
        /// colour and IsEnabled stay writable.
        /// </summary>
        public IntegratedQuantitiesOnCutPlane Quantity { get; private set; }
        public double Red { get; set; }
        public double Green { get; set; }
        public double Blue { get; set; }
        public bool IsEnabled { get; set; }
    }
}
