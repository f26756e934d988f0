using System;

namespace ExtensionMethods
{
    public static class ExtensionMethods
    {
        //Extension method to string to support case insensivity, 
        //but other extension methods not be specified to case insensivity or case senstivity.
        public static bool Contains(this string source, string toCheck, StringComparison comp)
        {
            // An empty toCheck matches, since IndexOf returns 0 for it.
            return source.IndexOf(toCheck, comp) >= 0;
        }
    }
}
