/*
 * Shows resources and supply. A non-forced SetResources counts the label from the value on screen
 * to the new one over animationTime, in unscaled time, so it still runs while timeScale is 0.
 */
using UnityEngine;

public class UIResourcesBar : UIElement {

    public UIText resourcesLabel;
    public UIText supplyLabel;
    public float animationTime = 0.5f;

    int resources;
    int shownResources;
    int startResources;
    float timer;

    #region Params

    /// <summary>
    /// Forced shows the value at once; otherwise the shown value counts to it over animationTime.
    /// </summary>
    public void SetResources(int value, bool forced) {
        resources = value;
        if (forced == true) {
            timer = 0;
            ShowResources(value);
        } else {
            startResources = shownResources;
            timer = animationTime;
        }
    }

    public void SetSupply(int supply, int limit) {
        supplyLabel.text = string.Format("{0}/{1}", supply, limit);
    }

    void ShowResources(int value) {
        shownResources = value;
        resourcesLabel.text = value.ToString();
    }

    #endregion

    #region MonoBehaviour

    void Update() {
        if (shownResources != resources) {
            timer -= Time.unscaledDeltaTime;
            // E.g. 100 to 200 over 0.5 s: with 0.25 s left, progress is 0.5 and 150 shows; at
            // timer 0 or below progress is 1, so 200 lands exactly.
            float progress = (timer > 0) ? Mathf.Clamp01(1 - timer / animationTime) : 1;
            ShowResources(Mathf.RoundToInt(Mathf.Lerp(startResources, resources, progress)));
        }
    }

    #endregion
}
