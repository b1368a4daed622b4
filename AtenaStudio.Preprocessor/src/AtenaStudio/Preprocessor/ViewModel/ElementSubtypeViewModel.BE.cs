/*
 * Fills the subtype picker for a BE element type and writes the user's choice back into that type.
 * The constructor reads the element type's BEMainType to choose which subtype enum to offer, boxes
 * that enum's values into AvailableSubtypes, and preselects the value whose integer equals the
 * stored SubtypeInt. When SelectedSubtype changes, the base class records a script and then calls
 * Apply. Apply switches on the same BEMainType, casts the element type to its concrete class, and
 * unboxes the choice into that class's Subtype enum. Both switches must pair each main type with
 * the same enum, or the unbox in Apply fails.
 */
namespace AtenaStudio.Preprocessor.ViewModel
{
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Utils;
    using System.Linq;

    /// <summary>
    /// Subtype view model for BE element types. Both the constructor and Apply treat the parent's
    /// ElementType as a BEType whose concrete class matches its BEMainType.
    /// </summary>
    public class BeSubtypeViewModel : ElementSubtypeViewModel
    {
        #region Constructors

        /// <summary>
        /// By the time this body runs, the base constructor has already taken _elementType from the
        /// parent, borrowed its rules and labels, and hooked PropertyChanged to validation.
        /// </summary>
        public BeSubtypeViewModel(BETypeViewModel parentViewModel) : base(parentViewModel)
        {
            var beSubtype = _elementType as BEType;
            // Each case offers the full value list of one enum, so a new BEMainType needs a case
            // here and a matching case in Apply.
            switch (beSubtype.BEMainType)
            {
                case BEMainType.BeamType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEBeamSubtype>(); // available subtypes
                        // The values are boxed to object so that one array type can hold whichever
                        // enum the main type calls for. Each element stays a boxed BEBeamSubtype,
                        // which Apply later unboxes.
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.ChimneyType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEChimneySubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.ColumnType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEColumnSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.CoveringType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BECoveringSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.CurtainWallType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BECurtainWallSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.FootingType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEFootingSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.MemberType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEMemberSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.PileType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEPileSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.PlateType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEPlateSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.ProxyType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEProxySubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.RailingType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BERailingSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.RampFlightType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BERampFlightSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.SlabType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BESlabSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.StairFlightType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEStairFlightSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.WallType:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEWallSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }
            }

            // The stored subtype is kept as an integer, and it is matched against the offered enum
            // values below.
            var subtypeInt = (_elementType as BEType).SubtypeInt; // default subtype

            // Each offered value is unboxed to int and compared with SubtypeInt, and if nothing
            // matches, FirstOrDefault leaves the selection null. For example, with SubtypeInt 3,
            // the offered value whose underlying integer is 3 becomes selected. The field is set
            // directly rather than through SelectedSubtype, so building the view model records no
            // script and does not call Apply.
            _selectedSubtype = AvailableSubtypes.FirstOrDefault(s => ((int)s) == subtypeInt);
        }
        #endregion Constructors

        /// <summary>
        /// Called by the base SelectedSubtype setter after the change has been scripted; this is
        /// the step that actually stores the choice on the model.
        /// </summary>
        public override void Apply()
        {
            // The cast to the concrete class (BEBeamType and so on) relies on BEMainType matching
            // that class. The unbox relies on SelectedSubtype holding a value of the enum the
            // constructor offered for the same main type. A null or a value from another enum
            // makes the unbox throw.
            switch ((_elementType as BEType).BEMainType)
            {
                case BEMainType.BeamType:
                    {
                        (_elementType as BEBeamType).Subtype = (BEBeamSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.ChimneyType:
                    {
                        (_elementType as BEChimneyType).Subtype = (BEChimneySubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.ColumnType:
                    {
                        (_elementType as BEColumnType).Subtype = (BEColumnSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.CoveringType:
                    {
                        (_elementType as BECoveringType).Subtype = (BECoveringSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.CurtainWallType:
                    {
                        (_elementType as BECurtainWallType).Subtype = (BECurtainWallSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.FootingType:
                    {
                        (_elementType as BEFootingType).Subtype = (BEFootingSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.MemberType:
                    {
                        (_elementType as BEMemberType).Subtype = (BEMemberSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.PileType:
                    {
                        (_elementType as BEPileType).Subtype = (BEPileSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.PlateType:
                    {
                        (_elementType as BEPlateType).Subtype = (BEPlateSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.ProxyType:
                    {
                        (_elementType as BEProxyType).Subtype = (BEProxySubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.RailingType:
                    {
                        (_elementType as BERailingType).Subtype = (BERailingSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.RampFlightType:
                    {
                        (_elementType as BERampFlightType).Subtype = (BERampFlightSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.SlabType:
                    {
                        (_elementType as BESlabType).Subtype = (BESlabSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.StairFlightType:
                    {
                        (_elementType as BEStairFlightType).Subtype = (BEStairFlightSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.WallType:
                    {
                        (_elementType as BEWallType).Subtype = (BEWallSubtype)SelectedSubtype;
                        break;
                    }
            }
        }
    }
}
