using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's stand-in holds one scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Sets up a scene the way the menu and Unity would, and plays frames.
public static class Scene
{
	public static readonly string Data = FindData();

	static string FindData()
	{
		string dir = AppContext.BaseDirectory;
		while (!Directory.Exists(Path.Combine(dir, "data", "levels")))
			dir = Path.GetDirectoryName(dir);
		return Path.Combine(dir, "data");
	}

	static string copy;

	public static void Reset()
	{
		if (copy != null)
			Directory.Delete(copy, true);
		copy = null;
		Host.Clear();
		Globals.dataPath = Data;
		Globals.track = "level1";
		Globals.vehicle = "truck";
		Globals.race = "circuit0";
		Globals.gravshift = false;
		Globals.MULTIPLAYER = false;
		RaceManager.isReady = false;
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++)
			Host.Frame();
	}

	public static GameObject Camera()
	{
		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource));
		cam.tag = "MainCamera";
		return cam;
	}

	// The race scene after its first frame; a skid prefab is given as the scene would.
	public static GameObject Race()
	{
		GameObject skid = new GameObject("Skid", typeof(MeshRenderer), typeof(SkidTrail));
		skid.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		Host.Prefab(skid);
		Camera().AddComponent<RaceSceneInit>().skidPrefab = skid.transform;
		Frames(1);
		return Host.Find(Globals.vehicle);
	}

	// A copy of data/ that a test may write into.
	public static string CopyData()
	{
		copy = Path.Combine(Path.GetTempPath(), "mcr-" + Guid.NewGuid());
		foreach (string file in Directory.GetFiles(Data, "*", SearchOption.AllDirectories)) {
			string to = Path.Combine(copy, Path.GetRelativePath(Data, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		Globals.dataPath = copy;
		return copy;
	}

	public static WheelCollider Collider(GameObject car, int wheel)
	{
		return car.GetComponent<CarController>().wheels[wheel].GetComponent<WheelCollider>();
	}

	public static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.01f)
	{
		Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
	}
}
