/*
 * Fires a salvo of rockets over several frames. MultiFire stores the target, computes one flight
 * time, arms rocketsCount launches and returns each rocket's expected arrival time. Update then
 * launches one rocket every launchDelay seconds from a randomly chosen fire point.
 */
using UnityEngine;

public class RocketsFireAnimation : FireAnimation {

    #region Public variables

    public Transform[] firePoints;
    public RocketAnimation rocketPrefab;
    public float mountSpeed = 10.0f;
    public float launchDelay = 0.1f;
    public int rocketsCount = 6;

    #endregion

    #region Private variables

    Target target;
    float time;
    float cooldown;
    int count;
    int firePointIndex;

    #endregion

    #region Init

    /// <summary>
    /// Re-enabling clears any salvo still pending.
    /// </summary>
    void OnEnable() {
        cooldown = 0;
        count = 0;
    }

    #endregion

    #region FireAnimation

    public override bool isMultiFire {
        get {
            return true;
        }
    }

    public override float[] MultiFire(Target target) {
        this.target = target;
        // Distance is measured to the target's surface. For example, 12 units away with a bound of
        // 2 at a mountSpeed of 10 gives 1 s.
        time = (Vector3.Distance(position, target.pivot) - target.bound) / mountSpeed;

        count = rocketsCount;

        float[] moveTime = new float[count];
        for (int i = 0; i < moveTime.Length; i++) {
            // Rocket i launches i delays later, so the arrival times read 1.0, 1.1, 1.2 and so on
            // with the defaults.
            moveTime[i] = time + launchDelay * i;
        }

        return moveTime;
    }

    void Update() {
        if (count > 0) {
            if (cooldown > 0) {
                cooldown -= Time.deltaTime;
            } else {
                // Stepping 1 to Length-1 places forward means that, with two or more points, no
                // two launches in a row share a point.
                firePointIndex = (firePointIndex + UnityEngine.Random.Range(1, firePoints.Length)) % firePoints.Length;
                Transform firePoint = firePoints[firePointIndex];
                rocketPrefab.Instantiate(firePoint.position, firePoint.rotation, target, time);
                cooldown = launchDelay;
                count--;
            }
        }
    }

    #endregion

}
