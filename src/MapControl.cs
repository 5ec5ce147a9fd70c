using UnityEngine;

/// <summary>
/// Mini-map places ship and Earth proxies on opposite sides of a pivot, closing together as
/// distance shrinks.
/// </summary>
public class MapControl : MonoBehaviour
{
	[SerializeField]
	float _mapRadius = 5.6f;
	float _mapBoarder = 0.1f;
	float _earthRadius = 250f;

	[Header("Actual Objects")]
	public Transform Ship;
	public Transform World, Earth;

	[Header("Proxy Map Objects")]
	public Transform ShipProxy;
	public Transform EarthProxy;

	public Transform GoalPivot;

	Vector3 _goalCenter,
		shipOffset = new Vector3(90f, 90f, 0f);

	float _startDistance;
	public float DistanceToGoal;
	// Start is called before the first frame update
	void Start()
	{
		Vector3 magVec = Quaternion.Inverse(World.rotation) * Earth.position - Ship.position;

		// Start distance adds Earth's radius and a 10% margin so the initial proxies sit inside
		// the map radius.
		_startDistance = (magVec.magnitude + _earthRadius) * (1 + _mapBoarder);
		CalculateMap();
	}
	// Update is called once per frame
	void Update()
	{
		CalculateMap();
		// Win fires once when within 50 units of Earth's surface; the map then stops.
		if (DistanceToGoal < (_earthRadius + 50f))
		{
			UIManager.Instance.Win();
			enabled = false;
		}
	}

	void CalculateMap()
	{
		Vector3 magVec = Earth.position - Ship.position;

		DistanceToGoal = magVec.magnitude - _earthRadius;

		_goalCenter = magVec * 0.5f;
		ShipProxy.rotation = Quaternion.Euler(World.eulerAngles * -1f + shipOffset);

		// Half of the fraction: each proxy sits that far from centre, so the pair spans at most
		// the map radius.
		float distPercent = (DistanceToGoal / _startDistance) * 0.5f;

		ShipProxy.localPosition = GoalPivot.right * -(_mapRadius * (distPercent));
		EarthProxy.localPosition = GoalPivot.right * (_mapRadius * (distPercent));
	}
}
