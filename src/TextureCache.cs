/*
 * Returns the texture for a file path, loading it through TGALoader on first request; texnames and
 * textures are parallel lists, so a path's index in one finds its texture in the other.
 */
using System.Collections.Generic;
using UnityEngine;

public class TextureCache : MonoBehaviour {
    public static List<Texture2D> textures = new List<Texture2D>();

    public static List<string> texnames = new List<string>();

    public static Texture2D Get(string name) {
        if (texnames.Contains(name)) {
            return textures[texnames.IndexOf(name)];
        }

        var tex = TGALoader.LoadTGA(name);
        textures.Add(tex);
        texnames.Add(name);

        return tex;
    }
}
