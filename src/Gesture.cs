/*
 * Turns single-finger touch movement into one swipe event per gesture through the static `Swipe`
 * event. The start position is recorded when the first touch begins moving. On a later moving
 * frame the offset decides the direction. No more events fire until a frame where the touch is
 * present but still.
 */
using UnityEngine;
using System;

public class Gesture : MonoBehaviour {
	
	public enum SwipeDirection
	{
		Up,
		Down,
		Right,
		Left,
	}
	public static event Action<SwipeDirection> Swipe;
	
	private bool swiping;
	private bool eventSent;
	private Vector2 lastPosition;
	
	private void Update ()
	{
		// Frames without any touch return here and leave the swipe state unchanged.
		if(Input.touchCount == 0)
			return;
		
		if(Input.GetTouch(0).deltaPosition.sqrMagnitude != 0f)
		{
			// Check if its first swipe.
			if(!swiping)
			{
				swiping = true;
				lastPosition = Input.GetTouch(0).position;
			}
			else if(!eventSent)
			{
				// With no subscribers, `eventSent` stays false, so the swipe can still fire once a
				// listener is attached.
				if(Swipe != null)
				{
					// Check if this is a horizontal or vertical swipe.
					Vector2 dist = Input.GetTouch(0).position - lastPosition;
					
					// The larger axis wins, and ties count as vertical. An offset of (30, -80)
					// reports `Down`.
					if(Mathf.Abs(dist.x) > Mathf.Abs(dist.y))
					{
						if(dist.x > 0)
						{
							Swipe(SwipeDirection.Right);
						}
						else
						{
							Swipe(SwipeDirection.Left);
						}
					}
					
					else
					{
						if(dist.y > 0)
						{
							Swipe(SwipeDirection.Up);
						}
						else
						{
							Swipe(SwipeDirection.Down);
						}
					}

					eventSent = true;
				}
			}
		}
		else
		{
			// Reset only when a touch is present with zero movement this frame.
			swiping = false;
			eventSent = false;
		}
	}
}
