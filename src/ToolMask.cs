/*
 * Alternates two tools on a painted mask. The mask tool is painted until OnPaintFinish, then the
 * shower tool takes over. While one tool is picked up, the other's raycast is switched off.
 * Control passes back only after CleanMask has cleared the canvas, and each hand-over resets the
 * receiving tool's painter checker.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CallbackType;

public class ToolMask : MonoBehaviour
{
	public RenderTexturePainter _mask;
	public ScribbleTool _toolShower;

	//工具完成后抛出完成事件
	public UnityEventV OnToolDone;
	public ParticleSystem _toolDoneParticle;

	//面膜清理完成标记
	private bool _isMaskDone = false;
	//面膜是否被清洁
	private bool _isMaskClean = true;

	//清理面膜的方法
	public void CleanMask ()
	{
		_mask.ClearCanvas ();
		_isMaskClean = true;
	}

	public void OnPaintPercentage (float percentage)
	{
	}
	
	public void OnPaintFinish ()
	{
		//清理完成开启按钮
		_isMaskDone = true;
		_mask.ShowScribbleComplete ();
		_toolDoneParticle.Play ();
		AudioManager.Instance.PlaySoundEffect (GameResPath.SFX_SHINY);
		OnToolDone.Invoke ();
	}

	/// <summary>
	/// Called with true on pickup and false on release of the mask tool.
	/// </summary>
	public void OnUseToolMask (bool isPickup)
	{
		if (isPickup) {
			//面膜清理完成
			if (_isMaskDone) {
				return;
			}
			SetToolShowerEnabled (false);
		} else {
			//释放工具的时候，检查是否清理完成
			if (!_isMaskDone || !_isMaskClean) {
				return;
			}
			//完成后不处于清洁状态
			_isMaskClean = false;
			SetToolShowerEnabled (true);
			_toolShower.ResetPainterChecker ();
		}
	}

	public void OnUseToolShower (bool isPickup)
	{
		if (isPickup) {
			//工具清理完成
			if (_isMaskClean) {
				return;
			}
			SetToolMaskEnabled (false);
		} else {
			//释放工具的时候，检查是否清理完成
			if (!_isMaskClean || !_isMaskDone) {
				return;
			}
			// Cleaning is finished, so the done flag is cleared and the mask tool becomes usable
			// for another round.
			_isMaskDone = false;
			SetToolMaskEnabled (true);
			GetComponent<ScribbleTool>().ResetPainterChecker ();
		}
	}

	private void SetToolMaskEnabled (bool isEnabled)
	{
		GetComponent<Image> ().raycastTarget = isEnabled;
	}

	private void SetToolShowerEnabled (bool isEnabled)
	{
		_toolShower.GetComponent<Image> ().raycastTarget = isEnabled;
	}
}
