// Stand-in for Asan7, the program that NetworkUpdater updates: it only runs until Enter is pressed,
// so that there is an Asan7 for the updater to end and to start again.
using System;

namespace Asan7
{
    class Program
    {
        static void Main()
        {
            Console.WriteLine("Asan7 stand-in. Press Enter to close.");
            Console.ReadLine();
        }
    }
}
