// Working replacement of the Sebarf framework's diagnostics, which no registry serves.
using System;
using System.Diagnostics;

namespace Sebarf.Diagnostics.Interfaces
{
    public static class Check
    {
        /// <summary>
        /// Throws with the message when the condition does not hold.
        /// </summary>
        public static void AssertException(bool condition, string message)
        {
            if (!condition)
            {
                throw new InvalidOperationException(message);
            }
        }

        public static void ArgumentNotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    public static class Logger
    {
        public static void WriteDebug(string message)
        {
            Debug.WriteLine(message);
        }
    }
}

namespace Sebarf.Utils.Interfaces
{
    /// <summary>
    /// Marks a property that a configuration sets and that a save writes back.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ConfigurableValue : Attribute
    {
    }
}
