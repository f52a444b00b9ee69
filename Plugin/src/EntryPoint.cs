/*
 * Starts and stops a plugin for the Resto.Front.Api host. The constructor configures Serilog with
 * a Sentry sink and IikoSink, initializes the Ixtano plugin context and the view session, passes
 * the subscription stack to Main.Run, and then logs details about the host device. Startup
 * failures are caught and written to the host log, so construction itself never throws. Dispose
 * undoes startup in reverse order: it stops Main, pops and disposes each subscription, and shuts
 * down the view session. It flushes Serilog last, so messages from the earlier teardown steps
 * still reach its sinks.
 */
using System;
using Awesome.Iiko.ViewSession;
using Serilog.Events;

namespace Plugin
{
    using System.Collections.Generic;
    using System.Linq;
    using Plugin.Ixtano;    
    using Plugin.Extension;
    using Resto.Front.Api;
    using Resto.Front.Api.Attributes;
    using Serilog;
    using PluginContext = Resto.Front.Api.PluginContext;
    using PluginLicenseModuleIdAttribute = Resto.Front.Api.Attributes.PluginLicenseModuleIdAttribute;

    /// <summary>
    /// Точка входа в плагин.
    /// </summary>
    [PluginLicenseModuleId(21016318)]
    public sealed class EntryPoint : IFrontPlugin
    {
        /// <summary>
        /// Стэк для хранения объектов IDisposable, существующих в течение всего времени жизни плагина
        /// </summary>
        private readonly Stack<IDisposable> subscriptions;
        
        /// <summary>
        /// Конструктор точки входа в плагин
        /// </summary>
        public EntryPoint()
        {
            // The stack is created before the try block so that Dispose can always walk it, even
            // if startup failed partway through.
            this.subscriptions = new Stack<IDisposable>();
            try
            {
                // If any of these steps throws, every step after it is skipped and the plugin
                // stays partly initialized.
                this.InitializeComponents();
                ViewSession.Initialize();
                // Main.Run gets the stack, and anything it pushes there is disposed by Dispose in
                // last-in, first-out order.
                Main.Run(this.subscriptions);
                this.ShowCashRegisterData();
            }
            catch (Exception e)
            {
                // The host log is used here because Serilog may not be configured if the failure
                // happened inside InitializeLogger.
                PluginContext.Log.Error(e.Message, e);
            }
        }
        private void ShowCashRegisterData()
        {
            try
            {
                // Warning level meets the sink's MinimumEventLevel, so this start message is sent
                // to Sentry as an event.
                Log.Warning("Start project:{ProjectName}, version:{ReleaseVersion}, env:{ReleaseType}", 
                    Consts.ProjectName,
                    Consts.ReleaseVersion,
                    Consts.ReleaseType);

                // If any host query throws, the queries after it and the device log entry are
                // skipped, and the catch block below reports the error.
                var hostTerminal = PluginContext.Operations.GetHostTerminal();
                var restaurant = PluginContext.Operations.GetHostRestaurant();
                var deliverySettings = PluginContext.Operations.GetHostDeliverySettings();
                var hostAgentId = PluginContext.Operations.GetHostAgentId();
                var pointsOfSale = PluginContext.Operations.GetHostTerminalPointsOfSale();
                var terminalSettings = PluginContext.Operations.GetHostTerminalSettings();
                var terminalsGroup = PluginContext.Operations.GetHostTerminalsGroup();
                var restaurantSection = PluginContext.Operations.GetDeliverySection();

                // The @ operator makes Serilog destructure each object into its properties instead
                // of using ToString; HostAgentId has no @ and is rendered as a scalar.
                Log.Warning(
                    "Информация об устрйостве:" +
                    "\n Terminal: {@Terminal}" +
                    "\n Restaurant: {@Restaurant}" +
                    "\n DeliverySettings: {@DeliverySettings}" +
                    "\n HostAgentId: {HostAgentId}" +
                    "\n PointOfSales: {@PointOfSales}" +
                    "\n HostTerminalSettings: {@HostTerminalSettings}" +
                    "\n TerminalsGroup: {@TerminalsGroup}" +
                    "\n RestaurantSection: {@RestaurantSection}",
                    hostTerminal, restaurant, deliverySettings, hostAgentId, pointsOfSale,
                    terminalSettings, terminalsGroup, restaurantSection);

            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }
        }

        /// <summary>
        /// Инициализация контекста плагина
        /// </summary>
        private void InitializeComponents()
        {
            // The logger is set up first so that every later startup step, including the Ixtano
            // context, can write to Serilog and Sentry.
            InitializeLogger();
            Ixtano.PluginContext.Initialize();
        }
        
        /// <summary>
        /// Инициализация логгера
        /// </summary>
        private static void InitializeLogger()
        {
            // The enrichers attach these four properties to every event written through either
            // sink.
            Log.Logger = new LoggerConfiguration()
                .Enrich.WithProperty("ProjectName", Consts.ProjectName)
                .Enrich.WithProperty("SourceName", Consts.SourceName)
                .Enrich.WithProperty("ReleaseVersion", Consts.ReleaseVersion)
                .Enrich.WithProperty("ReleaseType", Consts.ReleaseType)
                .WriteTo.Sentry(item =>
                {
                    item.Dsn = Consts.SentryDsn;
                    item.SendDefaultPii = true;
                    item.StackTraceMode = Sentry.StackTraceMode.Enhanced;
                    // Sentry keeps up to 300 recent Information-or-higher events as breadcrumbs
                    // and attaches them to the next event it sends.
                    item.MaxBreadcrumbs = 300;

                    // Debug, Release, Dev, Prod, and Any other.
                    item.Environment = Consts.ReleaseType;

                    // Application version reporting.
                    item.Release = Consts.ReleaseVersion;

                    // Set the minimum breadcrumb severity level to capture - defaults to Information
                    item.MinimumBreadcrumbLevel = LogEventLevel.Information;

                    // Set the minimum event severity level to send to Sentry
                    item.MinimumEventLevel = LogEventLevel.Warning;

                    // Set some other common/static tags that get sent to sentry when
                    // logging a message or error.
                    item.DefaultTags.Add("ProjectName", Consts.ProjectName);
                    item.DefaultTags.Add("SourceName", Consts.SourceName);
                    item.DefaultTags.Add("ReleaseVersion", Consts.ReleaseVersion);
                    item.DefaultTags.Add("ReleaseType", Consts.ReleaseType);
                    // This callback runs while the logger is being built, so an exception in a
                    // host query aborts CreateLogger and leaves Log.Logger unassigned.
                    AddIikoTags(item);
                })
                .WriteTo.IikoSink()
                .CreateLogger();
        }

        /// <summary>
        /// Добавляет в event sentry основную информацию об устройстве
        /// </summary>
        private static void AddIikoTags(Sentry.Serilog.SentrySerilogOptions item)
        {
            // These tags are read once at startup, so a later change to the terminal or restaurant
            // name is not reflected. The keys must differ from the ones added above, because Add
            // throws on a duplicate key.
            var hostAgentId = PluginContext.Operations.GetHostAgentId();
            item.DefaultTags.Add("HostAgentId", hostAgentId.ToString());

            var terminal = PluginContext.Operations.GetHostTerminal();
            item.DefaultTags.Add("TerminalId", terminal.Id.ToString());
            item.DefaultTags.Add("TerminalName", terminal.Name);

            var restaurant = PluginContext.Operations.GetHostRestaurant();
            item.DefaultTags.Add("RestaurantName", restaurant.Name);
            item.DefaultTags.Add("DepartmentCode", restaurant.DepartmentCode);
        }

        /// <summary>
        /// Освобождение ресурсов
        /// </summary>
        public void Dispose()
        {
            // Each teardown step has its own try block so that one failure does not skip the steps
            // after it.
            try
            {
                Main.Stop();
            }
            catch (System.Runtime.InteropServices.InvalidComObjectException)
            {
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // Pop runs before Dispose, so an item whose Dispose throws is still removed and the
            // loop always ends.
            while (this.subscriptions.Any())
            {
                try
                {
                    this.subscriptions.Pop().Dispose();
                }
                catch (System.Runtime.InteropServices.InvalidComObjectException)
                {
                }
                catch (Exception e)
                {
                    PluginContext.Log.Error(e.Message, e);
                }
            }

            try
            {
                // The view session is shut down after the subscriptions, the reverse of startup,
                // where it was initialized before Main.Run.
                ViewSession.Shutdown();
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(e.Message, e);
            }

            // After the flush Serilog is no longer used, so the final message goes to the host
            // log.
            Log.CloseAndFlush();
            PluginContext.Log.Info("Plugin stopped.");
        }
    }
}
