/*
 * Forwards a UI button press to EventManager as fire input.
 */
using UnityEngine;

public class TempFireButtonFix : MonoBehaviour
{
	public void OnFireButton()
	{
		EventManager.FireInput();
	}
}
