/*
 * Plays the assigned FMOD sound through SoundController whenever the component is enabled.
 */
using UnityEngine;

public class StartSoundEvent : MonoBehaviour
{
    public FMODAsset SoundAsset;

    private void OnEnable()
    {
        SoundController.Instance.PlaySound(SoundAsset);
    }
}
