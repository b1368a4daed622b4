/*
 * Each SpringForce ties one SpringForceComponent to one SpringForceType. The direction-named
 * properties all go through one private helper, which hands out the component only for the
 * property matching that type. SpringForceComponent keeps Values and Tables as lists paired by
 * index, so Tables[i] is the table number for Values[i]. The value constructor fills both lists
 * with one entry each, which keeps them the same length.
 */
using System.Collections.Generic;
using AtenaStudio.Preprocessor.Settings;

namespace AtenaStudio.Preprocessor.Data.ElementTypes
{
	/// <summary>
	/// Direction a spring force acts in.
	/// </summary>
	public enum SpringForceType
	{
		ForceLocalDirection1,
		ForceLocalDirection2,
		ForceLocalDirection3,
		ForceLocalDirection4,
		ForceLocalDirection5,
		ForceLocalDirection6,
		ForceLocalRadialDirection,
		ForceGlobalDirectionX,
		ForceGlobalDirectionY,
		ForceGlobalDirectionZ,
		ForceRotationLocalDirection1,
		ForceRotationLocalDirection2,
		ForceRotationLocalDirection3,
		ForceRotationLocalDirection4,
		ForceRotationLocalDirection5,
		ForceRotationLocalDirection6,
		ForceRotationLocalDirection9
	}

	/// <summary>
	/// Values of a spring force component, each with the number of the table that scales it.
	/// </summary>
	public class SpringForceComponent
	{
		/// <summary>
		/// Leaves both lists empty (not null) and Unit at its default value.
		/// </summary>
		public SpringForceComponent()
		{
		}

		/// <summary>
		/// Example: new SpringForceComponent(5.0, unit) gives Values = [5.0] and Tables = [0], so
		/// both lists have one entry at index 0.
		/// </summary>
		public SpringForceComponent(double value, UnitType unit)
		{
			Values.Add(value);
			Tables.Add(0);
			Unit = unit;
		}

		/// <summary>
		/// Initialized here, so each constructor starts from empty lists; the setter can swap in a
		/// whole list.
		/// </summary>
		public List<double> Values { get; set; } = new List<double>();

		public List<int> Tables { get; set; } = new List<int>();

		public UnitType Unit { get; set; }
	}

	/// <summary>
	/// Spring force in one direction; the property named after that direction returns its
	/// component, the others return null.
	/// </summary>
	public class SpringForce
	{
		/// <summary>
		/// The direction is fixed here, while the component can still be replaced through
		/// ForceComponent later.
		/// </summary>
		public SpringForce(SpringForceType forceType, SpringForceComponent forceComponent)
		{
			ForceType = forceType;
			ForceComponent = forceComponent;
		}

		/// <summary>
		/// Get-only, so moving a component to another direction means building a new SpringForce.
		/// </summary>
		public SpringForceType ForceType { get; }

		/// <summary>
		/// Replacing this changes what the one matching direction property returns; the other
		/// properties still return null.
		/// </summary>
		public SpringForceComponent ForceComponent { get; set; }

		/// <summary>
		/// Example: for a force built with ForceGlobalDirectionY, only ForceGlobalDirectionY
		/// returns the component, and this and the other fifteen properties return null.
		/// </summary>
		public SpringForceComponent ForceLocalDirection1 => Component(SpringForceType.ForceLocalDirection1);
		public SpringForceComponent ForceLocalDirection2 => Component(SpringForceType.ForceLocalDirection2);
		public SpringForceComponent ForceLocalDirection3 => Component(SpringForceType.ForceLocalDirection3);
		public SpringForceComponent ForceLocalDirection4 => Component(SpringForceType.ForceLocalDirection4);
		public SpringForceComponent ForceLocalDirection5 => Component(SpringForceType.ForceLocalDirection5);
		public SpringForceComponent ForceLocalDirection6 => Component(SpringForceType.ForceLocalDirection6);
		public SpringForceComponent ForceLocalRadialDirection => Component(SpringForceType.ForceLocalRadialDirection);
		public SpringForceComponent ForceGlobalDirectionX => Component(SpringForceType.ForceGlobalDirectionX);
		public SpringForceComponent ForceGlobalDirectionY => Component(SpringForceType.ForceGlobalDirectionY);
		public SpringForceComponent ForceGlobalDirectionZ => Component(SpringForceType.ForceGlobalDirectionZ);
		public SpringForceComponent ForceRotationLocalDirection1 => Component(SpringForceType.ForceRotationLocalDirection1);
		public SpringForceComponent ForceRotationLocalDirection2 => Component(SpringForceType.ForceRotationLocalDirection2);
		public SpringForceComponent ForceRotationLocalDirection3 => Component(SpringForceType.ForceRotationLocalDirection3);
		public SpringForceComponent ForceRotationLocalDirection4 => Component(SpringForceType.ForceRotationLocalDirection4);
		public SpringForceComponent ForceRotationLocalDirection5 => Component(SpringForceType.ForceRotationLocalDirection5);
		public SpringForceComponent ForceRotationLocalDirection6 => Component(SpringForceType.ForceRotationLocalDirection6);
		public SpringForceComponent ForceRotationLocalDirection9 => Component(SpringForceType.ForceRotationLocalDirection9);

		/// <summary>
		/// Compares only the type, so a null ForceComponent makes even the matching property return
		/// null.
		/// </summary>
		private SpringForceComponent Component(SpringForceType forceType) => ForceType == forceType ? ForceComponent : null;
	}
}
