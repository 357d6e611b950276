/*
 * Shared types for server functions: the enums passed to ServerFunction, a process-wide
 * maintenance flag and a logger writing exceptions to standard error. ServerFunction sends Start
 * to OnStartup and Dispose to dispose, leaving Stop to each subclass.
 */
using Common.Enum;
using System;

namespace Common.Enum
{
    public enum Functions
    {
        VelneVel_PromotionManager
    }

    public enum MsgType
    {
        All
    }
}

namespace Common.FunctionsHelper
{
    public class MsgModels
    {
    }

    public abstract class ServerFunction : IDisposable
    {
        protected ServerFunction(Functions function, MsgType msgType)
        {
        }

        public void Start() => OnStartup();

        public void Dispose() => dispose();

        protected abstract void OnStartup();

        protected abstract void IncomingMsg(MsgModels msg);

        protected abstract void dispose();

        public abstract void Stop();
    }
}

namespace Common.GlobalProperties
{
    public class GlobalServerProperty
    {
        /// <summary>
        /// Created once with the type, so every Instance() call returns this same object and a flag
        /// set by one caller is seen by all.
        /// </summary>
        private static readonly GlobalServerProperty _instance = new();

        public bool InMaintenance { get; set; }

        public static GlobalServerProperty Instance() => _instance;
    }
}

namespace Common.Helper
{
    public static class Logger
    {
        public static void Error(Exception e) => Console.Error.WriteLine(e);
    }
}
