// Stand-in for the product's hidden-string table. The product's hidden strings are not part of
// these sources and are not decoded here: every lookup gives an empty string, and what needs one
// of these strings (work folder setting, database, file names, statements) stops where it is used.
namespace StringLookup
{
    public static class Texts
    {
        public static string S6JTC1MJA(int index)
        {
            return string.Empty;
        }
    }
}
