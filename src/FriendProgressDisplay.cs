/*
 * Shows icons of friends who have reached a level on a level selector entry. The first instance to
 * start sends one server request shared by all instances. Its result lands in the static
 * _progress, which each instance polls in Update and uses once to fill its texture slots, one
 * player per slot, skipping duplicates. After that, any slot holding an icon is shown or hidden
 * with the SpriteAutoDisabler's Visible flag.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

public class FriendProgressDisplay : MonoBehaviour
{
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    private UIGrid _grid;
    [UsedImplicitly(ImplicitUseKindFlags.Assign)]
    [SerializeField]
    private UITexture[] _friendTextures;

    /// <summary>
    /// Static so all displays share one request; OnDestroy clears it if no answer has come, so a
    /// later instance can ask again.
    /// </summary>
    private static bool _requestSent;
    private static Dictionary<int, string[]> _progress;
    private bool _filled;
    private SpriteAutoDisabler _disabler;

    private void Start()
    {
	    _disabler = GetComponent<SpriteAutoDisabler>();
		if (!_requestSent)
        {
            _requestSent = true;
            ServerController.Instance.GetFriendProgress(ProgressCallback);
        }

        foreach (var tex in _friendTextures)
        {
            tex.enabled = false;
			tex.mainTexture = null;
        }
    }

	private void Update()
	{
	    if (!_filled && _progress != null)
	    {
		    _filled = true;

		    var level = GetComponentInParent<LevelSelector>();

		    var levelIdx = level.LevelInfo.LevelIndex;

		    string[] players;
		    var alreadyAdded = new List<string>();

		    if (_progress.TryGetValue(levelIdx, out players))
		    {
			    // i walks the players and j the texture slots, so duplicates use no slot; with
			    // four slots and players A, A, B, only two slots fill.
			    for (int i = 0, j = 0; i < players.Length && j < _friendTextures.Length; i++)
			    {
				    if (alreadyAdded.Contains(players[i]))
				    {
					    continue;
				    }

				    alreadyAdded.Add(players[i]);
					
					// Copying the slot into a local gives each icon callback its own texture.
					var tex = _friendTextures[j];
				    PlayerIconCache.Get(players[i], t =>
				    {
					    tex.mainTexture = t;
					    tex.enabled = true;
				    });

					j++;
			    }
		    }
	    }

		foreach (var tex in _friendTextures)
		{
			if (tex.mainTexture != null)
			{
				tex.enabled = _disabler.Visible;
			}
		}
	}

    static void ProgressCallback(Dictionary<int, string[]> dictionary)
    {
        _progress = dictionary;
    }

    void OnDestroy()
    {
        if (_progress == null)
        {
            _requestSent = false;
        }
    }
}
