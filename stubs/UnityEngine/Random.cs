// Stand-in for Unity's UnityEngine.Random: a small deterministic generator whose whole state is
// the value of `seed`, so reading the seed and writing it back later resumes the same sequence.
namespace UnityEngine
{
	public static class Random
	{
		public const int DefaultSeed = 12345;

		private static uint _state = DefaultSeed;

		// The host or a test sets this to make runs repeat (e.g. Random.seed = 12345).
		public static int seed
		{
			get { return (int)_state; }
			set { _state = (uint)value; }
		}

		// From 0 to 1, both included.
		public static float value
		{
			get { return (Next() >> 8) / 16777215f; }
		}

		// From min to max, both included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// From min included to max excluded; min when they are equal.
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return (int)(min + Next() % (uint)((long)max - min));
			// Reversed bounds give a number above max, up to min.
			return (int)(min - Next() % (uint)((long)min - max));
		}

		// A Weyl sequence finished with the MurmurHash3 mixer: every state, 0 included, is valid.
		private static uint Next()
		{
			_state += 0x9E3779B9u;
			uint z = _state;
			z = (z ^ (z >> 16)) * 0x85EBCA6Bu;
			z = (z ^ (z >> 13)) * 0xC2B2AE35u;
			return z ^ (z >> 16);
		}
	}
}
