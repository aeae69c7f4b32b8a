using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public static class ScrollRectExtensions
{
	public delegate void SimpleMethod();

	/// <summary>
	/// A coroutine, so it must be run with StartCoroutine. t advances by deltaTime/duration, so for
	/// example 0.5 s takes about 30 frames at 60 fps. t overshoots 1 on the last frame, and
	/// SmoothStep clamps it to the end position.
	/// </summary>
	public static IEnumerator ScrollTo(this ScrollRect p_scrollRect, float p_endPosition, float p_duration, float p_startPosition = -1, SimpleMethod p_method = null)
   {
		float t = 0f;
		float normalizedPosition = (p_scrollRect.vertical ? p_scrollRect.verticalNormalizedPosition : 1f - p_scrollRect.horizontalNormalizedPosition);
		// -1 means start from the current normalized position (read mirrored when horizontal, as it is
		// written below); any other value is taken as the start.
		float start = p_startPosition == -1 ? normalizedPosition : p_startPosition;

		// Vertical
		if (p_scrollRect.vertical)
		{
			while ( t <= 1.0f )
			{
			 	t += Time.deltaTime / p_duration;
			 	p_scrollRect.verticalNormalizedPosition = Mathf.Lerp(start, p_endPosition, Mathf.SmoothStep(0.0f,1.0f,t));
				yield return null;
			}
		}
		// Horizontal 
		else
		{
			while ( t <= 1.0f )
			{
			 	t += Time.deltaTime / p_duration;
			 	// Horizontal values are written mirrored as 1 minus the lerp, so 0 is the right
			 	// edge and 1 is the left.
			 	p_scrollRect.horizontalNormalizedPosition = 1f - Mathf.Lerp(start, p_endPosition, Mathf.SmoothStep(0.0f,1.0f,t));
				yield return null;
			}
		}
		
		// The callback runs only after the animation loop ends.
		if (p_method != null)
		{
			p_method();
		}
   }

   public static void ScrollToMax(this ScrollRect p_scrollRect)
   {
		// Vertical
		float normalizedX = p_scrollRect.vertical ? 0 : 1;

		// Horizontal 
		float normalizedY = p_scrollRect.vertical ? 1 : 0;

		// For vertical scrolling x=0, y=1; otherwise x=1, y=0. Only the axis the rect scrolls on
		// matters.
		p_scrollRect.normalizedPosition = new Vector2(normalizedX, normalizedY);
   }

   public static void ScrollToMin(this ScrollRect p_scrollRect)
   {
		// Vertical
		float normalizedX = p_scrollRect.vertical ? 0f : 0;

		// Horizontal 
		float normalizedY = p_scrollRect.vertical ? 0 : 0f;

		p_scrollRect.normalizedPosition = new Vector2(normalizedX, normalizedY);
   }

   public static void ScrollTo(this ScrollRect p_scrollRect, float p_position)
   {
		// 0 = Horizontal , 1 = Vertical
		float normalizedX = p_scrollRect.vertical ? 0f : p_position;

		// 0 = Vertical , 1 = Horizontal
		float normalizedY = p_scrollRect.vertical ? p_position : 0f;

		// Sets only the active axis to p_position; the other axis is 0.
		p_scrollRect.normalizedPosition = new Vector2(normalizedX, normalizedY);
   }
}
