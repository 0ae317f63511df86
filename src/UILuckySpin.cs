/*
 * Base NGUI reel that scrolls a UIWrapContent strip and lands on a preset index. Init wires the
 * wrap callback, which maps each recycled row to an index modulo ItemCount and hands it to
 * UpdateItem for subclasses to fill. A caller sets SelectIndex, through SetSpinRandomIndex or an
 * override, and then calls PlaySpin. The coroutine moves at constant speed for the given duration,
 * makes a one-off jump that aligns the predicted stop with SelectIndex, and then slows linearly.
 * Finally the row nearest the center becomes SelectItem and onFinish fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UILuckySpin : MonoBehaviour
{
  public Transform transCache;

  protected UIScrollView ui_scroll;
  protected UIWrapContent ui_wrap;
  protected UICenterOnChild ui_center;

  protected Vector3 movement = Vector3.zero;
  private List<UILuckySpinItem> childList = new List<UILuckySpinItem>();
  public bool IsPlaying
  {
    get
    {
      return spinRoutine != null;
    }
  }
  public int ItemCount { get; protected set; }

  public int SelectIndex;
  public UILuckySpinItem SelectItem;

  [SerializeField]
  public float speedStart = -100f;
  [SerializeField]
  private float speedEnd = 0f;
  [SerializeField]
  private float stopTime = 3.5f;
  [SerializeField]
  private int stopFrameCount = 0;
  [SerializeField]
  private float speedAdd = 0f;
  [SerializeField]
  private float finalDistance = 0f;
  [SerializeField]
  private float currentDistance = 0f;

  private int check_sound_index = 0;

  public System.Action<UILuckySpin> onFinish;

  private Coroutine spinRoutine;
  
  #region InheritMethods

  private void Awake()
  {
    Init();
  }

  #endregion

  #region Custom

  public virtual void Init()
  {
    if (transCache != null)
    {
      return;
    }

    transCache = base.transform;

    ui_scroll = transCache.GetComponentInChildren<UIScrollView>();
    ui_wrap = transCache.GetComponentInChildren<UIWrapContent>();
    ui_center = transCache.GetComponentInChildren<UICenterOnChild>();
    ui_wrap.onInitializeItem = OnInitializeItem;
  }

  protected virtual void UpdateItem(UILuckySpinItem item)
  {

  }

  public virtual void SetSpinRandomIndex()
  {
    SelectIndex = UnityEngine.Random.Range(0, ItemCount);
  }

  #endregion

  #region Callback

  private void OnInitializeItem(GameObject go, int wrapIndex, int realIndex)
  {
    var spinItem = go.GetComponent<UILuckySpinItem>();
    if (spinItem != null)
    {
      // The C# remainder keeps the sign of realIndex, so negatives are shifted up. With 6 items,
      // realIndex -1 gives 5 and realIndex 7 gives 1.
      var spinIndex = realIndex % ItemCount;
      if (spinIndex < 0)
      {
        spinIndex = ItemCount + spinIndex;
      }

      spinItem.index = spinIndex;
      UpdateItem(spinItem);
    }
  }

  #endregion

  public void PlaySpin(float duration, float delay = 0)
  {
    if (spinRoutine != null)
    {
      StopCoroutine(spinRoutine);
    }

    // Restarting cancels a running routine, and that routine's onFinish is then not called.
    spinRoutine = StartCoroutine(RouletteSpinRoutine(duration, delay));
  }

  /// <summary>
  /// 스핀할때 벨 소리 나도록
  /// </summary>
  private void CheckSpinSound()
  {
    if (_canPlaySound == false)
    {
      return;
    }

    UIPanel panel = ui_scroll.panel;
    // Gives one tick per item width scrolled: the sound plays whenever the rounded clip offset
    // enters a new item slot.
    var offset_index = Mathf.RoundToInt(panel.clipOffset.x / ui_wrap.itemSize);
    if (check_sound_index != offset_index)
    {
      check_sound_index = offset_index;
      UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.LUCKYLOOP);
    }
  }

  public class UILuckySpinItem : MonoBehaviour
  {
    public Transform transCache;
    public int index;

    public virtual void Init()
    {
      if (transCache != null)
      {
        return;
      }

      transCache = transform;
    }

    /// <summary>
    /// Scales the item down the farther it is from the center.
    /// </summary>
    private void Update()
    {
      var item_x = transCache.position.x;

      // Uses world x. At 0 the scale is 1, at 0.25 the ratio is 0.5 and the scale 0.85, and at 0.5
      // or beyond the scale is 0.7.
      float ratio = Mathf.Abs(item_x) / 0.5f;
      ratio = Mathf.Clamp(ratio, 0, 1);
      
      var scale_ratio = 1 - ratio;
      scale_ratio = Mathf.Lerp(0.7f, 1f, scale_ratio);

      transCache.localScale = new Vector3(scale_ratio, scale_ratio);
    }
  }
  public bool _canPlaySound { get; set; }

  private IEnumerator RouletteSpinRoutine(float duration, float delay = 0)
  {
    SelectItem = null;

    childList.Clear();
    // Inactive rows are included, so the final center search covers every row.
    childList.AddRange(ui_wrap.GetComponentsInChildren<UILuckySpinItem>(true));

    if (delay > 0)
    {
      yield return new WaitForSeconds(delay);
    }

    UIPanel ui_panel = ui_scroll.panel;
    Vector3[] corners = ui_panel.worldCorners;
    for (int i = 0; i < 4; i++)
    {
      corners[i] = transCache.InverseTransformPoint(corners[i]);
    }

    float box_min = corners[0].x;
    float box_max = corners[2].x;

    float fs = 0;
    movement.x = speedStart;

    // 스핀 시작
    while (fs < duration)
    {
      fs += Time.deltaTime;

      ui_scroll.MoveRelative(movement);

      CheckSpinSound();

      yield return null;
    }

    // Example: stopTime 3.5 at 60 fps gives 210 frames. With speedStart -100 and speedEnd 0,
    // speedAdd is 100/210, about 0.48 per frame.
    stopFrameCount = Mathf.RoundToInt(stopTime / Time.deltaTime);
    speedAdd = (speedEnd - speedStart) / stopFrameCount;
    // Equals the exact sum of the speeds applied over frames 0..stopFrameCount of the slowdown
    // loop. With the numbers above: -21000 + 10500 - 50 = -10550, which is 211 frames averaging
    // -50.
    finalDistance = speedStart * stopFrameCount + 0.5f * speedAdd * stopFrameCount * stopFrameCount;
    finalDistance += (speedEnd) + (speedStart - speedEnd) * 0.5f;

    // 스핀 종료
    float clip_end_pos = ui_panel.clipOffset.x - finalDistance;
    int real_index = Mathf.RoundToInt(clip_end_pos / ui_wrap.itemSize);
    int stop_item_index = real_index % ItemCount;
    if (stop_item_index < 0)
    {
      stop_item_index += ItemCount;
    }

    float stop_item_offset = clip_end_pos - ui_wrap.itemSize * real_index;
    int diff_index = stop_item_index - SelectIndex;
    if (diff_index < 0)
    {
      diff_index = ItemCount + diff_index;
    }

    float diff_index_offset = diff_index * ui_wrap.itemSize;

    // Moving by the in-slot remainder plus diff whole items puts the predicted stop on the slot of
    // SelectIndex. Example: itemSize 100, 6 items and clip_end_pos 1234 give real_index 12, slot 0
    // and remainder 34. For SelectIndex 4, diff is 2 and the jump is 234, so the stop lands at
    // 1000, which is slot 10 mod 6 = 4.
    movement.x = stop_item_offset + diff_index_offset;
    ui_scroll.MoveRelative(movement);

    fs = 0;
    int cur_frame = 0;

    currentDistance = 0;

    // The inclusive bound runs stopFrameCount + 1 frames, matching finalDistance; the last frame
    // moves at speedEnd.
    while (cur_frame <= stopFrameCount)
    {
      fs += Time.deltaTime;

      float cur_speed = speedStart + speedAdd * cur_frame;
      currentDistance += cur_speed;

      movement.x = cur_speed;
      ui_scroll.MoveRelative(movement);

      CheckSpinSound();

      ++cur_frame;

      yield return null;
    }

    // 센터 아이템이 선택된다.
    UILuckySpinItem center_item = null;
    float center_distance = float.MaxValue;
    // Picks the row whose local x is nearest the final clip offset; Recenter then snaps the scroll
    // onto the centered child.
    for (int i = 0; i < childList.Count; ++i)
    {
      var item = childList[i];
      var distance = item.transCache.localPosition.x - ui_panel.clipOffset.x;
      if (Mathf.Abs(center_distance) > Mathf.Abs(distance))
      {
        center_distance = distance;
        center_item = item;
      }
    }
    
    ui_center.Recenter();

    SelectItem = center_item;
    // Cleared before onFinish, so IsPlaying is already false inside the callback.
    spinRoutine = null;

    if (onFinish != null)
    {
      onFinish(this);
    }

    yield break;
  }
}
