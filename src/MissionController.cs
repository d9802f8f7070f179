/*
 * Counts distinct completed missions by object name and eases a UI Image fill toward the done
 * fraction. It raises OnMilestone when the count equals a milestone, and OnAllDone two seconds
 * after the count reaches the total. CheckShowDoneMark places a popping mark beside an object
 * already counted, and the bench tool methods dim or restore tool images and their lock kits.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using CallbackType;

public class MissionController : MonoBehaviour 
{	
#region Variables
	public UnityEngine.UI.Image _progress;
	public int _totalMissionCount = 0;
	public int _currentMissionDone = 0;
	public int[] _arrayMilestone;
	
	public ParticleSystem _missionDoneParticle;
	public AudioClip _missionDoneSound;
	
	[SerializeField]
	protected UnityEvent _onAllDone = new UnityEvent();
	[SerializeField]
	protected UnityEventI _onMilestone = new UnityEventI();

    /// <summary>
    /// Names, not objects, mark completion, so two objects sharing a name count once.
    /// </summary>
    List<string> _listDoneObj = new List<string>();
    /// <summary>
    /// Marks for objects in this list appear without the particle and sound.
    /// </summary>
    public List<GameObject> _listNotAutoPlayDoneEffect = new List<GameObject>();
#endregion
	
#region UnityEvent Properties
	public UnityEvent OnAllDone
	{
		get
		{
			return _onAllDone;
		}
	}

	/// <summary>
	/// 达到里程碑时的事件回调
	/// </summary>
	public UnityEventI OnMilestone
	{
		get
		{
			return _onMilestone;
		}
	}
#endregion
	
#region Functions
	void Start () 
	{
	}
	
	void Update () 
	{
	}
	
	public void PlayMissionDoneEffect()
	{
		if (null != _missionDoneParticle)
		{
			_missionDoneParticle.Play();
		}
		if (null != _missionDoneSound)
		{
			AudioManager.Instance.PlaySoundEffect(_missionDoneSound);
		}
	}

	void UpdateProgress()
	{
		// Counts outside 0 to total leave the bar as it is. MissionDone returns before calling
		// this when the total is below 1, so the divisor is positive.
		if (_currentMissionDone < 0 || _currentMissionDone > _totalMissionCount)
		{
			return;
		}

		// With 3 of 4 done, the bar fills to 0.75 over half a second; the running tween is killed
		// first so rapid completions do not stack tweens.
		float targetPos = _currentMissionDone * 1.0f / _totalMissionCount;
		float duration = 0.5f;
		_progress.DOKill(false);
		_progress.DOFillAmount(targetPos, duration);
	}
	
	public void MissionDone(GameObject markObject)
	{
		// With no missions configured, nothing is counted.
		if (_totalMissionCount < 1)
		{
			return;
		}
		
		string doneObjName = markObject.name;
		if (_listDoneObj.Contains(doneObjName))
        {
			return;
        }
		
		_listDoneObj.Add(doneObjName);
		++_currentMissionDone;
		UpdateProgress();
		
		if (_arrayMilestone != null && _arrayMilestone.Length > 0)
		{
			// Only the first matching milestone fires, passing the new count, so a repeated entry
			// fires once.
			for (int i = 0; i < _arrayMilestone.Length; ++i)
			{
				if (_currentMissionDone == _arrayMilestone[i])
				{
					OnMilestone.Invoke(_currentMissionDone);
					break;
				}
			}
		}

		// Equality means OnAllDone is scheduled only by the call that reaches the total; later
		// distinct names push the count past it and schedule nothing.
		if (IsAllMissionDone())
		{
			StartCoroutine(DelayTriggerDone());
		}
	}

	public bool IsAllMissionDone()
	{
		if (_currentMissionDone == _totalMissionCount)
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	public bool CheckShowDoneMark(GameObject markObject)
	{
		Transform parentTrans = markObject.transform.parent;
		string doneObjName = markObject.name;
		string markPrefabName = "MissionDoneMark";
		string doneMarkName = string.Format("{0}_{1}", markPrefabName, doneObjName);
		// Find looks only at the parent's direct children, so an existing mark named
		// MissionDoneMark_<name> blocks a second one, and an object not yet counted gets none.
		if (!_listDoneObj.Contains(doneObjName) || (null != parentTrans.GetComponent<RectTransform>().Find(doneMarkName)))
		{
			return false;
		}
	
		RectTransform markObjectRect = markObject.GetComponent<RectTransform>();
		RectTransform completeMarkStack = Instantiate(Resources.Load<RectTransform>(markPrefabName));
		completeMarkStack.gameObject.name = doneMarkName;
		
		Vector2 originCheckAnchors = completeMarkStack.anchoredPosition;
		Vector3 originCheckScale = completeMarkStack.localScale;
			
		completeMarkStack.SetParent(parentTrans);
		completeMarkStack.localPosition = Vector3.zero;
		// The prefab's own anchored offset is added to the object's anchored position, so the mark
		// keeps its placement relative to that object.
		completeMarkStack.anchoredPosition = originCheckAnchors + markObjectRect.anchoredPosition;
		// The mark pops from zero scale up to the prefab's scale.
		completeMarkStack.localScale = Vector3.zero;
		completeMarkStack.DOScale(originCheckScale, 0.5f).SetEase(Ease.OutBack);
		if (!_listNotAutoPlayDoneEffect.Contains(markObject))
		{
			PlayMissionDoneEffect();
		}

		return true;
	}
	
	IEnumerator DelayTriggerDone()
	{
		yield return new WaitForSeconds(2);
		OnAllDone.Invoke();
	}

	public void SetBenchToolImageLock(UnityEngine.UI.Image target, bool isLock)
	{
		// Locked tools get RGB 0.5, which grays the sprite, and unlocked ones go back to 1; the
		// alpha is kept.
		float a = isLock ? 0.5f : 1;
		float originA = target.GetComponent<UnityEngine.UI.Image>().color.a;
		target.GetComponent<UnityEngine.UI.Image>().color = new Color(a, a, a, originA);
	}

	void SetBenchToolLock(RectTransform tool, bool isLock)
	{
		if (null == tool)
		{
			return;
		}

		if (null != tool.GetComponent<LockItemKit>())
		{
			tool.GetComponent<LockItemKit>().SetToolLock(isLock);
		}
		
		// Only direct children are dimmed, plus the children of a child named Tool; images without
		// a sprite are skipped.
		for (int i = 0; i < tool.childCount; ++i)
		{
			RectTransform item = tool.GetChild(i).GetComponent<RectTransform>();
			if (item.GetComponent<UnityEngine.UI.Image>() && null != item.GetComponent<UnityEngine.UI.Image>().sprite)
			{
				SetBenchToolImageLock(item.GetComponent<UnityEngine.UI.Image>(), isLock);
			}

			if (item.gameObject.name == "Tool")
			{
				for (int j = 0; j < item.childCount; ++j)
				{
					UnityEngine.UI.Image image = item.GetChild(j).GetComponent<UnityEngine.UI.Image>();
					if (null != image && null != image.sprite)
					{
						SetBenchToolImageLock(image.GetComponent<UnityEngine.UI.Image>(), isLock);
					}
				}
			}
		}
	}

	public void LockBenchTool(RectTransform tool)
	{
		SetBenchToolLock(tool, true);
	}

	public void UnlockBenchTool(RectTransform tool)
	{
		SetBenchToolLock(tool, false);
	}
#endregion
}
