/*
 * Bundles the six values a retry needs into public fields; the constructor copies its arguments in
 * the same order and does no checks, so any of them may be null.
 */
using App.Model;

namespace App.Data
{
  /// <summary>
  /// What GameAPI.Retry needs to send a failed request again.
  /// </summary>
  public class APIRetryInfo
  {
    public string url;
    public GameAPI.Callback callback;
    public int[] ids;
    public bool showLoading;
    public APIResponse responseTemplete;
    public APIResponse cachedResponseTemplate;

    /// <summary>
    /// Each argument is stored as given: the array and the responses are kept by reference, not
    /// copied.
    /// </summary>
    public APIRetryInfo(string url_, GameAPI.Callback callback_, int[] ids_, bool showLoading_,
                        APIResponse responseTemplete_, APIResponse cachedResponseTemplate_)
    {
      url = url_;
      callback = callback_;
      ids = ids_;
      showLoading = showLoading_;
      responseTemplete = responseTemplete_;
      cachedResponseTemplate = cachedResponseTemplate_;
    }
  }
}
