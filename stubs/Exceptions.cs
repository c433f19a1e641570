// Stand-in for the pendant SDK's exception and trace helpers (DRAVEVIO.Robotics.GeneralException,
// DRAVEVIO.Robotics.Dcl.ExceptionHelp / DclConsole / NetTrace, DRAVEVIO.Robotics.Tps.Resources.ExceptionHandler).
// Generate/ReThrow throw a GeneralException that keeps the HResult of a GeneralException they are given;
// Handle and the Trace calls write one line to standard error.
using System;

namespace DRAVEVIO.Robotics
{
    public class GeneralException : Exception
    {
        public GeneralException(string message, string source, string details, string location)
            : base(message)
        {
            Source = source;
        }

        /// <summary>Thrown by the stand-ins with the return code the callers test.</summary>
        public GeneralException(string message, int hresult)
            : base(message)
        {
            HResult = hresult;
        }

        public GeneralException(string message, Exception inner)
            : base(message, inner)
        {
            if (inner is GeneralException)
                HResult = inner.HResult;
        }
    }
}

namespace DRAVEVIO.Robotics.Dcl
{
    public static class ExceptionHelp
    {
        public static void GenerateException(object sender, string method, Exception ex)
        {
            throw Wrap(sender, method, ex);
        }

        public static void ReThrowException(object sender, string method, Exception ex)
        {
            throw Wrap(sender, method, ex);
        }

        public static void HandleException(object sender, string method, Exception ex)
        {
            DclConsole.WriteLine(Line("Handled", sender, method, ex, null));
        }

        public static void TraceUnhandledSystemExceptions(object sender, string method, Exception ex)
        {
            TraceUnhandledSystemExceptions(sender, method, ex, null);
        }

        public static void TraceUnhandledSystemExceptions(object sender, string method, Exception ex, string text)
        {
            DclConsole.WriteLine(Line("Unhandled", sender, method, ex, text));
        }

        public static void TraceHandledSystemExceptions(object sender, string method, Exception ex)
        {
            TraceHandledSystemExceptions(sender, method, ex, null);
        }

        public static void TraceHandledSystemExceptions(object sender, string method, Exception ex, string text)
        {
            DclConsole.WriteLine(Line("Handled", sender, method, ex, text));
        }

        internal static string Line(string kind, object sender, string method, Exception ex, string text)
        {
            string who = sender == null ? "?" : (sender as string ?? sender.GetType().Name);
            return string.Format("{0} in {1}.{2}: {3}{4}", kind, who, method,
                ex == null ? string.Empty : ex.GetType().Name + ": " + ex.Message, text == null ? string.Empty : " " + text.Trim());
        }

        static GeneralException Wrap(object sender, string method, Exception ex)
        {
            string who = sender == null ? "?" : (sender as string ?? sender.GetType().Name);
            return new GeneralException(who + "." + method + ": " + (ex == null ? string.Empty : ex.Message), ex);
        }
    }

    public static class DclConsole
    {
        public static void WriteLine(string text)
        {
            Console.Error.WriteLine(text);
        }
    }

    public static class NetTrace
    {
        public static void Write(string format, params object[] args)
        {
            Console.Error.Write(string.Format(format, args));
        }
    }
}

namespace DRAVEVIO.Robotics.Tps.Resources
{
    public static class ExceptionHandler
    {
        public static void TraceHandledSystemExceptions(object sender, string method, Exception ex)
        {
            DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceHandledSystemExceptions(sender, method, ex);
        }

        public static void TraceHandledSystemExceptions(object sender, string method, Exception ex, string text)
        {
            DRAVEVIO.Robotics.Dcl.ExceptionHelp.TraceHandledSystemExceptions(sender, method, ex, text);
        }
    }
}
