/*
 * Tiles a background piece along a billboard layer, cloning itself to the left and right as the
 * camera moves and destroying tiles that leave view. Live instances sit in a static linked list;
 * the static OnCameraMoved calls each one, and each compares its x with the visible width at its
 * own depth. Neighbour links join the tiles into a chain spaced by the billboard width. World
 * positions are converted to and from the layer mesh's UV space so a placement can be saved as
 * profile data (CreateInfo) and rebuilt (CalcPos). Burn properties forward values to shader
 * keywords and properties on the renderer's shared material.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SnappedBackground : MonoBehaviour, IBurnBackground
{
    public Billboard Parent;
    public String AssetPath;

    float _shiftScale;
    float _width;
    float _sceneWidth;

    SnappedBackground _leftSnappedBackground;
    SnappedBackground _rightSnappedBackground;

    int _burnId;
    int _burnTexId;
    int _startBurnColorId;

    /// <summary>
    /// Every instance whose Start has run and that has not been destroyed; iterated by
    /// OnCameraMoved.
    /// </summary>
    static readonly LinkedList<SnappedBackground> SnappedBackgrounds = new LinkedList<SnappedBackground>();

    Renderer _renderer;
    /// <summary>
    /// The renderer's shared material, so burn changes reach every renderer that uses the same
    /// material.
    /// </summary>
    Material _material;

    bool? _burnMode = null;
    public bool? BurnMode 
    {
        get
        {
            return _burnMode;
        }
        set
        {
            _burnMode = value;
            // Exactly one keyword is enabled: DISABLE_BURN for null, ENABLE_BURNIN for true,
            // ENABLE_BURNOUT for false.
            if (!BurnMode.HasValue)
            {
                _material.DisableKeyword("ENABLE_BURNIN");
                _material.DisableKeyword("ENABLE_BURNOUT");
                _material.EnableKeyword("DISABLE_BURN");
            }
            else if(BurnMode.Value)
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
    Color _burnCannels;
    public Color BurnCannels
    {
        get { return _burnCannels; }
        set
        {
            _burnCannels = value;
            // The value is kept even when the shader lacks the property; it is only written to the
            // material when the property exists.
            if (_material.HasProperty(_startBurnColorId))
            {
                _material.SetColor(_startBurnColorId, BurnCannels);
            }
        }
    }
    float _burnValue;
    public float BurnValue
    {
        get { return _burnValue; }
        set
        {
            _burnValue = value;
            if (_material.HasProperty(_burnId))
            {
                _material.SetFloat(_burnId, BurnValue);
            }
        }
    }
    Texture _burnTexture;
    public Texture BurnTexture
    {
        get { return _burnTexture; }
        set
        {
            _burnTexture = value;
            if (_material.HasProperty(_burnTexId))
            {
                _material.SetTexture(_burnTexId, BurnTexture);
            }
        }
    }

    void Awake()
    {
        _burnId = Shader.PropertyToID("_Burn");
        _burnTexId = Shader.PropertyToID("_BurnTex");
        _startBurnColorId = Shader.PropertyToID("_StartBurnColor");

        _renderer = GetComponent<Renderer>();
        // The burn setters dereference _material, so they must not be used before Awake runs.
        _material = _renderer.sharedMaterial;
    }

    void Start()
    {
        // Registering in Start rather than Awake keeps clones created inside OnCameraMoved's loop
        // out of the list until their own Start, so the list is not changed during that foreach.
        SnappedBackgrounds.AddLast(this);
    }

    void OnDestroy()
    {
        SnappedBackgrounds.Remove(this);
    }

    public void CallDestory()
    {
        // Destroys the object at once instead of at frame end; the Remove after it is harmless if
        // OnDestroy has already removed the entry, since LinkedList.Remove then returns false.
        if (this != null && gameObject != null)
            DestroyImmediate(gameObject);
        SnappedBackgrounds.Remove(this);
    }

    public void InitBillboard()
    {
        // Without a camera or parent the width and shift scale keep their previous values.
        if (CombatCamera.Instance == null || Parent == null)
        {
            return;
        }

        _width = Parent.LayerMesh.BillboardSize.x;
        _shiftScale = Parent.LayerMesh.ShiftScale;
    }

    public static Vector3 CalcPos(Vector3 cameraPos, Billboard parent, LevelBackgroundProfile.SnappedBackgroundInfo info)
    {
        // Inverting the world-to-UV matrix maps a saved UV position back into world space.
        Matrix4x4 uvToWorld = GetWorldToUvMatrix(parent.LayerMesh).inverse;
        Vector3 result = uvToWorld.MultiplyPoint(info.UvPosition);
        result.z = parent.LayerMesh.Mesh.transform.position.z + info.RelativeZ;
        // The result is relative to the camera's x, not absolute.
        result.x -= cameraPos.x;
        return result;
    }

    public LevelBackgroundProfile.SnappedBackgroundInfo CreateInfo(Vector3 cameraPos, LevelBackground.LayerMesh layerMesh)
    {
        if (Parent == null || Parent.LayerMesh == null)
        {
            return null;
        }

        string objectPath = string.Empty;
        // objectPath is always empty at this point, so AssetPath is always the path used.
        if (String.IsNullOrEmpty(objectPath)) 
        {
            objectPath = AssetPath;
        }

        if (String.IsNullOrEmpty(objectPath))
        {
            return null;
        }

        // The matrix comes from the passed layerMesh, not from Parent.LayerMesh, and RelativeZ is
        // measured against that mesh too.
        var worldToUv = GetWorldToUvMatrix(layerMesh);
        Vector3 uvPosition = worldToUv.MultiplyPoint(transform.position);
        var info = new LevelBackgroundProfile.SnappedBackgroundInfo
        {
            UvPosition = uvPosition,
            RelativeZ = transform.position.z - layerMesh.Mesh.transform.position.z,
            Scale = transform.localScale,
            ObjectPath = objectPath
        };
        return info;
    }

    static Matrix4x4 GetWorldToUvMatrix(LevelBackground.LayerMesh layerMesh)
    {
        Mesh mesh = layerMesh.Mesh.sharedMesh;
        // Mesh size in local units is taken as vertex 2 minus vertex 0.
        Vector2 meshSize = mesh.vertices[2] - mesh.vertices[0];
        Vector2 flatMeshSize = Vector2.one;

        Vector3 uvMeshScale = flatMeshSize.ElementwiseDivide (meshSize);
        // z scale stays 1 so depth passes through unchanged.
        uvMeshScale.z = 1;

        // Applied right to left: world to mesh-local, scale local size to 1, then shift by half a
        // unit minus ShiftX so the mesh centre lands at (0.5, 0.5) when ShiftX is 0.
        Matrix4x4 transformMatrix =
            Matrix4x4.TRS(flatMeshSize / 2 - new Vector2(layerMesh.ShiftX, 0), Quaternion.identity, Vector3.one) *
            // центровка mesh плоскости по центру координат UV
            Matrix4x4.TRS(Vector3.zero, Quaternion.identity, uvMeshScale) *
            // масштабируем плоскость uv
            layerMesh.Mesh.transform.worldToLocalMatrix;
        // получаем локальные координаты для меша бэкграунда
        return transformMatrix;
    }


    public static void OnCameraMoved(float delta)
    {
        foreach (SnappedBackground snapBg in SnappedBackgrounds)
        {
            snapBg.CameraMoved (delta);
        }
    }

    /// <summary>
    /// delta is not used; each call rechecks the tile against the camera's current position.
    /// </summary>
    public void CameraMoved(float delta)
    {
        CheckWidth();
    }
    void CheckWidth()
    {
        if (CombatCamera.Instance == null || CombatCamera.Instance.CameraProfile == null)
        {
            return;
        }

        _sceneWidth = CombatCamera.Instance.GetScreenWidth(transform.position.z);
        float cameraPos = CombatCamera.Instance.transform.position.x;
        float sceneLeftSide = cameraPos - _sceneWidth / 2.0f;
        float sceneRightSide = cameraPos + _sceneWidth / 2.0f;

        // With the camera at x 0 and a scene width of 10, the sides are -5 and 5; a tile at 6 lies
        // outside the 0.5 margin and is removed, but only if it has a neighbour, so a lone tile is
        // never destroyed.
        if (transform.position.x <= sceneLeftSide - 0.5f || transform.position.x >= sceneRightSide + 0.5f)
        {
            if (_leftSnappedBackground != null || _rightSnappedBackground != null)
            {
                RemoveFromNeighbours();
                Destroy(gameObject);
                return;
            }
        }

        if (_leftSnappedBackground == null)
        {
            // With width 4 and a tile at 0, -4 is greater than -5.5, so a clone is placed at -4;
            // at that clone's check -8 is not, so tiling stops there.
            if (transform.position.x - _width > cameraPos - _sceneWidth / 2.0f - 0.5f)
            {
                _leftSnappedBackground = Instantiate(this, transform.position - new Vector3(_width, 0, 0), Quaternion.identity);
                RemoveCloneTextInObjectName(_leftSnappedBackground.gameObject);
                _leftSnappedBackground.Parent = Parent;
                _leftSnappedBackground.InitBillboard();
                // The back link makes the new tile's chain point to this one, so it will not spawn
                // a duplicate on that side.
                _leftSnappedBackground._rightSnappedBackground = this;
            }
        }
        if (_rightSnappedBackground == null)
        {
            if (transform.position.x + _width < cameraPos + _sceneWidth / 2.0f + 0.5f)
            {
                _rightSnappedBackground = Instantiate(this, transform.position + new Vector3(_width, 0, 0), Quaternion.identity);
                RemoveCloneTextInObjectName(_rightSnappedBackground.gameObject);
                _rightSnappedBackground.Parent = Parent;
                _rightSnappedBackground.InitBillboard();
                _rightSnappedBackground._leftSnappedBackground = this;
            }
        }
    }

    public static void RemoveCloneTextInObjectName(GameObject gameObject)
    {
        if (gameObject.name.EndsWith("(Clone)"))
        {
            // Unity appends "(Clone)" when instantiating; stripping it keeps names from growing
            // with each generation of copies.
            gameObject.name = gameObject.name.Substring(0, gameObject.name.Length - "(Clone)".Length);
        }
    }

    /// <summary>
    /// Joins the two neighbours to each other so the chain stays connected after this tile is
    /// destroyed.
    /// </summary>
    void RemoveFromNeighbours()
    {
        if (_leftSnappedBackground != null)
        {
            _leftSnappedBackground._rightSnappedBackground = _rightSnappedBackground;
        }
        if (_rightSnappedBackground != null)
        {
            _rightSnappedBackground._leftSnappedBackground = _leftSnappedBackground;
        }
    }

    public static void RemoveAllSnappedObjects()
    {
        // Only objects that FindObjectsOfType returns are destroyed, each one immediately and also
        // removed from the static list.
        var snappedObjects = FindObjectsOfType<SnappedBackground>();
        foreach (var snappedObject in snappedObjects)
        {
            snappedObject.CallDestory();
        }
    }
}
