using System;
using PrilaNo.Diagnostics.Logging;
using System.Windows.Forms;
using System.Configuration;
using MetaTech.Library;

namespace PrilaNo.Diagnostics
{
    /// <summary>
    /// Настройки логгирования для сборок 
    /// </summary>
    public class Logger
    {
        /// <summary>
        /// Each Logger instance builds its own listener over Current. The static members below use
        /// _Listener instead.
        /// </summary>
        private PrilaNo.Diagnostics.Logging.EnhancedTraceListener Listener =
            new PrilaNo.Diagnostics.Logging.EnhancedTraceListener(Current);

        /// <summary>
        /// Класс индивидуальных настроек логгирования для сборок
        /// </summary>
        public static PrilaNo.Diagnostics.Logging.Log Current = new PrilaNo.Diagnostics.Logging.Log();

        /// <summary>
        /// Shared listener, created at most once by EnableLogging.
        /// </summary>
        private static Logging.EnhancedTraceListener _Listener = null;
        

        /// <summary>
        /// Записывает сообщения в системный лог
        /// </summary>
        public static void EnableLogging()
        {
            // Any failure while setting up logging is swallowed so the caller's startup continues.
            try
            {
                // Guarded so repeated calls neither create a second listener nor subscribe the
                // handler again.
                if (_Listener == null)
                {
                    _Listener = new EnhancedTraceListener(Logger.Current);
                
                    // Application.ThreadException receives unhandled exceptions from Windows Forms UI
                    // threads only.
                    Application.ThreadException +=
                        new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                }

            }
            catch
            { }
        }

        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            TraceHlp2.WriteException(e.Exception);
        }


        /// <summary>
        /// Использовать для окончательных версий услуг (запись времени старта услуги в лог-файл)
        /// </summary>
        [Obsolete("Используйте функцию ErrorMonitor.Start")]
        public static void Start()
        {
            EnableLogging();
            // The trace form is enabled unless appSettings holds a non-empty DisableTraceForm
            // value; any text, even "false", counts as set.
            if (String.IsNullOrEmpty(ConfigurationSettings.AppSettings["DisableTraceForm"]))
                EnableTraceForm();
        }

        /// <summary>
        /// Включает отображение формы с сообщениями трейса на экране
        /// </summary>
        [Obsolete("Не реализовано. Используйте функцию  PrilaNo.Diagnostics.Gui.Logging.ErrorMonitor.ShowTraceForm")]
        public static void ShowTraceForm()
        {
        }

        /// <summary>
        /// Включает отображение окна трейса, отображающего ошибки программы.
        /// </summary>
        [Obsolete("Используйте функцию ErrorMonitor.Start")]
        public static void EnableTraceForm()
        {
        }
        /// <summary>
        /// Запрещает отображение формы
        /// </summary>
        [Obsolete("Используйте функцию ErrorMonitor.Finish")]
        public static void DisableTraceForm()
        {
        }
    }
}
