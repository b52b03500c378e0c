// Stand-in for UnityEngine.Random (engine math): a seedable xorshift128 generator with the engine's ranges.
using System;

namespace UnityEngine {
	public static class Random {
		static uint s0, s1, s2, s3;

		static Random() { InitState(Environment.TickCount); }

		public static void InitState(int seed) {
			// Spread the seed over the four words of state.
			s0 = (uint)seed;
			s1 = s0 * 1812433253u + 1u;
			s2 = s1 * 1812433253u + 1u;
			s3 = s2 * 1812433253u + 1u;
			if ((s0 | s1 | s2 | s3) == 0) s3 = 1;
		}

		static uint NextUInt() {
			uint t = s0 ^ (s0 << 11);
			s0 = s1; s1 = s2; s2 = s3;
			s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
			return s3;
		}

		// 0..1, both ends included.
		public static float value => (NextUInt() & 0x7FFFFF) / 8388607f;

		// min..max, both ends included.
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		// min..max-1; the max is excluded. Equal bounds give min.
		public static int Range(int minInclusive, int maxExclusive) {
			if (minInclusive == maxExclusive) return minInclusive;
			if (minInclusive < maxExclusive) return (int)(minInclusive + NextUInt() % (uint)((long)maxExclusive - minInclusive));
			return (int)(minInclusive - NextUInt() % (uint)((long)minInclusive - maxExclusive));
		}
	}
}
