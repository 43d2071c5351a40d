/*
 * Keeps a list of objects with a CylinderMeshGenerator that have entered this trigger and not yet
 * left; _NoTriggerIn reports whether that list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayObstacleTrigger : MonoBehaviour {
	List<GameObject> _list = new List<GameObject>();
	void OnTriggerEnter(Collider collider) {
		if (collider.GetComponent<CylinderMeshGenerator>() != null)
			_list.Add (collider.gameObject);
	}
	void OnTriggerExit(Collider collider) {
		if (_list.Contains (collider.gameObject))
			_list.Remove (collider.gameObject);
	}
	public bool _NoTriggerIn {
		get { return _list.Count == 0;}
	}
}
