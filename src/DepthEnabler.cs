using UnityEngine;

/// <summary>
/// Enables the camera's depth texture when it is not rendering deferred.
/// </summary>
[ExecuteInEditMode]
public class DepthEnabler : MonoBehaviour
{
	[SerializeField]
	private Camera mainCamera;


	void OnEnable ()
	{
		CheckDepthTextureMode ();
	}



	void Awake ()
	{
		// Awake and OnEnable both call this. The check only ever changes None, so repeat calls
		// change nothing.
		CheckDepthTextureMode ();
	}



	private void CheckDepthTextureMode ()
	{
		if (mainCamera == null) {
			// Cache the Camera
			mainCamera = GetComponent<Camera> ();
		}

		// Deferred rendering supports Depth Texture
		if (mainCamera.actualRenderingPath == RenderingPath.DeferredShading)
			return;

		// Set Depth Texture Mode
		if (mainCamera.depthTextureMode == DepthTextureMode.None) {
			// Any mode already requested is kept, so only an unset camera gets Depth.
			mainCamera.depthTextureMode = DepthTextureMode.Depth;
		}
	}

}
