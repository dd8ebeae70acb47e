namespace MinoNix.Data
{
	using System;
	using System.Collections;
	using System.ComponentModel;

	/// <summary>
	/// An ArrayList that a grid binds to through the TypedCollectionAttribute of its class: the
	/// grid gets the properties of that type as columns, even while the list is empty.
	/// </summary>
	[Serializable]
	public class CustomArrayList : ArrayList, ITypedList
	{
		public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
		{
			TypedCollectionAttribute attribute = (TypedCollectionAttribute)Attribute.GetCustomAttribute(
				GetType(), typeof(TypedCollectionAttribute));
			return TypeDescriptor.GetProperties(attribute.CollectionType);
		}

		/// <summary>
		/// The list's type name, which a table style takes as its MappingName.
		/// </summary>
		public string GetListName(PropertyDescriptor[] listAccessors)
		{
			return GetType().Name;
		}
	}
}
