/*
 * Makes an object drift around its starting spot: every few seconds it picks a random point near
 * that anchor, turns its 2D rigidbody toward it and pushes it slowly forward.
 */
using UnityEngine;

public class PerformanceTest : MonoBehaviour {

	public float movementSpeed = 45f; 
	public float wanderSpeed = 0.1f;

	public Transform myTransform;

	private int poolCount;
	public int poolPosition;
	private int poolSize;

	public Vector3 wanderPos;
	private Vector3 anchorPos;
	public Vector3 soldierPos;

	public Quaternion newRot;
	public Quaternion startRot;
	public float timer;

	public float angleToTarget;
	public Vector3 destination;

	// Use this for initialization
	void Start () {
		myTransform = transform;
		startRot = myTransform.rotation;
		anchorPos = myTransform.position;
		// The interval is drawn once, so each instance keeps a fixed period between 3 and 6
		// seconds; the first pick happens at once.
		InvokeRepeating("SetNewWanderPos", 0, Random.Range(3f, 6f));
	}

	public void SetPoolSize(int poolpos, int poolsize)
	{
		poolPosition = poolpos;
		poolSize = poolsize;
	}
	

	Vector3 GetNewWanderPos()
	{
		// Targets stay within half a unit of the anchor, e.g. anchor (2, 1) gives x in 1.5..2.5
		// and y in 0.5..1.5.
		Vector3 wanderPos = new Vector3(Random.Range(anchorPos.x - 0.5f, anchorPos.x + 0.5f), Random.Range(anchorPos.y - 0.5f, anchorPos.y + 0.5f), 0f);
		GetComponent<Rigidbody2D>().rotation = Utilities.GetAngleToTarget2(transform.position, wanderPos);
		GetComponent<Rigidbody2D>().velocity = transform.right * 0.1f;

		return wanderPos;
	}
	
	
	void SetNewWanderPos()
	{
		destination = GetNewWanderPos();
	}
}
