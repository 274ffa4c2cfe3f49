using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using SimpleJSON;

/*
We are 100% relying on the Json system for Serializing, making adding properties to scripts super easy,
and letting C# just sort itself out. This class handles loading and saving Json files.
*/

public class SaveManager
{
    /// <summary>
    /// Evaluated once when the class is first touched, so it always points at the persistent data
    /// folder under the file name SaveFile.
    /// </summary>
    private static string m_savePath = Application.persistentDataPath + "/SaveFile";

    //Delegate containers - these are content placeholders for both the load and save functions.
    private static Dictionary<string, SaveDelegate> m_saveDelegate = null;
    /// <summary>
    /// Both maps stay null until the first AddSaveLoadDelegate call, so Save and Load quietly do
    /// nothing before any script registers.
    /// </summary>
    private static Dictionary<string, LoadDelegate> m_loadDelegate = null;
    public static Dictionary<string, LoadDelegate> LoadDelegateDictionary{
        get{ return m_loadDelegate; }
    }

    //This will be called by all scripts (in their awakes) so they can add their save and load delegates to the container for saving later.
    //TO USE, simply a AddSaveLoadDelegate call in your awake.
    public static void AddSaveLoadDelegate( string className, SaveDelegate saveDelegate, LoadDelegate loadDelegate )
    {
        if( m_saveDelegate == null ){
            m_saveDelegate = new Dictionary<string, SaveDelegate>();
        }
        if( m_loadDelegate == null ){
            m_loadDelegate = new Dictionary<string, LoadDelegate>();
        }
        // Dictionary.Add throws on a duplicate class name, so each className may register only
        // once; the save add runs first, so a duplicate leaves both maps unchanged.
        m_saveDelegate.Add(className, saveDelegate);
        m_loadDelegate.Add(className, loadDelegate);
    }

    public static void Save()
    {
        Save(m_savePath, m_saveDelegate);
    }

    public static void Save( string fileName, string filePath, SaveDelegate saveDelegate, bool useDataPath)
    {
        Dictionary<string, SaveDelegate> saveDelegates = new Dictionary<string, SaveDelegate>();
        saveDelegates.Add(fileName, saveDelegate);

        // With useDataPath false, filePath is used as given, relative to the process working
        // directory.
        string persistentDataPath = useDataPath==true ? Application.persistentDataPath+"/" : "";

        filePath = persistentDataPath + filePath;
        Save( filePath, saveDelegates );
    }

    private static void Save( string filePath, Dictionary<string, SaveDelegate> saveDelegates )
    {
        if(saveDelegates == null){
            return;
        }

        // The file layout is a root object holding "data", with one entry per registered key;
        // every Load overload reads the same shape back.
        JSONNode saveNode = new JSONClass();
            saveNode["data"] = new JSONClass();
        foreach(KeyValuePair<string, SaveDelegate> kvp in saveDelegates){
                // Each save delegate runs here in dictionary order, and whatever node it returns
                // is stored under its key.
                saveNode["data"][kvp.Key] = kvp.Value();
        }
        // FileMode.Create truncates any existing file, so the old save is lost even if writing
        // fails partway.
        FileStream file = new FileStream(filePath, FileMode.Create, FileAccess.Write);
        saveNode.SaveToStream( file );
        file.Flush();
        file.Close();
    }

    public static bool Load()
    {
        try{
            // Any exception from a missing "data" entry, a bad file or a throwing delegate is
            // turned into false, so callers only learn that the load failed.
            return Load(m_savePath, m_loadDelegate);
        }
        catch( System.Exception ){
            return false;
        }
    }

    /// <summary>
    /// The result of the inner Load is dropped, so a missing file is silent here.
    /// </summary>
    public static void Load( string fileName, string filePath, LoadDelegate loadDelegate, bool useDataPath)
    {
        Dictionary<string, LoadDelegate> loadDelegates = new Dictionary<string, LoadDelegate>();
        loadDelegates.Add(fileName, loadDelegate);

        string persistentDataPath = useDataPath==true ? Application.persistentDataPath+"/" : "";

        filePath = persistentDataPath + filePath;
        Load( filePath, loadDelegates );
    }

    public static void Load( string keyName, TextAsset textAsset, LoadDelegate loadDelegate)
    {
        if(loadDelegate == null)
            return;
        System.IO.MemoryStream fileStream = new MemoryStream(textAsset.bytes);
        if(fileStream == null){
            Debug.LogWarning("Failed to load text asset " + textAsset.name);
            return;
        }
        JSONNode rootNode = JSONNode.LoadFromStream( fileStream );
        if(rootNode == null){
            Debug.LogWarning("Failed to create file node from text asset " + textAsset.name);
            return;
        }

        JSONClass dataNode = rootNode["data"].AsObject;

        // If the asset has no "data" object, dataNode is null and this line throws.
        loadDelegate.Invoke(dataNode[keyName]);
    }

    public static bool Load( string filePath, Dictionary<string, LoadDelegate> loadDelegates )
    {
        if(loadDelegates == null){
            return false;
        }
        // A missing file is a normal first-run case and returns false without a warning.
        if(!System.IO.File.Exists(filePath)){
            return false;
        }
        FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        if(fileStream == null){
            Debug.LogWarning("SaveFile (" + filePath + ") does not exist");
            return false;
        }
        JSONNode rootNode = JSONNode.LoadFromStream( fileStream );
        if(rootNode == null){
            return false;
        }

        JSONClass dataNode = rootNode["data"].AsObject;//This is "DATA:", not good if this is missing!
        // Each registered key is looked up in the file, so a key absent from the save still gets
        // its delegate called, with whatever the indexer returns.
        foreach(KeyValuePair<string, LoadDelegate> kvp in loadDelegates){
                kvp.Value.Invoke(dataNode[kvp.Key]);//KEY IS OBJECT CLASS NAME, VALUE IS THE DATA TO GO ALONG WITH IT!
        }
        return true;
    }

    /// <summary>
    /// Unlike the other overloads, a null loadDelegates map is not checked and throws in the loop.
    /// </summary>
    public static bool LoadFromStream( System.IO.Stream stream, Dictionary<string, LoadDelegate> loadDelegates )
    {
        JSONNode rootNode = JSONNode.LoadFromStream( stream );
        if(rootNode == null){
            return false;
        }

        JSONClass dataNode = rootNode["data"].AsObject;
        foreach(KeyValuePair<string, LoadDelegate> kvp in loadDelegates){
            kvp.Value.Invoke(dataNode[kvp.Key]);
        }
        return true;
    }

    private static void LoadTitleScreen()
    {
        if(Application.loadedLevelName != "0_Title"){
            LoadingScreen.Get().LoadLevel("0_Title");
        }
    }

    //These are the delegates placeholders. They'll get shifted off into the corresponding container when an object class is added to the repo(referring to AddSaveLoadDelegate func above).
    //After these placeholders are located in their container, they will be used for all the loads / saves of the scripts. They basically function as shells that hold content that is linked to their corresponding scripts functions.
    public delegate JSONNode SaveDelegate();
    public delegate void LoadDelegate(JSONNode jsonArray);
}
