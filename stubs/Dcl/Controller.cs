// Stand-in for the robot controller's access classes (DRAVEVIO.Robotics.Dcl): Controller, DclBase,
// FileSystem and the return codes the I/O view tests. Every Controller is a handle onto the one
// simulated controller of the process (SimulatedController.cs), loaded from the controller file.
using System;
using System.IO;

namespace DRAVEVIO.Robotics.Dcl
{
    public static class DclBase
    {
        /// <summary>Root of every controller URL, e.g. "/ctrl/CONFIG/EIO/EIO_SIGNAL/di1/Label".</summary>
        public static string ControllerUrl
        {
            get { return "/ctrl"; }
        }
    }

    public class Controller : IDisposable
    {
        public enum OperatingModeType
        {
            Undefined,
            Auto,
            ManualReducedSpeed,
            ManualFullSpeed
        }

        public enum RestartModeType
        {
            WarmStart
        }

        /// <summary>A right the current user holds; CheckUASRights gives null for a right not held.</summary>
        public class Grant
        {
            internal Grant()
            {
            }
        }

        public class OperatingModeTypeArgs : EventArgs
        {
            internal OperatingModeTypeArgs()
            {
            }
        }

        public delegate void OperatingModeChangeHandler(object sender, OperatingModeTypeArgs e);

        /// <summary>Raised when the operating-mode key is turned (SimulatedController.TurnKey).</summary>
        public event OperatingModeChangeHandler OperatingModeChange;

        public Controller()
        {
            SimulatedController.Register(this);
        }

        public OperatingModeType OperatingMode
        {
            get { return SimulatedController.Mode; }
        }

        public Grant CheckUASRights(string right)
        {
            return SimulatedController.HasRight(right) ? new Grant() : null;
        }

        /// <summary>
        /// path: the folder of the controller file; systemPath: the controller's system folder, which
        /// holds rules/cfg/EIO_cfgrules.xml and language/(lang)/Controller/Cfg/EIO_cfgtext.xml.
        /// </summary>
        public void GetSystemPath(ref string path, ref string systemPath)
        {
            path = SimulatedController.HomePath;
            systemPath = SimulatedController.SystemPath;
        }

        /// <summary>A warm start rebuilds the I/O system from the (changed) configuration database.</summary>
        public void Restart(RestartModeType mode)
        {
            SimulatedController.Restart();
        }

        public void Dispose()
        {
            SimulatedController.Unregister(this);
        }

        internal void RaiseOperatingModeChange()
        {
            OperatingModeChangeHandler handler = OperatingModeChange;
            if (handler != null)
            {
                handler(this, new OperatingModeTypeArgs());
            }
        }
    }

    public class FileSystem : IDisposable
    {
        /// <summary>
        /// Copies a controller file to a local path. "(RELEASE$)" at the start of the source stands
        /// for the controller's system folder.
        /// </summary>
        public void GetFileUsingPath(string source, string destination)
        {
            const string release = "(RELEASE$)";
            if (source.StartsWith(release, StringComparison.OrdinalIgnoreCase))
            {
                source = SimulatedController.SystemPath.TrimEnd('/') + source.Substring(release.Length);
            }
            File.Copy(source, destination, true);
        }

        public void Dispose()
        {
        }
    }

    public enum UASViewLevelTypes
    {
        Watch,
        User
    }

    /// <summary>Return codes the callers cast from GeneralException.HResult.</summary>
    public enum ReturnCodeRobAPI
    {
        ioApiIOUnitDisabled = -1073438200,
        IO_IOACCESS_INVALID_UNIT_DEFINITION = ioApiIOUnitDisabled,
        ioApiIOUnitUnresolved = -1073438199
    }

    /// <summary>The HResults the simulated controller throws with its GeneralExceptions.</summary>
    internal static class ReturnCodes
    {
        public const int CfgInstanceNotFound = -1073437691;
        public const int CfgInstanceExists = -1073437690;
        public const int CfgBadUrl = -1073437689;
        public const int AccessDeniedAutoMode = -1073445860;
        public const int AccessDenied = -1073445867;
        public const int InvalidIOName = -1073445866;
        public const int ValueOutOfRange = -1073445864;
        public const int InputNotSimulated = -1073445863;
        public const int UnknownUnit = -1073438198;
        public const int UnknownBus = -1073438197;
        public const int UnitDisabled = (int)ReturnCodeRobAPI.ioApiIOUnitDisabled;
        public const int UnitUnresolved = (int)ReturnCodeRobAPI.ioApiIOUnitUnresolved;

        public static GeneralException Fail(int code, string format, params object[] args)
        {
            return new GeneralException(string.Format(format, args), code);
        }
    }
}
