/*
 * Each frame advances a timer by Speed, wraps it into [0, Max) and sends Min plus the timer to
 * Mat's _time.
 */
using UnityEngine;

public class BlingShaderAnim : MonoBehaviour
{
	public Material Mat;
	public float Min;
	public float Speed = 1.0f;
	public float Max = 1.0f;

	protected float _time;

	private void Update()
	{
		if (Mat != null)
		{
			_time += Time.deltaTime * Speed;
			_time = Mathf.Repeat(_time, Max);
			Mat.SetFloat("_time", Min + _time);
		}
	}
}
