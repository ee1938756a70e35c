namespace App.Model
{
  /// <summary>
  /// Base of every model read from the server's JSON.
  /// </summary>
  public class AppModel
  {
    /// <summary>
    /// Flags arrive as 0 or 1.
    /// </summary>
    public enum Bool
    {
      False,
      True
    }
  }
}
