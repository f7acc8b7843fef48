/*
 * Each late update turns the object by the smallest rotation that lines up its local right axis,
 * using whichever sign is nearer, with world -Z.
 */
using UnityEngine;

public class CameraParallelRotator : MonoBehaviour
{
    private Camera _camera;

	void Start () 
    {
	    _camera = Camera.main;
	}
	
	void LateUpdate () 
    {
        Vector3 rotatingAxis = transform.TransformDirection(Vector3.right);
        Vector3 camRight = new Vector3(0, 0, -1);
	    float dot = Vector3.Dot(rotatingAxis, camRight);
	    if (dot < 0)
	        rotatingAxis = -rotatingAxis;
	    transform.rotation = Quaternion.FromToRotation(rotatingAxis, camRight) * transform.rotation;
	}
}
