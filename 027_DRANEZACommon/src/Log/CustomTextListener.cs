/*
 * Trace listener that writes to a file and flushes after each write. TraceEvent passes its header
 * through Write and the text through WriteLine, so each entry appears as the current time, " : "
 * and then the message.
 */
using System;
using System.Diagnostics;
using System.IO;
using GsmComm.GsmCommunication;
using GsmComm.PduConverter;

namespace DRANEZA.Common.Log
{
    public class CustomTextListener : TextWriterTraceListener
    {
        public CustomTextListener(string fileName)
        {
            this.Writer = new StreamWriter(fileName);
        }
    
        public override void Write(string message)
        {
            base.Write(String.Format("{0} : ", DateTime.Now));
            this.Flush();
        }
    
        public override void WriteLine(string message)
        {
            base.WriteLine(message);
            this.Flush();
        }
    }
}
