/*
 * Shows the ring chosen in a sidebar. The item index selects one of five finger ring renderers,
 * and the sprite named by _formatImage is loaded through ResManager. The finger then shows that
 * sprite with a sparkle particle and sound. The asset last shown on each finger is marked cached
 * and is disposed when a different one replaces it. After each load, OnTriggerChangeDone is
 * invoked with the index.
 */
using UnityEngine;

public class ToolRing : MonoBehaviour {
    public SpriteRenderer _fingerRing1;
    public SpriteRenderer _fingerRing2;
    public SpriteRenderer _fingerRing3;
    public SpriteRenderer _fingerRing4;
    public SpriteRenderer _fingerRing5;

    public GameObject _particleChange;

    private ResManager.Asset _lastAsset1;
    private ResManager.Asset _lastAsset2;
    private ResManager.Asset _lastAsset3;
    private ResManager.Asset _lastAsset4;
    private ResManager.Asset _lastAsset5;

    [SerializeField]
    protected CallbackType.UnityEventI _onTriggerChangeDone = new CallbackType.UnityEventI();

    public CallbackType.UnityEventI OnTriggerChangeDone { get { return _onTriggerChangeDone; } }

    public string _formatImage = "{0}.png";

    private void UpdateRing(int index, ResManager.Asset obj) {
        SpriteRenderer sp = null;
        ResManager.Asset lastAsset = null;

        // Index to finger: 2 and 8 go to ring 1; 3, 6 and 12 go to ring 2; 4, 5, 9 and 11 go to
        // ring 3; 1 and 7 go to ring 4; 10 goes to ring 5. Any other index leaves sp null and
        // nothing changes.
        if (index == 2 || index == 8) {
            sp = _fingerRing1;
            lastAsset = _lastAsset1;
        } else if (index == 3 || index == 6 || index == 12) {
            sp = _fingerRing2;
            lastAsset = _lastAsset2;
        } else if (index == 4 || index == 5 || index == 9 || index == 11) {
            sp = _fingerRing3;
            lastAsset = _lastAsset3;
        } else if (index == 1 || index == 7) {
            sp = _fingerRing4;
            lastAsset = _lastAsset4;
        } else if (index == 10) {
            sp = _fingerRing5;
            lastAsset = _lastAsset5;
        }

        if (null == sp) {
            return;
        }

        // A load without a sprite hides that finger's ring and keeps the previous asset record.
        if (null != obj.sprite) {

            //清理上一张Sprite
            if (null != lastAsset && lastAsset != obj) {
                lastAsset.cached = false;

                ResManager.Instance.DisposeAsset(lastAsset);
            }

            // lastAsset is only a local copy, so the same index mapping runs again to store the
            // new asset in the matching field.
            obj.cached = true;
            if (index == 2 || index == 8) {
                _lastAsset1 = obj;
            } else if (index == 3 || index == 6 || index == 12) {
                _lastAsset2 = obj;
            } else if (index == 4 || index == 5 || index == 9 || index == 11) {
                _lastAsset3 = obj;
            } else if (index == 1 || index == 7) {
                _lastAsset4 = obj;
            } else if (index == 10) {
                _lastAsset5 = obj;
            }

            sp.enabled = true;
            sp.sprite = obj.sprite;

            _particleChange.transform.localPosition = sp.transform.localPosition;
            PlayParticle(_particleChange);

            AudioManager.Instance.PlaySoundEffect(GameResPath.SFX_SHINY);
        } else {

            sp.enabled = false;
        }
    }

    #region 美甲
    private void UpdateToolSprite(int index, CallbackType.CallbackI callback = null) {

        // With the default format, index 7 becomes "7.png", which is loaded as a sprite with
        // AssetPath.Abs.
        var url = string.Format(_formatImage, index);
        UpdateToolSpriteByUrl(url, index, callback);
    }

    private void UpdateToolSpriteByUrl(string url, int index, CallbackType.CallbackI callback = null) {
        ResManager.Instance.LoadAsset(new ResManager.Asset(url, ResManager.AssetType.Sprite, ResManager.AssetPath.Abs), (ResManager.Asset obj) => {
            UpdateRing(index, obj);
            //通知回调
            if (null != callback) {
                callback(index);
            }
        }, null);
    }
    #endregion

    public void OnClickSidebarItem(int index) {

        // Index 0 only disables the five renderers; the stored assets are left as they are and
        // OnTriggerChangeDone is not raised.
        if (index == 0) {
            //清除指甲贴片
            _fingerRing1.enabled = false;
            _fingerRing2.enabled = false;
            _fingerRing3.enabled = false;
            _fingerRing4.enabled = false;
            _fingerRing5.enabled = false;

            return;
        }

        //设置指甲图片
        UpdateToolSprite(index, (int doneIndex) => {
            //通知清理
            OnTriggerChangeDone.Invoke(doneIndex);
        });
    }

    private void PlayParticle(GameObject obj) {

        if (null == obj) {
            return;
        }

        // A ParticleSystem takes precedence; a Particle2DSystem is played only when the object has
        // no ParticleSystem.
        if (obj.GetComponent<ParticleSystem>()) {
            obj.GetComponent<ParticleSystem>().Play();
        } else if (obj.GetComponent<Particle2DSystem>()) {
            obj.GetComponent<Particle2DSystem>().Play();
        }
    }
}
