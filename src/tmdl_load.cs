/*
 * Builds a GameObject with a mesh, materials and an optional collider from a binary model file.
 * The first int32 selects the layout. A fixed marker value means a subset layout, with a texture
 * and color per subset and a subset byte per vertex. Any other value is read as a triangle count
 * for a single-material, unindexed list. Each vertex record is eight floats (position, normal,
 * UV), with x and z of position and normal negated on read.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;


public class tmdl_load : MonoBehaviour
{
    /// <summary>
    /// loadTexture is consulted only in the plain layout; the subset layout always builds
    /// materials.
    /// </summary>
    public static GameObject LoadTML(string TMLpath, bool addBound = false,bool loadTexture = true)
    {
        GameObject GameObj = new GameObject("TMLMesh");
        Mesh mesh = new Mesh();

        // Determine file directory name.
        FileInfo FI = new FileInfo(TMLpath);
    
        // Open file for reading.
    
        using (BinaryReader R = new BinaryReader(File.OpenRead(TMLpath)))
        {
            mesh.name = "TMLModel";

            // Either the format marker or, for the plain layout, the triangle count.
            int ModelType = R.ReadInt32();

            if (ModelType == 827084116)
            {

                List<Vector3> Verts = new List<Vector3>();
                List<Vector3> Normals = new List<Vector3>();
                List<Vector2> UVs = new List<Vector2>();
                List<int> Tri = new List<int>();

                List<Material> Mats = new List<Material>();

                int Subsets = R.ReadInt32();

                // Set before any SetTriangles call so every subset number is a valid submesh
                // index.
                mesh.subMeshCount = Subsets;

                for (int i = 0; i < Subsets; i++)
                {
                    string TexName = R.ReadString();
                    byte Red = R.ReadByte();
                    byte Green = R.ReadByte();
                    byte Blue = R.ReadByte();
                    byte Alpha = R.ReadByte();

                    // Materials are kept in subset order, so Mats[k] draws submesh k through the
                    // renderer's material array.
                    Material Mat = new Material(Shader.Find("Diffuse"));
                    Mat.color = new Color32(Red, Green, Blue, Alpha);
                    Mat.SetTexture("_MainTex", TextureCache.Get(FI.Directory.FullName + @"/" + TexName));

                    Mats.Add(Mat);
                }

                // Counts vertex records, each preceded by its subset byte; every record becomes
                // one index equal to its position, so each subset's records must be stored
                // contiguously.
                int TrisCount = R.ReadInt32();

                byte SubsetNo = 0;
                for (int i = 0; i < TrisCount; i++)
                {
                    byte SubsetByte = R.ReadByte();

                    // A changed subset byte flushes the indices gathered so far to the previous
                    // submesh before the new record is read; the last record is read first and
                    // then flushed. Example: bytes 0,0,1,1 give submesh 0 indices 0,1 and submesh
                    // 1 indices 2,3.
                    if (SubsetByte != SubsetNo || i == TrisCount - 1)
                    {
                        if (i == TrisCount - 1)
                        {
                            Verts.Add(new Vector3(R.ReadSingle() * -1, R.ReadSingle(), R.ReadSingle() * -1));
                            Normals.Add(new Vector3(R.ReadSingle() * -1, R.ReadSingle(), R.ReadSingle() * -1));
                            UVs.Add(new Vector2(R.ReadSingle(), R.ReadSingle()));
                            Tri.Add(i);
                        }
    
                        // Vertices are reassigned at every flush because SetTriangles rejects
                        // indices beyond the mesh's current vertex count.
                        mesh.vertices = Verts.ToArray();
                        mesh.normals = Normals.ToArray();
                        mesh.uv = UVs.ToArray();

                        mesh.SetTriangles(Tri.ToArray(), SubsetNo);
                        Tri.Clear();

                        SubsetNo = SubsetByte;

                        // The last record was already read above, so the shared read below is
                        // skipped.
                        if (i == TrisCount - 1)
                            continue;
                    }

                    Verts.Add(new Vector3(R.ReadSingle() * -1, R.ReadSingle(), R.ReadSingle() * -1));
                    Normals.Add(new Vector3(R.ReadSingle() * -1, R.ReadSingle(), R.ReadSingle() * -1));
                    UVs.Add(new Vector2(R.ReadSingle(), R.ReadSingle()));
                    Tri.Add(i);
                }
            
                GameObj.AddComponent < MeshFilter > ();
                GameObj.GetComponent < MeshFilter > ().sharedMesh = mesh;

                GameObj.AddComponent < MeshRenderer > ();
                GameObj.GetComponent < MeshRenderer > ().materials = Mats.ToArray();

                if (addBound)
                {
                    GameObj.AddComponent < MeshCollider > ();
                    GameObj.GetComponent < MeshCollider > ().sharedMesh = mesh;
                }
    
                // Return the TMLModel :D!

                return GameObj;
            }
            else
            {
                List<Vector3> Verts = new List<Vector3>();
                List<Vector3> Normals = new List<Vector3>();
                List<Vector2> UVs = new List<Vector2>();

                // Three vertex records per triangle, so 2 triangles mean 6 records read and
                // indices 0 to 5.
                ModelType = ModelType * 3;

                for (int i = 0; i < ModelType; i++)
                {
                    Verts.Add(new Vector3(R.ReadSingle() * -1, R.ReadSingle(), R.ReadSingle() * -1));
                    Normals.Add(new Vector3(R.ReadSingle() * -1, R.ReadSingle(), R.ReadSingle() * -1));
                    UVs.Add(new Vector2(R.ReadSingle(), R.ReadSingle()));
                }
    
                List<int> Tri = new List<int>();

                // Every consecutive triple of records forms one triangle.
                for (int i = 0; i < ModelType; i += 3)
                {
                    Tri.Add(i);
                    Tri.Add(i + 1);
                    Tri.Add(i + 2);
                }
            
                mesh.vertices = Verts.ToArray();
                mesh.normals = Normals.ToArray();
                mesh.uv = UVs.ToArray();

                mesh.triangles = Tri.ToArray();
            
                GameObj.AddComponent < MeshFilter > ();
                GameObj.GetComponent < MeshFilter > ().sharedMesh = mesh;

                if (loadTexture)
                {

                    Material Mat = new Material(Shader.Find("Diffuse"));
                    // The texture path is the model path with its extension swapped for .tga, e.g.
                    // C:/m/car.bin becomes C:/m/car.tga.
                    Mat.SetTexture("_MainTex", TextureCache.Get(FI.FullName.Replace(FI.Extension, string.Empty) + ".tga"));

                    GameObj.AddComponent < MeshRenderer > ();
                    GameObj.GetComponent < MeshRenderer > ().material = Mat;

                }

                if (addBound)
                {

                    GameObj.AddComponent < MeshCollider > ();
                    GameObj.GetComponent < MeshCollider > ().sharedMesh = mesh;

                }

                // Return the TMLModel :D!

                return GameObj;
            }
            
        }
    }
}
