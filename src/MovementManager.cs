/*
 * Hands out avoidance priorities that spread out units sharing a GameObject name, by counting how
 * many of them have asked so far.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovementManager : MonoBehaviour
{
    private static MovementManager managerReference;

    private Dictionary<string, int> movementsMap = new Dictionary<string, int>();

    public static MovementManager Find()
    {
        if (managerReference == null)
        {
            managerReference = FindObjectOfType<MovementManager>();
        }

        return managerReference;
    }

    public int GetAvoidancePriority(Movement movement)
    {
        if (movementsMap.ContainsKey(movement.name))
        {
            movementsMap[movement.name]++;
        }
        else
        {
            movementsMap.Add(movement.name, 1);
        }

        // The count wraps at avoidancePriorityRange: with base 10 and range 50, the third request
        // gives 10 + 3 = 13 and the fiftieth gives 10 + 0.
        return movement.movingAvoidancePriority + movementsMap[movement.name] % movement.avoidancePriorityRange;
    }
}
