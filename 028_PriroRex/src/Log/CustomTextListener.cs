/*
 * File trace listener that writes the current local time in place of any text passed to Write, and
 * flushes after every Write and WriteLine.
 */
using System;
using System.Diagnostics;

namespace PriroRex.Log
{
    public class CustomTextListener : TextWriterTraceListener
    {
        public CustomTextListener(string fileName) : base(fileName) { }

        public override void Write(string message)
        {
            base.Write(string.Format("{0} : ", DateTime.Now));
            Flush();
        }

        public override void WriteLine(string message)
        {
            base.WriteLine(message);
            Flush();
        }
    }
}
