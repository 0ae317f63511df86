// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): the messages waiting for this device are a JSON list of data
// dictionaries in <data folder>/PushMessages.json, e.g. [{"h":"2","star":"10"}]; each is delivered once to the MessageReceived
// handlers on a later frame after they subscribe, then removed from the file. No token ever arrives; subscribing logs a line.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace Firebase.Messaging
{
	public class FirebaseMessage
	{
		public IDictionary<string, string> Data { get; internal set; }
	}

	public class MessageReceivedEventArgs : EventArgs
	{
		public FirebaseMessage Message { get; internal set; }
	}

	public class TokenReceivedEventArgs : EventArgs
	{
		public string Token { get; internal set; }
	}

	public static class FirebaseMessaging
	{
		static EventHandler<MessageReceivedEventArgs> _messageReceived;
		static EventHandler<TokenReceivedEventArgs> _tokenReceived;
		static FirebaseMessaging() { Engine.Resetting += () => { _messageReceived = null; _tokenReceived = null; }; }

		public static event EventHandler<MessageReceivedEventArgs> MessageReceived
		{
			add { Debug.Log("[Messaging] listening for messages"); _messageReceived += value; HostEnvironment.RunLater(Deliver); }
			remove { _messageReceived -= value; }
		}

		static void Deliver()
		{
			string path = Path.Combine(HostEnvironment.DataPath, "PushMessages.json");
			if (_messageReceived == null || !File.Exists(path)) return;
			List<Dictionary<string, string>> waiting = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(File.ReadAllText(path));
			while (waiting.Count > 0)
			{
				Dictionary<string, string> data = waiting[0];
				waiting.RemoveAt(0);
				Debug.Log("[Messaging] message " + JsonConvert.SerializeObject(data));
				_messageReceived(null, new MessageReceivedEventArgs { Message = new FirebaseMessage { Data = data } });
				File.WriteAllText(path, JsonConvert.SerializeObject(waiting));
			}
		}

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add { Debug.Log("[Messaging] listening for a token (none arrives)"); _tokenReceived += value; }
			remove { _tokenReceived -= value; }
		}
	}
}
