using UnityEngine;

/// <summary>
/// Pooled effect. With lifeTime above 0 it returns to the pool by itself once lifeTime has passed;
/// otherwise the subclass calls Remove.
/// </summary>
public class Effect : AObject {

    #region Public variables

    public float lifeTime;

    #endregion

    #region Private variables

    float timer;

    #endregion

    #region Init && Deinit

    public Effect Instantiate(Vector3 position, Quaternion rotation) {
        return Instantiate<Effect>(position, rotation);
    }

    public T Instantiate<T>(Vector3 position, Quaternion rotation) where T : Effect {
        GameObject newObject = SceneResources.Pop(gameObject, position, rotation);
        newObject.SetActive(true);
        T effect = newObject.GetComponent<T>();
        effect.timer = 0;
        return effect;
    }

    public void Remove() {
        gameObject.SetActive(false);
        SceneResources.Push(gameObject);
    }

    #endregion

    #region MonoBehaviour

    void Update() {
        if (lifeTime > 0) {
            timer += Time.deltaTime;
            if (timer >= lifeTime) {
                Remove();
            }
        }
    }

    #endregion
}
