using System;

using DRANEZA.Common.Collections;
using DRANEZA.Common.Helpers;
using DRANEZA.Common.DRANEZASrv.DRANEZAConfig;

namespace ZalviRa.ViewModels
{
    /// <summary>
    /// None is the default zero value, so an unset field means no voting.
    /// </summary>
    public enum enumVotingType
    {
        None,
        Single,
        Multi
    }
}
