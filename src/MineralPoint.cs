/*
 * Holds the minerals of a group of crystals, each starting full at maxMineralsPerCrystal. It tells
 * miners which crystal to visit and how much they extract. Each extraction updates that crystal's
 * mesh through CrystalView.SetProgress.
 */
using UnityEngine;

public class MineralPoint : AObject
{
    public int maxMineralsPerCrystal = 500;

    public CrystalView[] crystals;
    private int[] crystalsMinerals;
    private const int MIN_MINDING_VALUE = 5;
    private const int NEXT_CRYSTAL_OFFSET = 2;
    private int crystalTicks;

    public struct MiningPoint
    {
        public Vector3 point;
        public Vector3 location;
        public int id;

        public MiningPoint(Vector3 location, Vector3 point, int id)
        {
            this.point =  point;
            this.location = location;
            this.id = id;
        }
    }

    void Awake()
    {
        crystalsMinerals = new int[crystals.Length];
        for(int a = 0; a < crystalsMinerals.Length; a++)
        {
            crystalsMinerals[a] = maxMineralsPerCrystal;
            crystals[a].SetProgress(1f, true);
        }
    }

    public MiningPoint GetMiningPoint(Vector3 location)
    {
        // The counter advances two crystals per request, so with 5 crystals successive calls pick
        // 2, 4, 1, 3, 0.
        crystalTicks += NEXT_CRYSTAL_OFFSET;
        var index = crystalTicks % crystals.Length;
        var crystal = crystals[index];

        return new MiningPoint(Map.GetNavMeshPoint(crystal.miningLocation, Map.LAND_MASK), crystal.position, index);
    }

    /// <summary>
    /// id is the index from GetMiningPoint. Takes at most what is left: with 3 left and 10 asked it
    /// returns 3 and empties the crystal. Once the crystal is empty, each call returns
    /// MIN_MINDING_VALUE and removes nothing.
    /// </summary>
    public int GetMinerals(int value, int id)
    {
        if(crystalsMinerals[id] > 0)
        {
            var result = Mathf.Min(value, crystalsMinerals[id]);
            crystalsMinerals[id] -= result;

            crystals[id].SetProgress((float)crystalsMinerals[id] / maxMineralsPerCrystal);

            return result;
        }

        return MIN_MINDING_VALUE;
    }
}
