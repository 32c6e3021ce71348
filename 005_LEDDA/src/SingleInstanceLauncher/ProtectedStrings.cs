// Stand-in for the product's protected-string table. The product's hidden strings are not part of
// these sources and are not decoded here: Get gives an empty string for every index.
namespace ProtectedStrings
{
    public static class StringTable
    {
        public static string Get(int index)
        {
            return string.Empty;
        }
    }
}
