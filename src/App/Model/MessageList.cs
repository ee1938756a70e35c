/*
 * Holds the messages of a response and finds one by id or lists those not yet accepted. A message
 * counts as openable when its accepted_flag is False.
 */
using System;
using System.Linq;
using UnityEngine;

namespace App.Model
{
  public class MessageList : APIResponse
  {
    public Message[] messages;

    public MessageList() { }
    public MessageList(Message[] items) { messages = items; }

    protected override string GetCacheKey()
    {
      return "c_message_list";
    }

    protected override void SetList(AppModel[] items)
    {
			messages = (Message[])items;
    }

    public override APIResponse CreateNew(WWW www)
    {
      return CreateWithList<MessageList, Message>(www);
    }

    public override APIResponse CreateNew(string jsonText)
    {
      return CreateWithList<MessageList, Message>(jsonText);
    }

		public override APIResponse CreateFromCache(string id)
		{
			return CreateFromCache<MessageList>();
		}

		/// <summary>
		/// Returns null when the array is null or nothing matches. With duplicate ids, the first
		/// match wins.
		/// </summary>
		public Message Get(int id)
    {
      if (messages == null) return null;

      var filtered = messages.Where(n => n.message_id == id);
      if (filtered.Count() == 0) return null;
      return filtered.First();
    }

    /// <summary>
    /// Returns null for a null array, otherwise a possibly empty array. It uses the same test as
    /// Message.Openable.
    /// </summary>
    public Message[] GetOpenableMessages()
    {
      if (messages == null) return null;
			var filtered = messages.Where(n => n.accepted_flag == AppModel.Bool.False);
      return filtered.ToArray();
    }

    //メッセージを開ける状態にあるか
    public bool HasOpenableMessage
    {
      // Stops at the first openable message and is false for a null or empty array.
      get
      {
        if (messages != null)
        {
          foreach (var m in messages)
          {
            if (m.Openable) return true;
          }
        }
        return false;
      }
    }
  }

  public class Message : AppModel
  {
    public int message_id;
    public string message_title;
    public string message_body;
    public DateTime published_time ;
    public Bool accepted_flag;

    /// <summary>
    /// Any accepted_flag other than False makes the message not openable.
    /// </summary>
    public bool Openable
    {
      get
      {
        return accepted_flag == AppModel.Bool.False;
      }
    }
  }
}
