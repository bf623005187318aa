using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool of clones per prefab. Pop reuses a clone pushed back earlier or makes a new one; callers
/// activate what they pop and deactivate what they push. Clones destroyed with their scene are
/// dropped.
/// </summary>
public static class SceneResources {
	private static Dictionary<GameObject, List<GameObject>> pools = new Dictionary<GameObject, List<GameObject>>();
	private static Dictionary<GameObject, GameObject> prefabs = new Dictionary<GameObject, GameObject>();

	public static GameObject Pop (GameObject prefab, Vector3 position, Quaternion rotation) {
		List<GameObject> pool;
		if (!pools.TryGetValue(prefab, out pool)) {
			// A prefab not seen before: usually a new scene, so forget what the old one left.
			DropDestroyed();
			pool = new List<GameObject>();
			pools.Add(prefab, pool);
		}

		while (pool.Count > 0) {
			var instance = pool[pool.Count - 1];
			pool.RemoveAt(pool.Count - 1);

			if (instance != null) {
				instance.transform.position = position;
				instance.transform.rotation = rotation;
				return instance;
			}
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

	private static void DropDestroyed () {
		var destroyed = new List<GameObject>();
		foreach (var pair in prefabs)
			if (pair.Key == null || pair.Value == null)
				destroyed.Add(pair.Key);
		for (int i = 0; i < destroyed.Count; i++)
			prefabs.Remove(destroyed[i]);

		destroyed.Clear();
		foreach (var pair in pools) {
			if (pair.Key == null)
				destroyed.Add(pair.Key);
			else
				pair.Value.RemoveAll(instance => instance == null);
		}
		for (int i = 0; i < destroyed.Count; i++)
			pools.Remove(destroyed[i]);
	}
}
