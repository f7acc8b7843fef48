/*
 * Plays a flipbook from a rows-by-columns sprite sheet on a per-instance copy of the mesh,
 * starting at a random cell. Each visible frame it advances the cell at fps on the particle clock.
 * It writes the current cell's corners to uv and the next cell's to uv2, and stores the progress
 * between them in the vertex colour's red channel. OnEnable restarts at a random cell and, if
 * dieAfter is positive, hides the renderer after that many seconds.
 */
using System.Collections;
using UnityEngine;

class EffectUVAnimator : MonoBehaviour
{
    public int rows = 4;
    public int columns = 4;
    public float fps = 30;
    public float dieAfter;

    int _index;
    int _count;
    Mesh _mesh;
    MeshRenderer _renderer;
    bool _isStarted;

    MeshFilter _meshFilter;
    Vector2[] _uv;
    Vector2[] _uv2;
    Color32[] _colors;

    /// <summary>
    /// Starts high so that the first UpdateFrame steps to the next cell at once.
    /// </summary>
    float _lastFrameElapsedTime = 999;

    void Start()
    {
        _renderer = GetComponent<MeshRenderer>();

        _uv = new Vector2[4];
        _uv2 = new Vector2[4];
        _colors = new Color32[4];

        _count = rows * columns;
        _index = Random.Range(0, _count);
        _meshFilter = GetComponent<MeshFilter>();

        if (Application.isPlaying)
        {
            // Editing a copy leaves the shared mesh asset and other instances unchanged; in edit
            // mode the shared mesh is changed directly.
            _meshFilter.mesh = _mesh = Instantiate(_meshFilter.sharedMesh);
            _mesh.MarkDynamic();
        }
        else
        {
            _mesh = _meshFilter.sharedMesh;
        }

        // Nearer objects (lower z) get a higher sorting order; e.g. z = 0.5 gives -50.
        _renderer.sortingOrder = -Mathf.RoundToInt(transform.position.z * 100);

        _isStarted = true;

        // Unity's first OnEnable runs before Start, while _isStarted is still false, so Start
        // repeats it here to do the real setup.
        OnEnable();
    }

    void OnEnable()
    {
        if (!_isStarted) return;

        _renderer.enabled = true;

        _index = Random.Range(0, _count);
        UpdateFrame();

        if (dieAfter > 0)
        {
            StartCoroutine(ActiveTimer());
        }
    }

    void Update()
    {
        // Hidden or timed-out effects stop animating, which also pauses their particle timer.
        if (!_renderer.isVisible || !_renderer.enabled) return;

        UpdateFrame();
    }

    IEnumerator ActiveTimer()
    {
        yield return new WaitForSeconds(dieAfter);

        _renderer.enabled = false;
    }

    [ContextMenu("Update UV")]
    void UpdateFrame()
    {
        // Lets the Update UV context menu item work before Start has run.
        if (_mesh == null) Start();

        _lastFrameElapsedTime += TimeWarpContoller.Instance.ParticleDeltaTime;
        if (_lastFrameElapsedTime >= 1f / fps)
        {
            _lastFrameElapsedTime = 0;
            _index++;
        }

        var uvOffset = GetUvOffset(_index);
        var nextUvOffset = GetUvOffset(_index + 1);
        var size = new Vector2(1f / columns, 1f / rows);

        //min
        _uv[3] = uvOffset;
        //max
        _uv[1] = uvOffset + new Vector2(0, size.y);
        _uv[2] = uvOffset + size;
        _uv[0] = uvOffset + new Vector2(size.x, 0);
        _mesh.uv = _uv;

        //min
        _uv2[3] = nextUvOffset;
        //max
        _uv2[1] = nextUvOffset + new Vector2(0, size.y);
        _uv2[2] = nextUvOffset + size;
        _uv2[0] = nextUvOffset + new Vector2(size.x, 0);
        _mesh.uv2 = _uv2;

        // Fraction of the current cell's time used so far; e.g. fps 30 and 0.02 s elapsed gives
        // 0.6, stored as red 153.
        var lerp = _lastFrameElapsedTime * fps;
        for (var i = 0; i < _colors.Length; i++)
            _colors[i] = new Color32((byte)(lerp * 255), 0, 0, 0);

        _mesh.colors32 = _colors;
    }

    private Vector2 GetUvOffset(int index)
    {
        // Wraps into the sheet, with cells running left to right from the top row; e.g. 4x4, index
        // 17 becomes 1, x = 1, y = 4 - 0 - 1 = 3, offset (0.25, 0.75).
        index %= _count;

        var x = index % columns;
        var y = rows - (index - x) / columns - 1;

        var offset = new Vector2((float)x / columns, (float)y / rows);
        return offset;
    }
}
