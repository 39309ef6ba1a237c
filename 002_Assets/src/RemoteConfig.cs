/*
 * Loads experiment overrides from a JSON config found in three places: the Config text asset in
 * Resources, a copy under Application.persistentDataPath, and the same file on the remote content
 * server. LoadFromWeb downloads it, saves the raw bytes as the disk copy and parses it;
 * LoadFromDisk picks the disk or bundled copy by FileVersion. Both end in PopulateConfigData,
 * which appends one Experiment per entry to ExperimentOverrides and sets Loaded.
 */
using MiniJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Engine;

public class RemoteConfig
{
	public const string CONFIG_NAME = "Config.txt";
	public bool Loaded = false;
	public bool CancelWebLoad;
	public List<Experiment> ExperimentOverrides = new List<Experiment>();

	public IEnumerator LoadFromWeb()
	{
		string url = PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + CONFIG_NAME;
		using(WWW remoteFile = new WWW(url))
		{
			yield return remoteFile;
			// If CancelWebLoad is set while the download runs, the response is dropped and neither
			// the disk copy nor ExperimentOverrides change.
			if(CancelWebLoad == false)
			{
				Dictionary<string, object> configObject = LoadDeserializedConfigObjectFromWeb(remoteFile);
				if(configObject != null)
				{
					PopulateConfigData(configObject);
				}
			}
		}
	}
	public void LoadFromDisk()
	{
		Dictionary<string, object> appConfigObject = LoadDeserializedConfigObjectFromApp();
		Dictionary<string, object> diskConfigObject = LoadDeserializedConfigObjectFromDisk();
		// The disk copy wins only with a strictly larger FileVersion; a tie, a missing file, or a
		// disk file without FileVersion (read as -1) against an app version of 0 or more falls
		// back to the bundled config.
		if(diskConfigObject != null && IsNewerVersionThan(diskConfigObject, appConfigObject))
		{
			PopulateConfigData(diskConfigObject);
		}
		else
		{
			PopulateConfigData(appConfigObject);
		}
	}

	public bool IsNewerVersionThan(Dictionary<string, object> left, Dictionary<string, object> right)
	{
		int leftVersion = GetVersionFromObject(left);
		int rightVersion = GetVersionFromObject(right);
		return leftVersion > rightVersion;
	}
	public Dictionary<string, object> LoadDeserializedConfigObjectFromWeb(WWW remoteFile)
	{
		if(string.IsNullOrEmpty(remoteFile.error))
		{
			Dictionary<string, object> configObject = Json.Deserialize(remoteFile.text) as Dictionary<string, object>;
			File.WriteAllBytes(Application.persistentDataPath + "/" + CONFIG_NAME, remoteFile.bytes);
			return configObject;
		}
		return null;
	}
	public Dictionary<string, object> LoadDeserializedConfigObjectFromApp()
	{
		TextAsset appFile = Resources.Load("Config") as TextAsset;
		Dictionary<string, object> appConfigObject = Json.Deserialize(appFile.text) as Dictionary<string, object>;
		return appConfigObject;
	}
	public Dictionary<string, object> LoadDeserializedConfigObjectFromDisk()
	{
		if(File.Exists(Application.persistentDataPath + "/" + CONFIG_NAME))
		{
			string diskFileText = File.ReadAllText(Application.persistentDataPath + "/" + CONFIG_NAME);
			Dictionary<string, object> diskConfigObject = Json.Deserialize(diskFileText) as Dictionary<string, object>;
			return diskConfigObject;
		}
		return null;
	}
	public int GetVersionFromObject(Dictionary<string, object> configObject)
	{
		if(configObject.ContainsKey("FileVersion"))
		{
			return Convert.ToInt32(configObject["FileVersion"]);
		}
		return -1;
	}
	public void PopulateConfigData(Dictionary<string, object> configObject)
	{
		// The Android-specific list takes precedence over the generic Experiments list; if the
		// chosen value is not a list, the cast gives null and nothing is added, though Loaded is
		// still set.
		string key = "ExperimentsAndroid";
		List<object> experimentList;
		if(configObject.ContainsKey(key))
		{
			experimentList = configObject[key] as List<object>;
		}
		else if(configObject.ContainsKey("Experiments"))
		{
			experimentList = configObject["Experiments"] as List<object>;
		}
		else
		{
			experimentList = new List<object>();
		}
		if(experimentList != null)
		{
			foreach(object obj in experimentList)
			{
				Experiment osExperiment = new Experiment();
				Dictionary<string, object> experimentObject = obj as Dictionary<string, object>;
				if(experimentObject == null)
				{
					continue;
				}
				// Salt defaults to Name when an entry has no Salt key. Entries are appended
				// without clearing earlier ones, so populating twice keeps both sets.
				string salt = experimentObject["Name"] as string;
				if(experimentObject.ContainsKey("Salt"))
				{
					salt = experimentObject["Salt"] as string;
				}
				osExperiment.Name = experimentObject["Name"] as string;
				osExperiment.Salt = salt;
				osExperiment.Type = experimentObject["Type"] as string;
				osExperiment.Value = Convert.ToInt32(experimentObject["Value"]);
				ExperimentOverrides.Add(osExperiment);
			}
		}
		Loaded = true;
	}
}
