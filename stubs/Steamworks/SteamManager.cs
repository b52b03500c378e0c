// Stand-in for SteamManager (Steamworks.NET's sample start-up component): reports the Steam API as initialised.
using UnityEngine;

public class SteamManager : MonoBehaviour {
	public static bool Initialized { get; set; } = true;
}
