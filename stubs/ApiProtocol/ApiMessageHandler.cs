// Stand-in for the game server's client (ApiProtocol): a local server that keeps pushed data in ServerData/<key>.json beside the data folder
// (one server for every data folder in the same parent folder, as for devices), and reads its coupons from ServerData/coupons.json.
// No address is ever contacted.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace ApiProtocol
{
	public enum STORE_TYPE { DEFAULT_STORE, GOOGLE_PLAY, APPLE_APP_STORE }

	[Serializable]
	public class ApiResult
	{
		public bool success;
		public int code;
		public string msg;

		public ApiResult(bool success, int code, string msg) { this.success = success; this.code = code; this.msg = msg; }

		public bool IsSuccess() { return success; }

		public override string ToString() { return string.Format("ApiResult(success={0}, code={1}, msg={2})", success, code, msg); }
	}

	[Serializable] public class BaseNotify { }

	[Serializable] public class ApiDataPushRequest { public string key; public string base64; }
	[Serializable] public class ApiDataPullRequest { public string key; }
	[Serializable] public class ApiDataPullNotify : BaseNotify { public string base64; }

	[Serializable] public class ApiCouponRewardRequest { public string coupon_no; public string uid; }
	[Serializable] public class ApiRewardItem { public int ItemType; public int ItemCount; }
	[Serializable] public class ApiCouponRewardNotify : BaseNotify { public List<ApiRewardItem> reward = new List<ApiRewardItem>(); }

	[Serializable] public class ApiPayOrderRequest { public string product_id; public STORE_TYPE store_type; public string user_id; }
	[Serializable] public class ApiPayOrderNotify : BaseNotify { public string order_id; }
	[Serializable] public class ApiPayCancelRequest { public string order_id; }
	[Serializable] public class ApiPayCancelNotify : BaseNotify { }
	[Serializable] public class ApiPayCompleteRequest { public string order_id; public string receipt; public string signature; }
	[Serializable] public class ApiPayCompleteNotify : BaseNotify { }

	/// <summary>
	/// Each call is a coroutine that answers one frame later, like a web request. Data push/pull
	/// really keep the data; coupons come from the table ServerData/coupons.json (code: its reward
	/// items), each rewarded once per player uid (the used pairs kept in ServerData/coupons_used.json),
	/// again answering 2003, an unknown code 1005; pay calls answer an error (no store server); log
	/// upload appends to ServerData/log.txt.
	/// </summary>
	public class ApiMessageHandler
	{
		const int CodeOk = 0;
		const int CodeCouponInvalid = 1005;
		const int CodeCouponUsed = 2003;
		const int CodePayUnavailable = 5000;

		public int HTTP_REQUEST_TIMEOUT;
		List<string> _log = new List<string>();

		static string Folder { get { return Path.Combine(Path.GetDirectoryName(Path.TrimEndingDirectorySeparator(Path.GetFullPath(HostEnvironment.DataPath))), "ServerData"); } }

		static string KeyPath(string key)
		{
			foreach (char c in Path.GetInvalidFileNameChars()) key = key.Replace(c, '_');
			return Path.Combine(Folder, key + ".json");
		}

		public void SetAppKey(string appId, string appKey) { }

		public IEnumerator ApiDataPush(ApiDataPushRequest request, Action<ApiResult, BaseNotify> onComplete)
		{
			yield return null;
			Directory.CreateDirectory(Folder);
			File.WriteAllText(KeyPath(request.key), JsonConvert.SerializeObject(request));
			Debug.Log("[Server] data push " + request.key);
			if (onComplete != null) onComplete(new ApiResult(true, CodeOk, null), new BaseNotify());
		}

		/// <summary>A key with no data answers success with an empty base64, which the client reads as "no data on the server".</summary>
		public IEnumerator ApiDataPull(ApiDataPullRequest request, Action<ApiResult, ApiDataPullNotify> onComplete)
		{
			yield return null;
			string path = KeyPath(request.key);
			ApiDataPullNotify notify = new ApiDataPullNotify();
			if (File.Exists(path))
				notify.base64 = JsonConvert.DeserializeObject<ApiDataPushRequest>(File.ReadAllText(path)).base64;
			Debug.Log("[Server] data pull " + request.key + (notify.base64 == null ? ": no data" : ""));
			if (onComplete != null) onComplete(new ApiResult(true, CodeOk, null), notify);
		}

		public IEnumerator ApiCouponReward(ApiCouponRewardRequest request, Action<ApiResult, ApiCouponRewardNotify> onComplete)
		{
			yield return null;
			Dictionary<string, List<ApiRewardItem>> coupons = ReadTable<List<ApiRewardItem>>("coupons.json");
			Dictionary<string, List<string>> used = ReadTable<List<string>>("coupons_used.json");
			ApiCouponRewardNotify notify = new ApiCouponRewardNotify();
			ApiResult result = new ApiResult(true, CodeOk, null);
			if (!coupons.ContainsKey(request.coupon_no))
				result = new ApiResult(false, CodeCouponInvalid, "unknown");
			else if (used.ContainsKey(request.coupon_no) && used[request.coupon_no].Contains(request.uid))
				result = new ApiResult(false, CodeCouponUsed, "already used");
			else
			{
				if (!used.ContainsKey(request.coupon_no)) used[request.coupon_no] = new List<string>();
				used[request.coupon_no].Add(request.uid);
				File.WriteAllText(Path.Combine(Folder, "coupons_used.json"), JsonConvert.SerializeObject(used, Formatting.Indented));
				notify.reward = coupons[request.coupon_no];
			}
			Debug.Log("[Server] coupon " + request.coupon_no + ": " + (result.success ? "rewarded " + JsonConvert.SerializeObject(notify.reward) : result.msg));
			if (onComplete != null) onComplete(result, notify);
		}

		/// <summary>A ServerData table file of code → value; none yet is an empty table.</summary>
		static Dictionary<string, T> ReadTable<T>(string name)
		{
			string path = Path.Combine(Folder, name);
			return File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, T>>(File.ReadAllText(path)) : new Dictionary<string, T>();
		}

		public IEnumerator ApiPayOrder(ApiPayOrderRequest request, Action<ApiResult, ApiPayOrderNotify> onComplete)
		{
			return PayError("order " + request.product_id, onComplete, new ApiPayOrderNotify());
		}

		public IEnumerator ApiPayCancel(ApiPayCancelRequest request, Action<ApiResult, ApiPayCancelNotify> onComplete)
		{
			return PayError("cancel " + request.order_id, onComplete, new ApiPayCancelNotify());
		}

		public IEnumerator ApiPayComplete(ApiPayCompleteRequest request, Action<ApiResult, ApiPayCompleteNotify> onComplete)
		{
			return PayError("complete " + request.order_id, onComplete, new ApiPayCompleteNotify());
		}

		IEnumerator PayError<T>(string what, Action<ApiResult, T> onComplete, T notify)
		{
			yield return null;
			Debug.Log("[Server] pay " + what + ": refused");
			if (onComplete != null) onComplete(new ApiResult(false, CodePayUnavailable, "payment unavailable"), notify);
		}

		public void LogMessageWrite(string log_type, string message, string stackTrace)
		{
			_log.Add(string.Format("{0}: {1} {2}", log_type, message, stackTrace).TrimEnd());
		}

		public IEnumerator LogMessageFlush(string clientInfo, Action<ApiResult> onComplete)
		{
			yield return null;
			StringBuilder text = new StringBuilder();
			text.AppendLine("# " + clientInfo);
			foreach (string line in _log) text.AppendLine(line);
			Directory.CreateDirectory(Folder);
			File.AppendAllText(Path.Combine(Folder, "log.txt"), text.ToString());
			Debug.Log("[Server] log upload " + _log.Count + " lines");
			_log.Clear();
			if (onComplete != null) onComplete(new ApiResult(true, CodeOk, null));
		}
	}
}
