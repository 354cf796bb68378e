/*
 * Declares two single-instance modes with no explicit values.
 */
using System.Windows;

namespace Claim_Management
{
    public enum SingleInstanceModes
    {
        /// <summary>
        /// As the first member, NotInited is 0 and the enum's default.
        /// </summary>
        NotInited,
        ForEveryUser
    }
}
