/*
 * Plays a random walk clip at a slightly varied pitch whenever called, skips steps while the
 * mech's smoothed movement is near zero, and reports each played step to EventManager.
 */
using UnityEngine;

[RequireComponent (typeof(AudioSource))]
public class MechAudio : MonoBehaviour 
{
	
	public AudioClip[]		WalkAudioClips;
	
	protected   AudioSource _audioSource;					
	public      float		MovementSpeed;
	
	private bool mechAnimationHasAudioScript;
	
	protected virtual void Awake()
	{
		_audioSource = GetComponent<AudioSource>();
	}
	
	
	public void PlayRandomWalkAudio()
	{
		// Until the flag is set, each call hands this component to the root MechAnimtion so it
		// receives MovementSpeed; the flag is set only when the first clip slot is empty.
		if (mechAnimationHasAudioScript == false)
		{
			if (WalkAudioClips[0] == null)
			{
				mechAnimationHasAudioScript = true;
				return;
			}
			
			transform.root.GetComponent<MechAnimtion>()._mechAudio = this;
			
		}
		
		if (_audioSource == null)
		{
			_audioSource = GetComponent<AudioSource>();
			if (_audioSource == null)
				_audioSource = GetComponentInChildren<AudioSource>();
		}
		
		
		// Fed by MechAnimtion, MovementSpeed lies between -1 and 1.
		if (Mathf.Abs(MovementSpeed) < 0.05f)
			return;
		
		int index = UnityEngine.Random.Range(0, WalkAudioClips.Length);
		
		_audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
		_audioSource.PlayOneShot(WalkAudioClips[index]);
		EventManager.FootHitTheFloor();
	}
}
