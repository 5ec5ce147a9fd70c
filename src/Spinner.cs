/*
 * Turns the object about its up axis at Speed degrees per second.
 */
using UnityEngine;

public class Spinner : MonoBehaviour
{
	public float Speed;
	void Update()
	{
		this.transform.Rotate(Vector3.up, Speed * Time.deltaTime);
	}
}
