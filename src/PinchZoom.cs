/*
 * Zooms the main orthographic camera by the change in distance between two touches, and flags the
 * pinch so Cursor ignores held input meanwhile.
 */
using UnityEngine;


public class PinchZoom : MonoBehaviour {
	public static bool isPinching = false;
	void Start () {
		// Update runs only after something enables the component.
		this.enabled = false;
	}

	void Update () {
		if(Input.touchCount == 2 && Cursor.instance.allowControls && !Tutorial.instance.panControlOnly)
		{
			var touchZero = Input.GetTouch(0);
			var touchOne = Input.GetTouch(1);
			
			var prevPosZero = touchZero.position - touchZero.deltaPosition;
			var prevPosOne = touchOne.position - touchOne.deltaPosition;
			
			var prevMag = (prevPosZero - prevPosOne).magnitude;
			var curMag = (touchZero.position - touchOne.position).magnitude;
			
			var delta = prevMag - curMag;

			// Changes of 10 pixels or less are ignored; spreading the fingers gives a negative
			// delta, which lowers the zoom value.
			if(delta > 10 || delta < -10) {
				isPinching = true;
				RTSCamera.instance.currentZoom += delta * RTSCamera.instance.zoomSpeedTouch * Time.deltaTime;
				RTSCamera.instance.currentZoom = Mathf.Clamp(RTSCamera.instance.currentZoom, RTSCamera.instance.minZoom, RTSCamera.instance.maxZoom);
				Camera.main.orthographicSize = RTSCamera.instance.currentZoom;
				if(LevelGenerator.instance.currentLevel.levelID == 0 && Tutorial.instance.zoomControlOnly && RTSCamera.instance.currentZoom > (RTSCamera.instance.minZoom + RTSCamera.instance.maxZoom) / 2f)
					Tutorial.instance.SetZoomDone();
			}
		} else {
			// The flag clears only once every finger lifts, not when one of the two is released.
			if(isPinching && Input.touchCount == 0)
				isPinching = false;
		}
	}
}
