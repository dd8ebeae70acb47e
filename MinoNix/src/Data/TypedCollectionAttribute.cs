using System;

namespace MinoNix.Data
{
    /// <summary>
    /// This is used to bind any collection classes to the table grid.
    /// The attribute desginates what types are in the collection. If 
    /// no type is given then the Class used must be typed strongly to a
    /// class that implements ICollection&lt;T&gt;
    /// </summary>
	[AttributeUsage(AttributeTargets.All)]
	public class TypedCollectionAttribute : Attribute
	{
        /// <summary>
        /// The collections class type
        /// </summary>
		private Type UnderlyingType;

        /// <summary>
        /// Builds the class object
        /// </summary>
        /// <param name="underlyingType">the underlying type of the object</param>
		public TypedCollectionAttribute( Type underlyingType )
        {
            // Any Type is accepted here, including null.
            UnderlyingType = underlyingType;
        }

        /// <summary>
        /// gets the underlying type of the custom collection
        /// </summary>
        /// <returns>the inner collections type</returns>
		public Type CollectionType
		{
            get
            {
	            return UnderlyingType;
            }
		}
	}
}
