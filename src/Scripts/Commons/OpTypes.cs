/// <summary>
/// None aliases Real, so both equal zero and the default is Real.
/// </summary>
public enum OpTypes
{
	Real,
	Fake,
	None = Real
}
