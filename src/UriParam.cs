using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Query parameters are parsed lazily on first lookup and cached; the cache is never rebuilt, since
/// OriginalString does not change after construction.
/// </summary>
public class UriParam : System.Uri
{
	// 파라메터 딕셔너리(Url 의 ? 이후 &로 시작되는 key , value 들)
	Dictionary<string , string> dic_params = null;

	/// <summary>
	/// Uri 생성자
	/// </summary>
	/// <param name="uri"></param>
	public UriParam (string uri) : base (uri)
	{
		dic_params = null;
	}
	/// <summary>
	/// 주소 / 나 파라메터(?, &) 제외한 URL 주소만 가져옴
	/// </summary>
	public string Path
	{
		get
		{
			return base.AbsolutePath;
		}
	}
	/// <summary>
	/// 전체 문자열 주소 : Path 와 파라메터 모두 포함
	/// </summary>
	public string UriString
	{
		get
		{
			return base.OriginalString;
		}
	}
	/// <summary>
	/// UriString 과 동일
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return UriString;
	}
	/// <summary>
	/// ? & 기준으로 파라메터 파싱
	/// </summary>
	private void MakeParams()
	{
		if (null == dic_params)
		{
			dic_params = new Dictionary<string , string>();
			// 전체 주소에서 파라메터 추출
			string fullpath = base.OriginalString;
			
			if (! string.IsNullOrEmpty(fullpath))
			{
				// ? 필터
				string[] questionbars = fullpath.Split('?' , '&');
				for (int i=0; i<questionbars.Length; i++)
				{
					// = 필터
					string[] equalbars = questionbars[i].Split('=');
					
					// Tokens with no '=' or with more than one, such as "k=a=b", are dropped. Keys
					// and values are stored without URL decoding.
					if (equalbars.Length == 2)
					{
						// = 로 구분해 딕셔너리 추가
						dic_params[equalbars[0]] = equalbars[1];
					}
				}
			}
		}
	}
	/// <summary>
	/// 파라메터 Key 의 목록을 가져옴
	/// </summary>
	/// <returns>string list</returns>
	public List<string> GetQeuryKeys()
	{
		MakeParams();

		List<string> keys = new List<string>();

		foreach (KeyValuePair<string , string> pair in dic_params)
		{
			keys.Add(pair.Key);
		}

		return keys;
	}
	/// <summary>
	/// 파라메터 Value 의 목록을 가져옴
	/// </summary>
	/// <returns>string list</returns>
	public List<string> GetQeuryValues()
	{
		MakeParams();

		List<string> values = new List<string>();
		
		foreach (KeyValuePair<string , string> pair in dic_params)
		{
			values.Add(pair.Value);
		}
		
		return values;
	}
	/// <summary>
	/// key 에 해당하는 param Value
	/// </summary>
	/// <param name="key"></param>
	/// <returns></returns>
	public string GetQueryParam(string key)
	{
		// A null or empty key returns null without parsing, which is the same result as an absent
		// key.
		if (string.IsNullOrEmpty(key))
		{
			return null;
		}

		MakeParams();

		if (dic_params.ContainsKey(key))
		{
			return dic_params[key];
		}

		return null;
	}
}
