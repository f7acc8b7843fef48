/*
 * Drives the synchronization popup: on start it shows the waiting arrows and plays its tween
 * group, and the owner later calls OnSucceed or OnFailed, which swaps the arrows for the matching
 * icon, holds it, replays the tween group with false passed, and destroys the popup one second
 * later.
 */
using System.Collections;
using ZentaRia.Utility;
using UnityEngine;

/// <summary>
///   Компонент, управляющий показом попапа "Синхронизация".
/// </summary>
public class SyncPopup : MonoBehaviour
{
	public GameObject TopArrow;
	public GameObject BotArrow;
	public GameObject SuccessIcon;
	public GameObject FailIcon;
	public float FailCloseTime = 1.5f;
	public float SuccessCloseTime = 1.0f;
	public int PopupTweenGroup = 1;

	private void Start()
	{
		Analytics.LogScreen("Synchronization dialog");
		NGUITools.SetActive(SuccessIcon, false);
		NGUITools.SetActive(FailIcon, false);
		NGUITools.SetActive(TopArrow, true);
		NGUITools.SetActive(BotArrow, true);
		GameObjectUtility.PlayTweeners(gameObject, PopupTweenGroup);
	}

	/// <summary>
	///   Вызывается, когда синхронизация завершилась неудачей.
	/// </summary>
	public void OnFailed()
	{
		// Unity reports a destroyed component as equal to null, so a result arriving after the
		// popup is gone starts no coroutine.
		if (this == null)
		{
			return;
		}
		StartCoroutine(OnFailedCoroutine());
	}

	/// <summary>
	///   Вызывается, когда синхронизация успешно завершилась.
	/// </summary>
	public void OnSucceed()
	{
		if (this == null)
		{
			return;
		}
		StartCoroutine(OnSucceedCoroutine());
	}

	private IEnumerator OnFailedCoroutine()
	{
		NGUITools.SetActive(SuccessIcon, false);
		NGUITools.SetActive(FailIcon, true);
		NGUITools.SetActive(TopArrow, false);
		NGUITools.SetActive(BotArrow, false);
		
		// With the default times the failure popup lives 1.5 + 1.0 = 2.5 seconds after OnFailed;
		// success takes 1.0 + 1.0 = 2.0.
		yield return new WaitForSeconds(FailCloseTime);
		
		GameObjectUtility.PlayTweeners(gameObject, PopupTweenGroup, false);
		yield return new WaitForSeconds(1.0f);
		Destroy(gameObject);
	}

	private IEnumerator OnSucceedCoroutine()
	{
		NGUITools.SetActive(SuccessIcon, true);
		NGUITools.SetActive(FailIcon, false);
		NGUITools.SetActive(TopArrow, false);
		NGUITools.SetActive(BotArrow, false);

		yield return new WaitForSeconds(SuccessCloseTime);

		GameObjectUtility.PlayTweeners(gameObject, PopupTweenGroup, false);
		yield return new WaitForSeconds(1.0f);
		Destroy(gameObject);
	}
}
