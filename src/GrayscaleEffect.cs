using UnityEngine;

/// <summary>
/// Camera effect of the map that draws everything right of GrayStart gray. GrayStart is a viewport
/// x from 0 to 1; 2 leaves the whole map in colour.
/// </summary>
public class GrayscaleEffect : MonoBehaviour
{
    public static GrayscaleEffect Instance { get; private set; }

    public Material GrayscaleMaterial;

    private int _grayStartId;
    private float _grayStart = 2f;

    public float GrayStart
    {
        get { return _grayStart; }
        set
        {
            _grayStart = value;
            if (GrayscaleMaterial != null)
            {
                GrayscaleMaterial.SetFloat(_grayStartId, _grayStart);
            }
        }
    }

    private void Awake()
    {
        Instance = this;
        _grayStartId = Shader.PropertyToID("_GrayStart");
        GrayStart = _grayStart;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
