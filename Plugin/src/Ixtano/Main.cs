using System;

namespace Plugin.Ixtano
{
    using System.Collections.Generic;
    using System.Threading;
    using Plugin.Extension;
    using Serilog;

    /// <summary>
    /// Модуль Ixtano
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// Отмена работы запущенного модуля; null, пока модуль не запущен
        /// </summary>
        private static CancellationTokenSource running;

        /// <summary>
        /// Запуск модуля; всё, что нужно освободить, кладётся в стэк
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions)
        {
            running = new CancellationTokenSource();
            subscriptions.Push(running);
            Log.Information("{PluginName}: module started", Consts.PluginName);
        }

        /// <summary>
        /// Остановка модуля до освобождения его ресурсов; для незапущенного модуля ничего не делает
        /// </summary>
        public static void Stop()
        {
            if (running == null)
            {
                return;
            }

            running.Cancel();
            running = null;
            Log.Information("{PluginName}: module stopped", Consts.PluginName);
        }
    }
}
