/*
 * Lists the voting modes None, Single and Multi; None is the default zero value.
 */
using System;

using DRANEZA.Common.Helpers;

namespace ZalviRa.ViewModels
{
    public enum enumVotingType
    {
        None,
        Single,
        Multi
    }
}
