/// <summary>
/// Shows lucky bonus values in a spin wheel and picks the winning slot by weighted chance. Init
/// builds four item views from a template, loads and shuffles the bonus list, and moves the user's
/// last bonus to the front. UpdateItem fills each item view from luckyBonusList by its index.
/// SetSpinRandomIndex reshuffles that same list before choosing, so SelectIndex and the displayed
/// items both refer to the new order.
/// </summary>
public class UILuckyValueSpin : UILuckySpin 
{
    public class UILuckyValueItem : UILuckySpinItem
    {
        private UISprite ui_icon;
        private UILabel ui_count;

        private UnityEngine.Animation _ani;

        public ExportLuckyBonus luckyBonusData;

        public override void Init()
        {
            // Returns early once transCache is set, so a repeated Init does not look up the
            // children again.
            if (transCache != null) return;

            base.Init();

            ui_icon = transCache.Find("ui_icon").GetComponent<UISprite>();
            ui_count = transCache.Find("ui_count").GetComponent<UILabel>();

            _ani = transCache.GetComponent<UnityEngine.Animation>();

        }

        public void SetData(ExportLuckyBonus data)
        {
            luckyBonusData = data;
            // N0 adds group separators and no decimals, so a count of 1500 shows as "+1,500" in an
            // English culture.
            ui_count.text = string.Format("+{0:N0}", luckyBonusData.count);
        }

        public void PlayAni()
        {
            _ani.Play();
        }

        public void StopAni()
        {
            _ani.Stop();
        }
    }

    private UnityEngine.GameObject prefab;

    public UILuckyValueSpin() { }

    [UnityEngine.SerializeField]
    public System.Collections.Generic.List<ExportLuckyBonus> luckyBonusList { get; private set; }

    public override void Init()
    {
        base.Init();

        prefab = transCache.Find("ui_item").gameObject;
        prefab.SetActive(true);

        UtilityTools.DestroyChild(ui_wrap.transform);

        // Four views are built from the template whatever the data size, and ItemCount is set
        // separately from the list below.
        for (int i = 0; i < 4; i++)
        {
            UnityEngine.GameObject obj = NGUITools.AddChild(ui_wrap.gameObject, prefab);
            obj.name = string.Format("item{0}", i);
            obj.transform.localPosition = new UnityEngine.Vector3(i, 0);
            // Each clone gets its own item component, initialised straight away so its icon, label
            // and animation are ready before UpdateItem calls SetData.
            obj.AddComponent<UILuckyValueItem>().Init();
        }

        // The template is hidden again after cloning.
        prefab.SetActive(false);

        luckyBonusList = UnitySingleton<DataManager>.Instance.GetLuckyBonusList();
        ItemCount = luckyBonusList.Count;

        luckyBonusList.Shuffle();


        AppManager appMg = UnitySingleton<AppManager>.Instance;
        ExportLuckyBonus lastBonus = null;
        if (appMg.UserLuckyCard.itemCount > 0)
        {
            lastBonus = UnitySingleton<DataManager>.Instance.GetLuckyBonusByCount(appMg.UserLuckyCard.itemCount);
        }

        // If the last bonus is not in the list, Remove returns false and the shuffled order is
        // kept.
        if (null != lastBonus && luckyBonusList.Remove(lastBonus))
        {
            luckyBonusList.Insert(0, lastBonus);
        }

    }

    protected override void UpdateItem(UILuckySpinItem item)
    {
        UILuckyValueItem ui_item = item as UILuckyValueItem;
        ui_item.SetData(luckyBonusList[item.index]);
    }

    public override void SetSpinRandomIndex()
    {
        SelectIndex = 0;
        luckyBonusList.Shuffle();

        int totalRate = 0;
        for (int i = 0; i < luckyBonusList.Count; i++)
        {
            totalRate += luckyBonusList[i].rate;
        }

        // With integer arguments the upper bound is exclusive, so the draw runs from 1 to
        // totalRate minus 1.
        int rate = UnityEngine.Random.Range(1, totalRate);

        // Subtracts each rate until the remainder drops to zero or below. With rates 5, 3, 2 and a
        // draw of 7, the remainder is 2 after the first entry and -1 after the second, so
        // SelectIndex becomes 1.
        for (int i = 0; i < luckyBonusList.Count; i++)
        {
            rate -= luckyBonusList[i].rate;
            if (rate <= 0)
            {
                SelectIndex = i;
                break;

            }
        }
    }
}
