// Stands in for WMI's root\cimv2 Win32_SID class: the well-known SIDs, which name the same
// accounts on every Windows machine.
using System.Collections.Generic;

namespace System.Management
{
    internal static class Win32_SID
    {
        // SID -> domain, account
        private static readonly Dictionary<string, string[]> wellKnown = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase)
        {
            { "S-1-1-0", new[] { "", "Everyone" } },
            { "S-1-5-11", new[] { "NT AUTHORITY", "Authenticated Users" } },
            { "S-1-5-18", new[] { "NT AUTHORITY", "SYSTEM" } },
            { "S-1-5-19", new[] { "NT AUTHORITY", "LOCAL SERVICE" } },
            { "S-1-5-20", new[] { "NT AUTHORITY", "NETWORK SERVICE" } },
            { "S-1-5-32-544", new[] { "BUILTIN", "Administrators" } },
            { "S-1-5-32-545", new[] { "BUILTIN", "Users" } },
            { "S-1-5-32-546", new[] { "BUILTIN", "Guests" } },
        };

        internal static IDictionary<string, object> Get(IDictionary<string, string> keys)
        {
            string sid;
            string[] account;
            if (!keys.TryGetValue("SID", out sid) || !wellKnown.TryGetValue(sid, out account))
            {
                // Any SID outside this table gives null here, whereas WMI's Win32_SID also
                // resolves the SIDs of machine and domain accounts.
                return null;
            }
            return new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                { "SID", sid },
                { "ReferencedDomainName", account[0] },
                { "AccountName", account[1] },
            };
        }
    }
}
