/// <summary>
/// Background contract that adds scene mode, asset name, timed lighting and shading overrides with
/// their resets, a camera-move hook, per-layer fades and destroy to the burn settings it extends.
/// </summary>
public interface IBackground : IBurnBackground {
	CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode { get; set; }
	string BgAssetName { get; set; }
	void SetCustomLumination(float lumination, float duration);
	void SetCustomShading(UnityEngine.Color shadeColor, float duration);
	void OnCameraMoved(float delta);
	void FadeIn(float from, float to, float duration, LevelBackgroundProfile.Layer.LayerType layerType);
	void FadeOut(float duration, LevelBackgroundProfile.Layer.LayerType layerType);
	void ResetCustomLumination();
	void ResetCustomShade();
	void CallDestroy();
}
