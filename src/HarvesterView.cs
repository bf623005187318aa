/*
 * Shows a harvester's faction colors, tool pose, laser, crystal, shadow and track marks. Init
 * picks materials by colorSchemeId and resets the tools, laser and crystal. Load and Upload start
 * a timed slerp of toolsTransform that Update advances. While visible, LateUpdate offsets the
 * shadow along the flattened light direction and emits track effects every tracksDistance of
 * travel.
 */
using UnityEngine;
public class HarvesterView : AObject
{
    public Renderer mainRenderer;

    public Material[] colorSchemes;

    public Renderer miniMapRenderer;

    public Material[] miniMapColorSchemes;

    public Renderer[] renderers;

    public AudioSource audioSource;

	public Transform toolsTransform;
	public Transform shadowTransform;

	public HarvesterLaser laser;
	public HarvesterCrystal crystal;

	public Vector3 defaultAngle;
	public Vector3 loadedAgnle;

	public float animationTime;

	Quaternion defaultRotation;
	Quaternion loadedRotation;

	float timer;
	Quaternion startRotation;
	Quaternion endRotation;

	Vector3 shadowDirection;
	public float shadowOffset = 0.1f;

	Vector3 previousTrackPosition;
	public float tracksDistance = 0.125f;
	public bool tracksEffect;

	public HarvesterExplosionEffect explosionEffect;
	EffectsLibrary effectsLibrary;
	int colorSchemeId;

    public bool visible { get; private set; }

    void Start()
    {
        var map = Map.Find();
        if (map != null)
        {
            // The light direction is flattened and normalized; without a Map it stays zero and the
            // shadow sits at its local origin.
            shadowDirection = map.lightingTransform.forward;
            shadowDirection.y = 0f;
            shadowDirection.Normalize();
        }

		if (tracksEffect)
		{
			// Looked up only when tracks are on, since only LateUpdate's tracks branch uses it.
			effectsLibrary = EffectsLibrary.Find();
		}
    }

    public void SetVisible(bool value)
    {
        this.visible = value;
        for (int i = 0; i < this.renderers.Length; i++)
        {
            this.renderers[i].enabled = value;
        }

        audioSource.enabled = value;
    }

    public void Init(int colorSchemeId)
    {
        this.colorSchemeId = colorSchemeId;
        // colorSchemeId indexes both material arrays, so it must be valid for each.
        this.mainRenderer.material = this.colorSchemes[colorSchemeId];
        this.miniMapRenderer.material = this.miniMapColorSchemes[colorSchemeId];

		defaultRotation = Quaternion.Euler(defaultAngle);
		loadedRotation = Quaternion.Euler(loadedAgnle);
		toolsTransform.localRotation = defaultRotation;

		laser.Init();
		crystal.Hide();

		// Seeding from the current position keeps the first track mark from being measured against
		// the origin.
		previousTrackPosition = this.position;
    }

	public void Load()
	{
		crystal.Show();
		RotateTools(loadedRotation);
	}

	public void Upload()
	{
		crystal.Hide();
		RotateTools(defaultRotation);
	}

	public void Mining(bool value)
	{
		if (value)
		{
			laser.Play();
		}
		else
		{
			laser.Stop();
		}
	}

    public void Explose()
    {
        if (this.visible)
        { 
        	// No explosion is spawned for a hidden view; colorSchemeId is passed so the effect
        	// matches the faction scheme.
        	explosionEffect.Instantiate(this.position, this.rotation, colorSchemeId);
        }
    }

	void Update()
	{
		if (timer > 0f)
		{
			timer -= Time.deltaTime;
			// The value rises from 0 to 1; for example, animationTime 0.5 with 0.1 left gives 0.8.
			// On the last frame the value passes 1, but Quaternion.Slerp clamps it, so the tools
			// land on endRotation.
			var value = 1f - timer / animationTime;
			toolsTransform.localRotation = Quaternion.Slerp(startRotation, endRotation, value);

			if (timer <= 0f)
			{
				OnRotateAnimationFinished();
			}
		}
	}

	void LateUpdate()
	{
		if (this.visible)
		{
			// Converts the horizontal light direction into goTransform's local space and scales it
			// by shadowOffset.
			shadowTransform.localPosition = goTransform.InverseTransformVector(shadowDirection) * shadowOffset;

			if (tracksEffect)
			{
				// Squared lengths avoid a square root; the default 0.125 compares against
				// 0.015625.
				if ((this.position - previousTrackPosition).sqrMagnitude > tracksDistance * tracksDistance)
				{
					previousTrackPosition = this.position;
					effectsLibrary.Emit(EffectsLibrary.EffectType.Track, this.position);
				}
			}
		}
	}

	void RotateTools(Quaternion value)
	{
		// Starting from the current pose means a Load or Upload issued mid-animation continues
		// smoothly instead of jumping.
		startRotation = toolsTransform.localRotation;
		endRotation = value;
		timer = animationTime;
	}

	void OnRotateAnimationFinished()
	{

	}
}
