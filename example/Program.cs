using System;
using Resto.Front.Api;

namespace Example
{
    /// <summary>
    /// Plays the host's part: puts the terminal's data into the stand-in, loads the plugin, waits for Enter,
    /// then unloads it. Arguments: terminal name, restaurant name, department code; a missing one stays unset.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var operations = PluginContext.Operations;
            operations.AgentId = Guid.NewGuid();
            if (args.Length > 0)
            {
                operations.Terminal = new Terminal { Id = Guid.NewGuid(), Name = args[0] };
            }

            if (args.Length > 1)
            {
                operations.Restaurant = new Restaurant { Name = args[1], DepartmentCode = args.Length > 2 ? args[2] : null };
            }

            var plugin = new Plugin.EntryPoint();
            Console.WriteLine("Plugin loaded; press Enter to unload it.");
            Console.ReadLine();
            plugin.Dispose();
        }
    }
}
