using System;
using System.Reflection;

namespace StaticInfoPlugin
{
    /// <summary>
    /// Created inside the script's AppDomain by RoslynHelper: loads the compiled assembly there and
    /// creates the named type, which reaches the caller as a proxy.
    /// </summary>
    public class AssemblyCreatorHelper : MarshalByRefObject
    {
        public object Load(byte[] asm, string typeName)
        {
            return Assembly.Load(asm).CreateInstance(typeName);
        }
    }
}
