using System.Runtime.InteropServices;
using System.Threading;

namespace Global
{
    /// <summary>
    /// Class performs internet checking operation
    /// </summary>
    public static class InternetConnectionState
    {
        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int description, int reservedValue);

        private static Timer _timer;
        private static volatile bool _isConnected;

        /// <summary>
        /// Получение состояния подключения к интернету
        /// </summary>
        public static bool IsConnectedToTheInternet => _isConnected;

        /// <summary>
        /// Initialize internet state checker
        /// </summary>
        public static void InitConnectionChecker()
        {
            // The first check runs after 10 seconds, so IsConnectedToTheInternet reads false until
            // then.
            _timer = new Timer(TimerProc);
            _timer.Change(10000, 10000);
        }

        /// <summary>
        /// On timer elapsed event
        /// </summary>
        /// <param name="state">state object</param>
        private static void TimerProc(object state)
        {
            int desc;
            _isConnected = ValidateInternetConnection(out desc);
        }

        /// <summary>
        /// Проверка состояния подключения к интернету
        /// </summary>
        /// <param name="desc">состояние</param>
        /// <returns>Статус подключения к интернету</returns>
        public static bool ValidateInternetConnection(out int desc)
        {
            desc = 0;

            try
            {
                // When checking is switched off in the settings, or the settings read throws, the
                // connection counts as up, so a broken settings read never reports offline.
                return GlobalSettings.Settings.ReadSetting<bool>("ZenvalorPoster", "Main", "CheckConnectivity", true) 
                    ? InternetGetConnectedState(out desc, 0) : true;
            }
            catch
            {
            }

            return true;
        }
    }
}
