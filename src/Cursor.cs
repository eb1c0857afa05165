/*
 * Turns held and released mouse input into orders for the local team's soldiers. While the button
 * is held, a coroutine adds friendly soldiers near the pointer to selectedObjects, the pointer
 * sprite follows the input, and a timer sends a move order to the pointer point every
 * orderInterval seconds. On release the pointer fades, a last order goes to the planet under the
 * input or to the bare point, and the selection is cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cursor : MonoBehaviour {
	public static Cursor instance;
	private bool isOverPlanet;
	private Planet currentPlanet;
	public List<Soldier> selectedObjects = new List<Soldier>();
	public Teams team;
	public NetworkPlayer owner;
	public int selectionRadius = 1;
	public LayerMask planetMask;
	public LayerMask unitMask;
	public LayerMask GUIMask;
	private Vector2 startMousePos;
	public bool debug;
	private float doubleTapTime = 0.3f;
	public GameObject pointer;
	public bool allowControls = false;
	public bool locked = false;
	private bool doubleTapTrigger;
	private float tapTimer;
	
	public AudioClip sendUnits;
	public AudioClip selectUnits;
	
	private bool PCInput;
	private bool touchInput;
	
	/// <summary>
	/// Seconds between move orders while a selection is dragged; at 60 fps, 0.2 s is about 12
	/// frames.
	/// </summary>
	private float orderInterval = 0.2f;

	private Vector2 orderPos;

	Camera NGUICamera;
	
	public Color teamColor;
	SpriteRenderer sprite;
	IEnumerator FadeCursor;

	void Awake () {
		sprite = GetComponent<SpriteRenderer>();
		instance = this;
		allowControls = false;
		NGUICamera = GameObject.Find ("Camera").GetComponent<Camera>();
		PCInput = true;
		touchInput = false;
	}

	public void InitializeCursor() {
		orderTimer = orderInterval;
		team.teamColor = GameManager.instance.team.teamColor;
	}

	public void SetColor() {
		teamColor = PlayerColors.GetColor((int)team.teamColor,false);
		sprite.color = teamColor;
		pointer.GetComponent<SpriteRenderer> ().color = teamColor;
	}

	void Update () {
		// Input is ignored until allowControls is set, and while the tutorial limits the player to
		// zooming or panning only.
		if (allowControls && !Tutorial.instance.zoomControlOnly && !Tutorial.instance.panControlOnly)
			DoTouchInput ();
		
	}

	//Input logic for dragging and tapping on the screen
	private bool isSelecting;
	IEnumerator FadePointer;
	
	Vector2 inputPos;

	void DoTouchInput () {
		if (Input.GetMouseButton(0) && !PinchZoom.isPinching)	//order soldiers 
		{
			// startMousePos is refreshed on every held frame, so the SelectSoldiers coroutine
			// samples the current pointer position and dragging gathers soldiers along the path.
			startMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			inputPos = Input.mousePosition;
			if(!isSelecting)
			{
				isSelecting = true;
				StartCoroutine("SelectSoldiers");
			}
			if(selectedObjects.Count > 0)
			{
				StickPointerToInput(inputPos);
				// orderTimer is reset after each order so it stays positive; if InitializeCursor
				// never ran it stays 0 and no timed orders are sent.
				if(orderTimer > 0) {
					orderTimer -= Time.deltaTime;
					if(orderTimer <= 0) {
						GiveOrder(inputPos, false);
						orderTimer = orderInterval;
					}
				}
			}
		}
		if(Input.GetMouseButtonUp(0) && isSelecting == true)
		{
			if(selectedObjects.Count > 0)
			{
				Fade();
				// The release order may target a planet, unlike the timed orders, which pass false
				// and so always go to a point.
				GiveOrder(inputPos, true);
				AudioManager.instance.PlaySound(sendUnits, true, false, 0.3f);
			}
			StopCoroutine("SelectSoldiers");
			isSelecting = false;
			ResetSelection ();
		}
	}
	
	bool HitFriendlyUnit(Vector2 mousePos)
	{
		Vector2 position = Camera.main.ScreenToWorldPoint (mousePos);

		Collider2D[] hits = Physics2D.OverlapCircleAll(position, selectionRadius, unitMask);
		foreach (Collider2D hit in hits)
		{
			Soldier s = hit.gameObject.GetComponent<Soldier>();
			if(s.team.teamColor == team.teamColor)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Cancels a running fade and restores full alpha and unit scale, since DoFade leaves the
	/// pointer shrunk and transparent.
	/// </summary>
	void StickPointerToInput (Vector2 inputPos) {
		if(FadePointer != null)
			StopCoroutine(FadePointer);
		
		Vector3 wp = Camera.main.ScreenToWorldPoint(inputPos);
		wp.z = 0;
		pointer.transform.position = wp;
		
		if(pointer.GetComponent<Renderer>().enabled != true)
			pointer.GetComponent<Renderer>().enabled = true;
		
		Color newColor = pointer.GetComponent<SpriteRenderer>().color;
		
		if(newColor.a < 1) {
			newColor.a = 1f;
			pointer.GetComponent<SpriteRenderer>().color = newColor;
		}
		
		if(pointer.transform.localScale != Vector3.one)
			pointer.transform.localScale = Vector3.one;
	}
	
	void Fade () {
		if(FadePointer != null)
			StopCoroutine(FadePointer);
		
		FadePointer = DoFade(0.5f, pointer.GetComponent<SpriteRenderer>());
		StartCoroutine(FadePointer);
	}
	
	void GiveOrder (Vector2 inputPos, bool toPlanet = false) {
		Planet planetToOrder = null;
		if(toPlanet) {
			planetToOrder = CheckIfOverPlanet(inputPos);
		}

		Vector3 wp = Camera.main.ScreenToWorldPoint(inputPos);
		wp.z = 0;
		int[] soldierIDList = new int[selectedObjects.Count];
		for(int i = 0; i < selectedObjects.Count;i ++) {
			soldierIDList[i] = selectedObjects[i].soldierID;
		}

		// Mode 1 sends the soldiers to the planet's centre and flashes the planet; mode 2 sends
		// them to the raw world point.
		if(planetToOrder != null) {
			NetworkManager.instance.SendSoldierInBulk(1, soldierIDList, planetToOrder.transform.position, planetToOrder);
			planetToOrder.FlashPlanetWhite();
		} else {
			NetworkManager.instance.SendSoldierInBulk(2, soldierIDList, wp);
		}
	}
	
	Planet CheckIfOverPlanet (Vector2 pos) {
		// Casts from the camera through the screen point against planetMask only, and returns the
		// first planet hit or null.
		Ray r = Camera.main.ScreenPointToRay(pos);
		RaycastHit2D hit = Physics2D.Raycast(r.origin, r.direction, Mathf.Infinity, planetMask);
		if(hit.transform != null) {
			return hit.collider.gameObject.GetComponent<Planet>();
		} else {
			return null;
		}
	}
	
	
	//Single Selecting soldiers
	IEnumerator SelectSoldiers()
	{
		while(true)
		{
			Collider2D[] hits = Physics2D.OverlapCircleAll(startMousePos, selectionRadius, unitMask);
			for(int i = 0; i < hits.Length; i++)
			{
				Soldier soldr = hits[i].gameObject.GetComponent<Soldier>();
				// && binds tighter than ||, so with debug set every soldier hit is added, whatever
				// its team and even if already selected.
				if(soldr.team.teamColor == this.team.teamColor && !selectedObjects.Contains(soldr) || debug)
				{
					AudioManager.instance.PlayOneInstance(selectUnits,0.2f,AudioManager.audioSources["SelectSource"]);
					soldr.IsSelected();
					selectedObjects.Add(soldr);
				}
			}
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	//Visual feedback and selected list clearing
	void ResetSelection() {
		foreach(Soldier s in selectedObjects) {
			if(s != null) {
				s.Deselected();
			}
		}
		selectedObjects.Clear();
	}

	float orderTimer;
	//Call it when a Soldier is about to die
	public void RemoveSoldier(Soldier s)
	{
		// Drops a soldier that is going away so GiveOrder does not read its ID after it is gone.
		if(selectedObjects.Contains(s))
		{
			selectedObjects.Remove(s);
		}
	}
	
	void OnDrawGizmos()
	{
		if(locked == true)
			Gizmos.DrawSphere(startMousePos, selectionRadius);
	}

	/// <summary>
	/// Shrinks and fades the pointer over the given seconds: with 0.5, fadeAlpha climbs by
	/// deltaTime × 2 per frame, and MoveTowards lands exactly on 1, which ends the loop.
	/// </summary>
	IEnumerator DoFade (float seconds, SpriteRenderer target) {
		target.color = teamColor;
		float fadeAlpha = 0.0f;
		while(fadeAlpha != 1.0f) {
			pointer.transform.localScale = new Vector3(1f - fadeAlpha, 1f - fadeAlpha, 1);
			fadeAlpha = Mathf.MoveTowards(fadeAlpha, 1.0f, Time.deltaTime * (1f / seconds));
			target.color = new Color (teamColor.r, teamColor.g, teamColor.b, 1f - fadeAlpha);
			yield return null;
		}
	}

	
	
}
