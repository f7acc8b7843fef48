// Stand-in for Unity's UnityEngine.LayerMask: the project's layer names and numbers.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] LayerNames = new string[32];

		static LayerMask()
		{
			LayerNames[0] = "Default";
			LayerNames[1] = "TransparentFX";
			LayerNames[2] = "Ignore Raycast";
			LayerNames[4] = "Water";
			LayerNames[5] = "UI";
			LayerNames[8] = "NGUI";
			LayerNames[9] = "Dynamics";
		}

		// -1 for a name that is not a layer.
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < LayerNames.Length; i++)
				if (LayerNames[i] != null && LayerNames[i] == layerName)
					return i;
			return -1;
		}
	}
}
