/*
 * Declares an empty internal class with no members or state.
 */
namespace TallyConsoleApplication.TELDEVIAConfigRead
{
    internal class TELDEVIAConfigRead
    {
    }
}
