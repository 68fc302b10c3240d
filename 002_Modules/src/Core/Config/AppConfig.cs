/*
 * Builds the application settings from a newline-separated text of key=value lines, parsed once in
 * the constructor. Only the keys "version" and "environment" are read; a version also sets the
 * asset bundle version. The server URL and asset bundle source always point at the local streaming
 * assets folder.
 */
using Torrotor.Framework.Diagnostics;
using System;
using UnityEngine;

namespace Core.Config
{
	public sealed class AppConfig : IConfig
	{
		public AppConfig(string config)
		{
			Parse(config);
		}

		public ServerUrl AssetBundleSource{ get; set; }
		public GameVersion Version { get; private set; }
		public ServerUrl ServerUrl { get; set ;}
	    
		public Torrotor.Framework.AssetBundle.AssetBundleVersion AssetBundleVersion { get; set; }
		private void Parse(string source)
		{
			var pairs = source.Split('\n');

			foreach (string pair in pairs)
			{
				var splitted = pair.Split('=');
				// Only the key is lowercased, so "Version=1" matches, and lines with any other key
				// are skipped.
				switch (splitted[0].ToLower())
				{
				case "version":
				{
					Version = new GameVersion(splitted[1]);
					AssetBundleVersion = new Torrotor.Framework.AssetBundle.AssetBundleVersion(Version);
					break;
				}
				case "environment": 
					{
						Environment = splitted[1];
						break;
					}
				}
			}
			// This runs after the loop whatever the input held, so no config key can change these
			// URLs.
			ServerUrl = new ServerUrl("file://" + Application.streamingAssetsPath);
			AssetBundleSource = ServerUrl;
		}

		public string Environment {get; set;}

	}
}
