using System;

namespace Example
{
    /// <summary>
    /// The start: builds the boot scene in code and runs the frame loop.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.WriteLine("boot");
            return 0;
        }
    }
}
