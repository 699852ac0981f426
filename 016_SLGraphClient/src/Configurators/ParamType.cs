/*
 * Internal int-backed enum with three explicitly numbered values, visible only inside this
 * assembly.
 */
using System;

namespace SLGraphClient.Configurators
{
    internal enum ParamType : int
    {
        Enum = 0,
        Constant = 1,
        Product = 2,
    }
}
