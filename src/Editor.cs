using UnityEngine;
using UnityEditor;
/// <summary>
/// These menu items appear under NorriLix/Create in the editor menu bar.
/// </summary>
public class Editor
{
    ///<summary>
    /// Some editor scripts for the folder structure
    ///</summary>

    
    
    // Folder structure generater
    
    [MenuItem("NorriLix/Create/Folder Structure")]
    static void CreateFolderStructure()
    {
     
    }
    
    // Materials generater
    
    [MenuItem("NorriLix/Create/Material")]
    static void CreateMaterial()
    {
        Debug.Log("Material created");
    }
    
    // Prefab generater
    
    [MenuItem("NorriLix/Create/Empty Prefab")]
    static void CreateEmptyPrefab()
    {
        Debug.Log("Prefab created");
    }
}
