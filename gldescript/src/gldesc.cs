/*
 * Defines a nested enum that gives five dictionary kinds fixed numeric codes, inside a class that
 * demands a security permission from its callers.
 */
using System;
using System.Security.Permissions;

using System.Diagnostics.CodeAnalysis;

[module: SuppressMessage("Microsoft.Design", "CA1052")] // module class need not be sealed

[module: SuppressMessageAttribute("Microsoft.Performance",
                         "CA1806:DoNotIgnoreMethodResults")]

[assembly: System.Reflection.AssemblyVersion("1.0.0.0")]

namespace gldescript
{
    [SecurityPermission(SecurityAction.Demand)]
    public class gldesc
    {
        [Serializable]
        public enum dic
        {
            /// <summary>
            /// The explicit values keep each kind's number stable, so stored codes still map to the
            /// same dictionary if members are reordered.
            /// </summary>
            INFL_DIC = 0,
            TRANSCR_DIC = 1,
            PHRAS_DIC = 2,
            SYN_DIC = 3,
            ANT_DIC = 4
        }
    }
}
