/*
 * Inspector-filled lists of faction assets and maps, where each map holds a name, an icon and a
 * player count.
 */
using System;
using UnityEngine;

public class CustomGameData : MonoBehaviour
{
    [Serializable()]
    public class Map
    {
        public string name;
        public Texture icon;
        public int playersCount;
    }

    public Faction[] factions;
    public Map[] maps;
}
