/*
 * ShowMe activates showCuts and deactivates every object in hideParts, skipping either step when
 * its field is null.
 */
using UnityEngine;

public class ShowMeEvent : MonoBehaviour
{
    public GameObject showCuts;
    public GameObject[] hideParts;
    void ShowMe()
    {
        if(showCuts != null)
        {
            showCuts.SetActive(true);
        }

        if(hideParts != null)
        {
            foreach(GameObject go in hideParts)
            {
                go.SetActive(false);
            }
        }
    }
}
