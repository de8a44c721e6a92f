namespace CALVENEX
{
	/// <summary>
	/// Pool ids (NLPool) of the prefabs that code takes by name rather than from a serialized id.
	/// </summary>
	public enum PrefabId : uint
	{
		AziPlayer = 1
	}
}
