/*
 * Draws an immediate-mode "spawn" button. Each press creates explosionAmount sprites in the team's
 * normal colour, scattered up to half a unit around this object. Each sprite grows to a random
 * size between 0.2 and 0.7 over 0.4 to 0.7 seconds, fades out during the second half of that time
 * and is destroyed when it ends.
 */
using UnityEngine;

public class ExplosionSpawner : MonoBehaviour 
{
	public Teams team;
	public GameObject explosionPrefab;
	public int explosionAmount								= 5;

	void OnGUI()
	{
		if(GUILayout.Button("spawn"))
		{
			SpawnExplosion();
		}
	}

	private void SpawnExplosion()
	{
		for(int i=0; i<explosionAmount; i++)
		{
			Vector3 explodePos								= transform.position
				+ new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));

			Color teamColor									= PlayerColors.GetColor((int)team.teamColor, false);

			float explosionSize								= Random.Range(0.2f, 0.7f);
			Vector3 endSize									= new Vector3(explosionSize, explosionSize);

			float duration									= Random.Range(0.4f, 0.7f);

			GameObject explosion							= (GameObject)Instantiate(explosionPrefab, explodePos, Quaternion.identity);
			explosion.GetComponent<SpriteRenderer>().color	= teamColor;

			Destroy(explosion, duration);

			iTween.ScaleTo(explosion, endSize, duration);
			iTween.FadeTo(explosion, iTween.Hash("alpha", 0, "time", duration/2, "delay", duration/2));
		}
	}
}
