/*
 * Takes an exception through a static Log call and returns immediately without recording it.
 */
using System;

namespace Lorvanex.Utils
{
    public class Errors
    {
        public static void Log(Exception err)
        {
            return;
        }
    }
}
