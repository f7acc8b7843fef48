using UnityEngine;

public partial class LevelBackground
{
	/// <summary>
	/// Corners of the view of the camera this background sits on, at distance z in front of it, in
	/// the camera's local space: top left, top right, bottom right, bottom left. Layers are children
	/// of the camera, so their sizes and heights are measured against these.
	/// </summary>
	private void GetCameraRays(float z, out Vector3 topLeft, out Vector3 topRight, out Vector3 bottomRight, out Vector3 bottomLeft)
	{
		Camera viewCamera = base.GetComponent<Camera>();
		Transform cameraTransform = viewCamera.transform;
		topLeft = cameraTransform.InverseTransformPoint(viewCamera.ViewportToWorldPoint(new Vector3(0f, 1f, z)));
		topRight = cameraTransform.InverseTransformPoint(viewCamera.ViewportToWorldPoint(new Vector3(1f, 1f, z)));
		bottomRight = cameraTransform.InverseTransformPoint(viewCamera.ViewportToWorldPoint(new Vector3(1f, 0f, z)));
		bottomLeft = cameraTransform.InverseTransformPoint(viewCamera.ViewportToWorldPoint(new Vector3(0f, 0f, z)));
	}
}
