/*
 * Single-message response with an id, a title, a body and a shop item id. It is built from a WWW,
 * from JSON text, or from the cache by id. It has no list, so SetList throws.
 */
using System;
using UnityEngine;

namespace App.Model
{
  public class MessageDetail : APIResponse
  {
    public int message_id;
    public string message_title;
    public string message_body;
    public int shop_item_id;

    protected override string GetCacheKey()
    {
      return "c_message_detail";
    }

    protected override void SetList(AppModel[] items)
    {
      throw new NotSupportedException();
    }

    public override APIResponse CreateNew(WWW www)
    {
      return Create<MessageDetail>(www);
    }

    public override APIResponse CreateNew(string jsonText)
    {
      return Create<MessageDetail>(jsonText);
    }

    public override APIResponse CreateFromCache(string id)
    {
      return CreateFromCacheById<MessageDetail>(id);
    }
  }
}
