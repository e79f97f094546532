/*
 * Reads and controls Windows services through two routes: ServiceController for status and for
 * starting or stopping, and WMI Win32_Service queries and ChangeStartMode calls for the startup
 * mode. Each WMI query or object path puts the service name inside single quotes after passing it
 * through EscapeWql. SetRunningState couples the two routes, setting automatic startup when it
 * starts a service and manual startup when it stops one. Start instead switches a Disabled service
 * to automatic, then waits up to ten seconds for it to run. Running and Start act on the first
 * service whose name contains the given text, while SetRunningState needs the exact name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Security;
using System.Security.Permissions;
using System.ServiceProcess;

namespace DrateRia
{
    public static class ServiceHelper
    {
        /// <summary>
        /// Makes a name fit inside a single-quoted WQL literal. Backslashes are doubled before
        /// quotes get their backslash, so a'b\c becomes a\'b\\c. Escaping quotes first would double
        /// the backslash just added.
        /// </summary>
        private static string EscapeWql(string value)
        {
            if (value == null)
                return null;

            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        public static bool Running(string serviceName)
        {
            if (String.IsNullOrEmpty(serviceName))
                throw new ArgumentException("Param cannot be null or empty!", "serviceName");

            ServiceController[] services = ServiceController.GetServices();
            // Contains is a case-sensitive substring test, and only the first match in GetServices
            // order is examined.
            List<ServiceController> filteredServices = services.Where(controller => controller.ServiceName.Contains(serviceName)).ToList();

            if (filteredServices.Count == 0)
                return false;

            ServiceController service = filteredServices[0];
            // A service that is still coming up (StartPending) also counts as running.
            return service.Status == ServiceControllerStatus.Running || service.Status == ServiceControllerStatus.StartPending;
        }

        public static bool IsAutostartEnabled(string serviceName)
        {
            if (String.IsNullOrEmpty(serviceName))
                throw new ArgumentException("Param cannot be null or empty!", "serviceName");

            // A failed permission demand (SecurityException when the caller lacks full trust) and
            // any other failure both return false. That is the same answer a manual or disabled
            // service gives.
            try
            {
                PermissionSet permissionSet = new PermissionSet(PermissionState.Unrestricted);
                permissionSet.Demand();

                string wmiQuery = "SELECT * FROM Win32_Service WHERE Name='" + EscapeWql(serviceName) + "'";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
                ManagementObjectCollection managementObjectCollection = searcher.Get();

                foreach (ManagementBaseObject managementBaseObject in managementObjectCollection)
                {
                    // Only the first returned object is read. StartMode holds values such as Auto,
                    // Manual or Disabled, and only Auto counts as enabled.
                    return managementBaseObject["StartMode"].ToString() == "Auto";
                }

                return false;
            }
            catch (SecurityException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void SetServiceStartupType(string serviceName, bool autoStartEnabled)
        {
            ManagementPath path = new ManagementPath
            {
                Server = Environment.MachineName,
                NamespacePath = "root\\CIMV2",
                RelativePath = "Win32_Service.Name='" + EscapeWql(serviceName) + "'"
            };

            using (ManagementObject managementObject = new ManagementObject(path))
            {
                var parms = managementObject.GetMethodParameters("ChangeStartMode");
                // The WMI input value for auto start is Automatic, even though StartMode reads
                // back as Auto in IsAutostartEnabled. Neither this method's return code nor any
                // exception is handled here; exceptions reach the caller.
                parms["startmode"] = autoStartEnabled ? "Automatic" : "Manual";
                managementObject.InvokeMethod("ChangeStartMode", parms, null);
            }
        }

        public static void SetRunningState(string serviceName, ServiceAction action)
        {
            if (String.IsNullOrEmpty(serviceName))
                throw new ArgumentException("Param cannot be null or empty!", "serviceName");

            ServiceController[] services = ServiceController.GetServices();
            // Exact, case-sensitive match, unlike Running and Start. An unknown name returns
            // without doing anything.
            List<ServiceController> filteredServices = services.Where(controller => controller.ServiceName == serviceName).ToList();

            if (filteredServices.Count == 0)
                return;

            ServiceController service = filteredServices[0];
            // Every failure, such as access denied or a service refusing the command, is
            // swallowed, so the caller gets no result.
            try
            {
                if (action == ServiceAction.Start)
                {
                    // Automatic startup is set only when this call actually starts the service. An
                    // already running service keeps its startup type.
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        SetServiceStartupType(serviceName, true);
                    }
                }
                else if (action == ServiceAction.Stop)
                {
                    // A Paused or StopPending service is left untouched, and its startup type is
                    // unchanged.
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        service.Stop();
                        SetServiceStartupType(serviceName, false);
                    }
                }
                else if (action == ServiceAction.Restart)
                {
                    // Restart blocks with no timeout until Stopped, then starts the service, and
                    // leaves the startup type alone. If the service is not running, Stop throws
                    // and the catch ends the restart before Start.
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped);
                    service.Start();
                }
            }
            catch
            {
            }
        }

        public static void RestartService(string serviceName)
        {
            SetRunningState(serviceName, ServiceAction.Restart);
        }
        public static void StopService(string serviceName)
        {
            SetRunningState(serviceName, ServiceAction.Stop);
        }

        /// <summary>
        /// Outcome of getState. Unknown means no service matched. Disabled or Enabled comes from
        /// StartMode, where any mode but Disabled counts as Enabled. Refused means the permission
        /// demand failed, and Error covers any other exception.
        /// </summary>
        private enum StartupState
        {
            Unknown,
            Disabled,
            Enabled,
            Refused,
            Error
        }

        private static StartupState getState(string name)
        {
            StartupState state = StartupState.Unknown;
            try
            {
                PermissionSet permissionSet = new PermissionSet(PermissionState.Unrestricted);
                permissionSet.Demand();

                string wmiQuery = "SELECT * FROM Win32_Service WHERE Name='" + EscapeWql(name) + "'";

                ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
                ManagementObjectCollection managementObjectCollection = searcher.Get();

                foreach (ManagementObject managementBaseObject in managementObjectCollection)
                {
                    if (managementBaseObject["StartMode"].ToString() == "Disabled")
                        state = StartupState.Disabled;
                    else
                        state = StartupState.Enabled;
                }

                return state;
            }
            catch (SecurityException)
            {
                return StartupState.Refused;
            }
            catch (Exception)
            {
                return StartupState.Error;
            }
        }

        public enum ServiceAction
        {
            Start,
            Restart,
            Stop
        }

        public static bool Start(string serviceName)
        {
            if (String.IsNullOrEmpty(serviceName))
                throw new ArgumentException("Param cannot be null or empty!", "serviceName");

            ServiceController[] services = ServiceController.GetServices();
            List<ServiceController> filteredServices = services.Where(controller => controller.ServiceName.Contains(serviceName)).ToList();

            if (filteredServices.Count == 0)
                return false;

            ServiceController service = filteredServices[0];


            try
            {
                // A Disabled service cannot be started, so its mode is switched to Automatic
                // first. Refused, Error and Unknown skip the switch, and any exception here is
                // ignored.
                StartupState state = getState(service.ServiceName);
                if (state == StartupState.Disabled)
                {
                    string wmiPath = string.Format("Win32_Service.Name='{0}'", EscapeWql(service.ServiceName));
                    using (ManagementObject managementObject = new ManagementObject(new ManagementPath(wmiPath)))
                    {
                        managementObject.InvokeMethod("ChangeStartMode", new object[] { "Automatic" });
                    }
                }
            }
            catch
            {
            }


            if (service.Status == ServiceControllerStatus.Running || service.Status == ServiceControllerStatus.StartPending)
                return true;

            try
            {
                service.Start();
            }
            catch (InvalidOperationException)
            {
            }

            try
            {
                // Waits at most 10 seconds (0 h, 0 min, 10 s). The timeout exception is swallowed,
                // so a slow service falls through to the final check.
                service.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, 10));
            }
            catch
            {
            }

            // WaitForStatus refreshes Status, so this reads the state after the wait. For example,
            // a service still StartPending after 10 s returns true.
            if (service.Status == ServiceControllerStatus.Running || service.Status == ServiceControllerStatus.StartPending)
                return true;

            return false;
        }
    }
}
