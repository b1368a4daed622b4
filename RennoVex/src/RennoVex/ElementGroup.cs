/*
 * Describes a group of elements by a numeric ID fixed at construction, plus a type, class,
 * dimension, group name and material name that can be set. Only ShowOnlyLines gets an explicit
 * start value, false; the strings stay null and the dimension 0 until they are set.
 */
namespace RennoVex
{
	public class ElementGroup
	{
		private int id;

		private bool showOnlyLines;

		private string type;

		private string className;

		private int dimension;

		private string groupName;

		private string materialName;

		public int ID => id;

		public bool ShowOnlyLines
		{
			get
			{
				return showOnlyLines;
			}
			set
			{
				showOnlyLines = value;
			}
		}

		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public string ClassName
		{
			get
			{
				return className;
			}
			set
			{
				className = value;
			}
		}

		public int Dimension
		{
			get
			{
				return dimension;
			}
			set
			{
				dimension = value;
			}
		}

		public string GroupName
		{
			get
			{
				return groupName;
			}
			set
			{
				groupName = value;
			}
		}

		public string MaterialName
		{
			get
			{
				return materialName;
			}
			set
			{
				materialName = value;
			}
		}

		public ElementGroup(int id)
		{
			this.id = id;
			showOnlyLines = false;
		}
	}
}
