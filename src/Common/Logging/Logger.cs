/*
 * Writes an exception's full text, including its stack trace, to standard error.
 */
using System;

namespace IXRIRIX.Common.Logging
{
    public static class Logger
    {
        public static void Exception(Exception e)
        {
            Console.Error.WriteLine(e);
        }
    }
}
