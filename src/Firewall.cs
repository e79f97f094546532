/*
 * Makes sure an executable is allowed through Windows Firewall, using the firewall COM API. Allow
 * first checks that the firewall exists and is on. It then looks for an existing entry for the
 * path in the rule list on Vista and later, or in the authorised-application list on older
 * systems. It calls AuthorizeProgram only when no entry exists and the user is an administrator.
 * AllowBonjour applies this to the Bonjour responder under Program Files, and most failures count
 * as success.
 */
using System;
using NetFwTypeLib;
using System.Security.Principal;
using System.IO;

namespace DrateRia
{
    public static class Firewall
    {

        /// <summary>
        /// True when the current Windows identity is in the built-in Administrators role; a null
        /// identity gives false.
        /// </summary>
        public static bool IsAdmin()
        {
            WindowsIdentity id = WindowsIdentity.GetCurrent();
            if (id == null)
                return false;
            
            var p = new WindowsPrincipal(id);
            return p.IsInRole(WindowsBuiltInRole.Administrator);
        }

		public static bool AllowBonjour()
		{
			try
			{
				//Allow access for Bonjour service
				bool bonjourAllow = true;
				// Builds the responder path under the Program Files folder reported to this
				// process.
				String bonjour = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				bonjour += @"\Bonjour\mDNSResponder.exe";
				// A missing executable is skipped and counts as allowed.
				if (File.Exists(bonjour))
				{
					bonjourAllow = Firewall.Allow(bonjour, "Bonjour service");
				}

				// A path containing " (x86)" names the 32-bit Program Files folder. The same path
				// without it is checked too, and both results must succeed for true.
				if (!bonjour.Contains(" (x86)")) return bonjourAllow;

				//64-bit systems
				bonjour = bonjour.Replace(" (x86)", "");
				if (File.Exists(bonjour))
				{
					bonjourAllow = bonjourAllow && Firewall.Allow(bonjour, "Bonjour Service");
				}

				return bonjourAllow;
			}
			catch
			{
				//not the end of the world - maybe Bonjour is already installed
				return true;
			}
		}

        /// <summary>
        /// Try to create an exception in the local firewall to allow a networked connection.
        /// Return true if one exists, or if one is created.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool Allow(string application, string name)
        {
            try
            {

                // Without the firewall manager class the method reports success, since no
                // exception can be added.
                var fwType = Type.GetTypeFromProgID("HNetCfg.FwMgr", false);
                if (fwType == null)
                {
                    LogHelper.LogMessage("Allow step - exception");
                    return true;
                }
                var mgr = (INetFwMgr)Activator.CreateInstance(fwType);
                var enabled = mgr.LocalPolicy.CurrentProfile.FirewallEnabled;
                // A disabled firewall needs no exception, so this returns true early.
                if (!enabled) return true;

                bool foundApplication = false;
                LogHelper.LogMessage("Allow step 1");
                //quick test to check whether firewall requires an exception
                if (!OSVersion.OlderThanVista()) //Vista and later
                {
                    //Firewallmanager
                    var firewallPolicy = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));
                    var enumerator = firewallPolicy.Rules.GetEnumerator();
                    LogHelper.LogMessage("Allow step 2");
                    while (enumerator.MoveNext())
                    {
                        var rule = (INetFwRule)enumerator.Current;
                        // Path comparison ignores case, and rules without an application name are
                        // skipped.
                        if (rule == null || rule.ApplicationName == null || rule.ApplicationName.ToLower() != application.ToLower())
                            continue;
                        foundApplication = true;
                        LogHelper.LogMessage("Allow step - true " + application);
                        break;
                    }

                }
                else // Windows XP
                {
                    var applications = mgr.LocalPolicy.CurrentProfile.AuthorizedApplications;
                    if (applications == null) return true;

                    foreach (INetFwAuthorizedApplication authorisedApplication in applications)
                    {
                        if (!(authorisedApplication.ProcessImageFileName.ToLower().Equals(application.ToLower())))
                            continue;
                        //if already authorised - no more to do!
                        foundApplication = true;
                        break;
                    }
                }
                LogHelper.LogMessage("Allow step - step 3");
                // Only this branch can return false, when an entry is missing and the user is not
                // an administrator. For an administrator, AuthorizeProgram's result is ignored and
                // true is returned.
                if (!foundApplication) // not yet allowed - request admin to create an exception
                {
                    if (!IsAdmin())
                    {
                        return false;
                    }
                    AuthorizeProgram(name, application, NET_FW_SCOPE_.NET_FW_SCOPE_ALL, NET_FW_IP_VERSION_.NET_FW_IP_VERSION_V4);
                    return true;
                }
            }
            catch (Exception)
            {
                LogHelper.LogMessage("Allow step - exception");
                return true;//silently return on exceptions - could be that system disallows access to firewall
            }
            return true;
        }

        /// <summary>
        /// Creates the firewall manager COM object from its class id; the as-cast gives null if the
        /// object does not support INetFwMgr.
        /// </summary>
        public static INetFwMgr WinFirewallManager()
        {
            Type type = Type.GetTypeFromCLSID(new Guid("{304CE942-6E39-40D8-943A-B913C40C9CD4}"));
            return Activator.CreateInstance(type) as INetFwMgr;
        }

        /// <summary>
        /// Add an exception to the firewall
        /// </summary>
        /// <param name="title"></param>
        /// <param name="path"></param>
        /// <param name="scope"></param>
        /// <param name="ipver"></param>
        /// <returns></returns>
        public static bool AuthorizeProgram(string title, string path, NET_FW_SCOPE_ scope, NET_FW_IP_VERSION_ ipver)
        {
            // Vista and later get an enabled allow rule for all interface types, named and
            // described by title. Older systems get an enabled authorised application with the
            // given scope. COM errors are written to Trace and return false.
            if (!OSVersion.OlderThanVista())
            {
                try
                {
                    var newRule = (INetFwRule)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FWRule"));

                    newRule.Action = NET_FW_ACTION_.NET_FW_ACTION_ALLOW;
                    newRule.Description = title;
                    newRule.ApplicationName = path;
                    newRule.Enabled = true;
                    newRule.InterfaceTypes = "All";

                    newRule.Name = title;


                    var manager = (INetFwPolicy2)Activator.CreateInstance(Type.GetTypeFromProgID("HNetCfg.FwPolicy2"));

                    manager.Rules.Add(newRule);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.Write(ex.Message);
                    return false;
                }
                return true;

            }

            Type objFWProduct = Type.GetTypeFromProgID("HNetCfg.FwAuthorizedApplication");

            var auth = Activator.CreateInstance(objFWProduct) as INetFwAuthorizedApplication;
            if (auth != null)
            {
                auth.Name = title;
                auth.ProcessImageFileName = path;
                auth.Scope = scope;
                auth.Enabled = true;
            }

            var firewallManager = WinFirewallManager();
            try
            {
                firewallManager.LocalPolicy.CurrentProfile.AuthorizedApplications.Add(auth);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.Write(ex.Message);
                return false;
            }
            return true;
        }
    }

}
