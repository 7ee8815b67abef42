/*
 * Checks that booting into a fresh, empty data folder loads the common and game scenes, opens the
 * title panel with the grid idle in its intro state, and raises no exception. Parallel runs are
 * off for the whole assembly because Host holds static engine state.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootTests
{
	/// <summary>
	/// A new GUID-named folder under the temp directory for each call, so no saved prefs or files
	/// carry over from an earlier boot.
	/// </summary>
	public static string NewDataPath()
	{
		string path = Path.Combine(Path.GetTempPath(), "ants-test-" + System.Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(path);
		return path;
	}

	// The start: scene 0 loads the common and game scenes and the title screen opens.
	[Fact]
	public void BootsToTitleScreenWithGameSceneLoaded()
	{
		Assert.True(Game.Boot(NewDataPath()) > 0);
		Assert.True(SceneManager.GetSceneByName("CommonScene").isLoaded);
		Assert.True(SceneManager.GetSceneByName("GameScene").isLoaded);
		Assert.Equal(PanelScript.EState.Open, GameControllerScript.instance.titlescreenPanel.GetPanelState());
		Assert.Equal(GridControllerScript.EState.IntroIdle, GameSceneScript.instance.gridController.GetState());
		Assert.Empty(Host.exceptions);
	}
}
