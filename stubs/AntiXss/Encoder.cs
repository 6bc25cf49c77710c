// Stand-in for the AntiXSS library's Encoder (not served by any registry here):
// only the member the shared library calls, handing on to Uri.EscapeDataString.
using System;

namespace Microsoft.Security.Application
{
    public static class Encoder
    {
        public static string UrlEncode(string input)
        {
            return input == null ? null : Uri.EscapeDataString(input);
        }
    }
}
