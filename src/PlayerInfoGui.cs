/*
 * Pushes place, score and name into their labels through write-only properties, each of which
 * silently does nothing when its label is unassigned.
 */
using UnityEngine;

public class PlayerInfoGui : MonoBehaviour {
    public UILabel PlaceLabel;
    public UILabel PlayerNameLabel;
    public UILabel ScoreLabel;

	public PlayerInfoGui() : base()
	{
	}
	
    public int Place
    {
        set
        {
            if (this.PlaceLabel == null) return;
            this.PlaceLabel.text = value.ToString();
        }
    }

    public int Score
    {
        set
        {
            if (this.ScoreLabel == null) return;
            this.ScoreLabel.text = value.ToString();
        }
    }

    public string Name
    {
        set
        {
            if (this.PlayerNameLabel == null) return;
            this.PlayerNameLabel.text = value;
        }
    }

    private void OnClick()
    {
    }
}
