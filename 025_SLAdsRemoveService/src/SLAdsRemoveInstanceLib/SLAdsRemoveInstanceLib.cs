namespace SLAdsRemoveInstanceLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// COM interface embedded by type equivalence; the GUID must match the engine's registered
    /// interface, and member order defines the vtable because it derives from IUnknown, so members
    /// must not be reordered or inserted.
    /// </summary>
    [ComImport]
    [Guid("2315FD07-8FFE-4269-8468-7C03694C7663")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISLAdsRemPlayer
    {
        /// <summary>
        /// Player name, extension name and prompter name are passed as BSTR input strings, in this
        /// order.
        /// </summary>
        void Init(
        [In][MarshalAs(UnmanagedType.BStr)] string bstrPlayerName,
        [In][MarshalAs(UnmanagedType.BStr)] string bstrFDExtName,
        [In][MarshalAs(UnmanagedType.BStr)] string bstrPrompterName);

        /// <summary>
        /// DispId values are kept in sequence with the engine's type library; gaps such as 8
        /// correspond to methods without an explicit DispId.
        /// </summary>
        [DispId(2)]
        string PlayerName
        //With varibale of type C# string you must put attribute [MarshalAs(UnmanagedType.BStr)] - in this way you tell the C# compiler that the given C# variable should be marshaled to unmanaged variable of type VT_BSTR.
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(3)]
        string GPIList4Start
        //With varibale of type C# string you must put attribute [MarshalAs(UnmanagedType.BStr)] - in this way you tell the C# compiler that the given C# variable should be marshaled to unmanaged variable of type VT_BSTR.
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(4)]
        string GPIList4Stop
        //With varibale of type C# string you must put attribute [MarshalAs(UnmanagedType.BStr)] - in this way you tell the C# compiler that the given C# variable should be marshaled to unmanaged variable of type VT_BSTR.
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        [DispId(5)]
        string Task
        //With varibale of type C# string you must put attribute [MarshalAs(UnmanagedType.BStr)] - in this way you tell the C# compiler that the given C# variable should be marshaled to unmanaged variable of type VT_BSTR.
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }

        /// <summary>
        /// Plain int needs no marshaling attribute, unlike the string properties.
        /// </summary>
        [DispId(6)]
        int Timeout
        {
            get;
            [param: In]
            set;
        }

        /// <summary>
        /// The engine's state enum crosses the boundary as its underlying int value.
        /// </summary>
        [DispId(7)]
        eSLAdsRemoverState State
        {
            get;
            [param: In]
            set;
        }

        /// <summary>
        /// Returns state and remaining time in one call, so both values come from the same moment.
        /// </summary>
        void GetState(
            out eSLAdsRemoverState pnState,
            out double pfRestTime);

        /// <summary>
        /// Read-only: the engine sets the error text and callers cannot clear it through this
        /// property.
        /// </summary>
        [DispId(9)]
        string ErrorDescription
        //With varibale of type C# string you must put attribute [MarshalAs(UnmanagedType.BStr)] - in this way you tell the C# compiler that the given C# variable should be marshaled to unmanaged variable of type VT_BSTR.
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(10)]
        string InputName
        //With varibale of type C# string you must put attribute [MarshalAs(UnmanagedType.BStr)] - in this way you tell the C# compiler that the given C# variable should be marshaled to unmanaged variable of type VT_BSTR.
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        /// <summary>
        /// Reports all, free and used license counts together.
        /// </summary>
        void GetLicInfo(
            out int pnAll,
            out int pnFree,
            out int pnUsed);
    }

    /// <summary>
    /// Type-equivalence identity; scope GUID and full name must match the type library for the
    /// embedded enum to unify with the engine's.
    /// </summary>
    public enum eSLAdsRemoverState
    {
        /// <summary>
        /// Values must stay equal to enumSLAdsRemoverState in the service contract, since states
        /// are converted between the two by number.
        /// </summary>
        SLAR_None = 0,
        SLAR_Bypass = 1,
        SLAR_Live = 2,
        SLAR_Task = 3,
        SLAR_Error = 4,
    }
}
