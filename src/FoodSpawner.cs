/*
 * Instantiates one random Food prefab at SpawnLocation; the integer Random.Range excludes
 * Food.Length, so every index can be picked.
 */
using UnityEngine;

public class FoodSpawner : MonoBehaviour
{
    public GameObject[] Food;
    public Transform SpawnLocation;

    public void SpawnFood()
    {
        Instantiate(Food[UnityEngine.Random.Range(0, Food.Length)], SpawnLocation.position, Quaternion.identity); 
    }
}
