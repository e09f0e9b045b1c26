using UnityEngine;

/// <summary>
/// An occludee of IOC: its renderers stay hidden until a ray hits the object, and are hidden again
/// after IOC.instance.hideDelay frames without a hit.
/// </summary>
public class IOCcomp : MonoBehaviour
{
	Renderer[] renderers;
	int lastHitFrame;
	bool hidden;

	void Start()
	{
		renderers = GetComponentsInChildren<Renderer>(true);
		SetHidden(true);
	}

	public void UnHide(RaycastHit hit)
	{
		lastHitFrame = Time.frameCount;
		if (hidden && renderers != null)
		{
			SetHidden(false);
		}
	}

	// Checked after every Update, so the rays of this frame have been cast.
	void LateUpdate()
	{
		if (!hidden && Time.frameCount - lastHitFrame > IOC.instance.hideDelay)
		{
			SetHidden(true);
		}
	}

	void SetHidden(bool hide)
	{
		hidden = hide;
		foreach (Renderer r in renderers)
		{
			r.enabled = !hide;
		}
	}
}
