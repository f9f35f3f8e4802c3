/*
 * Keeps pools of reusable clones of four prefabs, so spawning reactivates an idle clone instead of
 * creating a new one. Start fills each pool with inactive clones. Each Spawn method takes the
 * first inactive entry in its list, moves it to the given position and activates it. If every
 * entry is active, it clones one more, adds it to the list and activates it. An object goes back
 * to its pool by being deactivated, and other code reaches the pools through the static current.
 */
using UnityEngine;
using System.Collections.Generic;

public class poolManager : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; if a second poolManager exists, the last one to run Awake replaces it.
	/// </summary>
	public static poolManager current;
	public GameObject eatableObject;
	public GameObject player;
	public GameObject virus;
	public GameObject ejectedMass;
	public List<GameObject> eatableObjects;
	public List<GameObject> players;
	public List<GameObject> viruses;
	public List<GameObject> ejectedMasses;

	void Awake () {
		current = this;
	}


	void Start(){
		for (int x = 0; x < 30; x++) {
			PoolPlayer ();
		}
		for (int x = 0; x < 30; x++) {
			PoolEjectedMass ();
		}
		// Eatables get 750 idle clones up front, against 30 for each other kind.
		for (int x = 0; x < 750; x++) {
			PoolEatableObject ();
		}
		for (int x = 0; x < 30; x++) {
			PoolVirus ();
		}
	}
	private GameObject PoolEjectedMass(){
		GameObject obj = Instantiate (ejectedMass);
		// Clones start inactive so the Spawn scan treats them as free.
		obj.SetActive (false);
		ejectedMasses.Add (obj);
		return obj;
	}
	public GameObject SpawnEjectedMass(Vector3 position){
		// Linear scan from index 0, so with 40 clones all active it checks all 40 before cloning a
		// 41st.
		for (int x = 0; x < ejectedMasses.Count; x++) {
			if (ejectedMasses [x].activeInHierarchy==false) {
				ejectedMasses [x].transform.position = position;
				ejectedMasses [x].SetActive (true);
				return ejectedMasses [x];
			}
		}
		// The pool only grows; the new clone stays in the list for later reuse.
		GameObject o = PoolEjectedMass ();
		o.transform.position = position;
		o.SetActive (true);
		return o;
	}
	private GameObject PoolPlayer(){
		//GameObject is in UnityEngine.dll
		GameObject obj = Instantiate (player);
		obj.SetActive (false);
		players.Add (obj);
		return obj;
	}
	public GameObject SpawnPlayer(Vector3 position){
		for (int x = 0; x < players.Count; x++) {
			if (players [x].activeInHierarchy==false) {
				players [x].transform.position = position;
				players [x].SetActive (true);
				return players [x];
			}
		}

		GameObject o = PoolPlayer ();
		o.transform.position = position;
		o.SetActive (true);
		return o;
	}
	private GameObject PoolEatableObject(){
		//GameObject is in UnityEngine.dll
		GameObject obj = Instantiate (eatableObject);
		obj.SetActive (false);
		eatableObjects.Add (obj);
		return obj;
	}
	public GameObject SpawnEatableObject(Vector3 position){
		for (int x = 0; x < eatableObjects.Count; x++) {
			if (eatableObjects [x].activeInHierarchy==false) {
				eatableObjects [x].transform.position = position;
				eatableObjects [x].SetActive (true);
				return eatableObjects [x];
			}
		}

		GameObject o = PoolEatableObject ();
		o.transform.position = position;
		o.SetActive (true);
		return o;
	}
	private GameObject PoolVirus(){
		GameObject obj = Instantiate (virus);
		obj.SetActive (false);
		viruses.Add (obj);
		return obj;
	}
	public GameObject SpawnVirus(Vector3 position){
		for (int x = 0; x < viruses.Count; x++) {
			// The first free virus found is reused; later free entries stay idle.
			if (viruses [x].activeInHierarchy==false) {
				viruses [x].transform.position = position;
				viruses [x].SetActive (true);
				return viruses [x];
			}
		}

		GameObject o = PoolVirus ();
		o.transform.position = position;
		o.SetActive (true);
		return o;
	}
}
