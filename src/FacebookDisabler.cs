/*
 * A Unity component that holds no state of its own.
 */
using UnityEngine;

public class FacebookDisabler : MonoBehaviour
{
    private void Awake()
    {
        
    }

    private void OnEnable()
    {
       
    }
}
