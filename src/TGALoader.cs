/*
 * Decodes a TGA image into a Unity Texture2D, either from a file path or from an open stream. The
 * path overload opens the file and passes the stream to the stream overload. That overload reads a
 * fixed header layout, reads every pixel as 3 or 4 bytes, and uploads the whole array at once.
 * Disposing the BinaryReader also closes the stream it wraps.
 */
using System.IO;
using UnityEngine;

public static class TGALoader {
    public static Texture2D LoadTGA(string fileName) {
        Debug.Log("Loading resource : " + fileName);
        using (var imageFile = File.OpenRead(fileName)) {
            return LoadTGA(imageFile);
        }
    }

    public static Texture2D LoadTGA(Stream TGAStream) {
        using (var reader = new BinaryReader(TGAStream)) {
            // Skip some header info we don't care about.
            reader.BaseStream.Seek(12, SeekOrigin.Begin);

            // BinaryReader reads little-endian, so bytes 12-13 give the width and 14-15 the
            // height, and byte 16 gives the bits per pixel; pixel data starts at byte 18.
            short width = reader.ReadInt16();
            short height = reader.ReadInt16();
            int bitDepth = reader.ReadByte();

            // Skip a byte of header information we don't care about.
            reader.BaseStream.Seek(1, SeekOrigin.Current);

            Texture2D tex = new Texture2D(width, height);
            // One entry per pixel: a 4x2 image needs 8 entries, read as 32 bytes at 32-bit or 24
            // bytes at 24-bit.
            Color32[] pulledColors = new Color32[width * height];

            if (bitDepth == 32) {
                for (int i = 0; i < width * height; i++) {
                    byte red = reader.ReadByte();
                    byte green = reader.ReadByte();
                    byte blue = reader.ReadByte();
                    byte alpha = reader.ReadByte();

                    // The first byte of each pixel lands in the blue channel and the third in red,
                    // so file order B,G,R,A becomes Color32 R,G,B,A whatever the local variable
                    // names say.
                    pulledColors[i] = new Color32(blue, green, red, alpha);
                }
            } else if (bitDepth == 24) {
                for (int i = 0; i < width * height; i++) {
                    byte red = reader.ReadByte();
                    byte green = reader.ReadByte();
                    byte blue = reader.ReadByte();

                    // 24-bit pixels carry no alpha, so each one becomes fully opaque.
                    pulledColors[i] = new Color32(blue, green, red, 255);
                }
            } else {
                throw new System.Exception("TGA texture had non 32/24 bit depth.");
            }

            // SetPixels32 fills rows starting at the bottom-left, so the first width entries
            // become the lowest row; Apply then uploads the pixels to the GPU.
            tex.SetPixels32(pulledColors);
            tex.Apply();

            return tex;
        }
    }
}
