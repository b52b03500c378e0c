// Stand-in for Steamworks.NET (SteamUserStats, SteamFriends): always initialised, no sign-in; achievements and stats are kept in memory.
// The persona name is data that the host gives (personaName); without a host's name it is "Player".
using System.Collections.Generic;

namespace Steamworks {
	public static class SteamUserStats {
		public static readonly HashSet<string> achievements = new HashSet<string>();
		public static readonly Dictionary<string, int> stats = new Dictionary<string, int>();
		// How many times the game sent its stats to the store.
		public static int storeCount;

		public static bool SetAchievement(string pchName) {
			if (string.IsNullOrEmpty(pchName)) return false;
			achievements.Add(pchName);
			return true;
		}

		public static bool SetStat(string pchName, int nData) {
			if (string.IsNullOrEmpty(pchName)) return false;
			stats[pchName] = nData;
			return true;
		}

		public static bool StoreStats() {
			storeCount++;
			return true;
		}

		public static bool ResetAllStats(bool bAchievementsToo) {
			stats.Clear();
			if (bAchievementsToo) achievements.Clear();
			return true;
		}
	}

	public static class SteamFriends {
		public static string personaName = "Player";

		public static string GetPersonaName() => personaName;
	}
}
