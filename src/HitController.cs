/*
 * Applies damage to targets, either at once or after a delay counted down in FixedUpdate. Each
 * delayed hit is held in a Hit record taken from a pool and returned to it after firing, so
 * records are reused. Damage is only dealt to targets whose alive flag is set when the hit lands.
 */
using UnityEngine;
using System.Collections.Generic;

public class HitController : MonoBehaviour
{
	static HitController controllerReference;

    class Hit
    {
		public Target target;
		public Target source;
		public float damage;
		public float delay;

		public void Init(Target target, float damage, float delay, Target source)
		{
			this.target = target;
			this.damage = damage;
			this.delay = delay;
			this.source = source;
		}
    }

    List<Hit> hits = new List<Hit>();
	Queue<Hit> pool = new Queue<Hit>();

	public static HitController Find()
	{
		if (controllerReference == null)
		{
			// Searches the scene only while nothing is cached; a null result is searched again
			// next call.
			controllerReference = FindObjectOfType<HitController>();
		}
		return controllerReference;
	}

    void AddHit(Target target, float damage, float delay, Target source)
    {
        var hit = pool.Count > 0 ? pool.Dequeue() : new Hit();
        hit.Init(target, damage, delay, source);
        this.hits.Add(hit);
    }

    void RemoveHit(Hit hit)
    {
    	pool.Enqueue(hit);
        this.hits.Remove(hit);
    }

	public void Add(Target target, float damage, float delay = 0f, Target source = null)
    {
    	// A zero or negative delay bypasses the queue entirely.
    	if (delay > 0f)
    	{
        	AddHit(target, damage, delay, source);
        }
        else
        {
        	if (target.alive)
        	{
        		target.Hit(new Damage(damage, source));
        	}
        }
    }

    void FixedUpdate()
    {
        var delta = Time.deltaTime;
        if (delta > 0f)
        {
            // The index advances only when a hit stays queued, because RemoveHit shifts the next
            // hit into slot i.
            for (int i = 0; i < hits.Count; )
            {
                var hit = hits[i];
                var delay = hit.delay - delta;
                // Example: delay 0.05 with a 0.02 step leaves 0.03, then 0.01, then fires on the
                // third step.
                if (delay <= 0f)
                {
                    if (hit.target.alive)
                    {
                        hit.target.Hit(new Damage(hit.damage, hit.source));
                    }
                    // The record is pooled even when the target already died.
                    RemoveHit(hit);
                }
                else
                {
                    hit.delay = delay;
                    i++;
                }
            }
        }
    }
}
