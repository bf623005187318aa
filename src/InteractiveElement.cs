/*
 * Base for scene objects that touch input can pick. Subclasses register with
 * InteractiveElementController, and the picker reads disable, priority and bound around pivot.
 */
using UnityEngine;

public class InteractiveElement : AObject
{
    public bool disable;

    public bool movable;

    /// <summary>
    /// In picking, a higher value beats any nearer element of lower priority.
    /// </summary>
    public int priority; 

    /// <summary>
    /// Added to the controller's activeRadius to form the pick distance.
    /// </summary>
    public float bound = 1f;

    public virtual Vector3 pivot
    {
    	get
    	{
    		return position;
    	}
    }

    protected void RegisterElement()
    {
        InteractiveElementController controller = InteractiveElementController.Find();
        // Registration silently does nothing when no controller exists.
        if (controller != null)
        {
            controller.AddElement(this);
        }
    }

    protected void UnregisterElement()
    {
        InteractiveElementController controller = InteractiveElementController.Find();
        if (controller != null)
        {
            controller.RemoveElement(this);
        }
    }

    public virtual void SetSelect(bool value)
    {
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(this.pivot, bound);
    }
}
