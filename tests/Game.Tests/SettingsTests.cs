/*
 * Checks that GameSettings.Save and Load carry every option through PlayerPrefs, with
 * StandIn.Reset between them standing for a restart.
 */
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class SettingsTests
{
	[Fact]
	public void OptionsSurviveARestartThroughPlayerPrefs()
	{
		TestEnv.Fresh();
		// HDR and ObstacleShader keep what they held while their keys are absent.
		GameSettings.HDR = 1;
		// With empty PlayerPrefs, Load gives the defaults asserted below.
		GameSettings.Load();
		Assert.Equal(1, GameSettings.HDR);
		Assert.True(GameSettings.IsPlayingBGM);
		Assert.True(GameSettings.IsPlayingSound);
		Assert.Equal(60, GameSettings.FPS);
		Assert.False(GameSettings.DoesObstacleHaveTransparency);

		// Every option but IsPlayingSound is set off its default, so each assert after the reload
		// proves it was stored.
		GameSettings.IsPlayingBGM = false;
		GameSettings.IsPlayingSound = true;
		GameSettings.FPS = 30;
		GameSettings.HDR = 2;
		GameSettings.ObstacleShader = 1;
		GameSettings.DoesObstacleHaveTransparency = true;
		GameSettings.Save();

		// A new run reads the file back, whatever the statics held.
		StandIn.Reset();
		GameSettings.IsPlayingBGM = true;
		GameSettings.FPS = 60;
		GameSettings.HDR = 0;
		GameSettings.ObstacleShader = 0;
		GameSettings.DoesObstacleHaveTransparency = false;
		GameSettings.Load();

		Assert.False(GameSettings.IsPlayingBGM);
		Assert.True(GameSettings.IsPlayingSound);
		Assert.Equal(30, GameSettings.FPS);
		Assert.Equal(2, GameSettings.HDR);
		Assert.Equal(1, GameSettings.ObstacleShader);
		Assert.True(GameSettings.DoesObstacleHaveTransparency);
	}
}
