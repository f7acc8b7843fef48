using System;
using System.Collections.Generic;
using FatalFight;
using FMOD.Studio;
using FMODUnity;
using JetBrains.Annotations;
using UnityEngine;

#if UNITY_EDITOR

using UnityEditor;
[InitializeOnLoad]
public static class SoundControllerSetDirty
{ 
    static SoundControllerSetDirty()
    {
        EditorApplication.playmodeStateChanged +=
            () => {
                      if (!EditorApplication.isPlaying && SoundController.Instance != null)
                      {
                          EditorUtility.SetDirty(SoundController.Instance.gameObject);
                      }
                  };
    }
}

#endif

public class SoundController : MonoBehaviour
{
    private const float QuietMusicVolume = 0.3f;
    private const float NormalMusicVolume = 1f;

    private EventInstance _musicEvent;
    private bool _quietMusic;
    private SoundControllerProfile _profile;
    private Dictionary<SoundControllerProfile.SoundType, Dictionary<int, FMODAsset>> _soundMap;

    private FMODAsset _lastMusicAsset;

    public event Action<float> OnEffectsVolumeChanged = value => { };

    public static SoundController Instance { get; private set; }

    public bool SuspendEffects { get; set; }

    public float EffectsVolume
    {
        get { return EnableEffects ? GameSettings.EffectsVolume : 0f; }
        set
        {
            GameSettings.EffectsVolume = value;
            OnEffectsVolumeChanged(value);
        }
    }

    public float MusicVolume
    {
        get { return EnableMusic ? GameSettings.MusicVolume * (_quietMusic ? QuietMusicVolume : NormalMusicVolume) : 0f; }
        set
        {
            GameSettings.MusicVolume = value;

            if (_musicEvent != null)
            {
                _musicEvent.setVolume(MusicVolume);
            }
        }
    }

    public bool EnableMusic
    {
        get { return GameSettings.EnableMusic; }
        set
        {
            GameSettings.EnableMusic = value;
            MusicVolume = GameSettings.MusicVolumeRaw;
        }
    }

    public bool EnableEffects
    {
        get { return GameSettings.EnableEffects && !SuspendEffects; }
        set
        {
            GameSettings.EnableEffects = value;
            EffectsVolume = GameSettings.EffectsVolumeRaw;
        }
    }

    public bool QuietMusic
    {
        set
        {
            _quietMusic = value;

            if (_musicEvent != null)
            {
                _musicEvent.setVolume(MusicVolume);
            }
        }
    }

    public static void Init()
    {
        if (Instance != null)
            return;

        try
        {
            Instantiate(Resources.Load<GameObject>("Prefabs/SoundController"));
        }
        catch (Exception e)
        {
            Debug.Log("Exception in SoundController.Init(): " + e);
        }
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogError("SoundController already exists");
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(transform.root.gameObject);

        _profile = Resources.Load<SoundControllerProfile>("DesignData/Sound/SoundControllerProfile");

        _soundMap = new Dictionary<SoundControllerProfile.SoundType, Dictionary<int, FMODAsset>>();
        AddToSoundMap(SoundControllerProfile.SoundType.Atack, _profile.AtackSoundsMap);
        AddToSoundMap(SoundControllerProfile.SoundType.Block, _profile.BlockSoundsMap);
        AddToSoundMap(SoundControllerProfile.SoundType.Damage, _profile.DamageSoundsMap);
        AddToSoundMap(SoundControllerProfile.SoundType.Music, _profile.MusicSoundsMap);
        AddToSoundMap(SoundControllerProfile.SoundType.Props, _profile.PropsSoundsMap);
        AddToSoundMap(SoundControllerProfile.SoundType.Buffs, _profile.SkillsSoundsMap);
        AddToSoundMap(SoundControllerProfile.SoundType.Gui, _profile.GuiSoundsMap);
        AddToSoundMap(SoundControllerProfile.SoundType.Background, _profile.BackgroundSoundsMap);
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void AddToSoundMap(SoundControllerProfile.SoundType type, SoundControllerProfile.GenericSoundElement[] elements)
    {
        _soundMap[type] = new Dictionary<int, FMODAsset>();
        foreach (var element in elements)
        {
            _soundMap[type][element.GenericType] = element.SoundAsset;
        }
    }

    [CanBeNull]
    public EventInstance PlaySound(FMODAsset asset)
    {
		
        try
        {
            if (Mathf.Approximately(EffectsVolume, 0f) || !EnableEffects)
                return null;

            if (asset == null)
            {
                Debug.LogError("asset == null");
                return null;
            }

            var eventInstance = GetEvent(asset);
            if (eventInstance == null)
            {
                Debug.Log("sound not found " + asset);
                return null;
            }

            FMOD.ATTRIBUTES_3D attr;
            if (eventInstance.get3DAttributes(out attr) == FMOD.RESULT.OK)
            {
                var pos = transform.position;
                attr.position = new FMOD.VECTOR {x = pos.x, y = pos.y, z = pos.z};
                eventInstance.set3DAttributes(attr);
            }

            eventInstance.setVolume(EffectsVolume);
            eventInstance.start();
            eventInstance.release();

            return eventInstance;
        }
        catch (Exception e)
        {
            Debug.LogError("exception in SoundController.PlaySound1(" + asset + ")\n" + e);
            return null;
        }
		finally
		{
			
		}
    }

    [CanBeNull]
    public EventInstance PlaySound(string path)
    {
        try
        {
            if (Mathf.Approximately(EffectsVolume, 0f) || !EnableEffects)
                return null;

            if (path == null)
            {
                Debug.LogError("path == null");
                return null;
            }

            var eventInstance = GetEvent(path);
            if (eventInstance == null)
            {
                Debug.Log("sound not found " + path);
                return null;
            }

            FMOD.ATTRIBUTES_3D attr;
            if (eventInstance.get3DAttributes(out attr) == FMOD.RESULT.OK)
            {
                var pos = transform.position;
                attr.position = new FMOD.VECTOR {x = pos.x, y = pos.y, z = pos.z};
                eventInstance.set3DAttributes(attr);
            }

            eventInstance.setVolume(EffectsVolume);
            eventInstance.start();
            eventInstance.release();

            return eventInstance;
        }
        catch (Exception e)
        {
            Debug.LogError("exception in SoundController.PlaySound1(" + path + ")\n" + e);
            return null;
        }
		finally
		{
			
		}
    }

    [CanBeNull]
    public EventInstance PlaySound(SoundControllerProfile.SoundType groupType, int soundType, params SoundControllerProfile.SoundParam[] parameters)
    {
        try
        {
            if (Mathf.Approximately(EffectsVolume, 0f) || soundType == -1 || !EnableEffects)
                return null;

            var soundDictionary = _soundMap[groupType];
            FMODAsset asset;
            if (!soundDictionary.TryGetValue(soundType, out asset))
            {
                Debug.Log("sound not found " + groupType + " " + soundType);
                return null;
            }

            return PlaySound(asset);
        }
        catch (Exception e)
        {
            Debug.LogError("exception in SoundController.PlaySound2(" + groupType + ", " + soundType + ")\n" + e);
            return null;
        }
		finally
		{
			
		}
    }

    public void SetMusic(SoundControllerProfile.MusicSounds music, bool restart = false)
    {
        try
        {
            FMODAsset asset;
            if (!_soundMap[SoundControllerProfile.SoundType.Music].TryGetValue((int) music, out asset))
            {
                Debug.Log("music not found " + music);
                return;
            }

            if (!restart && asset == _lastMusicAsset && _musicEvent != null)
                return;

            _lastMusicAsset = asset;

            StopMusic();

            _musicEvent = GetEvent(asset);
            if (_musicEvent == null)
            {
                Debug.Log("music not found " + asset);
                return;
            }

            FMOD.ATTRIBUTES_3D attr;
            if (_musicEvent.get3DAttributes(out attr) == FMOD.RESULT.OK)
            {
                var pos = transform.position;
                attr.position = new FMOD.VECTOR {x = pos.x, y = pos.y, z = pos.z};
                _musicEvent.set3DAttributes(attr);
            }

            QuietMusic = false;
            _musicEvent.setVolume(MusicVolume);
            _musicEvent.start();
        }
        catch (Exception e)
        {
            Debug.LogError("Error in SoundController.SetMusic. " + e);
        }
		finally
		{
			
		}
    }

    public void StopMusic()
    {
        try
        {
            if (_musicEvent != null)
            {
                _musicEvent.stop(STOP_MODE.ALLOWFADEOUT);
                _musicEvent.release();
                _musicEvent = null;
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error in SoundController.StopMusic. " + e);
        }
		finally
		{
			
		}
    }

    [CanBeNull]
    private EventInstance GetEvent(string path)
    {
        try
        {
            return RuntimeManager.CreateInstance(path);
        }
        catch (SystemNotInitializedException e)
        {
            Debug.LogException(e);
        }
        catch (Exception e)
        {
            Debug.LogError("Error in SoundController.GetEvent(string " + path + "). Exception " + e);
        }
		finally
		{
			
		}

        return null;
    }

    [CanBeNull]
    private EventInstance GetEvent(FMODAsset asset)
    {
        try
        {
			
            return RuntimeManager.CreateInstance(asset.path);
        }
        catch (SystemNotInitializedException e)
        {
            Debug.LogException(e);
        }
        catch (Exception e)
        {
            Debug.LogError("Error in SoundController.GetEvent(FMODAsset " + asset + "). Exception " + e);
        }
		finally
		{

		}

        return null;
    }

    // Update is called once per frame
    private void Update()
    {
        if (_musicEvent != null)
        {
            _musicEvent.setVolume(MusicVolume);
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
		FMOD.ChannelGroup MasterChannelGroup;
		RuntimeManager.LowlevelSystem.getMasterChannelGroup (out MasterChannelGroup);
		MasterChannelGroup.setPaused (pauseStatus);
    }
}
