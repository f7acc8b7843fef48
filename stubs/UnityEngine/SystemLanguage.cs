// Stand-in for Unity's UnityEngine.SystemLanguage. The names matter: the game matches them against
// its localization's language names.
namespace UnityEngine
{
	public enum SystemLanguage
	{
		English,
		Belarusian,
		Portuguese,
		Russian,
		Turkish,
		Ukrainian
	}
}
