using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represent ControlZone with game logic
/// </summary>
public class ControlPoint : AObject, FogDispeller
{
    const float GIZMOS_SIZE = 0.25f;

    /// <summary>
    /// Occupant counting in FixedUpdate runs only on ticks where GetTick(DELAY) passes. Update
    /// still changes power every frame.
    /// </summary>
    const int DELAY = 5;

    /// <summary>
    ///  Control zone platforms
    /// </summary>
    public Platform[] platforms;

    /// <summary>
    ///  Contain information about associated point of mineal resource
    /// </summary>
    public MineralPoint mineralPoint;

    /// <summary>
    ///  Base rally point
    /// </summary>
    public Transform rallyPoint;

    /// <summary>
    ///  Circle handle. Indicates the control flag and the emission range
    /// </summary>
    public UICircleBar progressBar;

    /// <summary>
    ///  Materials which settings the influence colors
    /// </summary>
    public Material[] colorSchemes;

    /// <summary>
    ///  Range in wich other faction can feed on control
    /// </summary>
    public float controlRange = 5;

    /// <summary>
    ///  Detection range. Used with FogOfWar. Define this as Vision of points.
    /// </summary>
    public float vistionRange = 10;

    /// <summary>
    ///  Disinfecting force to recover power if zone is not xenificated
    /// </summary>
    public float recoverForce = 0.1f;

    /// <summary>
    ///  Controll force curve. Count of occupants relative to the control force of control zone.
    /// </summary>
    public AnimationCurve occupantsForceCurve;

    /// <summary>
    ///  Max occupants for control zone xenification.
    /// </summary>
    public float maxOccupants = 20;

    /// <summary>
    ///  Current faction for which the zone is controlled
    /// </summary>
    public Faction challenger;

    /// <summary>
    ///  Current faction's resistance
    /// </summary>
    public Faction resistance;

    /// <summary>
    ///  Current number of occupants.
    /// </summary>
    public int occupants;

    /// <summary>
    ///  Current power of the control zone.
    /// </summary>
    public float power = 1;

    /// <summary>
    ///  Factions taking part in the scenario.
    /// </summary>
    public List<Faction> factions;

    /// <summary>
    ///  Current faction to which belongs the control zone.
    /// </summary>
    public Faction faction;

    FogOfWar fogOfWarReference;
    /// <summary>
    /// Looked up on first use and then cached.
    /// </summary>
    protected FogOfWar fogOfWar
    {
        get
        {
            if (fogOfWarReference == null)
                fogOfWarReference = FogOfWar.Find();

            return fogOfWarReference;
        }
    }

    public event Action<ControlPoint, Faction> onFactionSet;

    void Start()
    {
        RandomizeTick(20);
    }

    public void Init(Scenario scenario)
    {
        factions = scenario.factions;

        power = 1f;

        SetProgress(power);
    }

    /// <summary>
    /// value must be non-null, because faction.ally is read. Listeners are notified before
    /// challenger and power are reset. The reset leaves the new owner in full control.
    /// </summary>
    public void SetFaction(Faction value)
    {
        faction = value;
        
        //control platforms

        for (int n = 0; n < platforms.Length; n++)
            platforms[n].SetFaction(value);

        //set allies recover progress bar

        if (faction.ally)
        {
            progressBar.visible = true;

            fogOfWar.AddDispeller(this);
        }
        else
        {
            progressBar.visible = false;
            fogOfWar.RemoveDispeller(this);
        }

        if (onFactionSet != null)
            onFactionSet(this, faction);

        challenger = null;

        power = 1f;

        SetProgress(power);
    }

    /// <summary>
    /// An owned zone can only be challenged while none of its platforms holds a structure; building
    /// any structure ends the challenge. An unowned zone is challenged by the strongest faction in
    /// range, opposed by that faction's strongest enemy.
    /// </summary>
    void FixedUpdate()
    {
        if (!GetTick(DELAY))
            return;

        if (faction != null)
        {
            if (!faction.ally)
                progressBar.visible = fogOfWar.CheckVisibility(position, controlRange);

            if (challenger == null)
            {
                if (GetStructuresCount() == 0)
                {
                    challenger = FindChallenger(faction);

                    if (challenger != null)
                    {
                        SetColorScheme(challenger.colorSchemeId);

                        // occupants is the challenger's units in range minus the owner's, e.g. 5 -
                        // 2 = 3. Zero or less means the owner is holding.
                        occupants = GetTargetCounts(challenger) - GetTargetCounts(faction);
                    }
                }
            }
            else
            {
                if (GetStructuresCount() > 0)
                    challenger = null;
                else
                    occupants = GetTargetCounts(challenger) - GetTargetCounts(faction);
            }
        }
        else
        {
            progressBar.visible = fogOfWar.CheckVisibility(position, controlRange);
            
            if (challenger == null)
            {
                challenger = FindChallenger();

                if (challenger != null)
                    SetColorScheme(challenger.colorSchemeId);
            }

            if (challenger != null)
            {
                occupants = GetTargetCounts(challenger);

                resistance = FindResistance(challenger);

                if (resistance != null)
                    occupants -= GetTargetCounts(resistance);
            }
        }
    }

    void SetColorScheme(int id)
    {
        progressBar.material = colorSchemes[id];
    }

    void Update()
    {
        if (challenger != null)
        {
            if (occupants > 0)
            {
                // With occupants 10 and maxOccupants 20 the ratio is 0.5, so power falls by
                // occupantsForceCurve(0.5) per second. Reaching 0 transfers the zone to the
                // challenger.
                float occupantsRatio = occupants / maxOccupants;

                power -= occupantsForceCurve.Evaluate(occupantsRatio) * Time.deltaTime;

                // xenification

                if (power <= 0f)
                    SetFaction(challenger);

                // progress

                SetProgress(Mathf.Clamp01(1f - power));
            }
            else
            {
                // At least one occupant's worth of ratio is used, so a tie still recovers: 0
                // occupants out of 20 gives 1/20 = 0.05.
                float occupantsRatio = Mathf.Max(Mathf.Abs(occupants), 1) / maxOccupants;

                power += occupantsForceCurve.Evaluate(occupantsRatio) * Time.deltaTime;

                // regain

                if (power >= 1f)
                {
                    // Full power ends the challenge.
                    challenger = null;
                    power = 1f;
                }

                // progress

                SetProgress(1f - power);
            }
        }
        else if (power < 1f)
        {
            // recover

            power += recoverForce * Time.deltaTime;

            // progress

            SetProgress(Mathf.Clamp01(1f - power));
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;

        Gizmos.DrawWireSphere(position, vistionRange);

        Gizmos.color = Color.blue;

        Gizmos.DrawWireSphere(position, controlRange);
    }

    void SetProgress(float value)
    {
        progressBar.SetProgress(value);
        // The bar shows only while the zone is partly taken, strictly between 0 and 1.
        progressBar.show = value < 1f && value > 0f;
    }

    /// <summary>
    /// Returns the enemy of target with the most units in range. Returns null if target has no
    /// enemies or none of them has a unit in range. Ties go to the earlier enemy in the list.
    /// </summary>
    Faction FindResistance(Faction target)
    {
        Faction strongestEnemy = null;

        //get all factions that my enemies

        List<Faction> enemies = target.enemies;

        //find stronger

        if (enemies != null)
        {
            int[] counts = new int[enemies.Count];

            for (int n = 0; n < enemies.Count; n++)
                counts[n] = GetTargetCounts(enemies[n]);

            int highestCount = 0;

            for (int n = 0; n < counts.Length; n++)
            {
                if (counts[n] > highestCount)
                {
                    highestCount = counts[n];
                    strongestEnemy = enemies[n];
                }
            }
        }

        return strongestEnemy;
    }

    /// <summary>
    /// With a target, an enemy must strictly outnumber the target's own units in range. Without
    /// one, any faction with at least one unit in range qualifies. Ties go to the earlier faction
    /// in the list.
    /// </summary>
    Faction FindChallenger(Faction target = null)
    {
        Faction strongest = null;

        //get all factions that are enemies with the target faction, if there is no target get all factions

        List<Faction> enemies = target != null ? target.enemies : factions;

        //find stronger

        if(enemies != null)
        {
            int[] counts = new int[enemies.Count];

            for (int n = 0; n < enemies.Count; n++)
                counts[n] = GetTargetCounts(enemies[n]);
            
            int highestCount = target != null ? GetTargetCounts(target) : 0;

            for (int n = 0; n < counts.Length; n++)
            {
                if(counts[n] > highestCount)
                {
                    highestCount = counts[n];
                    strongest = enemies[n];
                }
            }
        }

        return strongest;
    }

    public int GetTargetCounts(Faction target)
    {
        int counts = 0;

        //count and check visibility

        for (int n = 0; n < target.elements.Count; n++)
        {
            Target element = target.elements[n];

            // Every element of the faction is tested, not only visible ones.
            if (Utils.IsRangeLow(position, element.position, controlRange))
                counts++;
        }

        return counts;
    }

    /// <summary>
    /// Find platform, which is the closest by Euclidian metric to associated point of mineral resource
    /// </summary>
    public Platform GetOptimalResourcesPlatform()
    {
        if (mineralPoint != null)
            return GetClosestFreePlatform(mineralPoint.position);

        return null;
    }

    /// <summary>
    /// It looks for a free platform closest to the control zone on the side away from the mineral resource.
    /// </summary>
    public Platform GetOptimalCoveredPlatform()
    {
        // A platform qualifies when its offset from the zone centre has a dot product above -0.1
        // with the centre-minus-mineral vector. Because the product is not normalised, the
        // tolerance shrinks in effect as distances grow. Falls back to the free platform closest
        // to the centre.
        if (mineralPoint != null)
        {
            Platform optimalPlatform = null;

            Vector3 minerals = position - mineralPoint.position;

            float minDistance = float.PositiveInfinity;

            for (int n = 0; n < platforms.Length; n++)
            {
                Platform platform = platforms[n];

                if (platform.structure == null)
                {
                    float distance = (platform.position - position).sqrMagnitude;

                    if (distance < minDistance && Vector3.Dot(minerals, platform.position - position) > -0.1f)
                    {
                        optimalPlatform = platform;

                        minDistance = distance;
                    }
                }
            }

            return optimalPlatform != null ? optimalPlatform : GetClosestFreePlatform(position);
        }

        return GetClosestFreePlatform(position);
    }

    /// <summary>
    /// Find the furthest free platform from the mineral resource, otherwise the closest free platform to the rally point, otherwise the first free platform
    /// </summary>
    public Platform GetOptimalStrategicPlatform()
    {
        // When a mineral point exists, the rally point is never consulted.
        if (mineralPoint != null)
            return GetFurtherFreePlatform(mineralPoint.position);

        if (rallyPoint != null)
            return GetClosestFreePlatform(rallyPoint.position);

        for (int n = 0; n < platforms.Length; n++)
        {
            Platform platform = platforms[n];

            if (platform.structure == null)
                return platform;
        }

        return null;
    }

    /// <summary>
    /// Finds the furthest free platfotm from some point
    /// </summary>
    /// <param name="point">in global space</param>
    public Platform GetFurtherFreePlatform(Vector3 point)
    {
        // The search starts at 0, so a free platform lying exactly on point is never returned.
        // Returns null when no platform is free.
        float maxDistance = 0f;
        Platform furthestPlatform = null;

        //find the platform that is furthest from the point

        for (int n = 0; n < platforms.Length; n++)
        {
            Platform platform = platforms[n];

            if (platform.structure == null)
            {
                float distance = (point - platform.position).sqrMagnitude;

                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    furthestPlatform = platform;
                }
            }
        }

        return furthestPlatform;
    }

    /// <summary>
    /// Finds the closest free platfotm to some point
    /// </summary>
    /// <param name="point">in global space</param>
    public Platform GetClosestFreePlatform(Vector3 point)
    {
        float minDistance = Mathf.Infinity;
        Platform closestPlatform = null;

        for (int n = 0; n < platforms.Length; n++)
        {
            Platform platform = platforms[n];

            if (platform.structure == null)
            {
                // Squared distances are enough for comparison.
                float distance = (point - platform.position).sqrMagnitude;

                if (distance < minDistance)
                {
                    minDistance = distance;
                    closestPlatform = platform;
                }
            }
        }

        return closestPlatform;
    }

    /// <summary>
    /// Gets the number of free platforms
    /// </summary>
    public int GetFreePlatformsCount()
    {
        int count = 0;

        for (int n = 0; n < platforms.Length; n++)
            if (platforms[n].structure == null)
                count++;

        return count;
    }

    /// <summary>
    /// Gets the number of structures
    /// </summary>
    public int GetStructuresCount()
    {
        int count = 0;

        for (int n = 0; n < platforms.Length; n++)
            if (platforms[n].structure != null)
                count++;

        return count;
    }

    /// <returns>
    /// fog Of War dispeller range
    /// </returns>
    public float GetRange()
    {
        return vistionRange;
    }
    
    /// <returns>
    /// fog Of War dispeller position
    /// </returns>
    public Vector3 GetPosition()
    {
        return position;
    }
}
