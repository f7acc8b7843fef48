/*
 * Pans the main-menu camera along the map's x axis from mouse drags, the mouse wheel, a gamepad
 * stick and timed glides to tapped levels. Drag and press events come from NGUI's UICamera;
 * objects on the NGUI layer are ignored. Each LateUpdate applies any pending position, then the
 * glide, then drag inertia, then anchoring, which clamps x to a map curve and shifts z so the view
 * follows that curve. Init must supply a profile before OnLevelTouch runs, because the glide reads
 * its MoveTime.
 */
using System.Collections;
using System.Linq;
using MasterGame;
using UnityEngine;
using MoreLinq;

public class MainMenuCameraController : MonoBehaviour
{
    public bool EnableNavigation;
    /// <summary>
    /// World-space width seen across the viewport at mid height; drag deltas in viewport units are
    /// multiplied by it.
    /// </summary>
    public float ScreenWidth;

    /// <summary>
    /// Blend weight toward the current z during anchoring: 1 keeps z unchanged and 0 snaps to the
    /// target.
    /// </summary>
    public float InertiaZ = 1.0f;
    /// <summary>
    /// Blend weight toward the previous velocity while dragging: 1 keeps the old value and 0 uses
    /// the measured motion.
    /// </summary>
    public float VelocitySmoothness = 1.0f;
    public float Damping = 0.05f;
    public float CornerWidth = 4.0f;
    public float MouseScrollLerp = 5f;
    public float MouseScrollMul = 120f;
    public AnimationCurve CornerScrollSpeedOverTime;
    public AnimationCurve GamepadScrollSpeedOverTime;

    private Vector3 _touchCameraPos;

    private MainMenuCameraControllerProfile _profile;

    private Vector3 _touchPoint;

    private Vector3 _startPoint;

    private Vector3 _endPoint;

    private float _moveTimer;

    /// <summary>
    /// Height fixed in Awake and restored before every anchoring step.
    /// </summary>
    private float _posY;

    private Vector3 _oldPos;
    private bool _initialized;

    private int _NGUILayer;
    private Vector3 _newCamPos;
    /// <summary>
    /// Set by drag and scroll input, and consumed once in the next LateUpdate.
    /// </summary>
    private bool _isNewCamPosSet;
    /// <summary>
    /// Zero means not started. The gamepad speed curve is evaluated on time since this was set, and
    /// mouse scrolling resets it.
    /// </summary>
    private float _cornerScrollStartTime;
    private float _lerpedScrollX;

    public float Velocity
    {
        get;
        private set;
    }

    public Vector3 Pos
    {
        get { return transform.position; }
    }

    public static MainMenuCameraController Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
        _posY = transform.position.y;
        _NGUILayer = LayerMask.NameToLayer("NGUI");
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    private void Start()
    {
        ScreenWidth = GetScreenWidth();
        _initialized = true;
    }

    private void OnEnable()
    {
        UICamera.onDrag += OnDrag;
        UICamera.onPress += OnPress;
    }

    private void OnDisable()
    {
        UICamera.onDrag -= OnDrag;
        UICamera.onPress -= OnPress;
    }

    private void OnDrag(GameObject obj, Vector2 delta)
    {
        if (!_initialized || !EnableNavigation || obj == null)
        {
            return;
        }

        // Drags that begin on NGUI-layer widgets do not pan the map.
        if (obj.layer != _NGUILayer)
            OnMouseMove(Input.mousePosition);
    }

    private void OnPress(GameObject obj, bool pressed)
    {
        if (!_initialized || !EnableNavigation || obj == null)
        {
            return;
        }

        if (obj.layer != _NGUILayer && pressed)
            OnMouseDown(Input.mousePosition);
    }

    private void OnMouseDown(Vector3 point)
    {
        _touchCameraPos = transform.position;
        _touchPoint = point;
    }

    private void OnMouseMove(Vector3 point)
    {
        if (!BuildSettings.PlatformInfo.TouchOrMouseSupported)
            return;
        // Measured from the press point, not from the last frame, so the camera keeps the map
        // point under the finger. Example: a half-screen drag with ScreenWidth 50 puts the camera
        // 25 units from where it was at the press.
        var vector = GetComponent<Camera>().ScreenToViewportPoint(point) - GetComponent<Camera>().ScreenToViewportPoint(_touchPoint);

        vector *= ScreenWidth;

        _newCamPos = MathUtil.WithX(transform.position, _touchCameraPos.x - vector.x);
        _isNewCamPosSet = true;
    }

    private void LateUpdate()
    {
        if (!_initialized)
            return;

        // Eases the wheel value toward the latest input, so the scroll coasts briefly after the
        // wheel stops.
        _lerpedScrollX = Mathf.Lerp(_lerpedScrollX, InputHelper.MouseScroll.x, Time.deltaTime * MouseScrollLerp);

        if (EnableNavigation)
        {
            if (_cornerScrollStartTime == 0)
                _cornerScrollStartTime = Time.time;

            var posDiff = 0f;
            // Small leftover values below 0.1 are ignored, so the eased scroll stops moving the
            // camera.
            if (Mathf.Abs(_lerpedScrollX) > 0.1f)
            {
                posDiff += -_lerpedScrollX * MouseScrollMul * Time.deltaTime;
                _cornerScrollStartTime = 0;
            }

            if (!Mathf.Approximately(InputHelper.GamepadScroll.x, 0))
            {
                posDiff += InputHelper.GamepadScroll.x*
                           GamepadScrollSpeedOverTime.Evaluate(Time.time - _cornerScrollStartTime)*Time.deltaTime;
            }

            if (posDiff != 0)
            {
                _newCamPos = MathUtil.WithX(transform.position, transform.position.x + posDiff);
                _isNewCamPosSet = true;
            }
        }

        if (_isNewCamPosSet)
        {
            transform.position = _newCamPos;
            _isNewCamPosSet = false;
        }

        // The order matters: the glide overrides x, the spring adds inertia, and anchoring finally
        // clamps x and sets z.
        UpdateAutoMove();
        UpdateSpring();
        UpdateAnchoring();
        // Saved so that UpdateSpring can measure this frame's displacement next frame.
        _oldPos = transform.position;
    }

    private void UpdateAnchoring(bool instant = false)
    {
        if (Map.Instance == null)
            return;

        transform.position = MathUtil.WithY(transform.position, _posY);

        RaycastHit hitInfo;
        // Casts through the screen centre onto the map plane; that hit point's z is compared with
        // the curve's z.
        var hit = Physics.Raycast(GetComponent<Camera>().ViewportPointToRay(new Vector3(0.5f, 0.5f)), out hitInfo, 1000.0f, Map.PlaneLayerMask);

        var pos = transform.position;
        pos.y = _posY;

        // Chooses the curve whose x span contains the camera, or failing that the curve whose
        // midpoint is nearest in x.
        var curve = Map.Instance.Curves.FirstOrDefault(c => pos.x >= Mathf.Min(c.StartPos.x, c.EndPos.x) && pos.x <= Mathf.Max(c.StartPos.x, c.EndPos.x));
        if (curve == null)
            curve = Map.Instance.Curves.MinBy(c => Mathf.Abs(pos.x - ((c.StartPos + c.EndPos) / 2.0f).x));

        var left = Mathf.Min(curve.StartPos.x, curve.EndPos.x);
        var right = Mathf.Max(curve.StartPos.x, curve.EndPos.x);

        var x = Mathf.Clamp(pos.x, left, right);
        var t = Mathf.InverseLerp(left, right, x);

        var mapVal = curve.GetValue(t);

        // Moves z by the gap between the curve's z and the centre hit's z, so the centre of view
        // tracks the curve.
        var z = pos.z + mapVal.z - (hit ? hitInfo.point.z : 0.0f);

        if (hit)
            pos.z = instant ? z : Mathf.Lerp(z, pos.z, InertiaZ);

        pos.x = x;

        transform.position = pos;

        // Stops inertia when the view misses the map plane.
        if (!hit)
            Velocity = 0.0f;
    }

    private void UpdateAutoMove()
    {
        if (_moveTimer <= 0.0f)
            return;

        _moveTimer = Mathf.Max(_moveTimer, 0.0f);

        // Linear glide in x. Example: with MoveTime 1 and 0.25 s left, the camera is 75% of the
        // way from start to end.
        transform.position = MathUtil.WithX(transform.position, (_startPoint + (_endPoint - _startPoint) * (_profile.MoveTime - _moveTimer) / _profile.MoveTime).x);

        _moveTimer -= Time.deltaTime;
    }

    private void UpdateSpring()
    {
        // With the left button released, the camera coasts and Velocity decays at a rate of
        // Damping per second.
        if (!Input.GetMouseButton(0))
        {
            var pos = transform.position;
            pos.x += Velocity * Time.deltaTime;
            transform.position = pos;

            Velocity = Mathf.Lerp(Velocity, 0.0f, Time.deltaTime * Damping);
        }
        else if (!Mathf.Approximately(Time.deltaTime, 0.0f))
        {
            // While the button is held, velocity is measured from this frame's movement. A zero
            // deltaTime is skipped to avoid dividing by zero.
            Velocity = Mathf.Lerp((transform.position - _oldPos).x / Time.deltaTime, Velocity, VelocitySmoothness);
        }
    }

    public void Init(MainMenuCameraControllerProfile profile)
    {
        _profile = profile;
    }

    public void OnLevelTouch(Vector3 levelPosition, bool instantMove = false)
    {
        _startPoint = transform.position;
        // Only the x of the end point is used by the glide.
        _endPoint = new Vector3(levelPosition.x, _startPoint.y, 0.0f);
        _moveTimer = _profile.MoveTime;

        if (instantMove)
            StartCoroutine(DelayedInstantMove());
    }

    public void InstantMoveToLevel(Vector3 levelPosition)
    {
        transform.position = MathUtil.WithX(transform.position, levelPosition.x);
        _endPoint = transform.position;
        StartCoroutine(DelayedInstantMove());
    }

    /// <summary>
    /// Waits two frames before snapping z with an instant anchoring pass.
    /// </summary>
    private IEnumerator DelayedInstantMove()
    {
        StopCoroutine("DelayedInstantMove");

        yield return null;
        yield return null;

        UpdateAnchoring(true);
    }

    private float GetScreenWidth()
    {
        RaycastHit leftInfo, rightInfo;
        var left = Physics.Raycast(GetComponent<Camera>().ViewportPointToRay(new Vector3(0.0f, 0.5f)), out leftInfo, 10000.0f, Map.PlaneLayerMask);
        var right = Physics.Raycast(GetComponent<Camera>().ViewportPointToRay(new Vector3(1.0f, 0.5f)), out rightInfo, 10000.0f, Map.PlaneLayerMask);

        if (!left || !right)
        {
            // Used when either screen edge misses the map.
            return 50.0f;
        }

        // Returns the distance between the left-edge and right-edge hits on the map plane.
        return Mathf.Abs(leftInfo.point.x - rightInfo.point.x);
    }
}
