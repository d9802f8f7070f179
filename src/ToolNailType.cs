/*
 * Lets the player choose a nail shape that is applied to the first four nails at once. Each choice
 * swaps the mask material on the nail's sprites and sets the mask texture on its painter. The
 * paint is reset only when the shape changes, and a sparkle plays on all five nails.
 * _isTouchEnabled blocks taps for one second after a choice and while the bench animates.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;



public class ToolNailType : MonoBehaviour {

  /**
  * Events
  */
  [SerializeField]
  protected UnityEvent _onDone = new UnityEvent ();

  public UnityEvent OnDone {
    get {
      return _onDone;
    }
  }

  public RectTransform _nailDesignEntry;

  List<RectTransform> _arrayNailDesignEntry = new List<RectTransform>();

  [Space]
  public Transform _nail1;

  public Material[] _arrayNail1Material;

  [Space]
  public Transform _nail2;

  public Material[] _arrayNail2Material;

  [Space]
  public Transform _nail3;

  public Material[] _arrayNail3Material;

  [Space]
  public Transform _nail4;

  public Material[] _arrayNail4Material;

  [Space]
  public Transform _nail5;

  public Material[] _arrayNail5Material;

  [Space]
  public Texture[] _arrayMaskTexture;

  [Space]
  public BenchController _benchController;

  /// <summary>
  /// Shape index of the last choice; Init sets -1 so the first pick always resets the painters.
  /// </summary>
  int _markMaskTextureIndex = -1;

  bool _isTouchEnabled = true;

  public void Init () {
    _markMaskTextureIndex = -1;
    _arrayNailDesignEntry.Clear ();
    for (int i = 0; i < 5; i++) {
      RectTransform rect = _nailDesignEntry.Find (string.Format ("Nail{0}", i + 1)).GetComponent<RectTransform> ();
      _arrayNailDesignEntry.Add (rect);
    }
  }

  public void SetShowBenchBar (bool isShow) {
    SetShowBenchBarWithCallback (isShow, (bool argIsShow) => {
      if (argIsShow) {
      }
      else {
        OnDone.Invoke ();
      }
    });
  }

  /// <summary>
  /// Taps stay blocked until the bench has finished showing or hiding.
  /// </summary>
  private void SetShowBenchBarWithCallback(bool isShow, CallbackType.CallbackB callback) {
    _isTouchEnabled = false;
    _benchController.SetShowBenchWithCallback (isShow, (bool argIsShow) => {
      _isTouchEnabled = true;
      callback (argIsShow);
    }, -1);
  }

  /// <summary>
  /// Slot 0 of the mask's materials is replaced. ToolNailDesign reads that same slot when it gives
  /// decorations the mask material, and the nail's sprites use the same material.
  /// </summary>
  private void UpdateNailType (Transform nail, Material maskMaterial) {

    SpriteMask mask = nail.GetComponent<SpriteMask> ();
    SpriteRenderer baseRenderer = nail.Find ("Base").GetComponent<SpriteRenderer> ();
    SpriteRenderer tempColorRenderer = nail.Find ("TempColor").GetComponent<SpriteRenderer> ();
    SpriteRenderer patternRenderer = nail.Find ("Pattern").GetComponent<SpriteRenderer> ();
    SpriteRenderer highlightRenderer = nail.Find ("Highlight").GetComponent<SpriteRenderer> ();

    mask.maskMaterials [0] = maskMaterial;
    baseRenderer.material = maskMaterial;
    tempColorRenderer.material = maskMaterial;
    patternRenderer.material = maskMaterial;
    highlightRenderer.material = maskMaterial;
  }

  /// <summary>
  /// The mask texture is set on every call, but the painter is reset only when the index differs
  /// from the stored one, which OnClickType updates after all four nails. Picking the same shape
  /// again keeps the paint.
  /// </summary>
  private void UpdateNailColorMask(Transform nail, int maskIndex) {
    Texture maskTexture = _arrayMaskTexture [maskIndex];

    RenderTexturePainter painter = nail.Find ("Color").GetComponent<RenderTexturePainter> ();
    painter.maskTexture = maskTexture;

    if (_markMaskTextureIndex != maskIndex) {
      painter.ResetPainter ();
    }
  }

  /// <summary>
  /// The index is one-based; for example, 2 uses element 1 of each material array and of
  /// _arrayMaskTexture. The marked index is stored only after the four painters are updated, so
  /// each comparison sees the previous shape.
  /// </summary>
  public void OnClickType (int index) {
    if (!_isTouchEnabled) {
      return;
    }
    _isTouchEnabled = false;

    int maskIndex = index - 1;

    UpdateNailType (_nail1, _arrayNail1Material [maskIndex]);
    UpdateNailType (_nail2, _arrayNail2Material [maskIndex]);
    UpdateNailType (_nail3, _arrayNail3Material [maskIndex]);
    UpdateNailType (_nail4, _arrayNail4Material [maskIndex]);

    UpdateNailColorMask (_nail1, maskIndex);
    UpdateNailColorMask (_nail2, maskIndex);
    UpdateNailColorMask (_nail3, maskIndex);
    UpdateNailColorMask (_nail4, maskIndex);
    _markMaskTextureIndex = maskIndex;

    ShowParticle ();

    Sequence seq = DOTween.Sequence ();
    seq.AppendInterval(1.0f);
    seq.AppendCallback (() => {
      _isTouchEnabled = true;
    });
  }

  private void ShowParticle() {
    ShowNailParticle (_nail1);
    ShowNailParticle (_nail2);
    ShowNailParticle (_nail3);
    ShowNailParticle (_nail4);
    ShowNailParticle (_nail5);
    AudioManager.Instance.PlaySoundEffect (GameResPath.SFX_SHINY);
  }

  /// <summary>
  /// The particle is a NailDone sibling under the nail's parent, not a child of the nail.
  /// </summary>
  private void ShowNailParticle(Transform nail) {
    ParticleSystem particle = nail.parent.Find ("NailDone").GetComponent<ParticleSystem> ();
    particle.Play ();
  }
}
