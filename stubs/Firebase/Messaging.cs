// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): no token or message ever arrives; subscribing logs a line.
using System;
using System.Collections.Generic;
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
			add { Debug.Log("[Messaging] listening for messages (none arrive)"); _messageReceived += value; }
			remove { _messageReceived -= value; }
		}

		public static event EventHandler<TokenReceivedEventArgs> TokenReceived
		{
			add { Debug.Log("[Messaging] listening for a token (none arrives)"); _tokenReceived += value; }
			remove { _tokenReceived -= value; }
		}
	}
}
