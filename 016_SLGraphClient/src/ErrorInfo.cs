namespace SLGraphClient {
  /// <summary>
  /// Struct for storing error code and error description.
  /// </summary>
  class ErrorInfo {
    /// <summary>
    /// Zero means no error, as set by Clear.
    /// </summary>
    public int code;
    public string details;

    /// <summary>
    /// Clear the error information.
    /// </summary>
    public void Clear()
    {
      code = 0;
      details = null;
    }
  }
}
