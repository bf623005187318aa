/*
 * Queues one order on the faction's order controller, built from the inspector type, platform,
 * weapon, price, supply and build time.
 */
using System;
using UnityEngine;

public class DemoOrder : DemoElement
{
    public Target.Type type;

    public int platform;
    public int weapon;
    public int price = 50;
    public int supply = 1;

    public float time = 5;

    public override void Init(Faction faction)
    {
        faction.orderController.AddNewOrder(type, platform, weapon, price, supply, time);
    }
}
