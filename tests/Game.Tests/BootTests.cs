/*
 * Boots the game through GameHost and checks, frame by frame, how the loading scene's GameLoader
 * requests the Map scene and fills its bar, which services InGameData brings up and keeps across a
 * Map reload, and when the device-unsupported note shows for given SystemInfo values.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	public class BootTests : GameTest
	{
		[Fact]
		public void J01_BootSceneAsksForMapAfterTwoFramesAndItsBarFollowsTheLoad()
		{
			GameHost.Start();
			Frames(1);
			var loader = Object.FindObjectOfType<GameLoader>();
			var bar = loader.ProgressBarFullImage;
			// The Map request appears only after the third frame; the two frames before it leave
			// PendingSceneName null.
			Assert.Null(EngineLoop.PendingSceneName);
			Assert.False(loader.DeviceUnsupportedText.activeSelf);

			Frames(1);
			Assert.Null(EngineLoop.PendingSceneName);
			Frames(1);
			Assert.Equal("Map", EngineLoop.PendingSceneName);

			Frames(1);
			float first = bar.fillAmount;
			Frames(1);
			// The bar rises from one frame to the next and stays at or below 0.9 while the load is
			// pending.
			Assert.True(first > 0f && bar.fillAmount > first && bar.fillAmount <= 0.9f);

			Frames(5);
			Assert.Null(EngineLoop.PendingSceneName);
			// Uses Unity's overloaded equality, which reports a destroyed object as null once the
			// boot scene is gone.
			Assert.True(loader == null);
		}

		[Fact]
		public void J01_InGameDataStartsItsServicesOnceAndSurvivesTheSceneChange()
		{
			GameHost.Start();
			Frames(10);
			Assert.Equal("Map", SceneManager.activeSceneName);
			var data = InGameData.Instance;
			Assert.True(data.ProgressLoaded);
			Assert.Equal(5, LiveController.Instance.Lives);
			Assert.NotNull(StaminaController.Instance);
			Assert.NotNull(BillingController.Instance);
			Assert.NotNull(ServerController.Instance);
			Assert.NotNull(SoundController.Instance);
			Assert.NotNull(SocialNetworkManager.InternalSocialNetworkController.CurrentPlayer);

			SceneManager.LoadScene("Map");
			Frames(2);

			// Reloading Map keeps the same InGameData instance, with exactly one InGameData and
			// one ServerController in the scene.
			Assert.Same(data, InGameData.Instance);
			Assert.Single(Object.FindObjectsOfType<InGameData>());
			Assert.Single(Object.FindObjectsOfType<ServerController>());
			Assert.NotNull(MainMenuController.Instance);
		}

		[Theory]
		[InlineData(799, 4, true)]
		[InlineData(4096, 1, true)]
		[InlineData(800, 2, false)]
		public void J01_DeviceUnsupportedNoteShowsOnlyUnderMemoryOrCoreMinimum(int memory, int cores, bool shown)
		{
			SystemInfo.systemMemorySize = memory;
			SystemInfo.processorCount = cores;
			GameHost.Start();
			Frames(1);
			Assert.Equal(shown, Object.FindObjectOfType<GameLoader>().DeviceUnsupportedText.activeSelf);
		}
	}
}
