/*
 * Toggles the crystal's visibility through the inherited show flag.
 */
using UnityEngine;

public class HarvesterCrystal : AObject 
{
	public void Show()
	{
		this.show = true;
	}

	public void Hide()
	{
		this.show = false;
	}
}
