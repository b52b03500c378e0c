// Stand-in for AkUtilities (Wwise integration helpers): the short id of a name, a 32-bit FNV-1 hash of its lower-case text as Wwise computes ids.
using System.Text;

public static class AkUtilities {
	public static class ShortIDGenerator {
		public static uint Compute(string in_name) {
			byte[] bytes = Encoding.UTF8.GetBytes((in_name ?? "").ToLowerInvariant());
			uint hash = 2166136261;
			foreach (byte b in bytes) {
				hash *= 16777619;
				hash ^= b;
			}
			return hash;
		}
	}
}
