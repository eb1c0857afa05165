/*
 * Controls the orthographic main camera in a match. InitializeCamera sets the widest zoom and
 * starts a coroutine that glides to the local team's planet, then hands control to the player.
 * LateUpdate then applies scroll-wheel zoom and keyboard and screen-edge panning within clamp
 * bounds. It reports zoom and pan progress to Tutorial on the first level. PanCamera handles
 * two-finger touch panning.
 */
using UnityEngine;
using System.Collections;

public class RTSCamera : MonoBehaviour
{
    public static RTSCamera instance;

    private float cameraPosX;
    private float cameraPosY;
    private float cameraPosZ;
    /// <summary>
    /// currentZoom is the orthographic size: larger values show more of the scene.
    /// </summary>
    public float currentZoom;

    public float pixelEdge = 10f;

    public float minZoom = 10f;
    public float maxZoom = 12f;

    /// <summary>
    /// Pan speed in world units per second, used for keys, screen edges and touch alike.
    /// </summary>
    private float cameraSpeed = 12f;

    private Vector3 moveRight = Vector3.right;
    private Vector3 moveLeft = Vector3.left;
    private Vector3 moveUp = Vector3.up;
    private Vector3 moveDown = Vector3.down;

    public float cameraClampX;
    public float cameraClampY;
    public float cameraClampLeft;
    public float cameraClampRight;
    public float cameraClampTop;
    public float cameraClampBot;

    public float zoomSpeedPC = 2.5f;
    public float zoomSpeedTouch = 1f;

    public LayerMask GUIMask;

    private float timer = 0;

    private bool allowPan = true;

    private Vector3 lastPos;
    private bool isPanning;

    public bool pan = false;

    private Planet[] planetsInLevel;

    /// <summary>
    /// Where the opening glide ends. The tutorial counts the pan step done once the camera is more
    /// than 5 units from here.
    /// </summary>
    private Vector3 startPos;


	private void Awake ()
	{
        instance = this;
	}

    public void InitializeCamera()
    {
        currentZoom = maxZoom;
        Camera.main.orthographicSize = currentZoom;
        StartCoroutine(StartZoom());
    }

    public void DisablePan()
    {
        allowPan = false;
    }

    public void EnablePan()
    {
        allowPan = true;
    }

    private IEnumerator StartZoom()
    {
        // The half-second wait gives planets time to appear before they are searched.
        yield return new WaitForSeconds(.5f);
        Planet[] planets = (Planet[])FindObjectsOfType(typeof(Planet));
        Vector3 posToMoveTo = Vector3.zero;
        foreach (Planet planet in planets)
        {
            // If several planets match the player's team, the last one found sets the target. With
            // none, the camera heads to the origin.
            if (planet.team.teamColor == GameManager.instance.team.teamColor)
            {
                // Z is -10 so the camera stays in front of the scene's 2D plane.
                posToMoveTo = new Vector3(planet.transform.position.x, planet.transform.position.y, -10);
                startPos = posToMoveTo;
            }
        }

        // timer grows by deltaTime each step, so the glide lasts about one second. Each step lerps
        // from the current size and position, so the motion eases out.
        while (timer<1f)
        {
            timer += Time.deltaTime;
            // Level 0 zooms all the way in so the tutorial has room to ask for a zoom-out; other
            // levels settle halfway, at (max+min)/2, e.g. (12+10)/2 = 11.
            if (LevelGenerator.instance.currentLevel.levelID == 0)
                currentZoom = Mathf.Lerp(Camera.main.orthographicSize, minZoom, timer);
            else
                currentZoom = Mathf.Lerp(Camera.main.orthographicSize, (maxZoom + minZoom) / 2, timer);

            transform.position = Vector3.Lerp(transform.position, posToMoveTo, timer);
            Camera.main.orthographicSize = currentZoom;
            yield return new WaitForSeconds(Time.deltaTime);
        }

        // Player zoom and pan in LateUpdate only begin after the glide finishes and this flag is
        // set.
        Cursor.instance.allowControls = true;
    }


	private void LateUpdate ()
	{
        if (GameManager.instance.gameStarted && Cursor.instance.allowControls)
        {
            // Scrolling up lowers the size, which zooms in. With zoomSpeedPC 2.5, one wheel step
            // of 0.1 changes the size by 0.25 before clamping.
            currentZoom -= Input.GetAxis("Mouse ScrollWheel") * zoomSpeedPC;
            currentZoom = Mathf.Clamp(currentZoom, minZoom, maxZoom);
            Camera.main.orthographicSize = currentZoom;


            // Zooming past the midpoint ends the tutorial zoom step. With min 10 and max 12, that
            // is a size above 11. The glide leaves level 0 at minZoom, so the player has to zoom
            // out.
            if(LevelGenerator.instance.currentLevel.levelID==0 && Tutorial.instance.zoomControlOnly && currentZoom > (minZoom+maxZoom)/2)
            {
                Tutorial.instance.SetZoomDone();
            }


            // Panning is allowed on level 0 once the zoom step is done, and always on later levels
            // or online.
            if ((LevelGenerator.instance.currentLevel.levelID == 0 && !Tutorial.instance.zoomControlOnly) || (LevelGenerator.instance.currentLevel.levelID>0 || !PhotonNetwork.offlineMode))
            {
                if (Tutorial.instance.panControlOnly && Vector3.Distance(startPos, transform.position) > 5)
                {
                    Tutorial.instance.SetPanDone();
                }

                float panHor = Input.GetAxisRaw("Horizontal");
                float panVer = Input.GetAxisRaw("Vertical");

                // Each clamp is checked before the move, so the camera can pass a bound by at most
                // one frame's step.
                if (panHor > 0)
                {
                    if (transform.position.x < cameraClampRight)
                        transform.Translate(moveRight * Time.deltaTime * cameraSpeed, Space.World);
                }
                if (panHor < 0)
                {
                    if (transform.position.x > cameraClampLeft)
                        transform.Translate(moveLeft * Time.deltaTime * cameraSpeed, Space.World);
                }


                if (panVer > 0)
                {
                    if (transform.position.y < cameraClampTop)
                        transform.Translate(moveUp * Time.deltaTime * cameraSpeed, Space.World);
                }
                if (panVer < 0)
                {
                    if (transform.position.y > cameraClampBot)
                        transform.Translate(moveDown * Time.deltaTime * cameraSpeed, Space.World);
                }

                // Edge panning adds to key panning, so holding a key while the cursor sits in the
                // same edge band moves twice as fast. With pixelEdge 10, the band is the outer 10
                // pixels of the screen.
                if (Input.mousePosition.x > Screen.width - pixelEdge)
                {
                    if (transform.position.x < cameraClampRight)
                        transform.Translate(moveRight * Time.deltaTime * cameraSpeed, Space.World);
                }

                if (Input.mousePosition.x < 0 + pixelEdge)
                {
                    if (transform.position.x > cameraClampLeft)
                        transform.Translate(moveLeft * Time.deltaTime * cameraSpeed, Space.World);
                }

                if (Input.mousePosition.y > Screen.height - pixelEdge)
                {
                    if (transform.position.y < cameraClampTop)
                        transform.Translate(moveUp * Time.deltaTime * cameraSpeed, Space.World);
                }

                if (Input.mousePosition.y < 0 + pixelEdge)
                {
                    if (transform.position.y > cameraClampBot)
                        transform.Translate(moveDown * Time.deltaTime * cameraSpeed, Space.World);
                }
            }
        }
	}



    private void PanCamera()
    {
        // Touch panning needs two fingers and is blocked during the tutorial zoom step. It uses
        // only the first finger's motion.
        if (Input.touchCount == 2)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Moved)
            {
                if (Input.GetTouch(1).phase == TouchPhase.Moved && !Tutorial.instance.zoomControlOnly)
                {
                    Vector2 deltaPos = Input.GetTouch(0).deltaPosition;
                    // Moves under 5 pixels in a frame are ignored, so small jitter does not pan.
                    if (deltaPos.magnitude > 5)
                    {
                        pan = true;
                        // Move the camera according to the change in finger position.
                        Vector3 dir = new Vector3(-deltaPos.x, -deltaPos.y, 0);
                        // Normalizing gives a fixed speed whatever the finger's speed. Only the
                        // direction of the swipe matters, moving against it.
                        dir.Normalize();
                        transform.Translate(dir * (cameraSpeed * Time.deltaTime));


                        if (LevelGenerator.instance.currentLevel.levelID == 0 && Vector3.Distance(startPos, transform.position) > 5)
                        {
                            Tutorial.instance.SetPanDone();
                        }
                    }
                }
            }
        }        
    }
}
