/*
 * Runs a grid-based track editor. Start reads a model catalog from editor/models.txt, Update moves
 * one preview piece with the keyboard and places or deletes copies of it, and OnGUI exports the
 * placed copies as a level folder. The catalog lists models, boundModelNames, boundOffsets and
 * aiPieces share one index per catalog line. cModel selects that index, and placedModelOffsets
 * records it for each placed piece. Export uses the recorded index to find each piece's boundary
 * model, offset and AI flag, and writes the files in placement order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// placedModels, placedPositions and placedModelOffsets are parallel: index i in each describes the
/// same placed piece, so every add and remove must touch all three at the same index.
/// </summary>
public class TrackEdit : MonoBehaviour {
    private GameObject currentTrackObject;

    /// <summary>
    /// Catalog prefabs, one per models.txt line; each one stays inactive except the one held in
    /// currentTrackObject.
    /// </summary>
    private readonly List<GameObject> models = new List<GameObject>();

    private readonly List<string> boundModelNames = new List<string>();

    private readonly List<Vector3> boundOffsets = new List<Vector3>();

    private readonly List<GameObject> placedModels = new List<GameObject>();

    /// <summary>
    /// Catalog index of each placed piece, copied from cModel when the piece is placed.
    /// </summary>
    private readonly List<int> placedModelOffsets = new List<int>();

    /// <summary>
    /// Used to find the piece under the cursor by exact position match.
    /// </summary>
    private readonly List<Vector3> placedPositions = new List<Vector3>();

    private int cModel;

    /// <summary>
    /// Halved in Start, so each PageUp or PageDown step is about 2.707 units.
    /// </summary>
    private float heightIncrement = 5.413867f;

    private AudioClip up;

    private AudioClip down;

    private AudioClip move;

    private AudioClip place;

    private AudioClip error;

    /// <summary>
    /// Length of one arrow-key step along x or z.
    /// </summary>
    private float tileSize = 14f;

    /// <summary>
    /// Generated once per session and used as the export folder name.
    /// </summary>
    private Guid TrackUID;

    private bool genAI;

    /// <summary>
    /// Per catalog line, whether pieces of that model add an AI waypoint at export.
    /// </summary>
    private readonly List<bool> aiPieces = new List<bool>();

    private string trackName = string.Empty;

    /// <summary>
    /// Raw text of the powerup chance field, parsed only when Export is pressed.
    /// </summary>
    private string pc = "0.1";

    /// <summary>
    /// Main Menu clicks counted within the current one-second window.
    /// </summary>
    private int mmclicks;

    private float clickTimer;

    // Use this for initialization
    private void Start() {
        TrackUID = Guid.NewGuid();

        heightIncrement /= 2;

        up = Globals.LoadAudioFile(Globals.dataPath + "/editor/height-up.wav", true);
        down = Globals.LoadAudioFile(Globals.dataPath + "/editor/height-down.wav", true);
        move = Globals.LoadAudioFile(Globals.dataPath + "/editor/move.wav", true);
        place = Globals.LoadAudioFile(Globals.dataPath + "/editor/place.wav", true);
        error = Globals.LoadAudioFile(Globals.dataPath + "/editor/error.wav", true);

        // Each line is comma-separated: field 0 is the model name, 2 the boundary model name, 3-5
        // the scale, 6-8 the boundary offset and 9 the AI flag; field 1 is not read. A line with
        // fewer than ten fields throws, and the numbers are parsed with the current culture.
        var lines = File.ReadAllLines(Globals.dataPath + "/editor/models.txt");

        foreach (var line in lines) {
            var name = line.Split(',')[0];

            var pref = tmdl_load.LoadTML(Globals.dataPath + "/editor/models/" + name + ".tml", false, true);
            // The catalog prefab stays hidden until it becomes the cursor piece.
            pref.SetActive(false);
            pref.name = name;

            var boundModelName = line.Split(',')[2];
            boundModelNames.Add(boundModelName);

            var scaleX = Convert.ToSingle(line.Split(',')[3]);
            var scaleY = Convert.ToSingle(line.Split(',')[4]);
            var scaleZ = Convert.ToSingle(line.Split(',')[5]);

            var offsetX = Convert.ToSingle(line.Split(',')[6]);
            var offsetY = Convert.ToSingle(line.Split(',')[7]);
            var offsetZ = Convert.ToSingle(line.Split(',')[8]);

            var ai = Convert.ToBoolean(line.Split(',')[9]);

            aiPieces.Add(ai);

            boundOffsets.Add(new Vector3(offsetX, offsetY, offsetZ));

            pref.transform.localScale = new Vector3(scaleX, scaleY, scaleZ);

            models.Add(pref);
        }

        // Needs at least one catalog line; an empty models.txt makes models[0] throw.
        currentTrackObject = models[0];
        currentTrackObject.SetActive(true);
    }

    private void OnGUI() {
        if (genAI) {
            GUI.Box(new Rect(0, Screen.height - 256, 225, 128), "Note: Unless your track was created\n perfectly and sequentially, with no\n deleted pieces, AI will not work at all.");
        }

        // Every control is laid out upward from the bottom-left corner of the screen.
        GUI.Box(new Rect(0, Screen.height - 128, 225, 128), string.Empty);

        genAI = GUI.Toggle(new Rect(2, Screen.height - 126, 220, 22), genAI, "Generate AI (buggy)");

        GUI.Label(new Rect(2, Screen.height - 108, 220, 22), "Track Name");
        trackName = GUI.TextField(new Rect(2, Screen.height - 86, 220, 22), trackName);

        GUI.Label(new Rect(2, Screen.height - 64, 220, 22), "Powerup chance (0.1 = every 10 pieces)");
        pc = GUI.TextField(new Rect(2, Screen.height - 42, 220, 22), pc);

        if (GUI.Button(new Rect(2, Screen.height - 20, 64, 18), "Export")) {
            var assigned = TrackUID.ToString();
            // Parsed at export time, before the folder is made; non-numeric text throws. With
            // 0.25, every fourth piece gets a pickup.
            var powerupChance = Convert.ToSingle(pc);

            // The folder name comes from TrackUID, set once in Start, so only the first Export in
            // a session writes anything. The start positions need two placed pieces.
            if (placedModels.Count > 1 && !Directory.Exists(Globals.dataPath + "/levels/" + assigned)) {
                var folder = Globals.dataPath + "/levels/" + assigned + "/";
                Directory.CreateDirectory(folder);

                var levelFileContents = string.Empty;
                var boundaryFileContents = string.Empty;
                var powerupFileContents = string.Empty;

                // ind advances in step with the foreach over placedModels, so it indexes
                // placedModelOffsets at the same piece.
                var ind = 0;
                float powerupProgress = 0;
                var powerupIndex = 0;
                string[] powerupTemplates =
                {
                    "points100,%pos%,0,0,0,1,1,1,Dollar", "repair,%pos%,0,0,0,0.01,0.01,0.01,Health",
                };

                // Lists each model and boundary model used exactly once, so each file is copied
                // into the level folder a single time.
                var includedModelNames = new List<string>();

                var aiWPs = string.Empty;

                foreach (var md in placedModels) {
                    var pos = md.transform.position;
                    var rot = md.transform.eulerAngles;
                    var scale = md.transform.localScale;

                    var offset = boundOffsets[placedModelOffsets[ind]];
                    var boundName = boundModelNames[placedModelOffsets[ind]];

                    var ai = aiPieces[placedModelOffsets[ind]];

                    var name = md.name;

                    if (!includedModelNames.Contains(name)) {
                        includedModelNames.Add(name);
                    }

                    if (!includedModelNames.Contains(boundName)) {
                        includedModelNames.Add(boundName);
                    }

                    // One line per piece: name, world position, Euler angles and local scale.
                    levelFileContents += md.name + "," + pos.x + "," + pos.y + "," + pos.z + "," + rot.x + "," + rot.y
                        + "," + rot.z + "," + scale.x + "," + scale.y + "," + scale.z + "\n";

                    // Uses the boundary model name and adds the catalog offset on world axes,
                    // without turning it by the piece's rotation; for example, a piece at
                    // (14,0,28) with offset (0,1,0) gives a boundary at (14,1,28).
                    boundaryFileContents += boundName + "," + (pos.x + offset.x) + "," + (pos.y + offset.y) + ","
                        + (pos.z + offset.z) + "," + rot.x + "," + rot.y + "," + rot.z + "," + scale.x + "," + scale.y
                        + "," + scale.z + "\n";

                    // Waypoints skip the first piece and any model whose catalog AI flag is false.
                    if (genAI && ind > 0 && ai) {
                        aiWPs += string.Empty + pos.x + "," + pos.y + "," + pos.z + "\n";
                    }

                    // The chance accumulates only while AI generation is on, so exporting without
                    // it writes an empty powerups.txt. With a chance of 0.5, the second, fourth
                    // and sixth pieces get a Dollar, a Health and a Dollar pickup.
                    if (genAI) {
                        powerupProgress += powerupChance;
                    }

                    // Pickups alternate between the two templates and sit 0.5 above the piece.
                    if (powerupProgress >= 1) {
                        var cmd = powerupTemplates[powerupIndex];
                        var _pos = string.Empty + pos.x + "," + (pos.y + 0.5f) + "," + pos.z;

                        cmd = cmd.Replace("%pos%", _pos);

                        powerupFileContents += cmd + "\n";

                        powerupIndex++;
                        if (powerupIndex > 1) {
                            powerupIndex = 0;
                        }

                        // Resetting to 0 drops any excess. With a chance of 0.3, the progress
                        // reaches 1.2 on the fourth piece and starts over, so a pickup appears
                        // every fourth piece.
                        powerupProgress = 0;
                    }

                    ind++;
                }

                // A missing .tml makes File.Copy throw partway through, after the folder already
                // exists; .tga textures are optional.
                foreach (var mdl in includedModelNames) {
                    File.Copy(
                        Globals.dataPath + "/editor/models/" + mdl + ".tml", Globals.dataPath + "/levels/" + assigned + "/" + mdl + ".tml");

                    if (File.Exists(Globals.dataPath + "/editor/models/" + mdl + ".tga")) {
                        File.Copy(
                            Globals.dataPath + "/editor/models/" + mdl + ".tga", Globals.dataPath + "/levels/" + assigned + "/" + mdl + ".tga");
                    }
                }

                var trackInfo = "track_name=" + trackName + "\ntrack_description=User-generated Micro Car Racing level";

                // Reads pieces 0 and 1, which the check above makes sure of.
                var startRotation =
                    Quaternion.FromToRotation(placedModels[0].transform.position, placedModels[1].transform.position).eulerAngles.y;
                startRotation += 90;

                // The first start position is piece 1 with that heading.
                var spf = string.Empty + placedModels[1].transform.position.x + "," + placedModels[1].transform.position.y + "," + placedModels[1].transform.position.z + "," + startRotation;

                // AI generation adds a circuit race whose checkpoints file is the waypoint list
                // built above, plus a second start position at piece 0.
                if (genAI) {
                    trackInfo += "\nraces=circuit0";

                    var raceContents = "type=circuit\nname=Base Circuit\nlaps=4\ncheckpoints=checkpoints1\nai=truck,checkpoints1,1\nreward=0";

                    var raceFolder = Globals.dataPath + "/levels/" + assigned + "/races/";

                    Directory.CreateDirectory(raceFolder);

                    File.WriteAllText(raceFolder + "circuit0.txt", raceContents);
                    File.WriteAllText(raceFolder + "checkpoints1.txt", aiWPs);

                    spf += "\n" + placedModels[0].transform.position.x + "," + placedModels[0].transform.position.y + ","
                        + placedModels[0].transform.position.z + "," + startRotation;
                }

                File.WriteAllText(folder + "track.txt", levelFileContents);
                File.WriteAllText(folder + "boundaries.txt", boundaryFileContents);
                File.WriteAllText(folder + "powerups.txt", powerupFileContents);
                File.WriteAllText(folder + "startpositions.txt", spf);
                // Every exported level gets this same fixed lighting line.
                File.WriteAllText(folder + "light.txt", "day=33.43838,204.7007,347.9066,255,255,255,1");

                File.WriteAllText(folder + "info.txt", trackInfo);

                File.Copy(Globals.dataPath + "/editor/preview.tga", folder + "preview.tga");
            }
        }

        // Scene 0 loads only on a second click while mmclicks is still 1, that is, before Update's
        // one-second reset clears it.
        if (GUI.Button(new Rect(159, Screen.height - 20, 64, 18), "Main Menu")) {
            if (mmclicks == 1) {
                Application.LoadLevel(0);
            }

            mmclicks++;
        }
    }

    /// <summary>
    /// Swaps which catalog prefab serves as the cursor; only the position carries over, so the
    /// newly shown piece keeps the rotation it had when last used.
    /// </summary>
    private void UpdateModel() {
        var pos = currentTrackObject.transform.position;
        currentTrackObject.SetActive(false);
        currentTrackObject = models[cModel];
        currentTrackObject.SetActive(true);
        currentTrackObject.transform.position = pos;
    }

    private Vector3 Add(Vector3 v1, Vector3 v2) {
        return new Vector3(v1.x + v2.x, v1.y + v2.y, v1.z + v2.z);
    }

    // Update is called once per frame
    private void Update() {
        // The timer runs continuously and resets every second regardless of clicks, so both Main
        // Menu clicks must fall in the same window.
        clickTimer += Time.deltaTime;

        if (clickTimer >= 1) {
            mmclicks = 0;
            clickTimer = 0;
        }

        // Point/"move" the camera
        camera.gameObject.transform.position = new Vector3(currentTrackObject.transform.position.x - 30, currentTrackObject.transform.position.y + 55, currentTrackObject.transform.position.z - 30);

        camera.gameObject.transform.LookAt(currentTrackObject.transform.position);

        // ] and [ step through the catalog with wraparound; with 5 models, ] from index 4 goes to
        // 0 and [ from 0 goes to 4.
        if (Input.GetKeyUp(KeyCode.RightBracket)) {
            cModel++;
            if (cModel == models.Count) {
                cModel = 0;
            }

            UpdateModel();
        }

        if (Input.GetKeyUp(KeyCode.LeftBracket)) {
            cModel--;
            if (cModel < 0) {
                cModel = models.Count - 1;
            }

            UpdateModel();
        }

        // Home and End turn the cursor a quarter turn about its local y axis.
        if (Input.GetKeyUp(KeyCode.Home)) {
            currentTrackObject.transform.Rotate(new Vector3(0, 90, 0));
        }

        if (Input.GetKeyUp(KeyCode.End)) {
            currentTrackObject.transform.Rotate(new Vector3(0, -90, 0));
        }

        if (Input.GetKeyUp(KeyCode.UpArrow)) {
            audio.PlayOneShot(move);
            currentTrackObject.transform.position = Add(currentTrackObject.transform.position, new Vector3(0, 0, tileSize));
        }

        if (Input.GetKeyUp(KeyCode.DownArrow)) {
            audio.PlayOneShot(move);
            currentTrackObject.transform.position = Add(currentTrackObject.transform.position, new Vector3(0, 0, tileSize * -1));
        }

        if (Input.GetKeyUp(KeyCode.RightArrow)) {
            audio.PlayOneShot(move);
            currentTrackObject.transform.position = Add(currentTrackObject.transform.position, new Vector3(tileSize, 0, 0));
        }

        // Removes the piece from all three placed lists at the same index so they stay aligned;
        // later pieces shift down one, so export order stays placement order with the gap closed.
        if (Input.GetKeyUp(KeyCode.Delete) && placedPositions.Contains(currentTrackObject.transform.position)) {
            var ind = placedPositions.IndexOf(currentTrackObject.transform.position);

            placedPositions.RemoveAt(ind);

            var md = placedModels[ind];
            placedModels.RemoveAt(ind);
            placedModelOffsets.RemoveAt(ind);
            Destroy(md);
        }

        // Only one piece may occupy a given position; pressing Return there again just plays the
        // error sound.
        if (Input.GetKeyUp(KeyCode.Return)) {
            if (placedPositions.Contains(currentTrackObject.transform.position)) {
                audio.PlayOneShot(error);
            } else {
                // The copy takes the cursor's position, rotation, scale and active state.
                var newInst = (GameObject)Instantiate(currentTrackObject);
                placedPositions.Add(newInst.transform.position);
                placedModels.Add(newInst);
                placedModelOffsets.Add(cModel);

                // Instantiate appends "(Clone)" to the name; restoring the catalog name matters
                // because export uses it as the model file name.
                newInst.name = currentTrackObject.name;

                audio.PlayOneShot(place);
            }
        }

        if (Input.GetKeyUp(KeyCode.PageUp)) {
            audio.PlayOneShot(up);
            currentTrackObject.transform.position = Add(currentTrackObject.transform.position, new Vector3(0, heightIncrement, 0));
        }

        if (Input.GetKeyUp(KeyCode.PageDown)) {
            audio.PlayOneShot(down);
            currentTrackObject.transform.position = Add(currentTrackObject.transform.position, new Vector3(0, heightIncrement * -1, 0));
        }

        if (Input.GetKeyUp(KeyCode.LeftArrow)) {
            audio.PlayOneShot(move);
            currentTrackObject.transform.position = Add(currentTrackObject.transform.position, new Vector3(tileSize * -1, 0, 0));
        }
    }
}
