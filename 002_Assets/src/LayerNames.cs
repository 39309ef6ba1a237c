/// <summary>
/// The scene layers by number, as set up in the project's tag and layer settings. Touch is the
/// layer named "TouchLayer": the reel colliders a player drags to stop a reel.
/// </summary>
public enum LayerNames
{
	Default = 0,
	TransparentFX = 1,
	IgnoreRaycast = 2,
	Water = 4,
	UI = 5,
	Touch = 8
}
