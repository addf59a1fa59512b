/*
 * Sets keys or touches, runs one Engine.Frame and asserts the player driver's state: one side
 * gives LEFT or RIGHT, both sides give TURBO, and no input or the touch at x 480 gives COAST.
 */
using UnityEngine;
using Xunit;

public class DriveTests : GameTest
{
	[Fact]
	public void ArrowKeysAndScreenHalvesSetTheDriveState()
	{
		StartGame().StartTestDrive();
		Car.Drive drive = Game.Player.Driver;

		Engine.SetKeys(KeyCode.LeftArrow);
		Engine.Frame();
		Assert.Equal(DriveStateType.LEFT, drive.DriveState);
		Engine.SetKeys(KeyCode.LeftArrow, KeyCode.RightArrow);
		Engine.Frame();
		Assert.Equal(DriveStateType.TURBO, drive.DriveState);
		// The keys are cleared here so that the touch alone decides the next state.
		Engine.SetKeys();
		Engine.SetTouches(new Vector2(700, 100));
		Engine.Frame();
		Assert.Equal(DriveStateType.RIGHT, drive.DriveState);
		Engine.SetTouches(new Vector2(480, 100));
		Engine.Frame();
		Assert.Equal(DriveStateType.COAST, drive.DriveState);
		Engine.SetTouches(new Vector2(100, 100), new Vector2(700, 100));
		Engine.Frame();
		Assert.Equal(DriveStateType.TURBO, drive.DriveState);
		Engine.SetTouches();
		Engine.Frame();
		Assert.Equal(DriveStateType.COAST, drive.DriveState);
	}
}
