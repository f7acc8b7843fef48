/*
 * The flawless combo display. It shows the counter as x plus the number on every label, a fill bar
 * for progress, and animator triggers for gains and drops. Each counter increase also spawns a
 * pooled comment text that goes back to the pool after five seconds, plus a lasting effect that is
 * removed once the counter falls below 2.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIFlawlessCounterController : MonoBehaviour
{
    [SerializeField]
    private Text[] _counterLabels = new Text[] { };

    [SerializeField]
    private Image _percentSprite;

    [SerializeField]
    private GameObject _commentContainer;

    [SerializeField]
    private GameObject _effectContainer;

    [SerializeField]
    private GameObject _commentPrefab, _increaseEffectPrefab;

    private int _flawlessPercentIncHash, _flawlessPointIncHash, _flawlessDropHash;

    private Animator _animator;

    private GameObject _effectObj;

    /// <summary>
    /// Starts at 1, and the labels change only when a different value is set, so until then they
    /// keep the text they start with.
    /// </summary>
    private int _counter = 1;
    public int Counter
    {
        get
        {
            return _counter;
        }
        set
        {
            if (_counter == value)
            {
                return;
            }

            // Example: going from 3 to 1 destroys the increase effect, so the next increase spawns
            // a new one.
            if (value < 2 && _effectObj != null)
            {
                Destroy(_effectObj);
                _effectObj = null;
            }

            var str = "x" + value;
            foreach (var label in _counterLabels)
            {
                label.text = str;
            }
    
            _counter = value;
        }
    }

    public float Percent
    {
        get
        {
            return _percentSprite.fillAmount;
        }
        set
        {
            _percentSprite.fillAmount = value;
        }
    }

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _animator.logWarnings = false;

        // The trigger names are hashed once here and reused by the Play methods.
        _flawlessPercentIncHash = Animator.StringToHash("percent_inc");
        _flawlessPointIncHash = Animator.StringToHash("point_inc");
        _flawlessDropHash = Animator.StringToHash("drop");
    }

    public void PlayCounterIncreaseAnimation(string messageKey)
    {
        _animator.SetTrigger(_flawlessPointIncHash);

        var poolName = "CounterIncrease" + messageKey;
        // Comments are pooled per message key, and the callback given to the pool writes the key
        // as the text.
        var comment = ObjectPool.GetObjectNGUI(poolName, _commentContainer, _commentPrefab, newObj =>
        {
            newObj.GetComponent<Text>().text = messageKey;
        });
        // The transform is copied from the prefab each time, so a reused object starts in the
        // prefab's place.
        comment.transform.localScale = _commentPrefab.transform.localScale;
        comment.transform.localPosition = _commentPrefab.transform.localPosition;
        comment.transform.localRotation = _commentPrefab.transform.localRotation;

        // The release coroutine runs on CombatSceneGuiMap.Instance, so it depends on that object
        // staying active, not on this one.
        CombatSceneGuiMap.Instance.StartCoroutine(CommentDestroyCoroutine(poolName, comment));

        if (_effectObj == null)
        {
            _effectObj = NGUITools.AddChild(_effectContainer, _increaseEffectPrefab);
        }
    }

    private IEnumerator CommentDestroyCoroutine(string key, GameObject obj)
    {
        yield return new WaitForSeconds(5);
        if (obj != null)
        {
            ObjectPool.FreeObject(obj);
        }
    }

    public void PlayPercentIncreaseAnimation()
    {
        _animator.SetTrigger(_flawlessPercentIncHash);
    }

    public void PlayDropAnimation()
    {
        _animator.SetTrigger(_flawlessDropHash);
    }
}
