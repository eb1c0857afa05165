using UnityEngine;

public class CameraSetup : MonoBehaviour 
{
//	The camera should ALWAYS be set so that x = 640 units across and y = 960 units high.

	public float	TARGET_WIDTH		= 640.0f;
	public float	TARGET_HEIGHT		= 960.0f;

	void Start () 
	{
		int vert_fitInPixels = 1;

		float targetRatio = TARGET_WIDTH/TARGET_HEIGHT;
		float screenRatio = (float)Screen.width / (float)Screen.height;
		
		// Screens at least as wide as 2:3 keep a half-height of 480. Narrower ones grow it so the
		// full 640 width fits. For example, 9:16 gives 480 × 1.185 ≈ 569.
		if( screenRatio >= targetRatio )
		{
			Camera.main.orthographicSize = TARGET_HEIGHT/2 / vert_fitInPixels;
		}
		else
		{
			float differenceInSize = targetRatio/screenRatio;
			Camera.main.orthographicSize = TARGET_HEIGHT/2 / vert_fitInPixels * differenceInSize;
		}
	}
}
