/*
 * Drives the track editor with simulated key presses and clicks, one frame each, then checks the
 * cursor and placed pieces among the scene's roots, the recorded sounds, the files an export
 * writes and the level requested. Each test works on a reset scene and a fresh copy of data, so
 * exports land in that copy.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// TrackEdit on the main camera, on a copy of data/, driven by keys and clicks.
public class EditorTests
{
	string data;

	public EditorTests()
	{
		Scene.Reset();
		data = Scene.CopyData();
		Scene.Camera().AddComponent<TrackEdit>();
		Scene.Frames(1);
	}

	void Key(KeyCode key)
	{
		Host.keys.Add(key);
		Scene.Frames(1);
	}

	/// <summary>
	/// Sets where the click lands and the text it enters before the frame runs. Typed stays null
	/// when nothing is entered.
	/// </summary>
	void Click(float x, float y, string typed = null)
	{
		Host.click = new Vector2(x, y);
		Host.typed = typed;
		Scene.Frames(1);
	}

	// The editor's models come first; the cursor is the one shown, and placed pieces follow.
	GameObject[] Pieces() { return Host.Roots().Where(g => g.name == "road" || g.name == "ramp").ToArray(); }

	/// <summary>
	/// Single fails if both or neither of the editor's two models is shown.
	/// </summary>
	GameObject Cursor() { return Pieces().Take(2).Single(g => g.activeSelf); }

	int Placed() { return Pieces().Length - 2; }

	[Fact]
	public void BracketsCycleModelsArrowsMovePagesRaiseHomeAndEndTurn()
	{
		Key(KeyCode.RightBracket);
		Assert.Equal("ramp", Cursor().name);
		Key(KeyCode.RightBracket);
		Assert.Equal("road", Cursor().name);
		Key(KeyCode.LeftBracket);
		Assert.Equal("ramp", Cursor().name);
		Key(KeyCode.UpArrow);
		Key(KeyCode.RightArrow);
		// One step up and one step right move the cursor 14 along z and 14 along x, so a grid cell
		// is 14 across.
		Scene.Near(new Vector3(14, 0, 14), Cursor().transform.position);
		Key(KeyCode.DownArrow);
		Key(KeyCode.LeftArrow);
		Key(KeyCode.PageUp);
		// PageUp lifts the cursor by half of 5.413867 and PageDown returns it. The 1e-4 tolerance
		// absorbs float error.
		Scene.Near(new Vector3(0, 5.413867f / 2, 0), Cursor().transform.position, 1e-4f);
		Key(KeyCode.PageDown);
		Scene.Near(Vector3.zero, Cursor().transform.position, 1e-4f);
		Key(KeyCode.Home);
		Assert.Equal(90, Cursor().transform.eulerAngles.y, 3);
		Key(KeyCode.End);
		Key(KeyCode.End);
		Assert.Equal(270, Cursor().transform.eulerAngles.y, 3);
	}

	[Fact]
	public void ReturnPlacesOncePerCellAndDeleteRemoves()
	{
		Key(KeyCode.Return);
		Assert.Equal(1, Placed());
		Assert.Contains("Main Camera: place", Host.sounds);
		// A second Return on an occupied cell plays the error sound and adds nothing.
		Key(KeyCode.Return);
		Assert.Equal(1, Placed());
		Assert.Contains("Main Camera: error", Host.sounds);
		Key(KeyCode.Delete);
		Assert.Equal(0, Placed());
	}

	[Fact]
	public void ExportWritesATrackFolderThatARaceLoads()
	{
		Key(KeyCode.Return);
		Key(KeyCode.UpArrow);
		Key(KeyCode.Return);
		Key(KeyCode.UpArrow);
		Key(KeyCode.RightBracket);
		Key(KeyCode.Return);
		Click(10, 480);
		Click(10, 570, "0.5");
		Click(10, 590);
		string track = Directory.GetDirectories(data + "/levels").Select(Path.GetFileName).Single(d => d != "level1");
		string folder = data + "/levels/" + track + "/";
		// The pieces stand at z 0, 14 and 28, the last a ramp after the bracket. The 0.5 typed at
		// 570 appears as the powerup's chance.
		Assert.Equal(new[] { "road,0,0,0,0,0,0,1,1,1", "road,0,0,14,0,0,0,1,1,1", "ramp,0,0,28,0,0,0,1,1,1" }, File.ReadAllLines(folder + "track.txt"));
		Assert.Equal("bound,0,2,28,0,0,0,1,1,1", File.ReadAllLines(folder + "boundaries.txt")[2]);
		Assert.Equal(new[] { "points100,0,0.5,14,0,0,0,1,1,1,Dollar" }, File.ReadAllLines(folder + "powerups.txt"));
		Assert.Equal(new[] { "0,0,14,90", "0,0,0,90" }, File.ReadAllLines(folder + "startpositions.txt"));
		Assert.Equal(new[] { "0,0,14", "0,0,28" }, File.ReadAllLines(folder + "races/checkpoints1.txt"));
		Assert.Contains("races=circuit0", File.ReadAllText(folder + "info.txt"));
		Assert.Contains("ai=truck,checkpoints1,1", File.ReadAllText(folder + "races/circuit0.txt"));
		Assert.True(File.Exists(folder + "light.txt") && File.Exists(folder + "preview.tga"));
		Assert.Equal(new[] { "bound", "ramp", "road" }, Directory.GetFiles(folder, "*.tml").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n));
		// Once emptied, powerups.txt must stay empty through a second export.
		File.WriteAllText(folder + "powerups.txt", string.Empty);
		Click(10, 590);
		Assert.Empty(File.ReadAllText(folder + "powerups.txt"));

		// The player should start at the first start position, (0, 0, 14), and vehicle 1 at the
		// second, the origin.
		Host.Clear();
		Globals.track = track;
		GameObject player = Scene.Race();
		Scene.Near(new Vector3(0, 0, 14), player.transform.position);
		Scene.Near(Vector3.zero, RaceManager.vehicleTransforms[1].position);
	}

	[Fact]
	public void ExportMakesNoFolderWithOnePieceOrAChanceThatIsNoNumber()
	{
		Key(KeyCode.Return);
		Click(10, 590);
		Assert.Single(Directory.GetDirectories(data + "/levels"));
		Key(KeyCode.UpArrow);
		Key(KeyCode.Return);
		// A chance that is not a number blocks the export, as a single piece did. With 0.5 it goes
		// through and adds one folder.
		Click(10, 570, "often");
		Click(10, 590);
		Assert.Single(Directory.GetDirectories(data + "/levels"));
		Click(10, 570, "0.5");
		Click(10, 590);
		Assert.Single(Directory.GetDirectories(data + "/levels"), d => File.Exists(d + "/startpositions.txt") && !d.EndsWith("level1"));
	}

	[Fact]
	public void MainMenuNeedsASecondClickWithinASecond()
	{
		Click(160, 590);
		// After 60 frames the earlier click no longer counts, so the next click is only a first
		// click. The third, one frame later, loads level 0.
		Scene.Frames(60);
		Click(160, 590);
		Assert.Null(Host.requestedLevel);
		Click(160, 590);
		Assert.Equal("0", Host.requestedLevel);
	}
}
