/*
 * Declares an empty class with only a parameterless constructor.
 */
namespace TallyConsoleApplication
{
    class Tsitest
    {
        public Tsitest()
        {
        }
    }
}
