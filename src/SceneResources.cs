using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of clones per prefab. Pop reuses a clone pushed back earlier or makes a new one; callers
/// activate what they pop and deactivate what they push.
/// </summary>
public static class SceneResources {
	private static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
	private static Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();

	public static GameObject Pop (GameObject prefab, Vector3 position, Quaternion rotation) {
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) {
			pool = new List<GameObject>();
			pools.Add(prefab, pool);
		}

		if (pool.Count > 0) {
			var instance = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);
			instance.transform.position = position;
			instance.transform.rotation = rotation;
			return instance;
		}

		var output = (GameObject)Object.Instantiate(prefab, position, rotation);
		// Clones keep the prefab's name, which the game matches structures by.
		output.name = prefab.name;
		prefabs.Add(output, prefab);
		return output;
	}

	public static void Push (GameObject instance) {
		GameObject prefab;
		if (prefabs.TryGetValue(instance, out prefab))
			pools[prefab].Add(instance);
	}
}
