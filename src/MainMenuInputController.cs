/*
 * Unity component whose Start and Update hooks are empty, so it adds no behaviour.
 */
using UnityEngine;

public class MainMenuInputController : MonoBehaviour
{
    #region methods

    void Start ()
	{
	    
	}

	void Update ()
	{
	    
	}

    #endregion
}
