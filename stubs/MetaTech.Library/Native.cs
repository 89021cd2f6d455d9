// Stand-in for the outside MetaTech.Library: only the members that PrilaNo.Diagnostics calls.
using System.Runtime.InteropServices;

namespace MetaTech.Library
{
    public static class Native
    {
        /// <summary>
        /// Native id of the calling thread; on Linux gettid from libc.
        /// </summary>
        [DllImport("libc", EntryPoint = "gettid")]
        public static extern int GetCurrentThreadId();
    }
}
