/// <summary>
/// Static achievement id strings for levels 1, 3, 7, 10 and 15. Because they are const, each value
/// is compiled into its callers, so changing one means rebuilding them.
/// </summary>
public static class GPGSIds
{
	public const string achievement_level_1 = "ACHIEVEMENT_LEVEL_1_ID_PLACEHOLDER";

	public const string achievement_level_3 = "ACHIEVEMENT_LEVEL_3_ID_PLACEHOLDER";

	public const string achievement_level_7 = "ACHIEVEMENT_LEVEL_7_ID_PLACEHOLDER";

	public const string achievement_level_10 = "ACHIEVEMENT_LEVEL_10_ID_PLACEHOLDER";

	public const string achievement_level_15 = "ACHIEVEMENT_LEVEL_15_ID_PLACEHOLDER";
}
