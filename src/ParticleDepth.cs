/*
 * Gives this object's renderer its own copy of the shared material with renderQueue applied,
 * changing draw order without touching the shared material. The copy is destroyed together with
 * the object.
 */
using UnityEngine;

// Must be placed on the particle system
public class ParticleDepth : MonoBehaviour
{
	private Material mMat;

	public int renderQueue = 3000;

	void Start ()
	{
		Renderer ren = GetComponent<Renderer>();
		
		if(ren == null)
		{
			ParticleSystem ps = GetComponent<ParticleSystem>();
			
			if (ps != null) 
				ren = ps.GetComponent<Renderer>();
		}
		
		if (ren != null)
		{
			mMat = new Material(ren.sharedMaterial);
			mMat.renderQueue = renderQueue;
			ren.material = mMat;
		}
	}

	void OnDestroy()
	{
		if (mMat != null) Destroy(mMat);
	}
}
