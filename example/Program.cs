// Unity's part, no more: makes a scene as its scene file would, then plays it on the engine's
// stand-in, one frame per line of standard input. Run it from data/:
//   dotnet run --project ../example -- SCENE [name=value ...]
// SCENE is race, editor, vehicledebug or aguitest. Each input line holds KeyCode names pressed in
// that frame, Horizontal=x and Vertical=x (held until changed), click=x,y and type=text.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		if (args.Length == 0) {
			Console.WriteLine("usage: SCENE [name=value ...]   SCENE: race, editor, vehicledebug or aguitest");
			return 1;
		}
		// As the menu would: the data path, then the choices.
		Globals.GetDataPath();
		foreach (string arg in args) {
			int eq = arg.IndexOf('=');
			if (eq < 0)
				continue;
			string value = arg.Substring(eq + 1);
			switch (arg.Substring(0, eq)) {
				case "track": Globals.track = value; break;
				case "vehicle": Globals.vehicle = value; break;
				case "race": Globals.race = value; break;
				case "tod": Globals.tod = value; break;
				case "gravshift": Globals.gravshift = Convert.ToBoolean(value); break;
				case "MULTIPLAYER": Globals.MULTIPLAYER = Convert.ToBoolean(value); break;
				case "players":
					List<PhotonPlayer> players = new List<PhotonPlayer>();
					foreach (string body in value.Split(',')) {
						PhotonPlayer p = new PhotonPlayer(players.Count == 0);
						p.customProperties["vehicle"] = body;
						players.Add(p);
					}
					PhotonNetwork.playerList = players.ToArray();
					PhotonNetwork.connected = true;
					break;
			}
		}

		GameObject cam = new GameObject("Main Camera", typeof(Camera), typeof(AudioSource));
		cam.tag = "MainCamera";
		switch (args[0]) {
			case "race":
				GameObject skid = new GameObject("Skid Mark", typeof(MeshRenderer), typeof(SkidTrail));
				skid.GetComponent<MeshRenderer>().material = new Material(Shader.Find("Diffuse"));
				Host.Prefab(skid);
				cam.AddComponent<RaceSceneInit>().skidPrefab = skid.transform;
				break;
			case "editor": cam.AddComponent<TrackEdit>(); break;
			case "vehicledebug": cam.AddComponent<VehicleDebugInit>(); break;
			case "aguitest": cam.AddComponent<AGUITEST>(); break;
			default:
				Console.WriteLine("unknown scene " + args[0]);
				return 1;
		}

		string line;
		while ((line = Console.ReadLine()) != null) {
			foreach (string token in line.Split(' ', StringSplitOptions.RemoveEmptyEntries)) {
				int eq = token.IndexOf('=');
				string key = eq < 0 ? token : token.Substring(0, eq);
				string value = eq < 0 ? string.Empty : token.Substring(eq + 1);
				if (key == "Horizontal" || key == "Vertical") {
					Host.axes[key] = float.Parse(value, CultureInfo.InvariantCulture);
				} else if (key == "click") {
					string[] xy = value.Split(',');
					Host.click = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
				} else if (key == "type") {
					Host.typed = value;
				} else {
					Host.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), key));
				}
			}
			Host.sounds.Clear();
			Host.Frame();
			foreach (string sound in Host.sounds)
				Console.WriteLine("[" + Host.frameCount + "] sound " + sound);
			if (Host.requestedLevel != null) {
				Console.WriteLine("[" + Host.frameCount + "] LoadLevel " + Host.requestedLevel);
				break;
			}
		}

		Console.WriteLine("screen:");
		foreach (GUICall call in Host.gui)
			Console.WriteLine("  " + call);
		Console.WriteLine("scene:");
		foreach (GameObject root in Host.Roots())
			Console.WriteLine("  " + root.name + (root.activeSelf ? " " : " (inactive) ") + root.transform.position);
		return 0;
	}
}
