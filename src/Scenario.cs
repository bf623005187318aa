using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The factions in play, read by the control points.
/// </summary>
public class Scenario : MonoBehaviour
{
    public List<Faction> factions;
}
