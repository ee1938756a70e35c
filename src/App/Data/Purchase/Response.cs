/*
 * Immutable result of a purchase step: a success flag and a message.
 */
using UnityEngine;

namespace App.Data.Purchase
{
  public class Response
  {
    public Response(bool success_, string message_)
    {
      this.Success = success_;
      this.Message = message_;
    }
    
    public bool Success { get; private set; }
    public string Message { get; private set; }
  }
}
