using App.Model;

namespace App.Data
{
  /// <summary>
  /// Outcome of an operation that is not a plain API call (purchases), in the terms of APIResponse.
  /// </summary>
  public class AsyncResult
  {
    public bool Success { get; private set; }
    public ErrorHandleType ErrorHandleType { get; private set; }
    public string Message { get; private set; }

    public AsyncResult(APIResponse response)
      : this(response.ErrorCode, response.ErrorHandleType, response.Message)
    {
      Success = response.Success;
    }

    public AsyncResult(ErrorCode code, ErrorHandleType handleType, string message)
    {
      Success = code == ErrorCode.NoError;
      ErrorHandleType = handleType;
      Message = message;
    }
  }
}
