// Stand-in for the Unity 4 engine: audio clips and sources. Nothing is heard: what a source plays is
// recorded for the host.
using System.IO;

namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1, pitch = 1, minDistance = 1, maxDistance = 500;
		public void Play()
		{
			Host.sounds.Add(name + ": " + (clip == null ? "nothing" : clip.name));
		}

		public void PlayOneShot(AudioClip oneShot) { Host.sounds.Add(name + ": " + (oneShot == null ? "nothing" : oneShot.name)); }
	}

	// Reads the file of a file:// URL at once.
	public class WWW
	{
		public bool isDone = true;
		public AudioClip audioClip;

		public WWW(string url)
		{
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			File.ReadAllBytes(path);
			audioClip = new AudioClip { name = Path.GetFileNameWithoutExtension(path) };
		}
	}
}
