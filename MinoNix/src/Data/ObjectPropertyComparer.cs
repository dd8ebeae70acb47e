namespace MinoNix.Data
{
	using System;
	using System.Collections;

	/// <summary>
	///Реализует сортировку списка по определенному свойству
	/// </summary>
	public class ObjectPropertyComparer : IComparer
	{
		/// <summary>
		///Имя свойства, по которому осуществляется сортировка
		/// </summary>
		private string PropertyName;

		#region конструктор класса
		/// <summary>
		///Конструктор класса, сортирующий массив по указанному свойству объекта
		/// </summary>
		/// <param name="propertyName">
		///Имя свойства, по которому осуществляется сортировка
		/// </param>
		public ObjectPropertyComparer(string propertyName)
		{
			PropertyName = propertyName;
		}
		#endregion

		#region Сравнение
		/// <summary>
		///Сравнивает два объекта по свойству
		/// </summary>
		/// <param name="x">
		///Первый объект
		/// </param>
		/// <param name="y">
		///Второй объект
		/// </param>
		/// <returns>
		///Результат сравнения
		/// </returns>
		public int Compare(object x, object y)
		{
			// A null x or y, or a type without the named property, throws NullReferenceException
			// here.
			object FirstPropertyValue = x.GetType().GetProperty(PropertyName).GetValue(x, null);
			object SecondPropertyValue = y.GetType().GetProperty(PropertyName).GetValue(y, null);

			// A null property value sorts before any non-null one; two nulls compare equal.
			if(FirstPropertyValue != null && SecondPropertyValue == null)
			{
				return 1;
			}
			else if(FirstPropertyValue == null && SecondPropertyValue != null)
			{
				return -1;
			}
			else if(FirstPropertyValue == null && SecondPropertyValue == null)
			{
				return 0;
			}

			// Non-null values must implement IComparable or this cast throws.
			return ((IComparable)FirstPropertyValue).CompareTo(SecondPropertyValue);
		}
		#endregion
	}
}
