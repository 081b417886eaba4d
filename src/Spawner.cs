/*
 * Pools instances of each configured prefab so gameplay can reuse inactive objects instead of
 * instantiating new ones. Awake stores the single static instance and starts each cache's
 * Initialize coroutine, which creates that cache's objects under this transform, one per frame.
 * Spawn finds the cache whose prefab matches, takes its next inactive object, places and activates
 * it, records it in activeCachedObjects and sends the spawn message. Despawn deactivates recorded
 * objects, either at once or after a delay counted in scaled frame time. The immediate Despawn
 * destroys objects that were never recorded.
 */
using UnityEngine;
using System.Collections;
public class Spawner : MonoBehaviour {
	public static Spawner instance;
	public ObjectCache[] caches;
	private Hashtable activeCachedObjects;
	/// <summary>
	/// Spawn sends this method name to each pooled object it hands out; objects without a receiver
	/// are skipped without error.
	/// </summary>
	public string callFunctionOnSpawn = "Spawned";
	void Start () {
	}
	
	void Awake() {
		instance = this;
		int totalCacheSize = 0;
		for(int i=0; i< caches.Length; i++){
			StartCoroutine(caches[i].Initialize(transform));
			// The sum of all cache sizes becomes the Hashtable's starting capacity, so two caches
			// of 10 give 20.
			totalCacheSize += caches[i].cacheSize;
		}
		activeCachedObjects = new Hashtable(totalCacheSize);
    }
	public static GameObject Spawn(GameObject prefab, Vector3 position, Quaternion rotation) {

		ObjectCache theCache = null;
		if(instance) {
			// If two caches share a prefab, the last match wins.
			for(int i=0; i< instance.caches.Length; i++){
				if(instance.caches[i].prefab == prefab){
					theCache = instance.caches[i];
				}
			}
		}
			
		// With no Spawner or no matching cache, Spawn falls back to a plain Instantiate whose
		// result is never recorded, so a later immediate Despawn destroys it.
		if(theCache == null) {
			Debug.LogWarning("Instatiating an object that doesn't exist on cache: "+prefab.name);
			return Instantiate(prefab, position, rotation) as GameObject;
		}
		
		GameObject obj = theCache.GetNextObjectInCache();
		obj.transform.position = position;
		obj.transform.rotation = rotation;
		obj.SetActive(true);
		
		// The GameObject is the key. Despawn sets the value to false but keeps the key, so
		// ContainsKey stays true for any object that was ever spawned from a cache.
		instance.activeCachedObjects[obj] = true;
		obj.SendMessage(instance.callFunctionOnSpawn, SendMessageOptions.DontRequireReceiver);
		
		return obj;
    }
	
	public static void Despawn(GameObject objectToDestroy) {

		if(instance && instance.activeCachedObjects.ContainsKey(objectToDestroy)) {
			objectToDestroy.SetActive(false);
			instance.activeCachedObjects[objectToDestroy] = false;
			return;
		}
		
		Debug.LogWarning("Destroying an object that wasn't in the cache: "+objectToDestroy.name);
		Destroy(objectToDestroy);
	}
	
	public static void Despawn(GameObject objectToDestroy, float t){
		if(instance && instance.activeCachedObjects.ContainsKey(objectToDestroy)) {
			instance.StartCoroutine(DelayedDestroy(objectToDestroy, t));
			return;
		}
	}
	
	static IEnumerator DelayedDestroy(GameObject objectToDestroy, float t){
		float time = t;
		
		// Counts t down by Time.deltaTime once per frame, so the delay follows timeScale. A t of
		// zero or less skips the wait entirely.
		while(time > 0){
			time-=Time.deltaTime;
			yield return null;
		}
		
		// The Spawner is checked again here because it may have been removed during the wait.
		if(instance && instance.activeCachedObjects.ContainsKey(objectToDestroy)) {
			objectToDestroy.SetActive(false);
			instance.activeCachedObjects[objectToDestroy] = false;
		}else{
			Debug.LogWarning("Destroying an object that wasn't in the cache: "+objectToDestroy.name);
			Destroy(objectToDestroy);
		}
		
		yield return null;
	}
	
	[System.Serializable]
	public class ObjectCache {
		public GameObject prefab;
		public int cacheSize = 10;
		
		GameObject[] objects;
		int cacheIndex = 0;
		Transform parent;
		
		private void CreateObject(int i){
			objects[i] = (GameObject) GameObject.Instantiate(prefab);
			objects[i].SetActive(false);
			// Appends the slot index to the clone's name; slot 3 adds "3".
			objects[i].name += i;
			objects[i].transform.parent = parent;
			objects[i].SendMessage("Initialize" , SendMessageOptions.DontRequireReceiver);
		}
		
		public IEnumerator Initialize(Transform trans){

			objects = new GameObject[cacheSize];
			parent = trans;
			
			for(int i=0; i<cacheSize; i++){
				// Initialize yields between creations, and GetNextObjectInCache may fill a slot in
				// the meantime. Those slots are skipped here.
				if(objects[i] != null) continue;
				CreateObject(i);
				yield return new WaitForEndOfFrame(); 
			}
			
			yield return true;			
		}
		
		public GameObject GetNextObjectInCache() {
			
			GameObject obj = null;
			
			// Checks at most cacheSize slots, starting at cacheIndex, and stops at the first
			// inactive object. With cacheSize 3, cacheIndex 1 and slots 1 and 2 active, it checks
			// 1, then 2, then 0.
			for(int i=0; i<cacheSize; i++){
				if(objects[cacheIndex] == null) CreateObject(cacheIndex);
				obj = objects[cacheIndex];
				if(!obj.activeSelf) {
					break;
				}
				cacheIndex = (cacheIndex + 1) % (cacheSize);
			}
			
			// When every slot is active, obj is the last slot checked. It is despawned here, and
			// Spawn then reactivates it at the new position.
			if(obj.activeSelf) {
				Debug.LogWarning("Spawn of "+prefab.name+" exceeds cache size of "+cacheSize+"! Reusing already active object:",obj);
				Spawner.Despawn(obj);
			}
			
			// Moves the cursor past the returned slot, so the next search starts after it.
			cacheIndex = (cacheIndex + 1) % (cacheSize);
		
			return obj;
		}
	}
}
