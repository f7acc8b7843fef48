/*
 * Fades the sprite in over RiseTime and out over FallTime, then deactivates the object. Play
 * resets alpha to 0 and records the start time, and LateUpdate recomputes alpha each frame from
 * the elapsed time.
 */
using UnityEngine;

public class UISplash : MonoBehaviour
{
    public float RiseTime; //Время роста
    public float FallTime; //Время угасания

    private bool _isRising;
    private float _playStartTime;

    private GameObject _thisGameObject;
    private UIBasicSprite _thisSprite;

    private void Awake()
    {
        _thisGameObject = gameObject;
        _thisSprite = GetComponent<UIBasicSprite>();
    }

    public void Play()
    {
        // Play can run before Awake has cached the references, so it fills them itself.
        if (_thisGameObject == null || _thisSprite == null)
        {
            Awake();
        }


        NGUITools.SetActive(_thisGameObject, true);
        _isRising = true;

        var tmp = _thisSprite.color;
        tmp.a = 0f;
        _thisSprite.color = tmp;

        _playStartTime = Time.time;
    }

    private void LateUpdate()
    {
        if (_isRising)
        {
            if (Time.time - _playStartTime > RiseTime)
            {
                _isRising = false;
            }
        }

        if (!_isRising)
        {
            if (Time.time - (_playStartTime + RiseTime) > FallTime)
            {
                NGUITools.SetActive(_thisGameObject, false);
                return;
            }
        }

        float playProgress = 0f;
        if (_isRising)
        {
            playProgress = (Time.time - _playStartTime)/RiseTime;
        }
        else
        {
            playProgress = (Time.time - (_playStartTime + RiseTime))/FallTime;
                
        }

        playProgress = Mathf.Clamp01(playProgress);

        var newColor = _thisSprite.color;
        // Rising uses 1-(p-1)^2 and falling uses 1-p^2; at p=0.5 both give 0.75, so the fade-in
        // eases out quickly and the fade-out drops slowly at first.
        newColor.a = _isRising ? -(playProgress - 1) * (playProgress - 1) + 1 : -playProgress * playProgress + 1;
        _thisSprite.color = newColor;
    }
}
