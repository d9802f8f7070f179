/*
 * Marks the conditioner finished when painting completes, plays a particle and a sound, and raises
 * OnToolDone. Once it is done, releasing it stops its Image from taking raycasts.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolConditioner : MonoBehaviour
{
    public CallbackType.UnityEventV OnToolDone;

    public ParticleSystem _toolDoneParticle;

    bool _isToolDone = false;

    public void OnPaintPercentage(float percentage)
    {
    }

    public void OnPaintFinish()
    {
        _isToolDone = true;
        _toolDoneParticle.Play();
        AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY, 1f, 0f);
        OnToolDone.Invoke();
    }

    //------------------- Release

    public void CheckOnRelease()
    {
        if (!_isToolDone)
        {
            return;
        }
        GetComponent<Image>().raycastTarget = false;
    }
}
