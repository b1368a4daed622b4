/*
 * Holds the six integrated force and moment values of one cut plane, together with the display
 * state and legend position of its annotation. The plane constructor starts a blank annotation.
 * The copy constructor carries every value over but binds the copy to the plane it is given.
 * GetValue maps a quantity of the enum onto the matching stored value.
 */
namespace RennoVex
{
    /// <summary>
    /// Forces and moments integrated over one cut plane, with the place of its legend in the scene.
    /// </summary>
    public class PlaneAnnotation
    {
        public PlaneAnnotation(PlaneDefinition plane)
        {
            // A new annotation is disabled and hidden, with its legend position, its restore flag
            // and all six values at zero.
            Plane = plane;
            IsEnabled = false;
            IsShown = false;
        }

        /// <summary>Copy of the annotation's values, bound to another plane.</summary>
        public PlaneAnnotation(PlaneAnnotation annotation, PlaneDefinition plane)
        {
            // The plane comes from the parameter, not from the source annotation, so the same
            // values can be attached to a copied or different plane.
            Plane = plane;
            IsEnabled = annotation.IsEnabled;
            IsShown = annotation.IsShown;
            LegendX = annotation.LegendX;
            LegendY = annotation.LegendY;
            NeedToRestoreLegendPosition = annotation.NeedToRestoreLegendPosition;
            NormalForce = annotation.NormalForce;
            ShearForceY = annotation.ShearForceY;
            ShearForceZ = annotation.ShearForceZ;
            MomentX = annotation.MomentX;
            MomentY = annotation.MomentY;
            MomentZ = annotation.MomentZ;
        }

        public PlaneDefinition Plane { get; private set; }
        public bool IsEnabled { get; set; }
        public bool IsShown { get; set; }
        public double LegendX { get; set; }
        public double LegendY { get; set; }
        public bool NeedToRestoreLegendPosition { get; set; }

        public double NormalForce { get; set; }
        public double ShearForceY { get; set; }
        public double ShearForceZ { get; set; }
        public double MomentX { get; set; }
        public double MomentY { get; set; }
        public double MomentZ { get; set; }

        public double GetValue(IntegratedQuantitiesOnCutPlane quantity)
        {
            // Each of the six quantities reads its own value; any other enum value, for example
            // one cast from an out-of-range integer, falls through to the throw below.
            switch (quantity)
            {
                case IntegratedQuantitiesOnCutPlane.NormalForce: return NormalForce;
                case IntegratedQuantitiesOnCutPlane.ShearForceY: return ShearForceY;
                case IntegratedQuantitiesOnCutPlane.ShearForceZ: return ShearForceZ;
                case IntegratedQuantitiesOnCutPlane.MomentX: return MomentX;
                case IntegratedQuantitiesOnCutPlane.MomentY: return MomentY;
                case IntegratedQuantitiesOnCutPlane.MomentZ: return MomentZ;
            }
            throw new System.ArgumentOutOfRangeException(nameof(quantity));
        }
    }
}
