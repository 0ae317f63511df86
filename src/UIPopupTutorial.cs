/*
 * Pages through the tutorial entries of one category. Init flags the tutorial popup in
 * CardManager, counts the pages, lays out the gauge dots and shows page 0. Each ShowTutorial fills
 * the title, up to two images and the description for _currentId, then advances it, so _currentId
 * always names the next page. The Next button shows pages until all have been shown, then calls
 * OnPopupCustom.
 */
using UnityEngine;

public class UIPopupTutorial : UIPopupBase
{
	private UILabel _title;

	private UILabel _desc;

	private GameObject _nextBtn;

	private UISprite[] _guageCountSpr;

	/// <summary>
	/// Index 0 is the highlight for reached pages; index 1 is the grey for pages not yet reached.
	/// </summary>
	private Color[] _countColor = new Color[2]
	{
		new Color(0.294f, 0.537f, 0.862f, 1f),
		new Color(0.505f, 0.505f, 0.505f, 1f)
	};

	private int _category;

	private int _currentId;

	private int _wholeCount;

	private UITexture _texture1;

	private UITexture _texture2;

	private Transform _texture2Tr;

	protected override void OnAwake()
	{
		base.OnAwake();
		_title = base.transform.Find("Bg/Title").GetComponent<UILabel>();
		_desc = base.transform.Find("Bg/Desc").GetComponent<UILabel>();
		_texture1 = base.transform.Find("Bg/Texture1").GetComponent<UITexture>();
		_texture2Tr = base.transform.Find("Bg/Texture2");
		_texture2 = _texture2Tr.GetComponent<UITexture>();
		_nextBtn = base.transform.Find("Bg/NextBtn").gameObject;
		UIButtonEvent btnEvent = UIButtonEvent.Get(_nextBtn);
		btnEvent.AddClickEvent(OnClickNextBtn);
		btnEvent.AddClickEvent(btnEvent.PlaySoundClick);
		// There are eight dots, so a category may have at most eight pages; OnGuageCount indexes
		// these dots by page number.
		_guageCountSpr = new UISprite[8];
		for (int i = 0; i < _guageCountSpr.Length; i++)
		{
			_guageCountSpr[i] = base.transform.Find(string.Format("Bg/Guage/{0}", i)).GetComponent<UISprite>();
		}
	}

	public void Init(int category)
	{
		UnitySingleton<SoundManager>.Instance.PlayEFT(SoundClip.TUTORIAL_POPUP);
		UnitySingleton<CardManager>.Instance.SetTutorialPopupOn(true);
		_category = category;
		_currentId = 0;
		_wholeCount = UnitySingleton<DataManager>.Instance.GetHowtoCategoryIdCount(_category);
		InitGuageCount(_wholeCount);
		ShowTutorial();
	}

	private void InitGuageCount(int count)
	{
		bool isEven = count % 2 == 0;
		int half = count / 2;
		// Centres dots spaced 30 apart. A count of 3 gives half 1 and dots at -30, 0, 30; a count
		// of 4 gives -45, -15, 15, 45.
		Vector3 position = new Vector3((!isEven) ? ((float)half * -30f) : ((float)half * -30f + 15f), 0f, 0f);
		for (int i = 0; i < _guageCountSpr.Length; i++)
		{
			if (i < count)
			{
				_guageCountSpr[i].enabled = true;
				if (i == 0)
				{
					_guageCountSpr[i].color = _countColor[0];
				}
				else
				{
					_guageCountSpr[i].color = _countColor[1];
				}
				_guageCountSpr[i].transform.localPosition = position;
				position.x += 30f;
			}
			else
			{
				_guageCountSpr[i].enabled = false;
			}
		}
	}

	private void ShowTutorial()
	{
		OnGuageCount();
		_title.text = UnitySingleton<DataManager>.Instance.GetTutorialTitle(_category, _currentId);
		string tutorialTexture = UnitySingleton<DataManager>.Instance.GetTutorialTexture1(_category, _currentId);
		if (!string.IsNullOrEmpty(tutorialTexture))
		{
			_texture1.mainTexture = Resources.Load<Texture>(string.Format("TutorialTexture/{0}", tutorialTexture));
			_texture1.MakePixelPerfect();
		}
		else
		{
			_texture1.mainTexture = null;
			// A missing image is given zero height so it takes no space.
			_texture1.SetDimensions(_texture1.width, 0);
		}
		string tutorialTexture2 = UnitySingleton<DataManager>.Instance.GetTutorialTexture2(_category, _currentId);
		if (!string.IsNullOrEmpty(tutorialTexture2))
		{
			_texture2.mainTexture = Resources.Load<Texture>(string.Format("TutorialTexture/{0}", tutorialTexture2));
			_texture2.MakePixelPerfect();
			// The description sits 17 units into the second image's top when that image exists,
			// and 24 units above it when it doesn't.
			_desc.topAnchor.Set(_texture2Tr, 0f, -17f);
			_desc.ResetAndUpdateAnchors();
		}
		else
		{
			_texture2.mainTexture = null;
			_texture2.SetDimensions(_texture2.width, 0);
			_desc.topAnchor.Set(_texture2Tr, 0f, 24f);
			_desc.ResetAndUpdateAnchors();
		}
		if (!string.IsNullOrEmpty(tutorialTexture))
		{
			// The second image sits just below the first. For example, a first image of height 200
			// puts it at y 108; with no first image it sits at y 318.
			_texture2.transform.localPosition = new Vector3(0f, 308 - _texture1.height, 0f);
		}
		else
		{
			_texture2.transform.localPosition = new Vector3(0f, 318f, 0f);
		}
		// Category 1 uses the smaller font size.
		if (_category == 1)
		{
			_desc.fontSize = 23;
		}
		else
		{
			_desc.fontSize = 28;
		}
		_desc.text = UnitySingleton<DataManager>.Instance.GetHowtoDesc(_category, _currentId);
		// Japanese text is left aligned; other languages use automatic alignment.
		switch (AppManager.Language)
		{
		case AppLanguage.JPN:
			_desc.alignment = NGUIText.Alignment.Left;
			break;
		default:
			_desc.alignment = NGUIText.Alignment.Automatic;
			break;
		}
		// Advancing last leaves _currentId as the index of the next page.
		_currentId++;
	}

	private void OnGuageCount()
	{
		// Dots are only ever highlighted here, so every reached page stays coloured until the next
		// Init.
		_guageCountSpr[_currentId].color = _countColor[0];
	}

	private void OnClickNextBtn()
	{
		// Example: with 3 pages, Init shows page 0, two taps show pages 1 and 2, and the third tap
		// closes.
		if (_currentId < _wholeCount)
		{
			ShowTutorial();
		}
		else
		{
			OnPopupCustom();
		}
	}
}
