/*
 * Drives the nail-decorating step: the player picks one of five nails, the hand zooms onto it, and
 * the color, pattern and decoration tools are rebound to that nail's Design children. The bench
 * and sidebar open, and the tools switch with one shared selection highlight. Closing zooms the
 * hand back out and plays a sparkle on the nail. Apply-all first copies the marked nail's paint,
 * pattern and decorations onto the other nails. _markFingerIndex holds the nail being edited from
 * OnSelectFinger until FocusHand, and _arrayDesignMark remembers which nails were edited so their
 * entry tips stay hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;
using UnityEngine.UI;



public class ToolNailDesign : MonoBehaviour {

  /**
  * Events
  */
  [SerializeField]
  protected UnityEvent _onFirstTip = new UnityEvent ();

  public UnityEvent OnFirstTip {
    get {
      return _onFirstTip;
    }
  }

  [SerializeField]
  protected UnityEvent _onHideTip = new UnityEvent ();

  public UnityEvent OnHideTip {
    get {
      return _onHideTip;
    }
  }

  [SerializeField]
  protected UnityEvent _onChooseOne = new UnityEvent ();

  public UnityEvent OnChooseOne {
    get {
      return _onChooseOne;
    }
  }

  [SerializeField]
  protected UnityEvent _onDone = new UnityEvent ();

  public UnityEvent OnDone {
    get {
      return _onDone;
    }
  }
  

  [Space]
  public Transform _hand;

  public SpriteRenderer _smallHand;

  [Space]
  public BenchController _benchController;

  public SidebarController _sidebarController;

  [Space]
  public RectTransform _itemContainerColor;

  public RectTransform _itemContainerPattern;

  public RectTransform _itemContainerDecorations;

  [Space]
  public Transform[] _arrayNail;

  [Space]
  public ToolNailColor _toolColor;

  /// <summary>
  /// True only while the scribble color tool is running, so StopColorTool knows whether
  /// TriggerClickTool is needed to turn it off.
  /// </summary>
  bool _isSelectedColorTool = false;

  public BaseSpriteUpdateTool _toolPattern;

  public ToolDecorations _toolDecorations;
  /// <summary>
  /// Set when the decoration tool was made movable, either from its sidebar or because the chosen
  /// nail already has decorations.
  /// </summary>
  bool _isSelectedDecorationsTool = false;

  [Space]
  public GameObject _coverNail;

  public SpriteRenderer _finger1;

  public SpriteRenderer _finger2;

  public AudioClip _startVO;

  [Space]
  public RectTransform[] _arrayToolBackground;

  [Space]
  public RectTransform _nailDesignEntry;
  List<RectTransform> _listNailDesignEntry = new List<RectTransform>();

  public GameObject _btnApplyAll;

  /// <summary>
  /// Zero-based index of the nail being edited, or -1 when none; FocusHand and OnClickApplyAll read
  /// it and FocusHand resets it.
  /// </summary>
  int _markFingerIndex = -1;
  /// <summary>
  /// One flag per nail entry, set once a nail has been opened or covered by apply-all.
  /// </summary>
  bool[] _arrayDesignMark = new bool[5]; 

  /// <summary>
  /// Caches the Nail1 to Nail5 entries; until this runs the list is empty and the entry methods
  /// loop over nothing.
  /// </summary>
  public void Init () {
    _listNailDesignEntry.Clear ();
    for (int i = 0; i < 5; i++) {
      RectTransform rect = _nailDesignEntry.Find (string.Format ("Nail{0}", i + 1)).GetComponent<RectTransform> ();
      _listNailDesignEntry.Add (rect);
    }
  }

  /// <summary>
  /// Every tip's tween is killed first. With checkMark, marked entries are then skipped, so they
  /// stop bouncing and keep their current hidden or shown state. Other tips snap back to Y 95 and,
  /// when shown, bob upward by 10 + 2 × (i + 1), for example 12 for the first nail and 20 for the
  /// fifth, yoyoing without end.
  /// </summary>
  void SetNailEntryShow(bool isShow, bool checkMark = false) {
    for (int i = 0; i < _listNailDesignEntry.Count; i++) {
      RectTransform entry = _listNailDesignEntry [i];
      RectTransform tip = entry.Find ("Tip").GetComponent<RectTransform> ();
      Vector2 anchoredPosition = tip.anchoredPosition;
      tip.DOKill (false);
      if (checkMark && i < _arrayDesignMark.Length && _arrayDesignMark[i]) {
        continue;
      }
      else {
        tip.anchoredPosition = new Vector2 (anchoredPosition.x, 95);
      }
      Image imageTip = tip.GetComponent<Image> ();
      imageTip.enabled = isShow;
      if (isShow) {
        entry.GetComponent<Image> ().raycastTarget = true;
        tip.DOAnchorPosY (10f + (2f * (i + 1)), 0.6f, false).SetRelative ().SetLoops (-1, LoopType.Yoyo);
      }
    }
  }

  public void SetNailEntryBtnEnabled(bool isEnabled) {
    for (int i = 0; i < _listNailDesignEntry.Count; i++) {
      Image imageEntry = _listNailDesignEntry [i].GetComponent<Image> ();
      imageEntry.raycastTarget = isEnabled;
    }
  }

  /// <summary>
  /// Hiding passes checkMark false, so all tips stop and hide; showing also puts the entry panel
  /// back at its origin.
  /// </summary>
  public void SetShowFingerEntryTip (bool isShow) {
    SetNailEntryShow (isShow, false);
    if (isShow) {
      _nailDesignEntry.anchoredPosition = Vector2.zero;
    }
    else {

    }
  }

  /// <summary>
  /// Index 0 is color, 1 pattern, 2 decorations; the matching background shows its Select image and
  /// every other one shows Normal.
  /// </summary>
  void UpdateToolSelectState (int selectIndex) {
    for (int i = 0; i < _arrayToolBackground.Length; i++) {
      RectTransform rect = _arrayToolBackground [i];
      rect.Find ("Normal").GetComponent<Image> ().enabled = (selectIndex == i) ? false : true;
      rect.Find ("Select").GetComponent<Image> ().enabled = (selectIndex == i) ? true : false;
    }
  }

  /// <summary>
  /// StopDecorationsTool runs on both show and hide. The rest waits for the bench callback. On
  /// show, the color tool is started and its sidebar opened. On hide, entry tips return except on
  /// marked nails, then OnDone fires.
  /// </summary>
  public void SetShowBenchBar (bool isShow) {
    if (!isShow) {
      _btnApplyAll.SetActive (false);
      StopColorTool ();
      OnHideTip.Invoke ();
    }
    StopDecorationsTool ();
    _benchController.SetShowBenchWithCallback (isShow, (bool argIsShow) => {
      if (argIsShow) {
        _btnApplyAll.SetActive (true);
        AudioManager.Instance.PlaySoundEffect(_startVO);

        _toolColor.GetComponent<ScribbleTool> ().TriggerClickTool ();
        ShowColorSidebar ();

        OnFirstTip.Invoke ();
      }
      else {
        SetNailEntryShow (true, true);

        OnDone.Invoke ();
      }
    }, -1);
  }

  public void ShowColorSidebar () {
    OnHideTip.Invoke ();

    _isSelectedColorTool = true;
    // The color button ignores taps while the tool is selected; StopColorTool turns them back on.
    _toolColor.GetComponent<Image> ().raycastTarget = false;
    StopDecorationsTool ();

    _sidebarController.SetShowBar (true, _itemContainerColor);

    UpdateToolSelectState (0);
  }

  /// <summary>
  /// The same TriggerClickTool call that starts the tool in SetShowBenchBar is repeated here only
  /// when the flag says it is running.
  /// </summary>
  void StopColorTool () {
    if (_isSelectedColorTool) {
      _toolColor.GetComponent<ScribbleTool> ().TriggerClickTool ();
    }
    _isSelectedColorTool = false;
    _toolColor.GetComponent<Image> ().raycastTarget = true;
  }

  public void ShowPatternSidebar () {
    OnHideTip.Invoke ();

    StopColorTool ();
    StopDecorationsTool ();

    _sidebarController.SetShowBar (true, _itemContainerPattern);

    UpdateToolSelectState (1);
  }

  public void ShowDecorationSidebar () {
    OnHideTip.Invoke ();

    StopColorTool ();

    _toolDecorations.SetItemMovable (true);
    _isSelectedDecorationsTool = true;

    _sidebarController.SetShowBar (true, _itemContainerDecorations);

    UpdateToolSelectState (2);
  }

  public void StopDecorationsTool () {
    if (_isSelectedDecorationsTool) {
      _toolDecorations.SetItemMovable (false);
    }
    _isSelectedDecorationsTool = false;
  }

  /// <summary>
  /// Index 1 to 5 picks a hand pose; any other index keeps the default scale 3.26 at the origin.
  /// The cover's Area and Frame grow from zero to 320×500 and 330×510 at Y 93 during the same
  /// one-second move. Afterwards the small hand is hidden, the fifth nail uses _finger2 and the
  /// others _finger1, and only then does the callback run.
  /// </summary>
  void FocusToNail (int index, CallbackType.CallbackV callback) {

    Vector3 handScale = new Vector3 (3.26f, 3.26f, 1f);
    Vector3 handRotation = Vector3.zero;
    Vector3 handPosition = Vector3.zero;

    if (index == 1) {
      handPosition = new Vector3 (10.37f, -16.29f, 0f);
      handScale = new Vector3 (6.8f, 6.8f, 1f);
      handRotation = new Vector3 (0f, 0f, -15.66f);
    }

    else if (index == 2) {
      handPosition = new Vector3 (5.07f, -15.94f, 0f);
      handScale = new Vector3 (5.3f, 5.3f, 1f);
      handRotation = new Vector3 (0f, 0f, -4.4f);
    }

    else if (index == 3) {
      handPosition = new Vector3 (1.10f, -17.00f, 0f);
      handScale = new Vector3 (5.02f, 5.02f, 1f);
    }

    else if (index == 4) {
      handPosition = new Vector3 (-2.6f, -17.69f, 0f);
      handScale = new Vector3 (5.7f, 5.7f, 1f);
      handRotation = new Vector3 (0f, 0f, 7.08f);
    }

    else if (index == 5) {
      handPosition = new Vector3 (-8.18f, -5.66f, 0f);
      handScale = new Vector3 (4.5f, 4.5f, 1f);
      handRotation = new Vector3 (0f, 0f, 20.38f);
    }

    _coverNail.SetActive (true);
    RectTransform areaNail = _coverNail.transform.Find ("Area").GetComponent<RectTransform> ();
    RectTransform frameNail = _coverNail.transform.Find ("Frame").GetComponent<RectTransform> ();

    Vector2 anchoredPosition = new Vector2(0, 93);
    areaNail.anchoredPosition = anchoredPosition;
    frameNail.anchoredPosition = anchoredPosition;

    areaNail.sizeDelta = Vector2.zero;
    frameNail.sizeDelta = Vector2.zero;

    Sequence seq = DOTween.Sequence ();

    seq.Append (_hand.DOLocalMove (handPosition, 1f, false));
    seq.Join (_hand.DOScale (handScale, 1f));
    seq.Join (_hand.DORotate (handRotation, 1f, RotateMode.Fast));

    seq.Join(areaNail.DOSizeDelta(new Vector2(320, 500), 1f, false));
    seq.Join(frameNail.DOSizeDelta(new Vector2(330, 510), 1f, false));

    seq.AppendCallback (() => {
      _smallHand.enabled = false;
      if (index == 5) {
        _finger2.enabled = true;
      }
      else {
        _finger1.enabled = true;
      }
      callback ();
    });
  }

  /// <summary>
  /// Returns the hand to its unit pose. If no nail is marked, it returns after queuing the move, so
  /// no sparkle plays.
  /// </summary>
  public void FocusHand(bool isBlinkAllNail) {

    _coverNail.SetActive (false);

    Vector3 handScale = Vector3.one;
    Vector3 handRotation = Vector3.zero;
    Vector3 handPosition = Vector3.zero;

    Sequence seq = DOTween.Sequence ();
    seq.AppendCallback (() => {
      _finger1.enabled = false;
      _finger2.enabled = false;
      _smallHand.enabled = true;
    });

    seq.Append (_hand.DOLocalMove (handPosition, 1f, false));
    seq.Join (_hand.DOScale (handScale, 1f));
    seq.Join (_hand.DORotate (handRotation, 1f, RotateMode.Fast));

    if (_markFingerIndex == -1) {
      return;
    }
    // The index is copied because _markFingerIndex is cleared below before the queued callback
    // runs.
    int fingerIndex = _markFingerIndex;

    seq.AppendCallback (() => {
      for (int i = 0; i < _arrayNail.Length; i++) {
        // Blinking all plays every nail's particle with a sound each time; otherwise only the
        // marked nail sparkles and the loop stops there.
        if(!isBlinkAllNail && i != fingerIndex) {
          continue;
        }
        Transform nailTransform = _arrayNail [i];
        ParticleSystem particle = nailTransform.Find ("NailDone").GetComponent<ParticleSystem> ();
        particle.Play ();

        AudioManager.Instance.PlaySoundEffect (GameResPath.SFX_SHINY);
        if(!isBlinkAllNail) {
          break;
        }
      }
    });

    _markFingerIndex = -1;
  }

  /// <summary>
  /// The index is one-based; for example, 3 edits _arrayNail[2] and marks entry 2. The tools are
  /// rebound only after the zoom finishes.
  /// </summary>
  public void OnSelectFinger (int index) {
    OnChooseOne.Invoke ();

    SetShowFingerEntryTip (false);

    int fingerIndex = index - 1;
    _markFingerIndex = fingerIndex;
    FocusToNail (index, () => {
      Transform nailTransform = _arrayNail [fingerIndex];

      if (fingerIndex < _arrayDesignMark.Length) {
        _arrayDesignMark [fingerIndex] = true;
      }

      Transform design = nailTransform.Find ("Design");
      Material maskMaterial = design.GetComponent<SpriteMask> ().maskMaterials [0];
      RenderTexturePainter painter = design.Find ("Color").GetComponent<RenderTexturePainter> ();
      SpriteRenderer patternRenderer = design.Find ("Pattern").GetComponent<SpriteRenderer> ();
      Transform item = design.Find ("Decoration");
      GameObject maskCollisionArea = design.Find ("MaskArea").gameObject;

      // Cleared so StopColorTool does not toggle the scribble tool as if it were still running on
      // the previous nail.
      _isSelectedColorTool = false;
      _toolColor.GetComponent<ScribbleTool>()._arrayPainter[0] = painter;
      _toolColor._painter = painter;
      _toolColor.Init();


      _toolPattern._target = patternRenderer;

      _toolDecorations._mask = design.GetComponent<SpriteMask> ();
      _toolDecorations._itemParent = item;
      _toolDecorations._maskCollisionArea = maskCollisionArea;
      // Existing decorations and the prefab take this nail's mask material, so new and old items
      // are clipped by the same mask.
      if (fingerIndex != 5) {
        for (int i = 0; i < item.childCount; i++) {
          item.GetChild (i).GetComponent<SpriteRenderer> ().material = maskMaterial;
        }
        _toolDecorations._itemPrefab.GetComponent<SpriteRenderer> ().material = maskMaterial;
      }

      // Marking the tool as selected makes the StopDecorationsTool call inside
      // SetShowBenchBar(true) run SetItemMovable(false) for items already on this nail.
      if(item.childCount > 0) {
        _isSelectedDecorationsTool = true;
      }

      SetShowBenchBar (true);
    });
  }

  private int _skipVOCount;

  /// <summary>
  /// Plays a clip from one of six random indices, because the integer Random.Range excludes its
  /// upper bound of 6. After each clip the next three calls are silent.
  /// </summary>
  public void PlayRandomVO() {

    int maxRange = 7;

    int randomIndex = Random.Range (0, maxRange - 1);

    if (_skipVOCount > 0) {
      _skipVOCount--;
      return;
    }

    _skipVOCount = 3;

    AudioManager.Instance.PlaySoundEffect ("SidebarSoundEffect/" + randomIndex);
  }

  /// <summary>
  /// Needs a nail to be marked. Every entry is marked, so no tip comes back when the bench closes.
  /// </summary>
  public void OnClickApplyAll() {
    if (_markFingerIndex < 0 || _markFingerIndex >= _arrayNail.Length) {
      return;
    }
    for (int i = 0; i < _arrayDesignMark.Length; i++) {
      _arrayDesignMark [i] = true;
    }
    Transform nailTransform = _arrayNail [_markFingerIndex].Find ("Design").transform;
    RenderTexturePainter painter = nailTransform.Find ("Color").GetComponent<RenderTexturePainter> ();

    RenderTexture renderTexture = painter.renderTexture;

    // ReadPixels reads from the active render texture, so the painter's texture is made active
    // briefly and the previous one restored.
    RenderTexture saveTargetTexture = RenderTexture.active;

    RenderTexture.active = renderTexture;
    Texture2D texture2d = new Texture2D(painter.canvasWidth, painter.canvasHeight);
    texture2d.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
    texture2d.Apply();

    RenderTexture.active = saveTargetTexture;

    // The copied paint becomes a centered sprite at 100 pixels per unit and is shown on each other
    // nail's TempColor after its own canvas is cleared.
    Sprite colorSprite = Sprite.Create (texture2d, new Rect (0, 0, texture2d.width, texture2d.height), Vector2.one * 0.5f, 100, 1, SpriteMeshType.FullRect);

    SpriteRenderer patternRenderer = nailTransform.Find ("Pattern").GetComponent<SpriteRenderer> ();
    Transform item = nailTransform.Find ("Decoration").transform;

    for (int i = 0; i < _arrayNail.Length; i++) {
      if (i == _markFingerIndex) {
        continue;
      }
      Transform targetNailTransform = _arrayNail [i].Find("Design").transform;
      RenderTexturePainter targetPainter = targetNailTransform.Find ("Color").GetComponent<RenderTexturePainter> ();
      targetPainter.ClearCanvas ();

      SpriteRenderer targetColorRenderer = targetNailTransform.Find ("TempColor").GetComponent<SpriteRenderer> ();
      targetColorRenderer.sprite = colorSprite;

      SpriteRenderer targetPatternRenderer = targetNailTransform.Find ("Pattern").GetComponent<SpriteRenderer> ();
      targetPatternRenderer.sprite = patternRenderer.sprite;

      Transform targetItem = targetNailTransform.Find ("Decoration").transform;

      Material maskMaterial = targetNailTransform.GetComponent<SpriteMask> ().maskMaterials [0];

      // Decorations are cloned with the target nail's mask material so each copy is clipped by
      // that nail's shape.
      for (int j = 0; j < item.childCount; j++) {
        CloneDecoration (item.GetChild (j).gameObject, targetItem, maskMaterial);
      }
    }

    CloseView (true);
  }

  /// <summary>
  /// Hides the bench before FocusHand, which still needs _markFingerIndex to pick the nail to
  /// sparkle.
  /// </summary>
  private void CloseView(bool isBlinkAllNail) {
    SetShowBenchBar (false);
    FocusHand (isBlinkAllNail);
  }

  public void OnClickClose() {
    CloseView (false);
  }

  /// <summary>
  /// The clone is spawned at the source's world position, then reparented and given the source's
  /// local position, so it sits at the same local spot on the target nail with unit scale and no
  /// rotation.
  /// </summary>
  public void CloneDecoration(GameObject target, Transform parent, Material maskMaterial) {
    GameObject clone = Instantiate (target, target.transform.position, Quaternion.identity);
    clone.GetComponent<SpriteRenderer> ().material = maskMaterial;

    clone.transform.SetParent (parent);
    clone.name = target.name;
    clone.transform.localPosition = target.transform.localPosition;
    clone.transform.localScale = Vector3.one;
    clone.transform.localRotation = Quaternion.identity;
  }
}
