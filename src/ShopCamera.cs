/*
 * Orbits the camera around Target. SetCameraSettings tweens currentOffset toward the new setting's
 * distance. Each LateUpdate places the camera currentOffset units behind the target, along the
 * touch panel's rotation.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CameraSetting
{
	public float Offset;
	public float DurationOffset;
	public Ease Ease;

	public Vector3 RotationOffset;
	public Vector3 PositionOffset;
}

public class ShopCamera : MonoBehaviour
{
	public GameObject Target;
	public CameraTouchPanel TouchPanel;

	public CameraSetting CurrentCameraSettings;

	[Header("Debug")]
	public float currentOffset;
	protected Tweener _tweenOffset;

	public void SetCameraSettings(CameraSetting cameraSetting)
	{
		CurrentCameraSettings = cameraSetting;

		if (_tweenOffset != null)
		{
			_tweenOffset.Kill();
		}

		// The tween starts from the present distance, so switching settings mid-tween continues
		// smoothly. The previous tween is killed first so that only one tween writes
		// currentOffset.
		_tweenOffset = DOVirtual.Float(currentOffset, cameraSetting.Offset, cameraSetting.DurationOffset, (float a) => { currentOffset = a; }).SetEase(cameraSetting.Ease);
	}

	void LateUpdate()
	{
		if (Target != null && TouchPanel != null && CurrentCameraSettings != null)
		{
			// RotationOffset is multiplied on the right, so it is applied in the panel rotation's
			// local frame.
			Quaternion rotation = TouchPanel.GetRotation() * Quaternion.Euler(CurrentCameraSettings.RotationOffset);

			// Vector3.back rotated puts the camera behind the target; e.g. identity rotation and
			// offset 10 give target minus 10 on z, plus the world-space PositionOffset.
			transform.position = CurrentCameraSettings.PositionOffset + Target.transform.position + rotation * Vector3.back * currentOffset;

			transform.rotation = rotation;
		}
	}
}
