// Stand-in for Unity's UnityEngine.WWWForm: form fields for a POST. The one form the game builds goes
// to the Facebook stand-in's upload, which sends nothing, so the form keeps nothing.
namespace UnityEngine
{
	public class WWWForm
	{
		public void AddField(string fieldName, string value)
		{
		}

		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
		}
	}
}
