// Stand-in for the product's start-up initializer, which prepares its hidden strings and
// resources. Those hidden strings are not part of these sources and are not decoded here:
// Initialize does nothing.
namespace Bootstrapper
{
    public static class StartupInitializer
    {
        public static void Initialize()
        {
        }
    }
}
