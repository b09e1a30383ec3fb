// Stand-in for 3ds Max's own ManagedServices assembly: 3ds Max is not rebuilt here.
// It writes the MaxScript it is handed to standard output instead of running it.
using System;

namespace ManagedServices
{
    public static class MaxscriptSDK
    {
        public static void ExecuteMaxscriptCommand(string command)
        {
            Console.WriteLine(command);
        }
    }
}
