// Stand-in for the BepInEx mod loader: the attribute that names a plug-in, and the base class of
// the component that the loader adds to a GameObject when the game boots.
using System;
using UnityEngine;

namespace BepInEx
{
	[AttributeUsage(AttributeTargets.Class)]
	public class BepInPlugin : Attribute
	{
		public BepInPlugin(string GUID, string Name, string Version)
		{
			this.GUID = GUID;
			this.Name = Name;
			this.Version = Version;
		}
		public string GUID { get; }
		public string Name { get; }
		public string Version { get; }
	}
	public class BaseUnityPlugin : MonoBehaviour { }
}
