/*
 * Writes a debug message to the console as one line, whatever level is passed.
 */
using System;

namespace AutoKittingToolSM4
{
    class DebugData
    {
        public static void DebugOut(int level, string data)
        {
            if (level > 0)
            {
                Console.WriteLine(data);
            }
            else
            {
                Console.WriteLine(data);
            }
        }
    }
}
