/*
 * Loads level backgrounds by name and cross-fades between them with a burn shader effect, while
 * exposing the same IBackground interface as a single background. SwitchBackground starts the
 * LoadBackground coroutine. That coroutine looks the name up in the paths profile loaded in Awake,
 * loads the LevelBackgroundProfile synchronously or asynchronously, and hands it to
 * BuildBackground. BuildBackground adds a new LevelBackground component: the first one becomes
 * CurrentBackground at once, and later ones become NextBackground. SwitchBackgroundCoroutine then
 * animates BurnValue from 0 to 1 and promotes NextBackground to CurrentBackground. Most setters
 * and effect calls are forwarded to whichever of the two backgrounds exist, so both stay in step
 * during a switch.
 */
using System;
using System.Collections;
using System.Linq;
using MasterGame;
using UnityEngine;

public class BackgroundSwitcher : MonoBehaviour, IBackground, IBurnBackground
{
    public IBackground CurrentBackground { get; private set; }
    public IBackground NextBackground { get; private set; }

    public LevelBackgroundPathsProfile BackgroundPathsProfile { get; private set; }
    /// <summary>
    /// True only while an asynchronous profile load is pending; LoadBackground rejects new requests
    /// during that time instead of queueing them.
    /// </summary>
    public bool IsBgLoading { get; private set; }

    private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _sceneMode;

    public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get { return _sceneMode; }
        set
        {
            _sceneMode = value;

            if (CurrentBackground != null)
                CurrentBackground.SceneMode = SceneMode;
            if (NextBackground != null)
                NextBackground.SceneMode = SceneMode;
        }
    }

    public string BgAssetName
    {
        // Reads and writes only the current background, so during a switch this still reports the
        // outgoing background's name.
        get { return CurrentBackground == null ? string.Empty : CurrentBackground.BgAssetName; }
        set
        {
            if (CurrentBackground  != null)
                CurrentBackground.BgAssetName = value;
        }
    }

    /// <summary>
    /// Null means no burn effect; a non-null value selects a burn direction.
    /// </summary>
    private bool? _burnMode;

    public bool? BurnMode
    {
        get { return _burnMode; }
        set
        {
            _burnMode = value;
            
            if (CurrentBackground != null)
                CurrentBackground.BurnMode = BurnMode;
            if (NextBackground != null)
                NextBackground.BurnMode = BurnMode != null ? !BurnMode : (bool?)null;
        }
    }

    private Color _burnCannels;

    public Color BurnCannels
    {
        get { return _burnCannels; }
        set
        {
            _burnCannels = value;

            if (CurrentBackground != null)
                CurrentBackground.BurnCannels = BurnCannels;
            if (NextBackground != null)
                NextBackground.BurnCannels = BurnCannels;
        }
    }

    private float _burnValue;

    public float BurnValue
    {
        get { return _burnValue; }
        set
        {
            _burnValue = value;

            if (CurrentBackground != null)
                CurrentBackground.BurnValue = BurnValue;
            if (NextBackground != null)
                NextBackground.BurnValue = BurnValue;
        }
    }

    private Texture _burnTexture;
    
    public Texture BurnTexture
    {
        get { return _burnTexture; }
        set
        {
            _burnTexture = value;

            if (CurrentBackground != null)
                CurrentBackground.BurnTexture = BurnTexture;
            if (NextBackground != null)
                NextBackground.BurnTexture = BurnTexture;
        }
    }

    private void Awake()
    {
        LoadLevelBackgroundPathsProfile();
    }

    private void LoadLevelBackgroundPathsProfile()
    {
        // Loaded from a fixed Resources path. If the asset is missing, BackgroundPathsProfile
        // stays null and LoadBackground reports failure for every request.
        BackgroundPathsProfile = Resources.Load<LevelBackgroundPathsProfile>("DesignData/Backgrounds/LevelBackgroundPathsProfile");

        if(BackgroundPathsProfile != null)
            BurnTexture = BackgroundPathsProfile.BurnNoise;
    }

    public void SetCustomLumination(float lumination, float duration)
    {
        if (CurrentBackground != null)
            CurrentBackground.SetCustomLumination(lumination, duration);
        if (NextBackground != null)
            NextBackground.SetCustomLumination(lumination, duration);
    }

    public void SetCustomShading(Color shadeColor, float duration)
    {
        if (CurrentBackground != null)
            CurrentBackground.SetCustomShading(shadeColor, duration);
        if (NextBackground != null)
            NextBackground.SetCustomShading(shadeColor, duration);
    }

    public void OnCameraMoved(float delta)
    {
        if (CurrentBackground != null)
            CurrentBackground.OnCameraMoved(delta);
        if (NextBackground != null)
            NextBackground.OnCameraMoved(delta);
        
        // Called statically, so it runs even when neither background exists.
        CustomBackground.OnCameraMoved(delta);
    }

    public void FadeIn(float @from, float to, float duration, LevelBackgroundProfile.Layer.LayerType layerType)
    {
        if (CurrentBackground != null)
            CurrentBackground.FadeIn(@from, to, duration, layerType);
        if (NextBackground != null)
            NextBackground.FadeIn(@from, to, duration, layerType);
    }

    public void FadeOut(float duration, LevelBackgroundProfile.Layer.LayerType layerType)
    {
        if (CurrentBackground != null)
            CurrentBackground.FadeOut(duration, layerType);
        if (NextBackground != null)
            NextBackground.FadeOut(duration, layerType);
    }

    public void ResetCustomLumination()
    {
        if (CurrentBackground != null)
            CurrentBackground.ResetCustomLumination();
        if (NextBackground != null)
            NextBackground.ResetCustomLumination();
    }

    public void ResetCustomShade()
    {
        if (CurrentBackground != null)
            CurrentBackground.ResetCustomShade();
        if (NextBackground != null)
            NextBackground.ResetCustomShade();
    }

    public void CallDestroy()
    {
        if (CurrentBackground != null)
            CurrentBackground.CallDestroy();
        if (NextBackground != null)
            NextBackground.CallDestroy();

        // Removes only this component, not its GameObject; each background gets its own
        // CallDestroy first.
        Destroy(this);
    }

    public void SwitchBackground(string bgName, GameObject rootGameObject, bool instant, Action<bool> callback = null)
    {
        // A repeated request for the background already shown succeeds at once without reloading.
        // A null name skips this check and is rejected inside LoadBackground.
        if (bgName != null && BgAssetName == bgName)
        {
            callback.SafeInvoke(true);
            return;
        }

        StartCoroutine(LoadBackground(bgName, rootGameObject, instant, callback));
    }

    private IEnumerator LoadBackground(string bgName, GameObject rootGameObject, bool instant, Action<bool> callback = null)
    {
        if (BackgroundPathsProfile == null || string.IsNullOrEmpty(bgName) || rootGameObject == null || IsBgLoading)
        {
            callback.SafeInvoke(false);
            yield break;
        }

        // Names are matched exactly, and the first entry with that name wins.
        var pathPair = BackgroundPathsProfile.BackgroundProfilePaths.FirstOrDefault(x => x.Name == bgName);
        if (pathPair == null || string.IsNullOrEmpty(pathPair.Path))
        {
            callback.SafeInvoke(false);
            yield break;
        }

        LevelBackgroundProfile profile;
        // An instant switch loads synchronously. The coroutine then has no yield before
        // BuildBackground, so the new background is built inside the StartCoroutine call.
        if (instant)
            profile = Resources.Load<LevelBackgroundProfile>(pathPair.Path);
        else
        {
            IsBgLoading = true;
            var request = Resources.LoadAsync<LevelBackgroundProfile>(pathPair.Path);
            yield return request;
            // Cleared as soon as the request completes, before the loaded asset is checked.
            IsBgLoading = false;

            profile = request.asset as LevelBackgroundProfile;
        }

        if (profile == null)
        {
            callback.SafeInvoke(false);
            yield break;
        }

        BuildBackground(profile, rootGameObject, instant, callback);
    }

    private int _testIdx = 0;
    public void StartTest(GameObject rootGameObject)
    {
        StartCoroutine(TestBackSwitch(rootGameObject));
    }

    /// <summary>
    /// Switches through every configured background in list order, waiting 3 seconds before each
    /// switch. It restarts itself after each successful switch, and a failed switch ends the cycle.
    /// </summary>
    private IEnumerator TestBackSwitch(GameObject rootGameObject)
    {
        // Polls every 0.1 seconds until the paths profile is available.
        while (BackgroundPathsProfile == null)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (!BackgroundPathsProfile.BackgroundProfilePaths.Any())
            yield break;

        yield return new WaitForSeconds(3f);

        var pathPair = BackgroundPathsProfile.BackgroundProfilePaths[_testIdx];
        // Wraps to 0 after the last entry; e.g. with 3 paths the index runs 0, 1, 2, 0.
        if (++_testIdx >= BackgroundPathsProfile.BackgroundProfilePaths.Count)
            _testIdx = 0;

        StartCoroutine(LoadBackground(pathPair.Name, rootGameObject, false, (res) =>
        {
            if (res)
                StartCoroutine(TestBackSwitch(rootGameObject));
        }));
    }

    public void BuildBackground(LevelBackgroundProfile backgroundProfile, GameObject rootGameObject, bool instant, Action<bool> callback = null)
    {
        // The configured duration is saved first because instant mode overwrites SwitchDuration on
        // the loaded paths profile with 0. SwitchBackgroundCoroutine restores the saved value when
        // it finishes.
        var normalSwitchTime = BackgroundPathsProfile.SwitchDuration;
        if (instant)
            BackgroundPathsProfile.SwitchDuration = 0f;

        // Only acts before any background exists, when it removes every Billboard in the scene so
        // the first build starts with none.
        ClearFreeBillboards();

        var nextBackground = gameObject.AddComponent<LevelBackground>();
        nextBackground.BgAssetName = backgroundProfile.name;
        nextBackground.SetCameraBackgroundColor(backgroundProfile.BackgroundColor);
        // The last argument tells CreateLayers whether another background is already shown.
        nextBackground.CreateLayers(backgroundProfile.Layers, rootGameObject, CurrentBackground != null);
        nextBackground.CreateCustomBacgrounds(backgroundProfile.CustomBackgrounds, rootGameObject);
        // The new background takes over the switcher's current burn state before it joins the
        // transition.
        nextBackground.BurnCannels = BurnCannels;
        nextBackground.BurnMode = BurnMode;
        nextBackground.BurnValue = BurnValue;
        nextBackground.BurnTexture = BurnTexture;
        nextBackground.DefaultEventType = backgroundProfile.DefaultBackType;
        nextBackground.CreateBackgroundFx(backgroundProfile.StartFxEvent);

        if (CurrentBackground == null)
        {
            CurrentBackground = nextBackground;
        }
        else
        {
            // A switch that arrives while another is still running replaces the pending
            // background. The older coroutine detects this after its timer and reports false.
            if (NextBackground != null)
                NextBackground.CallDestroy();
            NextBackground = nextBackground;
        }

        StartCoroutine(SwitchBackgroundCoroutine(normalSwitchTime, callback));
    }

    private void ClearFreeBillboards()
    {
        if (CurrentBackground != null || NextBackground != null)
            return;

        var allBillboards = FindObjectsOfType<Billboard>();
        foreach (var billboard in allBillboards)
            DestroyImmediate(billboard.gameObject);
    }

    private IEnumerator SwitchBackgroundCoroutine(float normalSwitchTime, Action<bool> callback = null)
    {
        // The first background loaded has no NextBackground, so this path runs and reports success
        // as it is already shown.
        if (NextBackground == null || BackgroundPathsProfile == null)
        {
            // If the paths profile is missing while a background is pending, this reports failure.
            callback.SafeInvoke(NextBackground == null && CurrentBackground != null);

            if (BackgroundPathsProfile != null)
                BackgroundPathsProfile.SwitchDuration = normalSwitchTime;

            yield break;
        }

        var switchTarget = NextBackground;
        var backSwitch = NextBackground as LevelBackground;
        if (backSwitch != null)
            MaterialController.Instance.ChangeDefaultBackType(backSwitch.DefaultEventType, BackgroundPathsProfile.SwitchDuration);

        var backCurrent = CurrentBackground as LevelBackground;
        if (backCurrent != null)
            backCurrent.StopBackgroundFx( BackgroundPathsProfile.SwitchDuration );

        // Through the BurnMode setter, Current gets true and Next gets false.
        BurnMode = true;
        var rChannel = 0f;
        var gChannel = 0f;
        var bChannel = 0f;

        var sum = rChannel + gChannel + bChannel;
        // Random channel weights are redrawn until their sum reaches 0.1 and are then normalised
        // so r + g + b = 1; e.g. 0.1, 0.1, 0.2 (sum 0.4) becomes 0.25, 0.25, 0.5.
        while(sum < 0.1f)
        {
            rChannel = UnityEngine.Random.Range(0f, 1f);
            gChannel = UnityEngine.Random.Range(0f, 1f);
            bChannel = UnityEngine.Random.Range(0f, 1f);
            sum = rChannel + gChannel + bChannel;
        }
        BurnCannels = new Color(rChannel / sum, gChannel / sum, bChannel / sum);
        BurnValue = 0f;
        BurnTexture = BackgroundPathsProfile.BurnNoise;

        // BurnValue climbs from 0 to 1 over SwitchDuration in character time; e.g. a duration of 2
        // with steps of 0.5 gives 0.25, 0.5, 0.75, 1. With SwitchDuration 0 (instant) the loop is
        // skipped and the swap happens without waiting.
        var timer = BackgroundPathsProfile.SwitchDuration;
        while (timer > 0f)
        {
            timer -= TimeWarpContoller.Instance.CharacterDeltaTime;
            BurnValue = (BackgroundPathsProfile.SwitchDuration - timer) / BackgroundPathsProfile.SwitchDuration;
            yield return new WaitForSeconds(TimeWarpContoller.Instance.CharacterDeltaTime);
        }

        // A later switch replaced the incoming background; that switch completes the transition.
        if (NextBackground != switchTarget)
        {
            callback.SafeInvoke(false);
            yield break;
        }

        if (CurrentBackground != null)
            CurrentBackground.CallDestroy();

        CurrentBackground = NextBackground;
        NextBackground = null;
        // Burn is switched off once the new background is the only one left.
        BurnMode = null;

        BackgroundPathsProfile.SwitchDuration = normalSwitchTime;

        // Waits one frame before collecting garbage and unloading unused assets, so that any
        // destruction deferred from this frame has completed first.
        yield return null;

        GC.Collect();
        Resources.UnloadUnusedAssets();

        callback.SafeInvoke(true);
    }
}
