/*
 * Entry point that hands all startup to DranetecRuntime.Init on a single-threaded apartment
 * thread.
 */
using Dranetec.Runtime;
using System;

namespace Dranetec.Startup
{
    public static class Program
    {
        [STAThread]
        static void Main()
        {
            DranetecRuntime.Init();
        }
    }
}
