/*
 * Designer values for one vibration: its strength and its length.
 */
using UnityEngine; 
 
public class VibrationProfile : ScriptableObject 
{ 
    public float VibrationPower = 1f; 
    public float VibrationTime = 0.04f; 
}
