using UnityEngine;

public class Spinner : MonoBehaviour
{
	public float Speed;
	void Update()
	{
		// Spins around its own up axis at Speed degrees per second.
		this.transform.Rotate(this.transform.up, Speed * Time.deltaTime);
	}
}
