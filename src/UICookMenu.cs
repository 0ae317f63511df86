/*
 * Shows one menu slot whose look follows its menu data: a cleared menu shows its icon and
 * decoration, an unlocked one shows a gauge filling toward the ratio of current coins to the
 * menu's cost, and any other shows a coming-soon icon. Awake caches the child widgets and wires
 * the click, and Start draws once without animation, so cookMenuData must be set through
 * SetCookStoreData before Start, because RefreshUI reads it without a null check. Clicks go to
 * onClickMenu unless the tower blocks touch. The caller starts MenuBuyCompleteAniamtion as a
 * coroutine; it plays the purchase effect, redraws, reveals the decoration children one by one,
 * then calls back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// 매장 메뉴 조각
/// </summary>
public class UICookMenu : MonoBehaviour
{
    UISprite ui_icon;     //메뉴 이미지
    UISprite ui_new;    //신메뉴 뱃지
    UISprite ui_gage;    //개방 그래프
    UILabel ui_percent;   //퍼센트 표시
    /// <summary>
    /// Original icon tint taken in Awake; the locked branch restores it after the cleared branch
    /// has set the icon to white.
    /// </summary>
    Color icon_color;   //이미지 기본 Color
    GameObject ui_deco;       //꾸미기
    Transform trans_deco;       //꾸미기
    /// <summary>
    /// Resting local position of ui_menu; the sid 3 offset is added to it and later reset back to
    /// it.
    /// </summary>
    Vector3 menuPos;

    [SerializeField]
    public ExportCookMenu cookMenuData = null;
    public System.Action<UICookMenu> onClickMenu = null;

    //transform
    public Transform trans_cache { get; private set; }
    public Transform trans_menu { get; private set; }
    /// <summary>
    /// Reports false when no menu data has been set, instead of failing.
    /// </summary>
    public bool IsClear
    {
        get
        {
            return (cookMenuData == null ? false : cookMenuData.IsClear);
        }
    }
    public bool IsReward { get; set; }
    /// <summary>
    /// Looked up from DataManager on every read by the Menu category and this menu's mid; null
    /// while there is no menu data.
    /// </summary>
    public List<ExportCookReward> clearRewardItem
    {
        get
        {
            List<ExportCookReward> lst = null;
            if (cookMenuData != null)
            {
                lst = UnitySingleton<DataManager>.Instance.GetCookRewardByGroup(ExportCookReward.Category.Menu, cookMenuData.mid);
            }

            return lst;
        }
    }

    //start
    void Awake()
    {
        //- transform
        trans_cache = transform;
        trans_menu = trans_cache.Find("ui_menu");
        // Stored before any offset is applied, so it stays the base position.
        menuPos = trans_menu.localPosition;
        ui_icon = trans_menu.Find("ui_icon").GetComponent<UISprite>();
        ui_gage = trans_menu.Find("ui_gage").GetComponent<UISprite>();
        ui_percent = trans_menu.Find("ui_gage/ui_percent").GetComponent<UILabel>();
        ui_new = trans_menu.Find("ui_new").GetComponent<UISprite>();
        // The new badge stays hidden until a gauge tween finishes with enough coins.
        ui_new.gameObject.SetActive(false);

        icon_color = ui_icon.color;

        trans_deco = trans_cache.Find("ui_deco");
        ui_deco = trans_deco.gameObject;
        //gage 기본 세팅
        ui_gage.fillAmount = 0.0f;
        //퍼센트 기본 세팅
        SetGagePercent(ui_gage.fillAmount);

        //이벤트 연결
        UIButtonEvent.Get(trans_menu.gameObject).onClick = OnClickMenuIcon;
    }

    void Start()
    {
        RefreshUI(false);
    }

    //functions
    //코인이 충분한지
    public bool IsCoinAvailable()
    {
        // Compares the theme coin count with FinalCost and needs cookMenuData set.
        return (UnitySingleton<AppManager>.Instance.GetCoinTheme() >= cookMenuData.FinalCost);
    }
    //코인 비율
    public float GetCoinRate()
    {
        // The cast gives float division: 150 coins for a cost of 200 gives 0.75, and 300 coins
        // gives 1.5, which is clamped to 1 so the gauge never overfills.
        float rate = (float)UnitySingleton<AppManager>.Instance.GetCoinTheme() / cookMenuData.FinalCost;
        return Mathf.Clamp(rate, 0.0f, 1.0f);
    }
    //데이터 세팅
    public void SetCookStoreData(ExportCookMenu data)
    {
        cookMenuData = data;
    }

    /// <summary>
    /// 퍼센테이지
    /// </summary>    
    void SetGagePercent(float rate) 
    {
        // Flooring keeps a full label for a full gauge only: 0.999 gives 99.9, shown as 99%.
        int percentage = Mathf.FloorToInt(rate * 100);
        ui_percent.text = string.Format("{0}%", percentage);
    }

    /// <summary>
    /// UI 리프레쉬
    /// </summary>    
    public void RefreshUI(bool is_ani = false)
    {
        // Cleared is checked before unlocked, so a cleared menu never shows the gauge.
        if (cookMenuData.IsClear)
        {
            ui_icon.spriteName = cookMenuData.res_icon;
            ui_icon.color = Color.white;
            ui_icon.enabled = true;

            // Only the menu with sid 3 is raised by 8 units when cleared; the locked branch puts
            // it back at menuPos.
            if (cookMenuData.sid == 3) 
            {
                trans_menu.localPosition = menuPos + new Vector3(0, 8);
            }

            ui_deco.SetActive(true);
            ui_gage.gameObject.SetActive(false);
            ui_new.gameObject.SetActive(false);
        }
        else if (cookMenuData.IsUnlock)
        {
            ui_icon.enabled = false;
            ui_deco.SetActive(false);
            ui_gage.gameObject.SetActive(true);

            // When animated, the gauge waits one second so the 0.3 second bounce (0.15 seconds out
            // and back) and the open sound play first.
            float delta_time = 0f;
            if (is_ani)
            {
                delta_time = 1f;
                //터치시 약간 확대되었다 축소되는 hit 효과                
                trans_menu.DOScale(1.2f, 0.15f).SetLoops(2,LoopType.Yoyo);

                UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.MENU_DECO_OPEN, 1f);
            }

            //- 코인 비율 계산
            float coin_rate = GetCoinRate();
            // If the gauge already shows the rate, no tween runs and ui_new keeps whatever state
            // it had.
            if (ui_gage.fillAmount != coin_rate)
            {
                //- 게이지 효과
                DOTween.To(() => ui_gage.fillAmount, x => ui_gage.fillAmount = x, coin_rate, 0.75f)
                        .SetDelay(delta_time)
                        .OnUpdate(() => 
                        {
                            // Keeps the percent label in step with the gauge on every tween
                            // update.
                            SetGagePercent(ui_gage.fillAmount);
                        })
                        .OnComplete(() =>
                        {
                            UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.MENU_GUAGE, 0.1f);
                            // The new badge appears only after the gauge settles and the coins
                            // cover the cost.
                            ui_new.gameObject.SetActive(IsCoinAvailable());
                        });
            }
        }
        else
        {
            ui_icon.spriteName = "menu_comingsoon";
            ui_icon.color = icon_color;
            ui_icon.enabled = true;

            if (cookMenuData.sid == 3)
            {
                trans_menu.localPosition = menuPos;
            }

            ui_deco.SetActive(false);
            ui_gage.gameObject.SetActive(false);
            ui_new.gameObject.SetActive(false);
        }
        // Resizes the icon to its current sprite's native size after the sprite may have changed.
        ui_icon.MakePixelPerfect();
        // Stops any running buy notice pulse and resets the scale on every refresh.
        MenuBuyNotiAnimation(false);
    }

    //Screen좌표에 위치를 전해줌
    public Vector3 GetMenuScreenPoint()
    {

        UICookingTower cookingTower = UICookingTower.Instance;
        if (cookingTower != null)
        {
            // Projects the menu's world position with the tower camera; Vector3.zero is returned
            // when no tower exists.
            return cookingTower.camera_cache.WorldToScreenPoint(trans_menu.position);
        }

        return Vector3.zero;
    }

    /// <summary>
    /// 메뉴 터치시 이벤트 연결
    /// </summary>    
    void OnClickMenuIcon()
    {
        UICookingTower cook_tower = UICookingTower.Instance;
        // Touch is blocked only when a tower exists and disables it; with no tower the click goes
        // through.
        if(cook_tower != null && cook_tower.IsEnableTouch == false)
        {
            return;
        }

        UnitySingleton<SoundManager>.Instance.PlayButtonClick();

        if (onClickMenu != null)
        {
            onClickMenu(this);
        }        
    }

    /// <summary>
    /// 메뉴 애니메이션
    /// </summary>    
    public void MenuBuyNotiAnimation(bool is_play = true)
    {
        TweenScale tween_scale = null;
        //- 재생
        if (is_play)
        {
            // Pulses between scale 1 and 1.1 over 0.3 seconds in ping-pong style until the stop
            // path disables it.
            tween_scale = TweenScale.Begin(trans_menu.gameObject, 0.3f, new Vector3(1.1f, 1.1f));
            tween_scale.from = Vector3.one;
            tween_scale.style = UITweener.Style.PingPong;
        }
        //- 정지
        else
        {
            // The stop path only acts if a TweenScale was ever added, then disables it and
            // restores scale 1.
            tween_scale = trans_menu.GetComponent<TweenScale>();
            //- TweenScale 동작중인 것이 있을 시에
            if (tween_scale != null)
            {
                tween_scale.enabled = false;
                trans_menu.localScale = Vector3.one;
            }
        }        
    }

    /// <summary>
    /// 메뉴 구매 완료 에니메이션
    /// </summary>    
    public IEnumerator MenuBuyCompleteAniamtion(System.Action onComplete)
    {
        UnitySingleton<TopUI>.Instance.PlayMenuPurchaseParticle(true, true, false);
        // Six 0.2 second yoyo loops last 1.2 seconds, matching the wait below, after which the
        // scale is set back to 1.
        Tweener tw_menu_scale = trans_menu.DOScale(1.2f, 0.2f).SetLoops(6, LoopType.Yoyo);
        yield return new WaitForSeconds(1.2f);
        trans_menu.localScale = Vector3.one;
        // Redraws with the new purchase state before the decoration reveal.
        RefreshUI(false);
        UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.TOUCHBOOM).SetPosition(Vector3.zero, trans_menu);
        UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.CARDEFFECT).SetPosition(trans_menu);
        UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.MENU_DECO_OPEN, 1f);

        //모두 비활성화 시켜줌
        for (int i = 0; i < trans_deco.childCount; i++)
        {
            Transform trans = trans_deco.GetChild(i);
            trans.gameObject.SetActive(false);
        }

        // The waits are built once and reused on each loop pass.
        WaitForSeconds wait = new WaitForSeconds(0.3f);
        WaitForSeconds wait_short = new WaitForSeconds(0.1f);

        for (int i = 0; i < trans_deco.childCount; i++)
        {
            yield return wait;

            Transform trans = trans_deco.GetChild(i);
            trans.gameObject.SetActive(true);

            //이펙트
            Vector3 cur_pos = trans.localPosition;
            // Each child starts 100 units above its place and drops back to it over 0.1 seconds.
            trans.SetLocalPositionY(cur_pos.y + 100);           
            trans.DOLocalMove(cur_pos, 0.1f, false);

            // Waits for the drop to finish before the burst effect and the scale bounce.
            yield return wait_short;

            UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.TOUCHBOOM).SetPosition(Vector3.zero, trans);

            trans.DOScale(1.2f, 0.2f).SetEase(Ease.OutCirc).SetLoops(2, LoopType.Yoyo);
            UnitySingleton<ObjectPool>.Instance.GetObject(POOL_NAME.CARDEFFECT).SetPosition(trans);
            UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.MENU_DECO_OPEN, 1f);
        }

        // Total time is about 1.2 + 0.4 per decoration child + 0.3 seconds; with 3 children that
        // is 2.7 seconds before onComplete runs.
        yield return wait;
        if (onComplete != null)
        {
            onComplete();
        }
    }

}
