using UnityEngine;
using Stage = StageInfo.StageInfo;

/// <summary>
/// item object class used to register, modify, and remove the list displayed in the mission scene UImissionpop 
/// 미션 씬 UIMissionPop에서 표시되는 리스트를 등록, 변경, 제거하는데 사용되는 오브젝트 클래스
/// </summary>
public class MissionItem : MonoBehaviour
{
    /// <summary>
    /// The transform of the corresponding object
    /// 해당 오브젝트의 transform
    /// </summary>
    Transform _transform;

    /// <summary>
    /// mission's icon sprite
    /// 미션의 아이콘 스프라이트
    /// </summary>
    UISprite _icon;

    /// <summary>
    /// mission's description label
    /// 미션의 설명 라벨
    /// </summary>
    UILabel _content;

    /// <summary>
    /// gague/slider that displays achvievement rate
    /// 달성률 표시하는 게이지/슬라이더
    /// </summary>
    UISlider _guage;

    /// <summary>
    /// label that displays numerical values
    /// 수치 값을 표기하는 라벨
    /// </summary>
    UILabel _guageCount;

    /// <summary>
    /// If the number of missions within the category is 5 or less, then the five sprites to indicate a maximum of five stages to proceed with
    /// 해당 category 내의 미션 수가 5개 이하일 경우, 최대 5단계까지 진행할 수 있다는것을 나타내는 5개의 스프라이트
    /// </summary>
    UISprite[] _categorys;

    /// <summary>
    /// Color of mission machievement stage sprite. 0 = success, 1 = unacheived
    /// 미션 달성 단계 스프라이트 컬러. 0이 달성한 상태, 1이 달성하지 못한 상태
    /// </summary>
    static Color[] _categorysColor = new Color[] {
        new Color(255/255f, 209/255f, 1/255f, 255/255f),
        new Color( 54/255f,  54/255f,  54/255f, 255/255f),
    };

    /// <summary>
    /// Mission reward button and rewarded button sprite
    /// 미션 보상 버튼과 보상 받음 버튼 스프라이트
    /// </summary>
    UISprite _rewardBtnSpr;

    /// <summary>
    /// mission reward button's color
    /// 미션 보상 버튼의 색상
    /// 
    /// 0 = not achieved (starting)
    ///    미 달성 (기본)
    /// 
    /// 1 = achieved and reward not received
    ///     달성하고 보상을 받지 않음
    /// 
    /// 2 = reward has been received
    ///     보상을 받음
    /// </summary>
    static Color[] _buttonColor = new Color[] {
        new Color( 78/255f,  60/255f, 142/255f, 255/255f),
        new Color( 51/255f, 209/255f, 255/255f, 255/255f),
        new Color( 54/255f,  54/255f,  54/255f, 255/255f),
    };

    /// <summary>
    /// icon/tr of object for star icon animation
    /// 별 아이콘 애니메이션의 대상 오브젝트의 아이콘/tr
    /// </summary>
    Transform _starIconTr;

    /// <summary>
    /// reward star count
    /// 보상 별 갯수
    /// </summary>
    UILabel _starCount;

    GameObject _completeObj;
    BoxCollider2D _boxCollider;

    bool _isInit;

    public MainMissionData _data { get; private set; }

    private UserMainMissionData _appManagerMissionData;
    private Animation _animation;
    /// <summary>
    /// Initializing data set in the prefab component
    /// 프리팹 구성요소의 초기화 데이터 설정
    /// </summary>
    void Init()
    {
        // Runs once per instance. Each child path must exist in the prefab, or the chained
        // GetComponent call throws a NullReferenceException.
        _transform = transform;
        _icon = _transform.Find("Icon").GetComponent<UISprite>();
        _content    = _transform.Find("Content").GetComponent<UILabel>();
        _guage = _transform.Find("GuageBack").GetComponent<UISlider>();
        _guageCount = _transform.Find("GuageBack/GuageLabel").GetComponent<UILabel>();
        _categorys = new UISprite[5];
        // Exactly five step sprites, "Category/0" to "Category/4". The colouring loop in
        // Init(data) walks all of them.
        for (int i = 0; i < 5; ++i)
        {
            _categorys[i] = _transform.Find(
                string.Format("Category/{0}", i)).GetComponent<UISprite>();
        }

        _rewardBtnSpr = _transform.Find("Reward").GetComponent<UISprite>();
        _animation = _rewardBtnSpr.GetComponent<Animation>();
        _boxCollider = _rewardBtnSpr.transform.GetComponent<BoxCollider2D>();
        _starCount = _transform.Find("Reward/Count").GetComponent<UILabel>();
        _starIconTr = _transform.Find("Reward/Star");
        _completeObj = _transform.Find("Reward/RewardedObj").gameObject;

        _appManagerMissionData = AppManager.Instance.UserMission;
        _isInit = true;
    }

    /// <summary>
    /// Displays the given mission's icon, description, progress, difficulty steps and reward button state
    /// 주어진 미션의 아이콘, 설명, 진행도, 단계, 보상 버튼 상태를 표시
    /// </summary>
    public void Init(MainMissionData data)
    {
        // The lookups are done lazily, so Init(data) can be the first call made on a fresh item.
        if (_isInit == false)
        {
            Init();
        }

        _data = data;
        // This entry supplies both the count placed into the description and the star reward shown
        // on the button.
        ExportMainMission dataInCategory = DataManager.Instance.GetDataToIdInCategory(_data.category, _data.id);

        // 미션 아이콘 (게임 종류)
        _icon.spriteName = string.Format("m{0}", _data.category % 4);
        // 미션 컨텐츠 
        _content.text = string.Format(DataManager.Instance.GetMissionName(_data.category), dataInCategory.count);
        
        // 미션 달성 수치 게이지
        int count = Mathf.Min(new int[]
        {
            _appManagerMissionData.GetCurrentCount(_data.category),
        });
        // A completed mission always shows a full gauge, whatever count is currently stored.
        if (_data.isComplete)
        {
            count = _data.descCount;
        }

        // The "#,##0" format groups thousands, so 1234 of 5000 shows as "1,234/5,000".
        _guageCount.text = string.Format("{0:#,##0}/{1:#,##0}", count, _data.descCount);
        // The count is cast to float first so the division is not integer division. 1234/5000
        // gives 0.2468, not 0.
        _guage.value = (float)count / (float)_data.descCount;

        // 미션 난이도 (1 ~ 5) 리워드 지급 확인 컬러 지정
        int categoryCount = _appManagerMissionData.GetMissionCount(_data.category);
        // Only the first categoryCount steps are shown. Steps below the current id are coloured
        // achieved. The current and later steps turn achieved only once this mission's reward is
        // taken. For example, categoryCount 3 and id 1, not rewarded: step 0 is yellow, steps 1
        // and 2 are grey, steps 3 and 4 are hidden.
        for (int i = 0; i < _categorys.Length; ++i)
        {
            if (i < categoryCount)
            {
                _categorys[i].enabled = true;

                if (i < _data.id)
                {
                    _categorys[i].color = _categorysColor[0];
                }
                else if(_data.isReward)
                {
                    _categorys[i].color = _categorysColor[0];
                }
                else
                {
                    _categorys[i].color = _categorysColor[1];
                }
            }
            else
            {
                _categorys[i].enabled = false;
            }
        }

        // 미션 리워드
        int value = 1;
        // value is 1, so the label shows the reward unchanged.
        _starCount.text = string.Format("{0:#,##0}", (dataInCategory.reward * value));

        // 미션 보상 버튼
        if(_data.isReward == false)
        {
            _completeObj.SetActive(false);
            // The button collider is enabled only for a completed, unrewarded mission, so only
            // that state can be clicked.
            if (_data.isComplete)
            {
                _boxCollider.enabled = true;
                _rewardBtnSpr.color = _buttonColor[1];
                _animation.Play();
            }
            else
            {
                _boxCollider.enabled = false;
                _rewardBtnSpr.color = _buttonColor[0];
                _animation.Stop();
            }
        }
        else
        {
            _animation.Stop();
            _boxCollider.enabled = false;
            // After the reward, only the last mission of the category shows the rewarded marker
            // and the grey button.
            if (_data.id >= categoryCount-1)
            {
                _completeObj.SetActive(true);
                _rewardBtnSpr.color = _buttonColor[2];
            }
        }
    }

    /// <summary>
    /// Handles the reward button: grants the mission reward, plays the star animation and refreshes the mission popup.
    /// 보상 버튼 처리: 미션 보상을 지급하고 별 애니메이션을 재생한 뒤 미션 팝업을 갱신합니다.
    /// </summary>
    public void OnClickRewardBtn()
    {
        // The current popup must be a UIPopupMission. Any other popup makes this cast throw an
        // InvalidCastException.
        UIPopupMission missionPopup = (UIPopupMission)UIPopupBase.CurrentPopup();
        
        // 별 애니메이션 진행 중이면 무시
        if (missionPopup._isStarUp)
        {
            // Clicks are ignored while the star animation runs, so the same reward is not
            // requested again during it.
            return;
        }

        // 미션 보상 받은 후 데이터 셋팅
        int reward = AppManager.Instance.UserMission.GetReward(_data.category, _data.id);

        // 별이 차오르고 떨어짐! 팝업 호출
        missionPopup.PlayStarUp(AppManager.Instance.UserItem.star,
                                reward, _starIconTr);

        // The star total is passed to PlayStarUp before SetStarAdd, so the animation starts from
        // the pre-reward total.
        AppManager.Instance.SetStarAdd(reward, false);
        // Saved only after the stars are added, so the stored data includes the reward.
        AppManager.Instance.UserInfoSave();

        // MissionPopup 에서 보상 받음 상태 설정
        missionPopup.SetRewarded();

        // 메인 미션 리스트 리셋
        missionPopup.InitMainMission();
    }
}
