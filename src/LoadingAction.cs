/// <summary>
/// Loading steps, from connectToMaster through scene and visual setup to loadAd.
/// </summary>
public enum LoadingAction
{
	connectToMaster,
	auth,
	clearMemory,
	loadScene,
	connectToGame,
	initVisual,
	loadAd
}
