/*
 * Keeps objects owned by another client in step: the owner writes its position and rotation into
 * the Photon stream, and every other client eases its copy toward the latest values received.
 */
using UnityEngine;

public class SyncMovement : Photon.MonoBehaviour
{
	private Vector3 correctPlayerPos = Vector3.zero;
	private Quaternion correctPlayerRot = Quaternion.identity;
	
	/// <summary>
	/// Seeds the targets with the current transform, so remote copies stay put until the first
	/// update arrives instead of sliding toward the origin.
	/// </summary>
	private void Start() {
		correctPlayerPos = transform.position;
		correctPlayerRot = transform.rotation;
	}
	
	private void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			// Position is sent as a Vector2, so z is dropped and arrives as 0.
			stream.SendNext((Vector2)transform.position);
			stream.SendNext(transform.rotation);
		}
		else
		{
			correctPlayerPos = (Vector2)stream.ReceiveNext();
			correctPlayerRot = (Quaternion)stream.ReceiveNext();
		}
	}

	private void Update()
	{
		if (!photonView.isMine)
		{
			// At 60 fps the factor is about 0.083, closing roughly 8% of the remaining gap each
			// frame.
			transform.position = Vector2.Lerp(transform.position, correctPlayerPos, Time.deltaTime * 5);
			transform.rotation = Quaternion.Lerp(transform.rotation, correctPlayerRot, Time.deltaTime * 5);
		}
	}
}
