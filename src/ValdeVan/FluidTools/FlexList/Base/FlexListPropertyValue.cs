namespace ValdeVan.FluidTools.FlexList.Base
{
	/// <summary>
	/// Property data values are presented white being queried
	/// </summary>
	public abstract class FlexListPropertyValue
	{
		#region Creation
		/// <summary>
		/// Empty and PropertyNotFound are separate instances with the same empty text, so callers
		/// tell them apart by reference, not by value.
		/// </summary>
		public static readonly IPropertyValue Empty = Create("");
		public static readonly IPropertyValue PropertyNotFound = Create("");

		/// <summary>
		/// Creates a new flexlist string property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectIDs">The corresponding FT object ids</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue Create(string value, long[] ftObjectIDs, string localizationKey)
		{
			// The single-ID and ID-array overloads stay separate so a lone ID can be passed
			// without building an array.
			return new StringPropertyValue(value, ftObjectIDs, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist string property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectID">The corresponding FT object id</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue Create(string value, long ftObjectID, string localizationKey)
		{
			return new StringPropertyValue(value, ftObjectID, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist string property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectIDs">The corresponding FT object ids</param>
		public static IPropertyValue Create(string value, long[] ftObjectIDs)
		{
			return Create(value, ftObjectIDs, null);
		}

		/// <summary>
		/// Creates a new flexlist string property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectID">The corresponding FT object id</param>
		public static IPropertyValue Create(string value, long ftObjectID)
		{
			return Create(value, ftObjectID, null);
		}

		/// <summary>
		/// Creates a new flexlist string property value
		/// </summary>
		/// <param name="value">The property value</param>
		public static IPropertyValue Create(string value)
		{
			// The cast to long[] selects the array overload; a bare null would make the call
			// ambiguous between the array and string overloads.
			return Create(value, (long [])null, null);
		}


		/// <summary>
		/// Creates a new flexlist link property value
		/// </summary>
		/// <param name="linkAddress">The link address</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue CreateLink(string linkAddress, string localizationKey)
		{
			// Link values carry no object IDs, only the address and the localization key.
			return new LinkPropertyValue(linkAddress, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist integer property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectIDs">The corresponding FT object ids</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue Create(int value, long[] ftObjectIDs, string localizationKey)
		{
			return new IntegerPropertyValue(value, ftObjectIDs, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist integer property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectID">The corresponding FT object id</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue Create(int value, long ftObjectID, string localizationKey)
		{
			return new IntegerPropertyValue(value, ftObjectID, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist integer property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectIDs">The corresponding FT object ids</param>
		public static IPropertyValue Create(int value, long[] ftObjectIDs)
		{
			return Create(value, ftObjectIDs, null);
		}

		/// <summary>
		/// Creates a new flexlist integer property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectID">The corresponding FT object id</param>
		public static IPropertyValue Create(int value, long ftObjectID)
		{
			return Create(value, ftObjectID, null);
		}

		/// <summary>
		/// Creates a new flexlist integer property value
		/// </summary>
		/// <param name="value">The property value</param>
		public static IPropertyValue Create(int value)
		{
			// Same cast as the string overload: without it, null would be ambiguous between the
			// long and long[] parameters.
			return Create(value, (long [])null, null);
		}


		/// <summary>
		/// Creates a new flexlist double property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectIDs">The corresponding FT object ids</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue Create(double value, long[] ftObjectIDs, string localizationKey)
		{
			return new DoublePropertyValue(value, ftObjectIDs, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist double property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectID">The corresponding FT object id</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue Create(double value, long ftObjectID, string localizationKey)
		{
			return new DoublePropertyValue(value, ftObjectID, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist double property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectIDs">The corresponding FT object ids</param>
		public static IPropertyValue Create(double value, long[] ftObjectIDs)
		{
			return Create(value, ftObjectIDs, null);
		}

		/// <summary>
		/// Creates a new flexlist double property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectID">The corresponding FT object id</param>
		public static IPropertyValue Create(double value, long ftObjectID)
		{
			return Create(value, ftObjectID, null);
		}

		/// <summary>
		/// Creates a new flexlist double property value
		/// </summary>
		/// <param name="value">The property value</param>
		public static IPropertyValue Create(double value)
		{
			// The long[] cast picks the array overload, so the value is stored with no object IDs.
			return Create(value, (long [])null, null);
		}


		/// <summary>
		/// Creates a new flexlist boolean property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectIDs">The corresponding FT object ids</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue Create(bool value, long[] ftObjectIDs, string localizationKey)
		{
			return new BooleanPropertyValue(value, ftObjectIDs, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist boolean property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectID">The corresponding FT object id</param>
		/// <param name="localizationKey">The text localization key</param>
		public static IPropertyValue Create(bool value, long ftObjectID, string localizationKey)
		{
			return new BooleanPropertyValue(value, ftObjectID, localizationKey);
		}

		/// <summary>
		/// Creates a new flexlist boolean property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectIDs">The corresponding FT object ids</param>
		public static IPropertyValue Create(bool value, long[] ftObjectIDs)
		{
			return Create(value, ftObjectIDs, null);
		}

		/// <summary>
		/// Creates a new flexlist boolean property value
		/// </summary>
		/// <param name="value">The property value</param>
		/// <param name="ftObjectID">The corresponding FT object id</param>
		public static IPropertyValue Create(bool value, long ftObjectID)
		{
			return Create(value, ftObjectID, null);
		}

		/// <summary>
		/// Creates a new flexlist boolean property value
		/// </summary>
		/// <param name="value">The property value</param>
		public static IPropertyValue Create(bool value)
		{
			// The boolean overloads follow the same pattern; the cast keeps the overload choice
			// explicit.
			return Create(value, (long [])null, null);
		}
		#endregion

		/// <summary>
		/// Protected so that instances come only from the static factories or from derived value
		/// classes.
		/// </summary>
		protected FlexListPropertyValue()
		{
		}
	}
}
