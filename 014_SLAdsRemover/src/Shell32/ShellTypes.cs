// The rest of the Shell32 COM interop (Windows' shell32, "Shell.Application") that Shell32.cs and FDOnAir2
// name: the base interface of IShellDispatch6, the Shell coclass and the special-folder constant.
using System.Runtime.InteropServices;

namespace Shell32
{
    [ComImport]
    [Guid("866738B9-6CF2-4DE8-8767-F794EBE74F4E")]
    [TypeIdentifier]
    public interface IShellDispatch5
    {
    }

    [ComImport]
    [Guid("286E6F1B-7113-4355-9562-96B7E9D64C54")]
    [CoClass(typeof(ShellClass))]
    public interface Shell : IShellDispatch6
    {
    }

    [ComImport]
    [Guid("13709620-C279-11CE-A49E-444553540000")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ShellClass
    {
    }

    public enum ShellSpecialFolderConstants
    {
        ssfNETWORK = 0x12,
    }
}
