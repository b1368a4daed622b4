namespace AtenaStudio.Preprocessor.ViewModel
{
    using AtenaStudio.Preprocessor.Data.ElementTypes;
    using AtenaStudio.Utils;
    using System.Linq;

    /// <summary>
    /// View model for the subtype of a building element type, whose subtype enum depends on its
    /// BEMainType.
    /// </summary>
    public class BeSubtypeViewModel : ElementSubtypeViewModel
    {
        #region Constructors

        /// <summary>
        /// The parent's element type must be a BEType; a main type not listed below leaves
        /// AvailableSubtypes null and the lookup at the end throws.
        /// </summary>
        public BeSubtypeViewModel(BETypeViewModel parentViewModel) : base(parentViewModel)
        {
            // Each main type has its own subtype enum, so the choice list is built per case as
            // boxed enum values for binding.
            var beSubtype = _elementType as BEType;
            switch (beSubtype.BEMainType)
            {
                case BEMainType.Beam:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEBeamSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Chimney:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEChimneySubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Column:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEColumnSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Covering:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BECoveringSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.CurtainWall:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BECurtainWallSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Footing:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEFootingSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Member:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEMemberSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Pile:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEPileSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Plate:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEPlateSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Proxy:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEProxySubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Railing:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BERailingSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.RampFlight:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BERampFlightSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Slab:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BESlabSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.StairFlight:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEStairFlightSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }

                case BEMainType.Wall:
                    {
                        var subtypeValues = HelperFunctions.GetValuesOfEnum<BEWallSubtype>(); // available subtypes
                        AvailableSubtypes = subtypeValues.Cast<object>().ToArray();
                        break;
                    }
            }

            // The stored subtype is an int, so it is matched against the boxed enum values by
            // casting each to int.
            var subtypeInt = (_elementType as BEType).SubtypeInt; // default subtype

            // Assigned to the field, not the property, so building the view model records no
            // script step and does not call Apply. If no value matches, the selection stays null.
            _selectedSubtype = AvailableSubtypes.FirstOrDefault(s => ((int)s) == subtypeInt);
        }
        #endregion Constructors

        /// <summary>
        /// Writes the selection back through the concrete type for the main type; the element type
        /// must be the matching subclass, or the cast gives null and the assignment throws.
        /// </summary>
        public override void Apply()
        {
            // SelectedSubtype must be a value of the enum for this main type, as supplied by
            // AvailableSubtypes, or the unboxing cast throws.
            switch ((_elementType as BEType).BEMainType)
            {
                case BEMainType.Beam:
                    {
                        (_elementType as BEBeamType).Subtype = (BEBeamSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Chimney:
                    {
                        (_elementType as BEChimneyType).Subtype = (BEChimneySubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Column:
                    {
                        (_elementType as BEColumnType).Subtype = (BEColumnSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Covering:
                    {
                        (_elementType as BECoveringType).Subtype = (BECoveringSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.CurtainWall:
                    {
                        (_elementType as BECurtainWallType).Subtype = (BECurtainWallSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Footing:
                    {
                        (_elementType as BEFootingType).Subtype = (BEFootingSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Member:
                    {
                        (_elementType as BEMemberType).Subtype = (BEMemberSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Pile:
                    {
                        (_elementType as BEPileType).Subtype = (BEPileSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Plate:
                    {
                        (_elementType as BEPlateType).Subtype = (BEPlateSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Proxy:
                    {
                        (_elementType as BEProxyType).Subtype = (BEProxySubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Railing:
                    {
                        (_elementType as BERailingType).Subtype = (BERailingSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.RampFlight:
                    {
                        (_elementType as BERampFlightType).Subtype = (BERampFlightSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Slab:
                    {
                        (_elementType as BESlabType).Subtype = (BESlabSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.StairFlight:
                    {
                        (_elementType as BEStairFlightType).Subtype = (BEStairFlightSubtype)SelectedSubtype;
                        break;
                    }

                case BEMainType.Wall:
                    {
                        (_elementType as BEWallType).Subtype = (BEWallSubtype)SelectedSubtype;
                        break;
                    }
            }
        }
    }
}
