/*
 * Gives the linked control point to whichever faction the demo passes to Init.
 */
using UnityEngine;

public class DemoControlPoint : DemoElement
{
    public ControlPoint controlPoint;

    public override void Init(Faction faction)
    {
        controlPoint.SetFaction(faction);
    }
}
