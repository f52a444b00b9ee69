// Stand-in for the POS host's plugin API (Resto.Front.Api), which no registry serves. The host program is not
// rebuilt: this holds only the members the plugin calls, and the host's part (the example or a test) fills it.
using System;
using System.Collections.Generic;

namespace Resto.Front.Api
{
    public interface IFrontPlugin : IDisposable
    {
    }

    public static class PluginContext
    {
        public static HostLog Log { get; } = new HostLog();

        public static HostOperations Operations { get; } = new HostOperations();
    }

    /// <summary>
    /// The host's log: keeps each entry where a caller can read it and prints it to the console.
    /// </summary>
    public sealed class HostLog
    {
        public List<(string Level, string Message, Exception Exception)> Entries { get; } =
            new List<(string Level, string Message, Exception Exception)>();

        public void Info(string message) => Write("Info", message, null);

        public void Warn(string message) => Write("Warn", message, null);

        public void Error(string message) => Write("Error", message, null);

        public void Error(string message, Exception exception) => Write("Error", message, exception);

        private void Write(string level, string message, Exception exception)
        {
            Entries.Add((level, message, exception));
            Console.WriteLine(exception == null ? $"[{level}] {message}" : $"[{level}] {message}{Environment.NewLine}{exception}");
        }
    }

    /// <summary>
    /// The host's data about this terminal: each call returns what the host set, null where it set nothing.
    /// </summary>
    public sealed class HostOperations
    {
        public Terminal Terminal { get; set; }

        public Restaurant Restaurant { get; set; }

        public Guid? AgentId { get; set; }

        public object DeliverySettings { get; set; }

        public object PointsOfSale { get; set; }

        public object TerminalSettings { get; set; }

        public object TerminalsGroup { get; set; }

        public object DeliverySection { get; set; }

        public Terminal GetHostTerminal() => Terminal;

        public Restaurant GetHostRestaurant() => Restaurant;

        public Guid? GetHostAgentId() => AgentId;

        public object GetHostDeliverySettings() => DeliverySettings;

        public object GetHostTerminalPointsOfSale() => PointsOfSale;

        public object GetHostTerminalSettings() => TerminalSettings;

        public object GetHostTerminalsGroup() => TerminalsGroup;

        public object GetDeliverySection() => DeliverySection;
    }

    public sealed class Terminal
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    public sealed class Restaurant
    {
        public string Name { get; set; }

        public string DepartmentCode { get; set; }
    }
}

namespace Resto.Front.Api.Attributes
{
    /// <summary>
    /// Names the licence module the host checks before it loads the plugin; this stand-in grants no licence.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute
    {
        public PluginLicenseModuleIdAttribute(int moduleId)
        {
        }
    }
}
