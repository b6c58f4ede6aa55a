/*
 * Order actions as combinable bit flags: each is a distinct power of two, and None is zero.
 */
using System;

namespace Torrimex.Client.Model.Enums.Actions
{
    [Flags]
    public enum OrderAction
    {
        None = 0,
        Create = 1,
        Allocate = 2,
        SubmitAllocate = 4,
        Dispatch = 8,
        Receive = 16,
        SubmitReceive = 32,
        Complete = 64,
        Cancel = 128
    }
}
