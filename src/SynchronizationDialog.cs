/*
 * Lets the player pick local or server progress after a mismatch: Init fills both viewers, each
 * button maps to a ProgressHandling value, and Sync either asks to confirm a choice that loses
 * completed levels or goes straight to FinishSync, which starts server synchronization and closes
 * the dialog when it reports back.
 */
using System;
using JetBrains.Annotations;
using ZentaRia.Utility;
using UnityEngine;
using UniversalLib;

public class SynchronizationDialog : MonoBehaviour
{
	public SyncDataViewer LocalSyncDataViewer;
	public SyncDataViewer ServerSyncDataViewer;

	private bool _syncStarted;
	private Action<bool> _callback;

	public void Init([NotNull] PlayerProgressBase serverProgress, [CanBeNull] Action<bool> callback)
	{
		_callback = callback;
		LocalSyncDataViewer.Init(InGameData.Instance.Progress.PlayerProgress);
		ServerSyncDataViewer.Init(serverProgress);
	}

	[UsedImplicitly]
	public void UseServerProgressClick()
	{
		Sync(ProgressHandling.UseNewerProgress);
	}

	[UsedImplicitly]
	public void UseClientProgressClick()
	{
		Sync(ProgressHandling.UseBackupProgress);
	}

	private void Sync(ProgressHandling progressHandling)
	{
		if (_syncStarted)
		{
			return;
		}

		SyncDataViewer validData = progressHandling == ProgressHandling.UseBackupProgress ? LocalSyncDataViewer : ServerSyncDataViewer;
		SyncDataViewer invalidData = progressHandling == ProgressHandling.UseBackupProgress ? ServerSyncDataViewer : LocalSyncDataViewer;
		
		// Example: local shows 12 levels, server 9, and the server button is pressed; 9 < 12, so
		// the wrong_save popup appears and only its confirm action continues.
		if (validData.LevelsCompleted < invalidData.LevelsCompleted)
		{
			DialogUtility.ShowPopup("wrong_save", () => FinishSync(progressHandling), null, PopupController.PopupType.None, true, 4);
		}
		else
		{
			FinishSync(progressHandling);
		}
	}

	private void FinishSync(ProgressHandling progressHandling)
	{
		// The flag and the disabled buttons stop a second synchronization once one is running.
		_syncStarted = true;
		LocalSyncDataViewer.Button.isEnabled = false;
		ServerSyncDataViewer.Button.isEnabled = false;
		ServerController.Instance.SynchronizeData(false, progressHandling, success =>
		                                                                   {
			                                                                   MainMenuController.Instance.HideDialog(false);
			                                                                   _callback.SafeInvoke(success);
		                                                                   });
	}
}
