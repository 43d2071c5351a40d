/// <summary>
/// An int kept as a value of its own type.
/// </summary>
public struct Int
{
	private int _value;

	public Int(int value)
	{
		_value = value;
	}

	public static implicit operator int(Int value)
	{
		return value._value;
	}
}
