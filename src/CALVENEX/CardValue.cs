namespace CALVENEX
{
	/// <summary>
	/// The 36-card deck's values, six to ace. Starts at 1 like CardSuit, so a default value of 0
	/// matches no value.
	/// </summary>
	public enum CardValue
	{
		six = 1,
		seven,
		eight,
		nine,
		ten,
		jack,
		queen,
		king,
		ace
	}
}
