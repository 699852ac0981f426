// Stand-in for SLCommonWork.ComWrappers (in-house library, not in the repository, not served): the base of
// the COM/WCF wrappers. Each step runs inside try/catch; Valid tells whether the object was made, LastError
// and ErrorText tell how the last call went.
using System;
using System.Diagnostics;

namespace SLCommonWork.ComWrappers
{
    public interface IErrInfo
    {
        bool Valid { get; }
        bool LastError { get; }
        string ErrorText { get; }
    }

    public abstract class ErrInfo : IErrInfo
    {
        private readonly string _name;

        protected ErrInfo(string name)
        {
            _name = name;
        }

        public bool Valid { get; private set; }
        public bool LastError { get; private set; }
        public string ErrorText { get; private set; }

        /// <summary>The wrapped object, for wrappers that hold a COM object.</summary>
        public virtual object ComObject
        {
            get { return null; }
        }

        protected void ECreate(Action create)
        {
            Valid = Run(create, "Create", null);
        }

        protected void ECast(object obj, Action cast)
        {
            if (obj == null)
            {
                Valid = false;
                LastError = true;
                ErrorText = _name + ": no object";
                return;
            }
            Valid = Run(cast, "Cast", null);
        }

        protected void EClose(Action close)
        {
            if (Valid)
                Run(close, "Close", null);
            Valid = false;
        }

        protected void Do(Action call, string method, string id = null)
        {
            if (!Valid)
            {
                LastError = true;
                ErrorText = _name + "." + method + ": not created";
                return;
            }
            Run(call, method, id);
        }

        private bool Run(Action action, string method, string id)
        {
            try
            {
                action();
                LastError = false;
                return true;
            }
            catch (Exception e)
            {
                LastError = true;
                ErrorText = _name + "." + method + (id == null ? "" : "(" + id + ")") + ": " + e.Message;
                Trace.WriteLine(ErrorText);
                return false;
            }
        }
    }
}
