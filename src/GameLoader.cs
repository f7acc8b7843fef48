/*
 * Boot scene controller: Start flags low-spec devices, reports the result to Crashlytics and
 * begins loading the Map scene two frames later, and Update copies that load's progress into the
 * progress bar fill each frame.
 */
using System.Collections;
using Fabric.Crashlytics;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class GameLoader : MonoBehaviour
{
	private AsyncOperation _levelLoader;
	public Image ProgressBarFullImage;
	public GameObject DeviceUnsupportedText;
    
	private void Awake()
	{
		RuntimeUtils.EnforceLibraryOrder();
	}
	
	private void Start()
	{
		// systemMemorySize is in megabytes, so this asks for about 800 MB of RAM and two cores; an
		// unsupported device still goes on loading.
		bool deviceSupported = SystemInfo.systemMemorySize >= 800 && SystemInfo.processorCount >= 2;
		if (!deviceSupported)
		{
			DeviceUnsupportedText.SetActive(true);
		}

		Crashlytics.SetKeyValue("Device Supported", deviceSupported ? "True" : "False");
	
		StartGame();
		
		ProgressBarFullImage.fillAmount = 0.0f;
	}

	private void StartGame()
	{
		StartCoroutine(StartGameCoroutine());
	}
	
	private IEnumerator StartGameCoroutine()
	{
		yield return null;
		
		yield return null;
		
		_levelLoader = SceneManager.LoadSceneAsync("Map");
	}

	private void Update()
	{
		UpdateLoadProgress();
	}
	
	void UpdateLoadProgress()
	{
		if (_levelLoader != null)
		{
			ProgressBarFullImage.fillAmount = _levelLoader.progress;
		}
	}
}
