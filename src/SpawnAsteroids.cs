/*
 * Scatters asteroidCount random prefabs as children of world, then destroys everything on Mask
 * along a 4500-unit ray from the origin toward Earth, clearing a path.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpawnAsteroids : MonoBehaviour
{
	public Transform world, Earth;
	public GameObject[] prefabs;
	public float minDist = 200f;
	public float maxDist = 3000f;
	public int asteroidCount = 100;
	public LayerMask Mask;

	private void Awake()
	{
		for (int i = 0; i < asteroidCount; i++)
		{
			float distance = Random.Range(minDist, maxDist);
			Vector3 pos = new Vector3(Random.Range(-minDist, maxDist), Random.Range(-100, 200), Random.Range(minDist, maxDist));
			Vector3 randDirect = Random.insideUnitSphere;

			// Abs keeps both axes positive: x spans 0..0.7 of twice maxDist (0.5 gives 3000), z
			// 0..0.9 of maxDist, and only pos.y is used, an integer from -100 to 199.
			randDirect.x = Mathf.Clamp(Mathf.Abs(randDirect.x), -0.3f, 0.7f) * maxDist * 2f;
			randDirect.z = Mathf.Clamp(Mathf.Abs(randDirect.z), -0.3f, 0.9f) * maxDist;
			randDirect.y = pos.y;
			Instantiate(prefabs[Random.Range(0, prefabs.Length)], randDirect, Random.rotation, world).transform.localScale *= Random.Range(1, 7);
		}
		Vector3 start = Vector3.zero,
			mVec = Earth.position - world.position;
		RaycastHit[] hits = Physics.RaycastAll(start, mVec.normalized, 4500f, Mask);
		foreach(RaycastHit hit in hits)
		{
			Destroy(hit.collider.gameObject);
		}
		
	}

	void Update()
	{
	}
}
