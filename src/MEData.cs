using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Manage all read and write operations
/// </summary>
public static class MEData
{
	public enum MEFILE_STATUS
	{
		EMPTY,
		LOADING,
		READY,
		NOFILE,
		XMLERROR,
		BADIDS,
		UNKNOW,
	};

	public static string streamingAssetsPath
	{
		get{
			if (Application.platform == RuntimePlatform.Android) {
				return "jar:file://"+Application.dataPath+"!/assets";
			} else {
				return Application.streamingAssetsPath;
			}
		}
	}

	#region PLAYERPREFS
	public static void SaveStringValue(string a_key, string a_value, bool a_saveNow=false)
	{
		PlayerPrefs.SetString(a_key,a_value);
		if (a_saveNow)
		{
			Save();
		}
	}
	
	public static void SaveIntValue(string a_key, int a_value, bool a_saveNow=false)
	{
		PlayerPrefs.SetInt(a_key,a_value);
		if (a_saveNow)
		{
			Save();
		}
	}
	
	public static void SaveFloatValue(string a_key, float a_value, bool a_saveNow=false)
	{
		PlayerPrefs.SetFloat(a_key,a_value);
		if (a_saveNow)
		{
			Save();
		}
	}
	
	public static void Save()
	{
		PlayerPrefs.Save();
	}
	
	public static void CleanSave(string a_key="")
	{
		if (a_key == string.Empty)
		{
			PlayerPrefs.DeleteAll();
		}
		else
		{
			PlayerPrefs.DeleteKey(a_key);
		}
	}
	#endregion

	#region Directories and Files

	public static List<string> GetFilesInDirectory(string a_directory, string a_path="")
	{
		if (a_path != string.Empty && !Directory.Exists(a_path))
		{
			Debug.LogWarning(a_path + " doesn't exists");
			a_path = string.Empty;
		}
		
		if (a_path == string.Empty)
		{
			a_path = Application.dataPath;
		}
		
		List<string>	list = new List<string>();
		a_directory = a_path + "/" + a_directory + "/";
		if (Directory.Exists(a_directory))
		{
			string[]	files = Directory.GetFiles(a_directory);
			foreach(string file in files)
			{
				list.Add(file);
			}
			
			if (list.Count == 0)
			{
				list.Add(a_directory + "is empty dir");
			}
		}
		else
		{
			list.Add("No directory with that name");
		}
		
		return list;
	}

	#endregion

	#region Xml Reader
	/// <summary>
	/// Load a Xml From a specific path
	/// </summary>
	/// <param name="a_path">the path</param>
	public static XmlDocument LoadXMLFromPath(string a_path)
	{
		TextAsset temp = Resources.Load(a_path, typeof(TextAsset)) as TextAsset;
		
		if (temp == null)
		{
			MEConsole.Log("Bug. a_path = " + a_path, true);
		}
		return LoadXML(temp);
	}
	
	public static XmlDocument LoadXML(string a_string, bool a_skipBOM=false)
	{
	    XmlDocument	doc = new XmlDocument();
		doc.XmlResolver = null;
		StringReader reader = new StringReader(a_string);

		try
		{
			if (a_skipBOM)
			{
				reader.Read();
				doc.Load(reader);
			}
			else
			{
				doc.Load(reader);
			}
		}
		catch(Exception exception)
		{
			MEConsole.Log("Parse xml Error = " + exception.ToString() + "\n " +  exception.StackTrace, true);
		}
			
	    return doc;
	}
	
	/// <summary>
	/// Load a Xml From a Text Asset
	/// </summary>
	/// <param name="a_textAsset">the textAsset</param>
	public static XmlDocument LoadXML(TextAsset a_textAsset)
	{
		if (a_textAsset == null)
		{
			MEConsole.Log("[MEData] Specified text asset is empty " + a_textAsset, true);
			return null;
		}
		return LoadXML(a_textAsset.text);
	}
	#endregion

	#region Serialize / Deserialize
	public static string Serialize<T> (T a_object)
	{
		StringWriter textWriter = new StringWriter();
		XmlSerializer serializer = new XmlSerializer(typeof(T));
		serializer.Serialize(textWriter, a_object);

		return textWriter.ToString();
	}

	public static T Deserialize<T> (string a_string)
	{
		T deserialisedObject = default(T);

		if (a_string == string.Empty)
			return deserialisedObject;

		XmlSerializer deserializer = new XmlSerializer(typeof(T));
		StringReader textReader = new StringReader(a_string);
		deserialisedObject = (T) deserializer.Deserialize(textReader);
		
		textReader.Close();
		
		return deserialisedObject;
	}
	#endregion

	#region Local Save Files
	/// <summary>
	/// Write infos in a file
	/// </summary>
	/// <param name="a_path">just the directory in which storefile will go to</param>
	/// <param name="a_filename">the file name</param>
	/// <param name="a_content">what to write</param>
	public static bool WriteToFile(string a_filename, string a_content, string a_path="")
	{
		if (a_path == string.Empty)
		{
#if UNITY_WEBPLAYER
			a_path = Application.dataPath;
#else
			a_path = Application.persistentDataPath;
#endif
		}
		string filepath = a_path+"/"+a_filename;
		StreamWriter writer = File.CreateText(filepath);
		writer.WriteLine(a_content);
		writer.Close();
		Debug.Log("Writing " + a_content.Length + " characters to " + filepath);
		return true;
	}
	
	/// <summary>
	/// Read infos from a file
	/// </summary>
	/// <param name="a_path">just the directory in which storefile will go to</param>
	/// <param name="a_filename">the file name</param>
	public static string ReadFromFile(string a_filename, string a_path="")
	{
		if (a_path == string.Empty)
		{
#if UNITY_WEBPLAYER
			a_path = Application.dataPath;
#else
			a_path = Application.persistentDataPath;
#endif
		}
		string filepath = a_path+"/"+a_filename;
		StreamReader reader = new StreamReader(filepath);
		string str = reader.ReadToEnd();
		reader.Close();
		return str;
	}
	
	public static T ReadSerializedFile<T> (string a_filename)
	{
		T data;
		// Read file content
		Stream readFile = File.Open(Application.persistentDataPath + "/" + a_filename, FileMode.Open);
		
		VersionDeserializationBinder binder = new VersionDeserializationBinder(); 
		BinaryFormatter readBin = new BinaryFormatter();
		readBin.Binder = binder;

		try
		{
			data = (T) readBin.Deserialize(readFile);
		}
		finally
		{
			readFile.Close();
		}
		
		return data;
	}
	
	public static bool SaveSerializedFile<T> (string a_filename, T a_content)
	{
		// Save file content
		Stream saveFile = File.Open(Application.persistentDataPath + "/" + a_filename, FileMode.Create);
		
		VersionDeserializationBinder binder = new VersionDeserializationBinder(); 
		BinaryFormatter writeBin = new BinaryFormatter();
		writeBin.Binder = binder;
		
		writeBin.Serialize(saveFile, a_content);
		saveFile.Close();
		
		return true;
	}
	#endregion
}

#region VersionDeserializationBinder
/// <summary>
/// This class allows you to allow binary de-serialization between two different app versions
/// </summary>
public sealed class VersionDeserializationBinder : SerializationBinder 
{ 
    public VersionDeserializationBinder() : base() {}
	
    public override Type BindToType (string assemblyName, string typeName) 
    { 
        if (!string.IsNullOrEmpty(assemblyName) && !string.IsNullOrEmpty(typeName)) 
        { 
            Type typeToDeserialize = null; 
			
            assemblyName = System.Reflection.Assembly.GetExecutingAssembly().FullName; 
			
            // The following line of code returns the type. 
            typeToDeserialize = Type.GetType(String.Format("{0}, {1}", typeName, assemblyName)); 
			
            return typeToDeserialize; 
        } 
		
        return null; 
    } 
}
#endregion
