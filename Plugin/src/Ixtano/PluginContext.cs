namespace Plugin.Ixtano
{
    using Plugin.Extension;
    using Serilog;

    /// <summary>
    /// Контекст модуля Ixtano
    /// </summary>
    public static class PluginContext
    {
        /// <summary>
        /// Инициализация контекста; логгер к этому моменту уже настроен
        /// </summary>
        public static void Initialize()
        {
            Log.Information("{PluginName}: context initialized, version {ReleaseVersion}, env {ReleaseType}",
                Consts.PluginName,
                Consts.ReleaseVersion,
                Consts.ReleaseType);
        }
    }
}
