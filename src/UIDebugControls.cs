/*
 * A hidden debug panel, opened by a few quick clicks or a key press, and only when the build
 * profile's server type is not Production. Its UI lives in the child objects, which are shown or
 * hidden together. Instance refers to the latest panel created.
 */
using Rewired;
using UnityEngine;
using UnityEngine.SocialPlatforms;

using Random = UnityEngine.Random;

public class UIDebugControls : MonoBehaviour
{
    public BuildSettings.AppVersionProfile AppProfile;

    public static UIDebugControls Instance { get; private set; }

    private int _currentTaps;
    private float _lastTapTime;
    private bool _activated;

    public KeyCode Key = KeyCode.Asterisk;

    public int TapsToOpen = 3;

    public float MaxTapInterval = 0.4f;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    public void Close()
    {
        NGUITools.SetActiveChildren(gameObject, false);
        // Clearing the flag makes the next toggle open the panel again.
        _activated = false;
    }

    private void Update()
    {
        // The panel can only be opened when the build profile has a server type other than Production.
        if (AppProfile.ServerType != ServerController.ServerType.Production)
        {
            CheckCheatWindow();
        }
    }

    private void CheckCheatWindow()
    {
        // The tap count resets once the last click is older than MaxTapInterval. Example: with 3
        // taps and 0.4 s, three clicks, each within 0.4 s of the one before, toggle the panel.
        if (Time.time - _lastTapTime > MaxTapInterval)
        {
            _currentTaps = 0;
        }
        
        if (Input.GetMouseButtonDown(0))
        {
            _currentTaps++;
            _lastTapTime = Time.time;
        }
        if (_currentTaps == TapsToOpen || Input.GetKeyDown(Key))
        {
            _activated = !_activated;
            NGUITools.SetActiveChildren(gameObject, _activated);
            _currentTaps = 0;
        }
    }
}
