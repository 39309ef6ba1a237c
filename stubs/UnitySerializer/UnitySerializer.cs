/*
 * Stand-in for the Unity Serializer plug-in's UnitySerializer (namespace Serialization): saves an object
 * graph (the scripts pass Engine.User) to JSON text or to a file under Application.persistentDataPath and
 * reads it back. It keeps what the plug-in keeps: public fields and public properties that can be both read
 * and written (so computed read-only properties such as User.Level are not touched), with the runtime type
 * of every object whose declared type differs (so subclasses in lists and dictionaries come back as
 * themselves) and with shared objects written once. The JSON work is done by Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace Serialization
{
	public static class UnitySerializer
	{
		/// <summary>When set, DeserializeFromFiles logs which file it read and which it passed over.</summary>
		public static bool Verbose { get; set; }

		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new SavedMembersResolver(),
			TypeNameHandling = TypeNameHandling.Auto,
			PreserveReferencesHandling = PreserveReferencesHandling.Objects,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			NullValueHandling = NullValueHandling.Include,
		};

		public static string JSONSerialize(object item, bool readable)
		{
			return JsonConvert.SerializeObject(item, readable ? Formatting.Indented : Formatting.None, Settings);
		}

		public static T JSONDeserialize<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}
			return JsonConvert.DeserializeObject<T>(json, Settings);
		}

		/// <summary>Names the files written, the last first, so that reads need not trust the file system's write times.</summary>
		const string WriteOrderFile = "UnitySerializer.order";

		public static void SerializeToFile(object item, string fileName)
		{
			File.WriteAllText(FullPath(fileName), JSONSerialize(item, false));
			File.WriteAllLines(FullPath(WriteOrderFile), WriteOrder().Where(f => f != fileName).Prepend(fileName));
		}

		static List<string> WriteOrder()
		{
			string path = FullPath(WriteOrderFile);
			return File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
		}

		/// <summary>Reads one file; a file that does not exist gives default(T).</summary>
		public static T DeserializeFromFile<T>(string fileName)
		{
			string path = FullPath(fileName);
			if (!File.Exists(path))
			{
				return default(T);
			}
			return JSONDeserialize<T>(File.ReadAllText(path));
		}

		/// <summary>
		/// Reads the first of the files that loads, trying the one written last first (the callers write the
		/// same object to the files in turn; files this stand-in did not write follow, newest first), and
		/// gives default(T) when none loads.
		/// </summary>
		public static T DeserializeFromFiles<T>(IEnumerable<string> fileNames)
		{
			List<string> order = WriteOrder();
			var existing = fileNames.Where(f => File.Exists(FullPath(f)))
				.OrderBy(f => order.Contains(f) ? order.IndexOf(f) : order.Count)
				.ThenByDescending(f => File.GetLastWriteTimeUtc(FullPath(f)))
				.ToList();
			foreach (string fileName in existing)
			{
				try
				{
					T result = DeserializeFromFile<T>(fileName);
					if (result != null)
					{
						if (Verbose)
						{
							Debug.Log("UnitySerializer: loaded " + fileName);
						}
						return result;
					}
				}
				catch (Exception e)
				{
					if (Verbose)
					{
						Debug.LogWarning("UnitySerializer: could not load " + fileName + ": " + e.Message);
					}
				}
			}
			return default(T);
		}

		public static void CopySerializedFile(string sourceFileName, string destinationFileName)
		{
			File.Copy(FullPath(sourceFileName), FullPath(destinationFileName), true);
		}

		static string FullPath(string fileName)
		{
			return Path.Combine(Application.persistentDataPath, fileName);
		}

		/// <summary>Keeps public fields and public read-write properties, and leaves out delegates and events.</summary>
		class SavedMembersResolver : DefaultContractResolver
		{
			protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
			{
				return base.CreateProperties(type, memberSerialization)
					.Where(p => p.Readable && p.Writable && !typeof(Delegate).IsAssignableFrom(p.PropertyType))
					.ToList();
			}
		}
	}
}
