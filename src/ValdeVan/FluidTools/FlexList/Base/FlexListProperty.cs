/*
 * Describes one FlexList property: its name, display name and description, its kind (simple,
 * object or object group), the data type of its value and an object class. It also provides a
 * field-by-field copy and an equality check.
 */
using System;
using System.Diagnostics;

namespace ValdeVan.FluidTools.FlexList.Base
{
	public class FlexListProperty
	{
		public enum PropertyType { Simple, Object, ObjectGroup }
		public enum DataType { String, Bool, Int, Double }

		#region Public interface
		#region Public properties
		public string Name { get; set; }
		public string DisplayName { get; set; }
		public string Description { get; set; }

		public PropertyType Type { get; set; }
		public DataType ValueType { get; set; }
		public string ObjectClass { get; set; }
		#endregion 

		#region Public methods
		/// <summary>
		/// Copies every property into a new instance. The strings need no deeper copy because .NET
		/// strings are immutable. Returns null only if construction throws.
		/// </summary>
		public FlexListProperty CreateCopy()
		{
			try
			{
				return new FlexListProperty()
				{
					Name = Name,
					DisplayName = DisplayName,
					Description = Description,
					Type = Type,
					ValueType = ValueType,
					ObjectClass = ObjectClass,
				};
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in FlexListProperty.Copy: " + ex.Message);
			}

			return null;
		}

		public bool IsEqualTo(FlexListProperty other)
		{
			try
			{
				if (other == null)
					return false;

				if (ReferenceEquals(this, other))
					return true;

				// All three strings compare ordinally and case-sensitively, so "Name" and "name"
				// differ, while two null strings count as equal.
				return
					string.Equals(Name, other.Name, StringComparison.Ordinal) &&
					string.Equals(DisplayName, other.DisplayName, StringComparison.Ordinal) &&
					string.Equals(Description, other.Description, StringComparison.Ordinal) &&
					(Type == other.Type) &&
					(ValueType == other.ValueType) &&
					string.Equals(ObjectClass, other.ObjectClass, StringComparison.Ordinal);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("Exception in FlexListProperty.IsEqualTo: " + ex.Message);
			}

			return false;
		}
		#endregion
		#endregion
	}
}
