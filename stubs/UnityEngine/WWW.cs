// Stand-in for the Unity engine: WWW and WWWForm. Local files (file:// addresses and paths) are read;
// any other address ends at once with an error, since there is no network here.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		readonly string url;
		byte[] data;
		string errorText;

		public WWW(string url)
		{
			this.url = url;
			// The file is read synchronously in the constructor, so isDone and progress report
			// completion at once, unlike Unity's WWW, which loads asynchronously.
			Fetch();
		}

		/// <summary>
		/// The form is ignored and nothing is posted, unlike Unity, which sends it as a POST
		/// request.
		/// </summary>
		public WWW(string url, WWWForm form) : this(url)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url)
		{
		}

		void Fetch()
		{
			string path = LocalPath(url);
			if (path == null)
			{
				errorText = "Cannot connect to destination host";
				return;
			}
			try
			{
				data = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				errorText = e.Message;
			}
		}

		static string LocalPath(string url)
		{
			if (string.IsNullOrEmpty(url))
				return null;
			if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
			{
				try
				{
					return new Uri(url).LocalPath;
				}
				catch (UriFormatException)
				{
					return url.Substring("file://".Length);
				}
			}
			if (url.Contains("://"))
				return null;
			return Path.IsPathRooted(url) ? url : null;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			WWW www = new WWW(url);
			if (www.errorText == null)
				Caching.Add(url, version);
			return www;
		}

		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			return LoadFromCacheOrDownload(url, version);
		}

		public bool isDone { get { return true; } }

		public float progress { get { return 1f; } }

		public string error { get { return errorText; } }

		public byte[] bytes { get { return data ?? new byte[0]; } }

		public string text { get { return data == null ? "" : Encodings.Decode(data); } }

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				if (data != null)
					t.LoadImage(data);
				return t;
			}
		}

		// The stand-in reads no bundle files: a download gives no bundle.
		public AssetBundle assetBundle { get { return null; } }

		public void LoadImageIntoTexture(Texture2D tex)
		{
			if (data != null)
				tex.LoadImage(data);
		}

		public void Dispose()
		{
			data = null;
		}
	}

	public class WWWForm
	{
		readonly Dictionary<string, string> fields = new Dictionary<string, string>();

		public WWWForm()
		{
		}

		public void AddField(string fieldName, string value)
		{
			fields[fieldName] = value;
		}
	}
}
