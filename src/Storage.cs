/*
 * Reads and writes files in the app's Resource/Save/ folder, objects through BinaryFormatter and
 * text through Encryptor. StorageData is an int-keyed container that can be serialized whole.
 * Every path goes through addDefaultPath, which creates the folder when it is missing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using AssemblyCSharp;

public class Storage : MonoBehaviour {

	public static void save(string filePath,object data)
    {
		using (Stream stream = File.OpenWrite(addDefaultPath(filePath)))
        {
 	    	BinaryFormatter formatter = new BinaryFormatter();

			// A null object is not serialized; only a log line is written.
			if(data != null)
			{
				formatter.Serialize(stream, data);
			}
			else
			{
				Debug.Log("Save File to Path Error");
			}
        }
    }
	public static T loadSave<T>(string filePath)
    {
		if (File.Exists(addDefaultPath(filePath)))
        {
            try
            {
                object some_data;
				using (Stream stream = File.OpenRead(addDefaultPath(filePath)))
                {
                    BinaryFormatter formatter = new BinaryFormatter();
                    some_data = formatter.Deserialize(stream);
                }
                // Any read, deserialize or conversion failure is logged and ends in default(T),
                // the same result as a missing file.
                return (T)System.Convert.ChangeType(some_data, typeof(T));
            }catch(System.Exception ex)
            {
                Debug.Log(ex.Message);
            }
        }
		return default(T);
    }

	public static void saveTextFile(string fileName,string text)
	{
		File.WriteAllText(addDefaultPath(fileName),Encryptor.Encrypt(text));
	}

	public static string loadTextFile(string fileName)
	{
		try
		{
			// A missing file and a failed decrypt both return an empty string.
			return Encryptor.Decrypt(File.ReadAllText(addDefaultPath(fileName)));
		}
		catch
		{
			return string.Empty;
		}
	}

	public static bool isSaveFileExist(string fileName)
	{
		return FileManager.isFileExist(addDefaultPath(fileName));
	}

	private static string addDefaultPath(string filePath)
	{
        string savePath = FileManager.AddAppStoragePath("Resource/Save/");
        if (!FileManager.isFileExist(savePath))
        {
            System.IO.Directory.CreateDirectory(savePath);
        }
        return savePath + filePath;
	}
}

/// <summary>
/// Marked serializable so a whole StorageData can be passed to Storage.save.
/// </summary>
[System.Serializable]
public class StorageData
{
    private Dictionary<int, object> dataDict;
    public StorageData()
    {
        dataDict = new Dictionary<int, object>();
    }

    public void setData(int key, object data)
    {
        // Setting a key that already exists overwrites its value.
        if(dataDict.ContainsKey(key))
        {
            dataDict[key] = data;
        }
        else
        {
            dataDict.Add(key, data);
        }
    }

    public T getData<T>(int key)
    {
        if (dataDict.ContainsKey(key))
        {
            // The stored object is cast directly, so asking for another type throws; a value
            // stored as int and read as long fails to unbox. A missing key returns default(T).
            return (T)dataDict[key];
        }
        else
        {
            return default(T);
        }
    }
}
