/*
 * Marks the shampoo step done when painting finishes, playing particles and a sound and raising
 * OnToolDone. After that, releasing the tool turns off its raycast target.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolShampoo : MonoBehaviour
{
    public CallbackType.UnityEventV OnToolDone;

    public ParticleSystem _toolDoneParticle;
    bool _isToolDone = false;

    public void OnPaintPercentage(float percentage)
    {
        
    }
    public void OnPaintFinish()
    {
        this._isToolDone = true;
        _toolDoneParticle.Play();
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
        OnToolDone.Invoke();
	}

    public void CheckOnRelease()
    {
        // Before painting finishes, a release changes nothing.
        if (!_isToolDone)
        {
            return;
        }
        GetComponent<Image>().raycastTarget = false;
    }
}
