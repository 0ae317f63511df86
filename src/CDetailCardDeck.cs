/*
 * Drives one card in a card-deck detail view, scaling and dimming it by its horizontal screen
 * position and flipping it when it is clicked. Init binds an ExportCardDeck, loads its textures,
 * and picks the face to show from UIPopupShop._detailCardStatus. That shared table, keyed by the
 * card's sid, keeps the face choice across Init calls. Update runs every frame and interpolates
 * size, collider and brightness while the card is near x = 0. On entering that zone it asks the
 * shared popup once to refresh its detail buttons. The Rotation coroutine flips the card and
 * toggles the stored status.
 */
using UnityEngine;
using System.Collections;
using ApiProtocol;

public class CDetailCardDeck : MonoBehaviour
{
    Transform _transform;
    UILabel _title;
    GameObject _cardParent;
    Transform _cardTr_F_Parent;
    Transform _cardTr_F;
    UITexture _cardSpr_F;
    UITexture _cardSpr_B;
    Transform _shadowTr_F;
    UISprite _shadowSpr;
    UISprite _shadowSpr_B;
    BoxCollider2D _collider;

    /// <summary>
    /// Set by SetComponent so that Init performs the child lookups only on its first call. Every
    /// other method assumes those cached references already exist.
    /// </summary>
    bool _isInit = false;
    static readonly Color[] _cardBgColor = { new Color(0.305f, 0.235f, 0.509f, 1f), new Color(0.984f, 0.984f, 0.89f, 1f) };
    Color _currentBgColor;
    Color _currentCardColor;

    static readonly Dimension[] _bgDimension = { new Dimension(270, 298), new Dimension(344, 380) };
    static readonly Dimension[] _shadowDimension = { new Dimension(162, 218), new Dimension(242, 316) };
    /// <summary>
    /// In each size table, index 0 is the off-centre size and index 1 is the size at screen centre.
    /// Update lerps between the two entries, and SizeCheck applies entry 0.
    /// </summary>
    static readonly Dimension[] _cardDimension_F = { new Dimension(150, 206), new Dimension(214, 294) };
    static readonly Dimension[] _cardDimension_B = { new Dimension(150, 206), new Dimension(220, 304) };
    static readonly Vector2[] _colliderSize = { new Vector2(100, 100), new Vector2(306, 380) };

    static readonly Vector3 _forward = Vector3.zero;
    /// <summary>
    /// A 180 degree turn about Y. Rotation lerps towards it and back again to make the flip.
    /// </summary>
    static readonly Vector3 _back = new Vector3(0, 180, 0);

    /// <summary>
    /// Offset that lifts the card parent during a flip. The shadow offsets below move the other way
    /// so the card appears to rise off its shadow.
    /// </summary>
    static readonly Vector3 _up = new Vector3(-20, 20, 0);
    static readonly Vector3 _down = Vector3.zero;

    static readonly Vector3 _shadowUp = new Vector3(5, -18, 0);
    static readonly Vector3 _shadowDown = new Vector3(-13.6f, 0.9f, 0);

    static readonly Vector3 _baseScale = Vector3.one;
    /// <summary>
    /// The flip grows the front card to twice its base scale at the halfway point.
    /// </summary>
    static readonly Vector3 _bigScale = _baseScale * 2f;

    bool _isOwn;
    
    /// <summary>
    /// One popup reference is shared by every instance. It is looked up by tag only while it is
    /// still null.
    /// </summary>
    private static UIPopupShop _popupShop = null;

    UISprite _newSpr;

    Vector3[] _shadowPos = { new Vector3(0, -138, 0), new Vector3(0, -157, 0) };

    /// <summary>
    /// Assigned only by Init. Rotation, Update, InitPos and the new-badge methods all read sid or
    /// text_id from it, so Init must run before any of them.
    /// </summary>
    public ExportCardDeck _data { get; private set; }

    /// <summary>
    /// Caches every child by a fixed hierarchy path, such as CardParent/Card_F_Parent/Card_F. If a
    /// child is renamed, Find returns null and the GetComponent call after it throws.
    /// </summary>
    public void SetComponent()
    {
        _transform = transform;
        _collider = _transform.GetComponent<BoxCollider2D>();

        _title = _transform.Find("Title").GetComponent<UILabel>();
        _newSpr = _transform.Find("NewSpr").GetComponent<UISprite>();

        _cardParent = transform.Find("CardParent").gameObject;
        _cardTr_F_Parent = _cardParent.transform.Find("Card_F_Parent");
        _cardTr_F = _cardTr_F_Parent.transform.Find("Card_F");
        _cardSpr_F = _cardTr_F.GetComponent<UITexture>();

        _cardSpr_B = _cardParent.transform.Find("Card_B").GetComponent<UITexture>();

        _shadowSpr_B = _cardSpr_B.transform.Find("Shadow").GetComponent<UISprite>();

        _shadowTr_F = _cardParent.transform.Find("Shadow");
        _shadowSpr = _shadowTr_F.GetComponent<UISprite>();

        UIButtonEvent BE = UIButtonEvent.Get(gameObject);
        // Click handlers are added in order, so the flip starts before the click sound plays.
        BE.AddClickEvent(new EventDelegate.Callback(OnClickCard));
        BE.AddClickEvent(new EventDelegate.Callback(BE.PlaySoundClick));

        if (null == _popupShop)
            _popupShop = (UIPopupShop)UIPopupShop.GetPopupTagName("ui_popup_shop");

        _isInit = true;
    }

    void OnClickCard()
    {
        StartCoroutine(Rotation());
    }

    /// <summary>
    /// Flips the front card over roughly a tenth of a second. The card turns towards 180 degrees,
    /// grows and lifts until halfway, then swaps its texture and plays the same motion in reverse.
    /// </summary>
    IEnumerator Rotation()
    {
        float fs = 0;
        bool turnComplete = false;

        CARD_STATUS stat = UIPopupShop._detailCardStatus[_data.sid];
        string spritename = string.Empty;

        Vector3 start = _forward;
        Vector3 end = _back;

        Vector3 up = _up;
        Vector3 down = _down;

        Vector3 shadowUp = _shadowUp;
        Vector3 shadowDown = _shadowDown;

        Vector3 startScale = _baseScale;
        Vector3 endScale = _bigScale;
        
        // The stored status is toggled before the animation starts. Anything reading the table
        // mid-flip already sees the new face.
        switch (stat)
        {
            case CARD_STATUS.BACK:
                UIPopupShop._detailCardStatus[_data.sid] = CARD_STATUS.FRONT;
                spritename = string.Format("{0}_F", _data.text_id);
                break;
            case CARD_STATUS.FRONT:
                UIPopupShop._detailCardStatus[_data.sid] = CARD_STATUS.BACK;
                spritename = string.Format("{0}_B", _data.text_id);
                break;
        }

        while (fs < 1f)
        {
            // At 60 fps each frame adds about 0.167, so the loop ends after about six frames.
            fs += Time.deltaTime * 10;
            _cardTr_F.localRotation = Quaternion.Euler(Vector3.Lerp(start, end, fs));
            _cardTr_F.localScale = Vector3.Lerp(startScale, endScale, fs);
            _cardTr_F_Parent.localPosition = Vector3.Lerp(down, up, fs);
            
            _shadowTr_F.localPosition = Vector3.Lerp(shadowDown, shadowUp, fs);

            // The halfway swap keeps the motion continuous. At fs 0.5 the forward lerp gives 90
            // degrees and 1.5x scale, and the reversed lerp gives the same values. By fs 1 the
            // card is back at 0 degrees and 1x scale, showing the new texture.
            if (fs > 0.5 && !turnComplete)
            {
                _cardSpr_F.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}", spritename));
                start = _back;
                end = _forward;
                up = _down;
                down = _up;

                shadowUp = _shadowDown;
                shadowDown = _shadowUp;
 
                startScale = _bigScale;
                endScale = _baseScale;

                turnComplete = true;
            }
            
            yield return null;
        }

        // Unity's Lerp clamps fs, but these lines still snap every transform to its resting pose
        // in case the last frame stopped short.
        _cardTr_F.localRotation = Quaternion.identity;
        _cardTr_F.localScale = _baseScale;
        _cardTr_F_Parent.localPosition = _down;
        _shadowTr_F.localPosition = _shadowDown;
    }

    /// <summary>
    /// Binds a card's data and resets the visuals. The back texture is always the _B image. The
    /// front widget shows _B or _F depending on the stored status, so a face chosen earlier
    /// survives a re-Init.
    /// </summary>
    public void Init(ExportCardDeck data)
    {
        if (!_isInit)
            SetComponent();

        _cardTr_F.rotation = Quaternion.identity;
        _isSmall = false;

        _data = data;
        _title.text = DataManager.Instance.GetCardName(_data.sid);

        _cardSpr_B.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_B", _data.text_id));

        _isOwn = AppManager.Instance.UserItem.cardOwnDeck.Contains(_data.sid);

        _currentCardColor = Color.white;

        _cardTr_F_Parent.localPosition = _down;
        _shadowTr_F.localPosition = _shadowDown;

        switch (UIPopupShop._detailCardStatus[_data.sid])
        {
            case CARD_STATUS.BACK:
                _cardTr_F.localRotation = Quaternion.identity;
                _cardSpr_F.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_B", _data.text_id));
                break;
            case CARD_STATUS.FRONT:
                _cardTr_F.localRotation = Quaternion.identity;
                _cardSpr_F.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_F", _data.text_id));
                break;
        }

        CheckNewSpr();
    }

    /// <summary>
    /// Returns the transforms to rest and forces the _F texture onto the front widget. It leaves
    /// the stored status unchanged.
    /// </summary>
    public void InitPos()
    {
        _cardTr_F.localRotation = Quaternion.identity;
        _cardTr_F_Parent.localPosition = _down;
        _shadowTr_F.localPosition = _shadowDown;
        _cardSpr_F.mainTexture = ResourceHelper.LoadResource<Texture2D>(string.Format("CardShop/{0}_F", _data.text_id));
    }

    float _x;
    float _fs;

    bool _isSmall = false;

    /// <summary>
    /// Ensures RefreshDetailBtnInfo fires once per entry into the centre zone rather than on every
    /// frame.
    /// </summary>
    bool _updateDetailInfo = false;

    Color _color = new Color(1, 1, 1, 1f);
    float _colorFs = 1f;

    /// <summary>
    /// Scales the card by its world x. Only positions strictly between -0.5 and 0.5 count as
    /// centred. Outside that band the card drops to the small size.
    /// </summary>
    void Update()
    {
        _x = _transform.position.x;
        if (_x > -0.5f && _x < 0.5f)
        {
            _isSmall = false;
            // Gives _fs = 1 - |2x|. At x = 0, _fs = 1 (full size). At x = 0.25 or -0.25, _fs =
            // 0.5, so the front width is Lerp(150, 214, 0.5) = 182. At the band edges _fs is 0.
            _fs = _x * 2;
            if (_fs < 0)
                _fs = 1f + _fs;
            else
                _fs = 1f - _fs;

            _cardSpr_F.SetDimensions((int)Mathf.Lerp(_cardDimension_F[0].x, _cardDimension_F[1].x, _fs), (int)Mathf.Lerp(_cardDimension_F[0].y, _cardDimension_F[1].y, _fs));
            _cardSpr_B.SetDimensions((int)Mathf.Lerp(_cardDimension_B[0].x, _cardDimension_B[1].x, _fs), (int)Mathf.Lerp(_cardDimension_B[0].y, _cardDimension_B[1].y, _fs));
            _shadowSpr.SetDimensions((int)Mathf.Lerp(_shadowDimension[0].x, _shadowDimension[1].x, _fs), (int)Mathf.Lerp(_shadowDimension[0].y, _shadowDimension[1].y, _fs));
            _shadowSpr_B.SetDimensions((int)Mathf.Lerp(_shadowDimension[0].x, _shadowDimension[1].x, _fs), (int)Mathf.Lerp(_shadowDimension[0].y, _shadowDimension[1].y, _fs)); 
            
            _collider.size = Vector2.Lerp(_colliderSize[0], _colliderSize[1], _fs);

            // Brightness runs from 0.6 at the band edge to 1 at the centre. For example, _fs 0.5
            // gives 0.8. It multiplies the card colour, which Init sets to white.
            _colorFs = Mathf.Lerp(0.6f, 1f, _fs);
            _color.r = _colorFs;
            _color.g = _colorFs;
            _color.b = _colorFs;

            _cardSpr_F.color = _currentCardColor * _color;
            _cardSpr_B.color = _currentCardColor * _color;

            if (!_updateDetailInfo)
            {
                _popupShop.RefreshDetailBtnInfo(_data);
                _updateDetailInfo = true;
            }

        }
        else
        {
            // When the card leaves the band, SizeCheck restores the small size and 0.6 grey.
            // Clearing _updateDetailInfo lets the next entry refresh the popup again.
            if (!_isSmall)
            {
                SizeCheck();

                _isSmall = false;

                _updateDetailInfo = false;
            }
        }
    }

    /// <summary>
    /// Applies the off-centre state, matching what Update produces at _fs = 0.
    /// </summary>
    void SizeCheck()
    {
        _cardSpr_F.SetDimensions(_cardDimension_F[0].x, _cardDimension_F[0].y);
        _cardSpr_B.SetDimensions(_cardDimension_B[0].x, _cardDimension_B[0].y);
        _shadowSpr.SetDimensions(_shadowDimension[0].x, _shadowDimension[0].y);
        _shadowSpr_B.SetDimensions(_shadowDimension[0].x, _shadowDimension[0].y); 
        _collider.size = _colliderSize[0];

        _color.r = 0.6f;
        _color.g = 0.6f;
        _color.b = 0.6f;

        _cardSpr_F.color = _currentCardColor * _color;
        _cardSpr_B.color = _currentCardColor * _color;
    }


    /// <summary>
    /// Shows the new badge only when AppManager reports this sid as a new card.
    /// </summary>
    public void CheckNewSpr()
    {
        if (AppManager.Instance.IsNewCard(_data.sid))
            _newSpr.enabled = true;
        else
            _newSpr.enabled = false;
    }

    /// <summary>
    /// Tells AppManager this card has been seen. It does not touch _newSpr, so the badge changes
    /// only when CheckNewSpr runs again.
    /// </summary>
    public void FocusNewSpr()
    {
        AppManager.Instance.ViewNewCard(_data.sid);
    }
}
