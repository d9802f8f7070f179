/*
 * Finishes the white-face step once: it clears the black face painter, plays the particle, shine
 * sound and optional voice, then raises OnToolDone, with _isCleanDone turning later calls away.
 */
using UnityEngine;
using UnityEngine.UI;
using CallbackType;

public class ToolWhiteFace : MonoBehaviour
{
	//工具完成后抛出完成事件
	public UnityEventV OnToolDone;
	public ParticleSystem _toolDoneParticle;
	public RenderTexturePainter _blackFace;
	public AudioClip _allDoneVO;
	private bool _isCleanDone = false;

	public void OnCleanDoneCallback ()
	{
		if (_isCleanDone) {
			return;
		}
		_isCleanDone = true;
		_blackFace.ClearCanvas ();
		_toolDoneParticle.Play ();
		AudioManager.Instance.PlaySoundEffect (GameResPath.SFX_SHINY);
		if (null != _allDoneVO) {
			AudioManager.Instance.PlaySoundEffect (_allDoneVO);
		}
		OnToolDone.Invoke ();
	}
}
