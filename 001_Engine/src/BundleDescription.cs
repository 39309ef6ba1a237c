using System;
using System.Collections.Generic;

namespace Engine
{
	public class BundleDescription
	{
		#region Variables
		// Variables for the bundle description
		protected string loadType;

		// Private variables for the description class
		private string name;                            // the 'name' of the bundle
		private string baseURL;                         // the base url (CDN server) to download from
		private string fileName;                        // the filename of the bundle asset
		private int version;                            // the version of the bundle
		private int preloadLevel;                       // the level of preloading
		private int level;                              // the loading level - for unloading
		private string description;                     // the description (for debugging)
		private int lobby;								// the lobby to load based on start scene
		private bool startUnlocked;						// whether to load the bundle as soon as loading begins

		protected Dictionary<Platform, string> loadTypeOverrides = new Dictionary<Platform, string>();
		#endregion

		#region Methods
		public string GetURL(string platformFolder, string versionFolder) {
			string url;
			
			// Form the url
			url = BaseURL + versionFolder + platformFolder + FileName;

			return url;
		}
		#endregion

		#region Behavior
		public string Name	{
			get {
				return name;
			} set {
				name = value;
			}
		}
		
		public string BaseURL {
			get {
				return baseURL;
			} set {
				baseURL = value;
			}
		}
		
		public string FileName {
			get {
				return fileName;
			} set {
				fileName = value;
			}
		}
		
		public int Version {
			get {
				return version;
			} set {
				version = value;
			}
		}
		
		public int PreloadLevel {
			get {
				return preloadLevel;
			} set {
				preloadLevel = value;
			}
		}
		
		public int Level {
			get {
				return level;
			} set {
				level = value;
			}
		}

		public string LoadType {
			get {
				if (LoadTypeOverrides.ContainsKey(BundleConfig.CurrentPlatform)) {
					return LoadTypeOverrides[BundleConfig.CurrentPlatform];
				} else {
					return loadType;
				}
			} set {
				loadType = value;
			}
		}

		public Dictionary<Platform, string> LoadTypeOverrides {
			get {
				return loadTypeOverrides;
			} set {
				loadTypeOverrides = value;
			}
		}

		public string Description {
			get {
				return description;
			} set {
				description = value;
			}
		}

		public int Lobby {
			get {
				return lobby;
			} set {
				lobby = value;
			}
		}
		
		public bool StartUnlocked {
			get {
				return startUnlocked;
			} set {
				startUnlocked = value;
			}
		}
		#endregion
	}
}
