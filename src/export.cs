/*
 * Dumps every transform under this object, itself included, to a text file when the scene starts.
 * Each line holds a name, world position, Euler rotation and local scale, separated by commas.
 */
using System;
using UnityEngine;


public class export : MonoBehaviour
{
    /// <summary>
    /// Bound writes each collider's mesh name to a randomly numbered file; Track writes object
    /// names to a fixed file.
    /// </summary>
    public ExportMode mode;

    public enum ExportMode { Track, Bound };

    void Start()
    {
        string MainData = string.Empty;

        foreach (Transform T in gameObject.GetComponentsInChildren<Transform>())
        {
            GameObject Obj = T.gameObject;

            try
            {
                if (mode == ExportMode.Bound)
                {
                    // Objects lacking a MeshCollider or its mesh throw here, and the catch skips
                    // them.
                    var collider = Obj.GetComponent<MeshCollider>();

                    MainData += collider.sharedMesh.name + "," 
                                    + T.position.x + "," + T.position.y + "," + T.position.z + ","
                                    + T.rotation.eulerAngles.x + "," + T.rotation.eulerAngles.y + "," + T.rotation.eulerAngles.z + ","
                                    + T.localScale.x + "," + T.localScale.y + "," + T.localScale.z + "\n";
                }
                else
                {
                    MainData += Obj.name + "," 
                                + T.position.x + "," + T.position.y + "," + T.position.z + ","
                                + T.rotation.eulerAngles.x+ "," + T.rotation.eulerAngles.y + "," + T.rotation.eulerAngles.z + ","
                                + T.localScale.x + "," + T.localScale.y+ "," + T.localScale.z + "\n";
                }
            }
            catch (Exception)
            {
                continue;
            }
        }

        // Write out to file.

        if (mode == ExportMode.Bound)
        {
        
            // Range with integer bounds excludes the maximum, so the suffix runs from 1 to 99;
            // paths are relative to the working directory.
            System.IO.File.WriteAllText("objectdump-bnd"
                + UnityEngine.Random.Range(1, 100) 
                + ".txt", MainData);
    
        }
        else
        {
    
            // Overwritten on every run.
            System.IO.File.WriteAllText("objectdump.txt", MainData);
    
        }
        
    }
}
