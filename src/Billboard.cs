/*
 * Drives the material of one background mesh: per-scene-mode colour settings, opacity fades, timed
 * lumination and shade-colour changes, and the burn transition keywords. At runtime, property
 * values go into a MaterialPropertyBlock that Update applies to the renderer every frame. In edit
 * mode they are written into a private copy of the material instead. UpdateSceneMode fetches the
 * renderer and material, so fades and burn-mode changes have no effect until it has run. All
 * timers advance with TimeWarpContoller's character delta time.
 */
using UnityEngine;

public class Billboard : MonoBehaviour
{
    private enum FadeType
    {
        FadeIn,
        FadeOut,
        Await,
        Disabled
    }

    public bool CreatedOnPlay;
    public LevelBackground.LayerMesh LayerMesh;

    private CommonMaterialPropertiesMap.SceneTypeMap.SceneMode _sceneMode;

    public CommonMaterialPropertiesMap.SceneTypeMap.SceneMode SceneMode
    {
        get { return _sceneMode; }
        set
        {
            if (_sceneMode == value)
                return;

            // SceneMode still holds the old mode here, so in edit mode SaveCurrentMode stores the
            // material's current values under the mode being left before the switch.
            if (!Application.isPlaying && SaveMaterialWhileModeChanging)
            {
                SaveCurrentMode();
            }

            _sceneMode = value;
            UpdateSceneMode();
        }
    }

    public bool SaveMaterialWhileModeChanging { get; set; }

    private int _fadePropertyId;

    public void FadeIn(float from, float to, float duration)
    {
        if (_renderer == null || _material == null || !_material.HasProperty(_fadePropertyId))
            return;

        // Reactivates the object in case an earlier fade-out, or Start, disabled it.
        gameObject.SetActive(true);

        _fadeState = FadeType.FadeIn;
        _from = Mathf.Clamp(from, 0f, 1f);
        _to = Mathf.Clamp(to, 0f, 1f);
        _fadeDuration = duration;
        // The timer is clamped rather than reset, so a fade-in that interrupts a fade-out
        // continues from the current point; e.g. timer 0.5 with duration 2 resumes at t = 0.25.
        _fadeTimer = Mathf.Clamp(_fadeTimer, 0, _fadeDuration);
    }

    public void FadeOut(float duration)
    {
        if (_renderer == null || _material == null || !_material.HasProperty(_fadePropertyId))
            return;

        // The current opacity becomes _to and the timer starts at the full duration. UpdateFade
        // therefore begins at t = 1, which is the current value, and moves toward _from as the
        // timer falls.
        _to = GetFloat(_fadePropertyId);
        _fadeState = FadeType.FadeOut;
        _fadeDuration = duration;
        _fadeTimer = _fadeDuration;
    }

    private FadeType _fadeState = FadeType.Disabled;
    private float _fadeTimer;
    private float _fadeDuration;
    private float _from;
    private float _to;

    private float _currentLumination;
    private float _targetLumination;
    private float _luminationTimer;
    private float _switchLuminationDuration;
    private bool _isCustomLuminationEnabled;

    private Color _currentShading;
    private Color _targetShading;
    private float _shadingTimer;
    private float _switchShadingDuration;
    private bool _isCustomShadingEnabled;

    private MaterialPropertyBlock MatPropBlock
    {
        // Created on first use and reused afterwards.
        get { return _mpb ?? (_mpb = new MaterialPropertyBlock()); }
    }

    private int _fillColorId;
    private int _fillColorPowerId;
    private int _shadeColorId;
    private int _shadePowerId;
    private int _luminationId;
    private int _contrastId;
    private int _burnTexId;
    private int _burnId;
    private int _startBurnColorId;
    private Renderer _renderer;
    private Material _material;
    private MaterialPropertyBlock _mpb;

    private void Awake()
    {
        SetPropertyIds();
    }

    private void SetPropertyIds()
    {
        _fillColorId = Shader.PropertyToID("_FillColor");
        _fillColorPowerId = Shader.PropertyToID("_FillColorPower");
        _shadeColorId = Shader.PropertyToID("_ShadeColor");
        _shadePowerId = Shader.PropertyToID("_ShadePower");
        _luminationId = Shader.PropertyToID("_Lumination");
        _contrastId = Shader.PropertyToID("_Contrast");
        _burnTexId = Shader.PropertyToID("_BurnTex");
        _burnId = Shader.PropertyToID("_Burn");
        _startBurnColorId = Shader.PropertyToID("_StartBurnColor");
        _fadePropertyId = Shader.PropertyToID("_Fade");
    }

    /// <summary>
    /// Copies up to six settings from the renderer's shared material into LayerMesh's entry for the
    /// current scene mode, skipping any property the shader lacks.
    /// </summary>
    public void SaveCurrentMode()
    {
        if (_renderer == null)
            return;

        var mat = _renderer.sharedMaterial;

        if (mat == null)
            return;

        var properties = LayerMesh.ModeProperties[(int)SceneMode];

        if (mat.HasProperty(_fillColorId))
            properties.FillColor = mat.GetColor(_fillColorId);

        if (mat.HasProperty(_fillColorPowerId))
            properties.FillColorPower = mat.GetFloat(_fillColorPowerId);

        if (mat.HasProperty(_shadeColorId))
            properties.ShadeColor = mat.GetColor(_shadeColorId);

        if (mat.HasProperty(_shadePowerId))
            properties.ShadeColorPower = mat.GetFloat(_shadePowerId);

        if (mat.HasProperty(_luminationId))
            properties.Lumination = mat.GetFloat(_luminationId);

        if (mat.HasProperty(_contrastId))
            properties.Contrast = mat.GetFloat(_contrastId);
    }

    public void UpdateSceneMode()
    {
        // Outside play mode the ids are read again because Awake is not guaranteed to have run
        // there.
        if (!Application.isPlaying)
        {
            SetPropertyIds();
        }

        _renderer = GetComponent<Renderer>();

        if (Application.isPlaying)
        {
            _material = _renderer.sharedMaterial;
        }
        else
        {
            // Each edit-mode call gives the renderer a fresh copy of its material, so later edits
            // do not write into the shared asset.
            _material = _renderer.sharedMaterial = Instantiate(_renderer.sharedMaterial);
        }

        if (_renderer == null || _material == null)
            return;

        if (Application.isPlaying)
        {
            _renderer.SetPropertyBlock(MatPropBlock);
        }

        var properties = LayerMesh.ModeProperties[(int)SceneMode];

        if (properties == null)
            return;

        SetColor(_fillColorId, properties.FillColor);
        SetFloat(_fillColorPowerId, properties.FillColorPower);
        SetFloat(_shadePowerId, properties.ShadeColorPower);
        // Contrast is never applied below 1; e.g. a stored 0.5 is applied as 1.
        SetFloat(_contrastId, Mathf.Max(properties.Contrast, 1f));

        // Mode lumination and shade colour are applied only when no custom value is active or
        // still fading back, so a scene-mode change does not override them.
        if(!_isCustomLuminationEnabled && _luminationTimer <= 0f)
            SetFloat(_luminationId, properties.Lumination);

        if (!_isCustomShadingEnabled && _shadingTimer <= 0f)
            SetColor(_shadeColorId, properties.ShadeColor);
    }

    private void SetColor(int id, Color color)
    {
        // At runtime values go into the property block; in edit mode they go straight into the
        // material copy. The same split applies to the helpers below.
        if (Application.isPlaying)
            MatPropBlock.SetColor(id, color);
        else
            _material.SetColor(id, color);
    }

    private void SetFloat(int id, float value)
    {
        if (Application.isPlaying)
            MatPropBlock.SetFloat(id, value);
        else
            _material.SetFloat(id, value);
    }

    private float GetFloat(int id)
    {
        if (Application.isPlaying)
            return MatPropBlock.GetFloat(id);
        else
            return _material.GetFloat(id);
    }

    private void SetTexture(int id, Texture texture)
    {
        if (Application.isPlaying)
            MatPropBlock.SetTexture(id, texture);
        else
            _material.SetTexture(id, texture);
    }

    private void Start()
    {
        if (CreatedOnPlay && Application.isPlaying && LayerMesh != null
            && LayerMesh.Type != LevelBackgroundProfile.Layer.LayerType.Static
            && LayerMesh.Type != LevelBackgroundProfile.Layer.LayerType.BackgroundOpaque
            && LayerMesh.Type != LevelBackgroundProfile.Layer.LayerType.BackgroundOpaqueNoAlpha)
        {
            // to know the opacity value in early updates after creation in case of fade in 
            // all non statis objects are set invisible until the first update 
            if (_fadeState == FadeType.Disabled)
                gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A zero or negative duration applies the value at once. A positive duration only sets the
    /// target and restarts the timer at 0, and UpdateLumination then blends from the mode value to
    /// the target.
    /// </summary>
    public void SetCustomLumination(float lumination, float duration)
    {
        _isCustomLuminationEnabled = true;

        if (duration <= 0f)
        {
            _currentLumination = lumination;
            SetFloat(_luminationId, _currentLumination);
        }
        else
        {
            _switchLuminationDuration = duration;
            _luminationTimer = 0;
            _targetLumination = lumination;
        }
    }

    public void SetCustomShading(Color shadeColor, float duration)
    {
        _isCustomShadingEnabled = true;

        if (duration <= 0f)
        {
            _currentShading = shadeColor;
            SetColor(_shadeColorId, _currentShading);
        }
        else
        {
            _switchShadingDuration = duration;
            _shadingTimer = 0;
            _targetShading = shadeColor;
        }
    }

    public void ResetCustomShade()
    {
        _isCustomShadingEnabled = false;

        // Once a timed shading change has been made, this returns here and UpdateShading fades
        // back by running its timer down to 0. The mode colour is applied at once only when no
        // timed change has ever been made.
        if (_switchShadingDuration > 0f)
            return;

        _currentShading = LayerMesh.ModeProperties[(int)SceneMode].ShadeColor;
        SetColor(_shadeColorId, _currentShading);
    }

    public void ResetCustomLumination()
    {
        _isCustomLuminationEnabled = false;

        // Same split as ResetCustomShade: after a timed change, UpdateLumination fades back to the
        // mode value.
        if (_switchLuminationDuration > 0f)
            return;

        _currentLumination = LayerMesh.ModeProperties[(int)SceneMode].Lumination;
        SetFloat(_luminationId, _currentLumination);
    }

    private void Update()
    {
        UpdateFade();
        var dt = TimeWarpContoller.Instance.CharacterDeltaTime;
        UpdateLumination(dt);
        UpdateShading(dt);

        // Applies the values changed above to the renderer.
        if (_renderer != null)
            _renderer.SetPropertyBlock(MatPropBlock);
    }

    private void UpdateFade()
    {
        var dt = TimeWarpContoller.Instance.CharacterDeltaTime;
        float newOpacity = 0f;

        switch (_fadeState)
        {
            // e.g. a fade-in from 0 to 1 over 2 seconds with steps of 0.5 writes 0.25, 0.5, 0.75,
            // then 1, and switches to Await.
            case FadeType.FadeIn:
                _fadeTimer += dt;

                if (_fadeTimer >= _fadeDuration)
                {
                    _fadeTimer = _fadeDuration;
                    _fadeState = FadeType.Await;
                    newOpacity = _to;
                }
                else
                {
                    newOpacity = Mathf.Lerp(_from, _to, _fadeTimer / _fadeDuration);
                }

                break;

            case FadeType.FadeOut:
                _fadeTimer -= dt;

                if (_fadeTimer > 0f)
                {
                    newOpacity = Mathf.Lerp(_from, _to, _fadeTimer / _fadeDuration);
                }
                else
                {
                    newOpacity = _to;
                    _fadeState = FadeType.Disabled;
                    // Deactivating the object at the end of a fade-out also stops its Update.
                    gameObject.SetActive(false);
                }

                break;

            // Await and Disabled return before writing, so opacity is written only while a fade
            // runs.
            default:
                return;
        }

        SetFloat(_fadePropertyId, newOpacity);
    }

    private void UpdateLumination(float dt)
    {
        // Nothing happens once a custom value has fully arrived, or after a reset once the timer
        // is back at 0. Otherwise the timer rises while a custom value is on and falls after a
        // reset, so a reset fades back along the same curve.
        if (_isCustomLuminationEnabled && _luminationTimer >= _switchLuminationDuration)
            return;

        if (!_isCustomLuminationEnabled && _luminationTimer <= 0f)
            return;

        _luminationTimer += _isCustomLuminationEnabled ? dt : -dt;
        _luminationTimer = Mathf.Clamp(_luminationTimer, 0, _switchLuminationDuration);

        // e.g. duration 2 and timer 0.5 give t = 0.25, a quarter of the way from the mode
        // lumination to the target.
        var t = _luminationTimer / _switchLuminationDuration;
        _currentLumination = Mathf.Lerp(LayerMesh.ModeProperties[(int)SceneMode].Lumination, _targetLumination, t);
        SetFloat(_luminationId, _currentLumination);
    }

    private void UpdateShading(float dt)
    {
        if (_isCustomShadingEnabled && _shadingTimer >= _switchShadingDuration)
            return;

        if (!_isCustomShadingEnabled && _shadingTimer <= 0f)
            return;

        _shadingTimer += _isCustomShadingEnabled ? dt : -dt;
        _shadingTimer = Mathf.Clamp(_shadingTimer, 0, _switchShadingDuration);

        var t = _shadingTimer / _switchShadingDuration;
        var fromColor = LayerMesh.ModeProperties[(int) SceneMode].ShadeColor;

        // Only RGB is blended; the new colour gets alpha 1 from the three-argument Color
        // constructor.
        var r = Mathf.Lerp(fromColor.r, _targetShading.r, t);
        var g = Mathf.Lerp(fromColor.g, _targetShading.g, t);
        var b = Mathf.Lerp(fromColor.b, _targetShading.b, t);
        _currentShading = new Color(r, g, b);
        SetColor(_shadeColorId, _currentShading);
    }

    public void SetBurnTexture(Texture texture)
    {
        SetTexture(_burnTexId, texture);
    }

    public void SetBurnValue(float value)
    {
        SetFloat(_burnId, value);
    }

    public void SetBurnStartChannels(Color color)
    {
        SetColor(_startBurnColorId, color);
    }

    /// <summary>
    /// Exactly one of three shader keywords ends up enabled: null enables DISABLE_BURN, true
    /// enables ENABLE_BURNIN and false enables ENABLE_BURNOUT. Keywords cannot go into a property
    /// block, so this writes to _material, which at runtime is the renderer's shared material.
    /// </summary>
    public void SetBurnMode(bool? value)
    {
        if (value == null)
        {
            _material.DisableKeyword("ENABLE_BURNIN");
            _material.DisableKeyword("ENABLE_BURNOUT");
            _material.EnableKeyword("DISABLE_BURN");
        }
        else if (value.Value)
        {
            _material.DisableKeyword("DISABLE_BURN");
            _material.DisableKeyword("ENABLE_BURNOUT");
            _material.EnableKeyword("ENABLE_BURNIN");
        }
        else
        {
            _material.DisableKeyword("DISABLE_BURN");
            _material.DisableKeyword("ENABLE_BURNIN");
            _material.EnableKeyword("ENABLE_BURNOUT");
        }
    }
}
