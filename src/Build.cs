/*
 * Holds the build number and build date as compile-time constants.
 */
namespace TallyConsoleApplication
{
    class Build
    {
        public const int BUILD_NUMBER = 10167;
        public const string BUILD_DATE = "04-16-2025";
    }
}
