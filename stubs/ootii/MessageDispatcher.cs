// Stand-in for the ootii message dispatcher: listeners by message type, each handed an IMessage.
using System.Collections.Generic;

namespace com.ootii.Messages
{
	public interface IMessage
	{
		string Type { get; }
		object Sender { get; }
		object Data { get; }
	}

	public class Message : IMessage
	{
		public string Type { get; set; }
		public object Sender { get; set; }
		public object Data { get; set; }
	}

	public static class MessageDispatcher
	{
		static readonly Dictionary<string, List<MessageHandler>> mListeners = new Dictionary<string, List<MessageHandler>>();

		public static void AddListener(string type, MessageHandler handler)
		{
			List<MessageHandler> list;
			if (!mListeners.TryGetValue(type, out list))
			{
				mListeners[type] = list = new List<MessageHandler>();
			}
			list.Add(handler);
		}

		public static void RemoveListener(string type, MessageHandler handler)
		{
			List<MessageHandler> list;
			if (mListeners.TryGetValue(type, out list)) list.Remove(handler);
		}

		public static void SendMessage(string type)
		{
			SendMessage(null, type, null, 0f);
		}

		// Delivers at once to a copy of the type's listeners, so handlers may add or remove listeners.
		// No caller sends with a delay, so a delay is not waited for.
		public static void SendMessage(object sender, string type, object data, float delay)
		{
			List<MessageHandler> list;
			if (!mListeners.TryGetValue(type, out list)) return;
			var message = new Message { Type = type, Sender = sender, Data = data };
			foreach (var handler in list.ToArray())
			{
				handler(message);
			}
		}
	}
}
