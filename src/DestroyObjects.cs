/*
 * On Start, destroys each GameObject listed in list_destroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class DestroyObjects : MonoBehaviour {
	public List<GameObject> list_destroy = new List<GameObject>();
	public void Start() {
		foreach (var obj in list_destroy) {
			Destroy(obj);
		}
	}
}
