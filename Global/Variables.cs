using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using CyneRex.InterfacesLibrary.ProjectModel;
using CyneRex.LogLibrary;
using System.Windows.Forms;
using System.Threading;
using CyneRex.InterfacesLibrary.ProjectModel.Enums;
using NLog;
using Microsoft.Win32;
using NLog.Targets;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using Global.SpecialClass;
using Global.TimeSync;
using Global.UserAuth;
using System.Reflection.Emit;
using Global.ZenvalorExtensions;
using System.Net.NetworkInformation;
using System.Xml.Serialization;
using System.Security.Cryptography.X509Certificates;
using CyneRex.InterfacesLibrary.ProjectModel.Collections;
using CyneRex.InterfacesLibrary.Enums.Log;


namespace Global
{
    public static class Variables
    {
        private static readonly Logger Log = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Название файла chilkat-библиотеки
        /// </summary>
        public const string ChilkatRootFileName = "ChilkatDotNet4";

        /// <summary>
        /// Переменная, отслеживающая состояние ZenvalorPoster
        /// </summary>
        public static volatile bool IsZenvalorPosterHaveWork = false;

        /// <summary>
        /// Хранилице проектов (используется в дебаге)
        /// </summary>
        public static object StoredProjects { get; set; }
        
		/// <summary>
		/// Запрос на установку какого-нибудь значения из макросного конструктора
		/// </summary>
		static EventHandler _onSetupValueFromMacrossBuilder;

		/// <summary>
		/// Запрос на установку какого-нибудь значения из макросного конструктора
		/// </summary>
		public static event EventHandler OnSetupValueFromMacrossBuilder
		{
			add
			{
				EventHandler origValue, newValue;

				do
				{
					origValue = _onSetupValueFromMacrossBuilder;
					newValue = (EventHandler)Delegate.Combine(origValue, value);
				}
				while (Interlocked.CompareExchange(ref _onSetupValueFromMacrossBuilder, newValue, origValue) != origValue);
			}
			remove
			{
				EventHandler origValue, newValue;

				do
				{
					origValue = _onSetupValueFromMacrossBuilder;
					newValue = (EventHandler)Delegate.Remove(origValue, value);
				}
				while (Interlocked.CompareExchange(ref _onSetupValueFromMacrossBuilder, newValue, origValue) != origValue);
			}
		}

		/// <summary>
		/// Посылка события
		/// </summary>
		/// <param name="value">Значение</param>
		public static void SetupValueFromMacrossBuilder(string value)
		{
			if (_onSetupValueFromMacrossBuilder != null)
				_onSetupValueFromMacrossBuilder(value, null);
		}

		/// <summary>
		/// Уже была подписка на событие
		/// </summary>
		public static bool IsOnSetupValueFromMacrossBuilderSuscribed
		{
			get
			{
				return _onSetupValueFromMacrossBuilder != null;
			}
		}

		/// <summary>
		/// GUID of User
		/// </summary>
		public static string HddGuid
		{
			get
			{
				return Properties.Resources.hddguid;
			}
		}

		/// <summary>
		/// Nonblocking message service
		/// </summary>
		public static object LocalMessageService { get; set; }

		/// <summary>
		/// Флаг для исключения одновременного доступа к загрузке файлов
		/// </summary>
		public static object LoadSyncer = new object();

		/// <summary>
		/// Список используемых файлов
		/// </summary>
		public static List<string> UsedFiles = new List<string>();

		/// <summary>
		/// Рандом
		/// </summary>
		public static MyRandom MainRandom = new MyRandom();

		/// <summary>
		/// Стартовый путь
		/// </summary>
		private static readonly string startupPath = Application.StartupPath;

		/// <summary>
		/// Флаги состояние дебага
		/// </summary>
		public static volatile bool IsDebugMode = false, IsZenvalorPosterPaused, IsGlobalRunDebugMode, IsDebugInfoMode, IsEnvironmentVisible, IsTestSystem, IsCodeCreator, IsProjectMaker, IsSocial, IsZenvalorBox, IsZenvalorDroid, IsGallaNo, IsProxyChecker, IsCodeRunner, IsWaitEmailConfirmation = true, IsMultiBrowser = true;

		/// <summary>
		/// Флаг вывода предупреждения о правах администатора
		/// </summary>
		public static volatile bool IsAdminMessageShown = false;

		/// <summary>
		/// Флаг предстоящего закрытия
		/// </summary>
		public static volatile bool IsClosePending = false;

		/// <summary>
		/// Флаг подписки на загрузку сборок
		/// </summary>
		private static volatile bool _subscribed = false;

		/// <summary>
		/// Флаг для отмены DoEvents
		/// </summary>
		public static volatile bool UseDoEvents = true;

        /// <summary>
        /// Флаг для отмены RaiseIdle
        /// </summary>
        public static volatile bool UseRaiseIdle = false;

        public static volatile int ChromeLoaded = 0;

		public static volatile bool XpcomDoEvents = false;

		/// <summary>
		/// Для скролла эвентов в дебаге
		/// </summary>
		public static AutoResetEvent DebugWaiter = new AutoResetEvent(true);

		/// <summary>
		/// Id и порт потока ZenvalorPoster
		/// </summary>
		public static int ZenvalorPosterPort = 50550;
        
		/// <summary>
		/// Id и порт потока ProjectMaker
		/// </summary>
		public static int ProjectMakerInstancePort = 40500;

		/// <summary>
		/// Id и порт потока отладки
		/// </summary>
		public static int DebugInstancePort = 50606;

        /// <summary>
        /// Id потока, который создает это приложение
        /// </summary>
        public static volatile int UiThreadId;

        /// <summary>
        /// Список доступных драйвером модулей анитикапчи
        /// </summary>
        public static List<string> CaptchaModules = new List<string>
                                                    {
                                                        "Anti-Bot.dll",
                                                        "Anti-Captcha.dll",
                                                        "BypassCaptcha.dll",
                                                        "CaptchaBot.dll",
                                                        "GallaNo2.dll",
                                                        "DeCaptcher.dll",
                                                        "DeathByCaptcha.dll",
                                                        "MonkeyEnter.dll",
                                                        "CaptchaSaver.dll",
                                                        "ImageDecodersCaptchaModule.dll",
                                                        "ImageTyperzCaptchaModule.dll",
                                                        "RipCaptcha.dll",
                                                        "RuCaptcha.dll",
                                                        "UuwiseCaptcha.dll",
                                                        "JsdatiCaptcha.dll",
                                                        "RuoKuaiCaptcha.dll"
                                                    };

        /// <summary>
        /// Список сервисов Sms
        /// </summary>
        public static List<string> SmsService = new List<string>
                                                {
                                                    "SmsActivate.dll",
                                                    "SmsVk.dll",
                                                    "SmsReg.dll"
                                                };

        /// <summary>
        /// Список сервисов перевода
        /// </summary>
        public static List<string> TranslateService = new List<string>
                                                      {
                                                          "BaiduTranslate.dll",
                                                          "GoogleTranslateViaWebInterface.dll",
                                                          "GoogleTranslate.dll",
                                                          "YandexTranslate.dll",
                                                          "MicrosoftTranslate.dll"
                                                      };

        /// <summary>
        /// Флаг состояния контрола
        /// </summary>
        public static volatile bool IsControlKeyPressed = false;
        
        /// <summary>
        /// Стартовый путь
        /// </summary>
        public static string StartupPath { get { return startupPath; } }

        /// <summary>
        /// Строка текущей версии
        /// </summary>
        public static string UpdatesInfo;

		/// <summary>
		/// Возвращает путь к файлу
		/// </summary>
		/// <param name="fileName">Путь к файлу в системе</param>
		/// <returns></returns>
		public static string FileLocation(string fileName)
		{
            fileName = fileName.TrimStart(' ');

            // сетевой путь или путь с диском возвращается как есть
            if (fileName.StartsWith(@"\\")) return fileName;
            if ((fileName.Length > 2) && (fileName[1] == ':')) return fileName;

            fileName = fileName.TrimStart('\\', '/');
            // только gallano помещается в подпапку, остальные - в общую папку
		    return !fileName.ToLower().EndsWith("gallano") ? StartupPath + @"\" + fileName : string.Format(@"{0}\{1}\{2}", StartupPath, @"Modules\CaptchaRecognition", fileName);
		}

        public static string GetProductState()
        {
            var state = "ZenvalorPoster";
            if (IsProjectMaker) state = "ProjectMaker";
            if (IsCodeCreator) state = "CodeCreator";
            if (IsSocial) state = "Z-Social";
            if (IsZenvalorBox) state = "ZenvalorBox";
            if (IsZenvalorDroid) state = "ZenvalorDroid";
            if (IsGallaNo) state = "GallaNo";
            if (IsProxyChecker) state = "ProxyChecker";
            return state;
        }
		
        public static string FileExtension { get { return IsZenvalorDroid ? "droid" : "xmlz"; } }

        /// <summary>
	    /// Подписывается на загрузку сборок
	    /// </summary>
	    public static void SubscribeAssemblyResolve()
	    {
	        if (!_subscribed)
            {
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                _subscribed = true;
            }
	    }

	    /// <summary>
        /// Загрузка сборки из файла
        /// </summary>
        /// <param name="sender">Объект, инициировавший загрузку сборки</param>
        /// <param name="args">Параметры загрузки сборки</param>
        /// <returns></returns>
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
		    if (!args.Name.StartsWith(ChilkatRootFileName, StringComparison.InvariantCultureIgnoreCase)) return null;
		    
            try
            {
		        var assemblyLocation = Path.GetDirectoryName(new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath);
                if (assemblyLocation == null) throw new Exception("Unable to locate Chilkat library");

		        var path = Path.Combine(assemblyLocation, ChilkatRootFileName + string.Format("-{0}.dll", Environment.Is64BitProcess ? "64" : "32"));
                return Assembly.LoadFrom(path);
            }
            catch (Exception ex)
            {
                Log.ErrorException("Error in loading Chilkat dll", ex);
            }
            return null;
        }

	    /// <summary>
        /// Возвращает признак Серверной ОС
        /// </summary>
        public static bool IsServerOS
        {
            get
            {
                try
                {
                    using (var productKeyLocal = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\ProductOptions"))
                    {
                        return productKeyLocal != null && productKeyLocal.GetValue("ProductType").ToString() == "ServerNT";
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Возвращает признак, является ли текущая сессия активной сессией терминала.
        /// </summary>
        public static bool IsRDPOrVNC
        {
           get { return SystemInformation.TerminalServerSession; }
        }
    }

}
