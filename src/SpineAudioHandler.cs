/*
 * Plays a voice clip by index as a sound effect through AudioManager, ignoring a missing array or
 * an index past its end.
 */
using UnityEngine;

public class SpineAudioHandler : MonoBehaviour
{
	public AudioClip[] _arrayVO;

	private void Start()
	{
	}

	private void Update()
	{
	}

	public void PlayVO(int index = 0)
	{
		if (_arrayVO != null && _arrayVO.Length != 0 && index < _arrayVO.Length)
		{
			AudioManager.Instance.PlaySoundEffect(_arrayVO[index], 1f, 0f);
		}
	}
}
