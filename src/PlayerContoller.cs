/*
 * Holds a DynamicCamera; Find searches the scene on every call and gives null when there is none.
 */
using UnityEngine;

public class PlayerContoller : MonoBehaviour {

    public DynamicCamera dynamicCamera;

    #region Init

    public static PlayerContoller Find() {
        return FindObjectOfType<PlayerContoller>();
    }

    #endregion
}
