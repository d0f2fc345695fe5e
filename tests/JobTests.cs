/*
 * Exercises the job components against the Host and Scene harness, one test each. Each test builds
 * GameObjects, attaches the component and runs frames with Scene.Frames. Input goes in through
 * Host.keys, Host.axes or Host.click. The test then checks transforms, GUI text, written files or
 * Host.requestedLevel. xunit builds a new instance for every test, so the constructor resets the
 * Scene state and makes a private temp directory each time, and Dispose removes it. Tests that
 * move Environment.CurrentDirectory put it back before their assertions.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The jobs that add no class: the debug and test screens, the dumps, the readout, righting,
// the visuals and the loaders.
public class JobTests : IDisposable
{
	/// <summary>
	/// The GUID makes every test instance write into its own directory, so dump, TGA and TML files
	/// from different tests never meet.
	/// </summary>
	string temp = Path.Combine(Path.GetTempPath(), "mcr-jobs-" + Guid.NewGuid());

	public JobTests()
	{
		Scene.Reset();
		Directory.CreateDirectory(temp);
	}

	/// <summary>
	/// The recursive delete clears every file the test wrote along with the directory.
	/// </summary>
	public void Dispose() { Directory.Delete(temp, true); }

	/// <summary>
	/// Puts the key into Host.keys and runs exactly one frame, so the component's next update sees
	/// the press.
	/// </summary>
	void Key(KeyCode key)
	{
		Host.keys.Add(key);
		Scene.Frames(1);
	}

	[Fact]
	public void VehicleDebugShowsTheFrozenCarsCollidersAndOrbitsTheCamera()
	{
		GameObject cam = Scene.Camera();
		cam.transform.position = new Vector3(0, 2, -10);
		cam.AddComponent<VehicleDebugInit>();
		Scene.Frames(1);
		// VehicleDebugInit has spawned the truck by the end of the first frame. The test expects
		// it held kinematic at (0,2,0).
		GameObject car = Host.Find("truck");
		Scene.Near(new Vector3(0, 2, 0), car.transform.position);
		Assert.True(car.rigidbody.isKinematic);
		// The Cube child is expected scaled to 3.2 by 2 by 7.2, centred at y 3, and without a
		// BoxCollider.
		GameObject cube = car.GetComponentsInChildren<Transform>().Single(t => t.name == "Cube").gameObject;
		Scene.Near(new Vector3(3.2f, 2, 7.2f), cube.transform.localScale);
		Scene.Near(new Vector3(0, 3, 0), cube.transform.position);
		Assert.Null(cube.GetComponent<BoxCollider>());
		// The camera starts at (0,2,-10) and the car is at (0,2,0), a distance of 10. Left arrow
		// orbits the camera, so the distance stays 10 while x leaves 0. Right arrow then returns
		// it exactly to the start, so the two keys turn by equal steps.
		Key(KeyCode.LeftArrow);
		Assert.Equal(10, Vector3.Distance(cam.transform.position, car.transform.position), 3);
		Assert.True(cam.transform.position.x != 0);
		Key(KeyCode.RightArrow);
		Scene.Near(new Vector3(0, 2, -10), cam.transform.position);
		// Escape is expected to request level "0".
		Key(KeyCode.Escape);
		Assert.Equal("0", Host.requestedLevel);
	}

	[Fact]
	public void TrackLoadScreenLoadsLevel1AndShows100()
	{
		string cwd = Environment.CurrentDirectory;
		// The working directory points at Scene.Data only around the first frame, when AGUITEST
		// does its loading. It is restored before any assertion can fail.
		Environment.CurrentDirectory = Scene.Data;
		Scene.Camera().AddComponent<AGUITEST>();
		Scene.Frames(1);
		Environment.CurrentDirectory = cwd;
		// After loading, exactly one GUI element reads 100, Track has eight children, and the
		// points100 object carries the Dollar tag.
		Assert.Equal("100", Host.gui.Single().text);
		Assert.Equal(8, Host.Find("Track").transform.childCount);
		Assert.Equal("Dollar", Host.Find("points100").tag);
	}

	[Fact]
	public void SceneDumpWritesObjectsOrBoundMeshesAndPointRecorderWritesPowerups()
	{
		string cwd = Environment.CurrentDirectory;
		// The dumps are written into the working directory, so it is pointed at the temp folder.
		Environment.CurrentDirectory = temp;
		GameObject root = new GameObject("Root");
		GameObject wall = new GameObject("Wall", typeof(MeshCollider));
		wall.GetComponent<MeshCollider>().sharedMesh = new Mesh { name = "wallmesh" };
		wall.transform.parent = root.transform;
		wall.transform.position = new Vector3(1, 2, 3);
		// There are two export components. The default one writes objectdump.txt with one line per
		// transform: name, position, Euler angles, scale. The Bound one writes each MeshCollider's
		// mesh name in place of the object name, to a file whose name starts with objectdump-bnd.
		root.AddComponent<export>();
		root.AddComponent<export>().mode = export.ExportMode.Bound;
		GameObject recorder = new GameObject("Recorder", typeof(DevMe));
		recorder.transform.position = new Vector3(1, 2, 3);
		Scene.Frames(1);
		// The four keys are pressed one frame apart. The assertions only need both dumps and the
		// powerups file to exist afterwards.
		Key(KeyCode.V);
		Key(KeyCode.B);
		Key(KeyCode.N);
		Key(KeyCode.M);
		Environment.CurrentDirectory = cwd;
		Assert.Equal(new[] { "Root,0,0,0,0,0,0,1,1,1", "Wall,1,2,3,0,0,0,1,1,1" }, File.ReadAllLines(temp + "/objectdump.txt"));
		Assert.Equal(new[] { "wallmesh,1,2,3,0,0,0,1,1,1" }, File.ReadAllLines(Directory.GetFiles(temp, "objectdump-bnd*.txt").Single()));
		// The recorder sits at (1,2,3), yet every line holds 1,3,3, so the recorded point is one
		// unit above it. The first line is the bare point. After it comes one line per pickup
		// kind, with rotation, scale and tag.
		Assert.Equal(new[] { "1,3,3", "points100,1,3,3,0,0,0,1,1,1,Dollar", "repair,1,3,3,0,0,0,0.01,0.01,0.01,Health" },
			File.ReadAllLines(temp + "/powerups.txt"));
	}

	[Fact]
	public void CarReadoutShowsSpeedGearRevsAndThrottle()
	{
		GameObject car = Globals.LoadVehicle("truck");
		CarController cc = car.GetComponent<CarController>();
		// 10 m/s along z should read as 22 mph, because 10 × 2.237 = 22.4, shown as a whole
		// number.
		car.rigidbody.velocity = new Vector3(0, 0, 10);
		Host.axes["Vertical"] = 1;
		GameObject readout = new GameObject("Readout");
		readout.AddComponent<CarGUI>().car = cc;
		// Twenty frames at full Vertical input let the readout settle on gear 2 of 5.
		Scene.Frames(20);
		Assert.StartsWith("22 mph \nGear: 2/5\nRevs ", readout.GetComponent<GUIText>().text);
		// Replace lets the check pass whether or not a space comes before the percent sign.
		Assert.EndsWith("\nThrottle: 100%\n", readout.GetComponent<GUIText>().text.Replace(" %", "%"));
	}

	[Fact]
	public void SelfRightingWaitsForAWholeSlowUpsideDownSpell()
	{
		GameObject car = new GameObject("Car", typeof(Rigidbody), typeof(CarSelfRighting));
		// Euler(0, 90, 180) puts the car on its roof while it faces +x.
		car.transform.rotation = Quaternion.Euler(0, 90, 180);
		Scene.Frames(100);
		// One frame at speed 5 breaks the slow spell, so the 100 still frames before it no longer
		// count.
		car.rigidbody.velocity = new Vector3(5, 0, 0);
		Scene.Frames(1);
		car.rigidbody.velocity = Vector3.zero;
		// 140 slow frames after the movement are still too few. By 160 the car is upright, faces
		// +x and has been lifted from the origin to height 1.
		Scene.Frames(140);
		Assert.True(car.transform.up.y < 0);
		Scene.Frames(20);
		Scene.Near(Vector3.up, car.transform.up);
		Scene.Near(Vector3.right, car.transform.forward);
		Scene.Near(Vector3.up, car.transform.position);
	}

	[Fact]
	public void CarManagerRightsAStillCarOffTheGroundOnly()
	{
		Globals.race = string.Empty;
		GameObject car = Scene.Race();
		car.transform.rotation = Quaternion.Euler(0, 90, 180);
		// While wheel 0 reports ground contact, the upside-down car stays flipped for 60 frames.
		// Once that wheel leaves the ground, the next 60 frames turn it upright, still facing +x.
		Scene.Collider(car, 0).isGrounded = true;
		Scene.Frames(60);
		Assert.True(car.transform.up.y < 0);
		Scene.Collider(car, 0).isGrounded = false;
		Scene.Frames(60);
		Scene.Near(Vector3.up, car.transform.up);
		Scene.Near(Vector3.right, car.transform.forward);
	}

	[Fact]
	public void SuspensionMudguardAndWheelModelFollowTheirWheel()
	{
		CarController cc = Globals.LoadVehicle("truck").GetComponent<CarController>();
		Wheel wheel = cc.wheels[0];
		WheelCollider wc = wheel.GetComponent<WheelCollider>();
		GameObject guard = new GameObject("Guard");
		guard.transform.position = wheel.transform.position + new Vector3(0, 0.5f, 0);
		guard.AddComponent<Mudguard>().wheel = wheel;
		GameObject spring = new GameObject("Spring");
		spring.transform.position = wheel.transform.position;
		spring.AddComponent<Suspension>().wheel = wheel;
		wc.isGrounded = true;
		// The ground hit is 0.45 below the wheel. The test expects the spring position to settle
		// at -0.1. The wheel model and the Spring object should drop by that 0.1, and the guard
		// should stay 0.5 above the model.
		wc.groundHit.point = wheel.transform.position - new Vector3(0, 0.45f, 0);
		wc.rpm = 60;
		Scene.Frames(1);
		// Twenty Move(1, 0) calls run before the checks. The checks then expect both the wheel
		// model and the guard to take CurrentSteerAngle as their y rotation.
		for (int i = 0; i < 20; i++)
			cc.Move(1, 0);
		Scene.Frames(2);
		Assert.Equal(-0.1f, wheel.suspensionSpringPos, 4);
		Scene.Near(wheel.transform.position - new Vector3(0, 0.1f, 0), wheel.wheelModel.position);
		Assert.Equal(cc.CurrentSteerAngle, wheel.wheelModel.eulerAngles.y, 3);
		Scene.Near(wheel.transform.position - new Vector3(0, 0.1f, 0), spring.transform.position);
		Scene.Near(wheel.wheelModel.position + new Vector3(0, 0.5f, 0), guard.transform.position);
		Assert.Equal(cc.CurrentSteerAngle, guard.transform.eulerAngles.y, 3);
	}

	[Fact]
	public void SkidMarkStaysWhileAttachedAndFadesAwayOnceLetGo()
	{
		Wheel wheel = Globals.LoadVehicle("truck").GetComponent<CarController>().wheels[0];
		GameObject prefab = new GameObject("Skid", typeof(MeshRenderer), typeof(SkidTrail));
		prefab.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
		// fadeDuration is private, so reflection sets it to 1 on the prefab's component. The clone
		// inherits it and should fade well inside the 60 frames that follow.
		typeof(SkidTrail).GetField("fadeDuration", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(prefab.GetComponent<SkidTrail>(), 1f);
		Host.Prefab(prefab);
		wheel.skidTrailPrefab = prefab.transform;
		WheelCollider wc = wheel.GetComponent<WheelCollider>();
		wc.isGrounded = true;
		wc.groundHit.sidewaysSlip = 1;
		// 150 grounded frames with sideways slip 1 should spawn a clone of the prefab parented
		// under the wheel.
		Scene.Frames(150);
		GameObject mark = Host.Find("Skid(Clone)");
		Assert.Same(wheel.transform, mark.transform.parent);
		// When slip drops to 0, the mark is expected to be detached on the very next frame.
		wc.groundHit.sidewaysSlip = 0;
		Scene.Frames(1);
		Assert.Null(mark.transform.parent);
		Material material = mark.GetComponent<MeshRenderer>().material;
		// This waits up to 60 frames for alpha to leave 1, then expects a partial fade. Meanwhile
		// the prefab's material keeps alpha 1, so the fade changes only the clone's own material.
		// After 60 more frames the mark is destroyed, and a destroyed UnityEngine.Object compares
		// as false.
		for (int i = 0; i < 60 && material.color.a == 1; i++)
			Scene.Frames(1);
		Assert.InRange(material.color.a, 0.01f, 0.99f);
		Assert.Equal(1, prefab.GetComponent<MeshRenderer>().material.color.a);
		Scene.Frames(60);
		Assert.False(mark);
	}

	[Fact]
	public void PickupSpinsAndCameraKeepsItsOffset()
	{
		GameObject pickup = new GameObject("Pickup", typeof(RotateObject));
		GameObject cam = new GameObject("Cam", typeof(camPos));
		cam.transform.position = new Vector3(1, 1, 1);
		Scene.Frames(50);
		// After 50 frames the pickup should have spun to 65 degrees about y. A camPos with no
		// follow target stays where it was put.
		Assert.Equal(65, pickup.transform.eulerAngles.y, 2);
		Scene.Near(new Vector3(1, 1, 1), cam.transform.position);
		cam.GetComponent<camPos>().follow = pickup.transform;
		pickup.transform.position = new Vector3(5, 0, 5);
		Scene.Frames(1);
		// Once it follows the pickup at (5,0,5), the camera sits at that point plus (22,15,20).
		Scene.Near(new Vector3(27, 15, 25), cam.transform.position);
	}

	/// <summary>
	/// Builds an 18-byte TGA header for an uncompressed true-colour 1×1 image. Byte 2 is image type
	/// 2, bytes 12 and 14 are the low bytes of width and height, and byte 16 is bits per pixel. The
	/// raw pixel bytes follow the header.
	/// </summary>
	static byte[] Tga(int depth, params byte[] pixel)
	{
		byte[] header = new byte[18];
		header[2] = 2;
		header[12] = 1;
		header[14] = 1;
		header[16] = (byte)depth;
		return header.Concat(pixel).ToArray();
	}

	[Fact]
	public void TgaReadsChannelsInOrderAndRefusesOtherDepthsAndTheCacheLoadsOnce()
	{
		// TGA stores colour as blue, green, red, so bytes 1,2,3 must come out as r 3, g 2, b 1. A
		// 24-bit pixel gets alpha 255, a 32-bit pixel takes its fourth byte as alpha, and a 16-bit
		// depth must throw.
		Assert.Equal(new Color32(3, 2, 1, 255), TGALoader.LoadTGA(new MemoryStream(Tga(24, 1, 2, 3))).GetPixels32()[0]);
		Assert.Equal(new Color32(3, 2, 1, 4), TGALoader.LoadTGA(new MemoryStream(Tga(32, 1, 2, 3, 4))).GetPixels32()[0]);
		Assert.Throws<Exception>(() => TGALoader.LoadTGA(new MemoryStream(Tga(16, 1, 2))));
		// The file is deleted after the first Get. The second Get can then only succeed by
		// returning the same cached texture.
		File.WriteAllBytes(temp + "/a.tga", Tga(24, 1, 2, 3));
		Texture2D first = TextureCache.Get(temp + "/a.tga");
		File.Delete(temp + "/a.tga");
		Assert.Same(first, TextureCache.Get(temp + "/a.tga"));
	}

	/// <summary>
	/// Writes one vertex record of eight floats. Only the first float varies between vertices.
	/// </summary>
	static void Vertex(BinaryWriter w, float x)
	{
		foreach (float f in new[] { x, 0, 1, 0, 1, 0, 0, 1 })
			w.Write(f);
	}

	[Fact]
	public void TmlLoadsTriangleListsAndTexturedSubsets()
	{
		File.WriteAllBytes(temp + "/t.tga", Tga(24, 1, 2, 3));
		using (BinaryWriter w = new BinaryWriter(File.Create(temp + "/t.tml"))) {
			// The plain format is a vertex count, here 3, followed by the records. The mesh
			// indexes them 0,1,2 in order and stores x negated, so 2 becomes -2. Its texture is
			// the one-pixel t.tga written above.
			w.Write(1);
			for (int i = 0; i < 3; i++)
				Vertex(w, i);
		}
		GameObject plain = tmdl_load.LoadTML(temp + "/t.tml", true, true);
		Assert.Equal(new[] { 0, 1, 2 }, plain.GetComponent<MeshFilter>().sharedMesh.triangles);
		Assert.Equal(-2, plain.GetComponent<MeshFilter>().sharedMesh.vertices[2].x);
		Assert.Equal(1, plain.GetComponent<MeshRenderer>().material.mainTexture.width);
		Assert.NotNull(plain.GetComponent<MeshCollider>());
		// With both flags false, the loader builds the mesh object without a renderer or a
		// collider.
		GameObject bare = tmdl_load.LoadTML(temp + "/t.tml", false, false);
		Assert.Null(bare.GetComponent<MeshRenderer>());
		Assert.Null(bare.GetComponent<MeshCollider>());

		using (BinaryWriter w = new BinaryWriter(File.Create(temp + "/s.tml"))) {
			// A leading magic number selects the subset format. Next come a material count, and
			// for each material a length-prefixed texture name and an RGBA colour. Last come a
			// vertex count and the vertices, each preceded by its material index byte.
			w.Write(827084116);
			w.Write(2);
			foreach (byte shade in new byte[] { 10, 20 }) {
				w.Write("t.tga");
				w.Write(new byte[] { shade, shade, shade, 255 });
			}
			w.Write(6);
			for (int i = 0; i < 6; i++) {
				// i / 3 puts vertices 0 to 2 in subset 0 and vertices 3 to 5 in subset 1, giving
				// one triangle per submesh.
				w.Write((byte)(i / 3));
				Vertex(w, i);
			}
		}
		GameObject subsets = tmdl_load.LoadTML(temp + "/s.tml", true, true);
		Mesh mesh = subsets.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(new[] { 0, 1, 2 }, mesh.GetTriangles(0));
		Assert.Equal(new[] { 3, 4, 5 }, mesh.GetTriangles(1));
		Material[] mats = subsets.GetComponent<MeshRenderer>().materials;
		// Material 1's grey shade of 20 comes through as a colour channel of 20/255.
		Assert.Equal(20 / 255f, mats[1].color.r, 4);
		Assert.NotNull(mats[1].mainTexture);
		Assert.NotNull(subsets.GetComponent<MeshCollider>());
	}

	[Fact]
	public void TrackFilesGiveStartSlotsLightPathsAndDebugCubes()
	{
		Assert.Equal(new Vector3(3, 1, 2), Globals.GetTrackStartPositions("level1")[1]);
		Assert.Equal(0, Globals.GetTrackStartRotations("level1")[1]);
		Globals.dataPath = temp;
		Directory.CreateDirectory(temp + "/levels/t");
		// Only the first line for a name counts, so day is 1,2,3 and not 4,5,6. A fourth field is
		// dropped, and an unknown name gives the zero vector.
		File.WriteAllLines(temp + "/levels/t/light.txt", new[] { "day=1,2,3", "day=4,5,6", "night=7,8,9,255" });
		Assert.Equal(new Vector3(1, 2, 3), Globals.GetTrackLight("t", "day"));
		Assert.Equal(new Vector3(7, 8, 9), Globals.GetTrackLight("t", "night"));
		Assert.Equal(Vector3.zero, Globals.GetTrackLight("t", "dusk"));
		Vector3[] path = Globals.pathFromFile(Scene.Data + "/levels/level1/races/path1.txt");
		Assert.Equal(new[] { new Vector3(-2, 1, 28), new Vector3(28, 1, 30), new Vector3(30, 1, 0), new Vector3(0, 1, -2) }, path);
		Globals.DebugVec3Path(path);
		// Debug cubes are numbered from 1, so the fourth path point becomes PathDebug4.
		Assert.Equal(path[3], Host.Find("PathDebug4").transform.position);
	}
}
