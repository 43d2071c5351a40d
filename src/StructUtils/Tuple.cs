namespace StructUtils
{
	/// <summary>
	/// A pair of values. A class with writable fields, so an element of a list can be changed in
	/// place.
	/// </summary>
	public class Tuple<T1, T2>
	{
		public T1 _item1;
		public T2 _item2;

		public Tuple(T1 item1, T2 item2)
		{
			_item1 = item1;
			_item2 = item2;
		}
	}
}
