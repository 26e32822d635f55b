using UnityEngine;

public class NavmeshToClick : MonoBehaviour {

	private NavMeshAgent myAgent;

	// Use this for initialization
	void Start () {
		myAgent = GetComponent<NavMeshAgent>();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Mouse0)) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// Only clicks that hit the Terrain layer within 200 units move the agent. Other
			// colliders are ignored.
			if (Physics.Raycast(ray, out hit, 200.0f, 1 << LayerMask.NameToLayer("Terrain"))) {
				myAgent.SetDestination(hit.point);
			}
		}
	}
}
