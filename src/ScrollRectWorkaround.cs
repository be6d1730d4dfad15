using UnityEngine.UI;

/// <summary>
/// A ScrollRect told, when its scrollbar handle is pressed, to take the next frame's position from
/// itself: it stops its own movement for that frame so the handle and the content don't fight.
/// </summary>
public class ScrollRectWorkaround : ScrollRect
{
	public enum UpdateValue
	{
		None,
		ScrollRect,
	}

	public UpdateValue nextFrameUpdate;

	void LateUpdate()
	{
		if (nextFrameUpdate == UpdateValue.ScrollRect)
		{
			StopMovement();
			nextFrameUpdate = UpdateValue.None;
		}
	}
}
