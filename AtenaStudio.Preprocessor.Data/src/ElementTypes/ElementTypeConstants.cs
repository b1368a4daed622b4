/*
 * Central static settings for element types: length limits for the description, default values
 * keyed by property name, a validation rules collection and a predicate that decides whether the
 * currently templated element type may be assigned to a project entity. The static constructor
 * fills every field once, before first use. The user-defined subtype rule calls back into a
 * private validator that reads ActiveState.ValidatedObject. The predicate reads
 * ActiveState.TemplatedObject only when it is invoked and logs an error through
 * MessageLoggingCenter for every rejection.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AtenaStudio.Preprocessor.Data.GeometricModel;
using AtenaStudio.Preprocessor.Interfaces;
using AtenaStudio.Preprocessor.Messaging;
using AtenaStudio.Preprocessor.Settings;

using AtenaStudio.Common.Validation;
using AtenaStudio.Localization;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
	public static class ElementTypeConstants
	{
		#region Static Fields

		/// <summary>
		/// Hard limit: a description longer than this produces an error in Rules.
		/// </summary>
		public static readonly int DescriptionLengthMax;
		/// <summary>
		/// Softer limit: a description of 240 characters passes the 255 error rule but still trips
		/// the warning rule set at this length.
		/// </summary>
		public static readonly int DescriptionLengthSuggested;
		/// <summary>
		/// Initial property values keyed by property name, filled once in the static constructor.
		/// </summary>
		public static readonly Dictionary<string, object> DefaultValues;

		#endregion

		#region Private Validation Methods

		/// <summary>
		/// Rule callback that fails only when the element type being validated has SubtypeInt equal
		/// to 1 and the supplied value is null or an empty string. Any other subtype accepts any
		/// value. Messages are cleared first, so only this check's result remains in Validator.
		/// </summary>
		private static bool ValidateUserDefinedSubtype( ErrorType errorType, object param )
		{
			Validator.ClearMessages();
			if ( ( ActiveState.ValidatedObject as ElementType ).SubtypeInt == 1 && ( param == null || param.ToString().Length == 0 ) )
			{
				Validator.BuildMessages( ErrorType.Error, Validation.NotEmptyRequired );
				return false;
			}
			return true;
		}

		#endregion

		#region Static Constructor

		static ElementTypeConstants()
		{
			DescriptionLengthMax = 255;
			DescriptionLengthSuggested = 225;

			DefaultValues = new Dictionary<string, object>
								{
									{ "Linearity", GeometricalLinearity.Linear },
									{ "IntegrationMethod", IntegrationMethod.Gaussian },
									{ "IgnoreNegativeJacobian", false },
									{ "IgnoreElementTypeException", false },
									{ "FEMeshQuadratic", false }
								};

			// Each property name maps to a set of rule records. Description gets two LengthMax
			// rules at different severities, so the error and the warning are reported
			// independently.
			var rules = new RulesCollection();
			rules.Add( "Description", new HashSet<RuleRecord> { Rule.Record( ErrorType.Error, Rule.LengthMax( DescriptionLengthMax ) ), Rule.Record( ErrorType.Warning, Rule.LengthMax( DescriptionLengthSuggested ) ) } );
			rules.Add( "UserDefinedSubtype", new HashSet<RuleRecord> { Rule.Record( ErrorType.Error, Rule.MethodCall( ValidateUserDefinedSubtype ) ) } );

			Rules = rules;
		}

		#endregion

		#region Validation Methods Access

		public static readonly RulesCollection Rules;

		#endregion

		/// <summary>
		/// Checks run in a fixed order, and the first failing one logs its message and returns
		/// false. An entity that matches no geometry branch falls through to acceptance at the end.
		/// </summary>
		public static Predicate<IProjectEntity> GeometryAssignPredicate
		{
			get
			{
				return delegate( IProjectEntity t )
				{
                    // The element type is read at call time, so the predicate follows whatever is
                    // templated when it is invoked, not when the property was read.
                    var elementType = ( ActiveState.TemplatedObject as ElementType );

					if ( !( t is GmObject ) )
					{
						var message = String.Format( "Element type {0} can be assigned only to a geometry object.", elementType.Id );
						MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
						return false;
					}

					var gmObject = ( t as GmObject );

					// Outside scripting, a selected object is accepted outright, skipping the
					// target type flag check and every geometry-specific check below.
					if ( gmObject.IsSelected && !ActiveState.Scripting ) return true;

					// TargetGmType is tested as a flags value, so the object's GmObjectType must
					// be contained in the flags set on the element type.
					if ( !elementType.TargetGmType.HasFlag( gmObject.GmObjectType ) )
					{
						var message = String.Format( "Element type {0} can be assigned only to a {1}.", elementType.Id, elementType.TargetGmType.ToString().ToLower() );
						MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
						return false;
					}

					if ( elementType.Geometry is GeometryTruss || elementType.Geometry is GeometryCable )
					{
						if ( !( t is GmCurve ) && !( t is GmPoint ) )
						{
							var message = String.Format( "Element type {0} can be assigned only to a curve or a point.", elementType.Id );
							MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
							return false;
						}

						// Truss and cable types accept a point or a free curve, but they reject a
						// simple curve that has any parent surface.
						if ( t is GmSimpleCurve && ( t as GmSimpleCurve ).ParentSurfaces.Count() != 0 )
						{
							var message = String.Format( "Element type {0} cannot be assigned to a curve Id = {1} which is a part of a surface.", elementType.Id, t.Id );
							MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
							return false;
						}

						return true;
					}

					if ( elementType.Geometry is GeometryBeam1D )
					{
						if ( !( t is GmSimpleCurve ) )
						{
							var message = String.Format( "Element type {0} can be assigned only to a simple curve.", elementType.Id );
							MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
							return false;
						}

						return true;
					}

					if ( elementType.Geometry is GeometryShell2D )
					{
						if ( !( t is GmSurface ) )
						{
							var message = String.Format( "Element type {0} can be assigned only to a surface.", elementType.Id );
							MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
							return false;
						}

                        return true;
					}

                    if( elementType.Geometry is GeometryShell3D )
                    {
                        // Accepts only a solid whose CcSolid exists and reports itself suitable
                        // for shells. The null test comes first, so IsShellApplicable is never
                        // called on null.
                        if( !( t is GmSolid ) || ( ( t as GmSolid ).CcSolid == null ) || ( !( t as GmSolid ).CcSolid.IsShellApplicable() ) )
                        {
							var message = String.Format( "Shell 3D {0} cannot be assigned to a solid {1}.", elementType.Id, t.Id );
							MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
							return false;
                        }
                        return true;
                    }

                    if( elementType.Geometry is GeometryBeam3D )
                    {
                        if( !( t is GmSolid ) || ( ( t as GmSolid ).CcSolid == null ) || ( !( t as GmSolid ).CcSolid.IsBeamApplicable() ) )
                        {
							var message = String.Format( "Beam 3D {0} cannot be assigned to a solid {1}.", elementType.Id, t.Id );
							MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
							return false;
                        }
                        return true;
                    }

					// Interface 3D types are refused on ordinary solids but allowed on
					// macro-element solids and on any non-solid entity.
					if ( elementType.Geometry is Geometry3D && elementType is Interface3DType && t is GmSolid && !( t is GmMacroElementSolid ) )
					{
						var message = String.Format( "Interface 3D type {0} cannot be assigned to a solid {1}.", elementType.Id, t.Id );
						MessageLoggingCenter.Instance.ErrorMessage( message, null, false, null );
						return false;
					}

					return true;
				};
			}
		}
	}
}
