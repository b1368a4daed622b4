/*
 * Lets the user pick the subtype of a reinforcement element type. The constructor chooses the
 * subtype enum that matches the main type, fills `AvailableSubtypes` with its values boxed as
 * objects, and preselects the value whose integer equals the stored `SubtypeInt`. `Apply` writes
 * the selection back through a cast to the matching concrete type. Both switches must cover the
 * same main types. The main type must also match the object's concrete class, otherwise the `as`
 * cast yields null and the assignment throws.
 */
using AtenaStudio.Preprocessor.Data.ElementTypes;
using AtenaStudio.Utils;
using System.Linq;

namespace AtenaStudio.Preprocessor.ViewModel
{
    public class ReSubtypeViewModel : ElementSubtypeViewModel
    {
        public ReSubtypeViewModel(RETypeViewModel parentViewModel)
            : base(parentViewModel)
        {
            // For a main type that is not listed here, `AvailableSubtypes` is left as it was.
            switch ((_elementType as REType).REMainType)
            {
                case REMainType.BarType:
                    AvailableSubtypes = HelperFunctions.GetValuesOfEnum<REBarSubtype>().Cast<object>().ToArray();
                    break;
                case REMainType.MeshType:
                    AvailableSubtypes = HelperFunctions.GetValuesOfEnum<REMeshSubtype>().Cast<object>().ToArray();
                    break;
                case REMainType.TendonType:
                    AvailableSubtypes = HelperFunctions.GetValuesOfEnum<RETendonSubtype>().Cast<object>().ToArray();
                    break;
                case REMainType.CircumferentialBar:
                    AvailableSubtypes = HelperFunctions.GetValuesOfEnum<RECircumferentialBarSubtype>().Cast<object>().ToArray();
                    break;
                case REMainType.CircumferentialMembrane:
                    AvailableSubtypes = HelperFunctions.GetValuesOfEnum<RECircumferentialMembraneSubtype>().Cast<object>().ToArray();
                    break;
                case REMainType.RadialMembrane:
                    AvailableSubtypes = HelperFunctions.GetValuesOfEnum<RERadialMembraneSubtype>().Cast<object>().ToArray();
                    break;
                default:
                    break;
            }
            var subtypeInt = (_elementType as REType).SubtypeInt;
            // The selection is made by integer value; for example, a `SubtypeInt` of 2 selects the
            // enum value whose number is 2. When nothing matches, `FirstOrDefault` gives null.
            // Writing the field directly raises no change notification.
            _selectedSubtype = AvailableSubtypes.FirstOrDefault(s => (int)s == subtypeInt);
        }

        public override void Apply()
        {
            switch ((_elementType as REType).REMainType)
            {
                // Casting a null `SelectedSubtype` to the enum throws, so a selection must exist
                // when `Apply` runs.
                case REMainType.BarType:
                    (_elementType as REBarType).Subtype = (REBarSubtype)SelectedSubtype;
                    break;
                case REMainType.MeshType:
                    (_elementType as REMeshType).Subtype = (REMeshSubtype)SelectedSubtype;
                    break;
                case REMainType.TendonType:
                    (_elementType as RETendonType).Subtype = (RETendonSubtype)SelectedSubtype;
                    break;
                case REMainType.CircumferentialBar:
                    (_elementType as RECircumferentialBarType).Subtype = (RECircumferentialBarSubtype)SelectedSubtype;
                    break;
                case REMainType.CircumferentialMembrane:
                    (_elementType as RECircumferentialMembraneType).Subtype = (RECircumferentialMembraneSubtype)SelectedSubtype;
                    break;
                case REMainType.RadialMembrane:
                    (_elementType as RERadialMembraneType).Subtype = (RERadialMembraneSubtype)SelectedSubtype;
                    break;
                default:
                    // For an unlisted main type, `Apply` leaves the subtype unchanged.
                    break;
            }
        }
    }
}
