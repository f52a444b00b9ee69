// Stand-in for the view session of a UI library that no registry serves: the plugin only starts and stops it.
namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
        }

        public static void Shutdown()
        {
        }
    }
}
