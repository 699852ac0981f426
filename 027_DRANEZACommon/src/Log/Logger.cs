/*
 * Routes application logging to two trace sources. DataFlow records received messages and free
 * text and writes them to the file set by CreateNewLogFile. DevSrc receives phone diagnostics and
 * exceptions through its configured listeners. Exceptions can also be shown in an error dialog
 * captioned with the calling method's name.
 */
using System;
using System.Diagnostics;
using System.Windows;
using GsmComm.GsmCommunication;
using GsmComm.PduConverter;

namespace DRANEZA.Common.Log
{
    public class Logger
    {
        public TraceSource DataFlowSrc { get; private set; }
        public TraceSource DevSrc { get; private set; }

        public Logger()
        {
            this.DevSrc = new TraceSource("DevSrc");
            // DataFlow passes Information and above, so Verbose events are dropped; removing the
            // Default listener keeps its output off the debugger until a file listener is added.
            this.DataFlowSrc = new TraceSource("DataFlow", SourceLevels.Information);
            this.DataFlowSrc.Listeners.Remove("Default");
        }

        public void CreateNewLogFile(string fileName)
        {
            // The new listener is built before the old ones are closed, so if the file cannot be
            // opened the current listeners stay in place.
            CustomTextListener textFileTraceListener = new CustomTextListener(fileName);

            foreach (TraceListener listener in this.DataFlowSrc.Listeners)
            {
                listener.Flush();
                listener.Close();
            }
    
            this.DataFlowSrc.Listeners.Clear();
            this.DataFlowSrc.Listeners.Add(textFileTraceListener);
        }
    
        public void LogText(string text)
        {
            DataFlowSrc.TraceEvent(TraceEventType.Information, 1, text);
        }

        public void LogMessage(DecodedShortMessage message)
        {
            // Only SmsDeliverPdu data is logged; other message types are passed over silently.
            SmsDeliverPdu data = message.Data as SmsDeliverPdu;

            if (data != null)
            {
                string phoneNumber = string.Empty;
                // Reading the address can throw; the entry is then still written, with a
                // placeholder in place of the number.
                try
                {
                    phoneNumber = data.OriginatingAddress;
                }
                catch (Exception)
                {
                    phoneNumber = "Unknown number";
                }
                DataFlowSrc.TraceInformation("Recieve message from Phone number: {0}, Message: {1}", phoneNumber, message.Data.UserDataText);
            }
        }

        public void LogPhoneError(string phoneNumber, string text)
        {
            DevSrc.TraceEvent(TraceEventType.Error, 1, "Phone number: {0}, Error: {1}", phoneNumber, text);
        }

        public void LogPhoneWarning(string phoneNumber, string text)
        {
            DevSrc.TraceEvent(TraceEventType.Warning, 2, "Phone number: {0}, Warning: {1}", phoneNumber, text);
        }

        public void LogPhoneInfo(string phoneNumber, string text)
        {
            DevSrc.TraceEvent(TraceEventType.Information, 3, "Phone number: {0}, Info: {1}", phoneNumber, text);
        }

        public void LogPhoneVerbose(string phoneNumber, string text)
        {
            DevSrc.TraceEvent(TraceEventType.Verbose, 4, "Phone number: {0}, Verbose: {1}", phoneNumber, text);
        }

        public void LogException(Exception ex, bool showMessage, string format, params object[] args)
        {
            if (ex == null)
                return;

            // E.g. the format "Unable to connect to {0}" with "123" gives "Unable to connect to
            // 123".
            string message = string.Format(format, args);

            if (showMessage)
            {
                // Frame 1 is the method that called LogException, and its name becomes the dialog
                // caption.
                StackFrame previousFrame = new StackFrame(1);
                var methodInfo = previousFrame.GetMethod();

                ShowMessage(message + "\n\r\n\rExeption: " + ex.Message, methodInfo.Name);

            }

            DevSrc.TraceEvent(TraceEventType.Error, 5, message + "\n\rExeption: " + ex.ToString());
        }

        public void LogException(Exception ex, string caption = null, bool showMessage = false)
        {
            if (ex == null)
                return;

            if (showMessage)
            {
                string message = "Exception: " + ex.Message;
                if (string.IsNullOrEmpty(caption))
                {
                    // With no caption, the caller's method name is used as in the other overload;
                    // the trace entry is written whether or not the dialog is shown.
                    StackFrame previousFrame = new StackFrame(1);
                    var methodInfo = previousFrame.GetMethod();
                    caption = methodInfo.Name;
                }

                ShowMessage(message, caption);

            }

            DevSrc.TraceEvent(TraceEventType.Error, 5, "Exception: " + ex.ToString());
        }

        /// <summary>
        /// The dialog is shown from its own method, so the logger's other paths run without WPF (under Mono).
        /// </summary>
        private static void ShowMessage(string text, string caption)
        {
            MessageBox.Show(text, caption, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
