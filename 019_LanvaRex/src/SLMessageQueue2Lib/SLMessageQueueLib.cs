/*
 * Declares a COM message-queue interface for reading counts, receiving and sending messages, plus
 * the two enums its methods report through. GetMessage and SendMessage return their status as an
 * SLMSErrorCode together with a result code in out parameters, and pass strings as BSTRs.
 */
namespace SLMessageQueue2Lib
{
  using System;
  using System.Runtime.InteropServices;
  
  
  [ComImport()]
  [Guid("FDED91F0-91B7-446C-B753-9C6AC1F9B686")]
  public interface ISLMSQueue
  {
    
    [DispId(2)]
    void GetCounts(
              out int Count, 
              out int Lost);
    
    /// <summary>
    /// ResultCode is marshalled as UnmanagedType.Error, so the native HRESULT arrives as a plain
    /// int instead of being thrown as an exception.
    /// </summary>
    [DispId(3)]
    void GetMessage(
              out SLMSErrorCode ErrorCode, 
              [MarshalAs(UnmanagedType.Error)] 
              out int ResultCode, 
              out SLMSMessageType MessType, 
              out int MessId, 
              out int ReplyTo, 
              out int SentLo, 
              out int SentHi, 
              [MarshalAs(UnmanagedType.BStr)] 
              out string FromMachine, 
              [MarshalAs(UnmanagedType.BStr)] 
              out string FromQueue, 
              [MarshalAs(UnmanagedType.BStr)] 
              out string Subject, 
              [MarshalAs(UnmanagedType.BStr)] 
              out string Body);
    
    /// <summary>
    /// Only the status pair is output here; MessId, ReplyTo and Notify go in as ints and the four
    /// strings as input BSTRs.
    /// </summary>
    [DispId(4)]
    void SendMessage(
              out SLMSErrorCode ErrorCode, 
              [MarshalAs(UnmanagedType.Error)] 
              out int ResultCode, 
              [In()] 
              int MessId, 
              [In()] 
              int ReplyTo, 
              [In()] 
              int Notify, 
              [In()] 
              [MarshalAs(UnmanagedType.BStr)] 
              string toMachine, 
              [In()] 
              [MarshalAs(UnmanagedType.BStr)] 
              string ToQueue, 
              [In()] 
              [MarshalAs(UnmanagedType.BStr)] 
              string Subject, 
              [In()] 
              [MarshalAs(UnmanagedType.BStr)] 
              string Body);
  }

  /// <summary>
  /// Values of the COM library's enum; they must match exactly.
  /// </summary>
  public enum SLMSErrorCode
  {
    
    mcUnknown = 0,
    
    /// <summary>
    /// Success is 1, not 0, so a zero status means mcUnknown.
    /// </summary>
    mcSuccess = 1,
    
    mcNoMachine = 2,
    
    mcMachineError = 3,
    
    mcNoQueue = 4,
    
    mcQueueError = 5,
    
    mcNoMessage = 6,
    
    mcQueueExist = 7,
  }

  /// <summary>
  /// Values must equal those of the COM library.
  /// </summary>
  public enum SLMSMessageType
  {
    
    mtIgnore = 0,
    
    mtMessage = 1,
    
    mtError = 2,
    
    mtNotify = 3,
  }
}
