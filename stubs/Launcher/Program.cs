// The launcher: the phone on which the app runs here (see Phone).
using System;

namespace Launcher
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            return 0;
        }
    }
}
