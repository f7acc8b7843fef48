/*
 * Toggles a settings panel under this object: a click creates it from SettingsPrefab when none
 * exists, otherwise destroys it.
 */
using UnityEngine;

public class UISettingsButton : MonoBehaviour 
{
    public GameObject SettingsPrefab;

    private GameObject _settings;

    public void SettingsClick()
    {
        if (_settings == null)
        {
            _settings = NGUITools.AddChild(gameObject, SettingsPrefab);
        }
        else
        {
            NGUITools.Destroy(_settings);
        }
    }
}
