/// <summary>
/// Horizontal side: right or left, with right as the zero default.
/// </summary>
public enum HorizontalSide
{
	right,
	left
}
