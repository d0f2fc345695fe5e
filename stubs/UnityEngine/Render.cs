// Stand-in for the Unity 4 engine: meshes, materials, textures, lights and cameras as plain holders.
// Nothing is drawn.
using System;

namespace UnityEngine
{
	public enum LightType { Spot, Directional, Point }
	public enum LightShadows { None, Hard, Soft }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector3[] normals = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public int[] triangles = new int[0];
		int[][] submeshes = new int[1][];

		public int subMeshCount {
			get { return submeshes.Length; }
			set { Array.Resize(ref submeshes, value); }
		}

		public void SetTriangles(int[] indices, int submesh)
		{
			foreach (int i in indices)
				if (i < 0 || i >= vertices.Length)
					throw new ArgumentException("Triangle index out of range: " + i);
			submeshes[submesh] = indices;
		}

		public int[] GetTriangles(int submesh) { return submesh == 0 && submeshes[0] == null ? triangles : submeshes[submesh]; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Never null: any name gives a new shader, whereas Unity returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			pixels = new Color32[width * height];
		}

		public void SetPixels32(Color32[] colors) { pixels = (Color32[])colors.Clone(); }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }
		public void Apply() { }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;

		public Material(Shader shader) { this.shader = shader; }

		public void SetTexture(string propertyName, Texture texture)
		{
			// Other property names are dropped, whereas a Unity material also keeps textures for
			// its shader's other properties.
			if (propertyName == "_MainTex")
				mainTexture = texture;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	public class Renderer : Component
	{
		public Material[] materials = new Material[0];

		Renderer owner;

		// As in Unity, the first read gives this renderer its own copy of the material.
		public Material material {
			get {
				if (owner != this && materials.Length > 0) {
					materials = (Material[])materials.Clone();
					materials[0] = (Material)materials[0].Copy();
					owner = this;
				}
				return materials.Length > 0 ? materials[0] : null;
			}
			set { materials = new Material[] { value }; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public LightShadows shadows;
		public float shadowStrength = 1, shadowBias = 0.05f;
	}

	public class Camera : Behaviour
	{
		// The camera on the active object tagged "MainCamera".
		public static Camera main {
			get {
				foreach (GameObject g in Host.objects)
					if (g.CompareTag("MainCamera") && g.activeInHierarchy && g.GetComponent<Camera>() != null)
						return g.GetComponent<Camera>();
				return null;
			}
		}
	}

	public class GUIText : Behaviour
	{
		public string text = string.Empty;
	}
}
