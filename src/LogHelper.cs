/*
 * A static wrapper over one log4net logger. Plain messages are written at Info level and messages
 * with an exception at Error level, each only when that level is enabled.
 */
using System;

namespace GALVAFEN
{
    /// <summary>
    /// 日志：通过log4net写入，App_Startup中按App.config的log4net配置初始化；未配置时不写任何内容
    /// </summary>
    public static class LogHelper
    {
        private static readonly log4net.ILog m_Log = log4net.LogManager.GetLogger("GALVAFEN");

        public static void WriteLog(string info)
        {
            if (m_Log.IsInfoEnabled)
            {
                m_Log.Info(info);
            }
        }

        public static void WriteLog(string info, Exception ex)
        {
            if (m_Log.IsErrorEnabled)
            {
                m_Log.Error(info, ex);
            }
        }
    }
}
