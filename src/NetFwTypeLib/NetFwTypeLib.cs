/*
 * Declares COM interfaces and enums of the Windows Firewall API for use from managed code. Each is
 * marked TypeIdentifier, so the runtime treats it as equivalent to the same type from the firewall
 * type library. INetFwMgr leads through LocalPolicy and CurrentProfile to the profile's
 * FirewallEnabled flag and its authorized application list. INetFwPolicy2 exposes Rules, a
 * collection of INetFwRule entries. Each member carries the DispId of its type library
 * counterpart, and the Guid attributes give the interface IDs.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace NetFwTypeLib
{
    /// <summary>
    /// Members take implicit values 0, 1, 2, so BLOCK is 0 and ALLOW is 1. The order must stay as
    /// is, because these numbers are what crosses to COM.
    /// </summary>
    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_ACTION_")]
    public enum NET_FW_ACTION_
    {
        NET_FW_ACTION_BLOCK,
        NET_FW_ACTION_ALLOW,
        /// <summary>
        /// One past the last real value, here 2.
        /// </summary>
        NET_FW_ACTION_MAX
    }

    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_IP_VERSION_")]
    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_V4,
        NET_FW_IP_VERSION_V6,
        NET_FW_IP_VERSION_ANY,
        NET_FW_IP_VERSION_MAX
    }

    [TypeIdentifier("58fbcf7c-e7a9-467c-80b3-fc65e8fcca08", "NetFwTypeLib.NET_FW_SCOPE_")]
    public enum NET_FW_SCOPE_
    {
        NET_FW_SCOPE_ALL,
        NET_FW_SCOPE_LOCAL_SUBNET,
        NET_FW_SCOPE_CUSTOM,
        NET_FW_SCOPE_MAX
    }

    /// <summary>
    /// An entry of the application exception list held by INetFwProfile.AuthorizedApplications.
    /// Only the members with DispIds 1, 2, 4 and 6 are declared.
    /// </summary>
    [ComImport, Guid("B5E64FFA-C2C5-444E-A301-FB5E00018050"), TypeIdentifier]
    public interface INetFwAuthorizedApplication
    {
        [DispId(1)]
        string Name
        {
            // BStr makes the string cross as a COM BSTR in both directions.
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            set;
        }
        [DispId(2)]
        string ProcessImageFileName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            set;
        }
        [DispId(4)]
        NET_FW_SCOPE_ Scope
        {
            [DispId(4)]
            get;
            [param: In]
            [DispId(4)]
            set;
        }
        [DispId(6)]
        bool Enabled
        {
            [DispId(6)]
            get;
            [param: In]
            [DispId(6)]
            set;
        }
    }

    [ComImport, Guid("644EFD52-CCF9-486C-97A2-39F352570B30"), TypeIdentifier]
    public interface INetFwAuthorizedApplications : IEnumerable
    {
        [DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] INetFwAuthorizedApplication app);
        /// <summary>
        /// DispId -4 is the standard COM id for a collection's enumerator. The custom marshaler
        /// wraps the returned IEnumVARIANT as an IEnumerator so foreach works. new hides the
        /// inherited IEnumerable.GetEnumerator behind this marshaled version.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }

    [ComImport, Guid("F7898AF5-CAC4-4632-A2EC-DA06E5111AF2"), TypeIdentifier]
    public interface INetFwMgr
    {
        /// <summary>
        /// Returns the policy object as a COM interface; its CurrentProfile then gives the current
        /// profile.
        /// </summary>
        [DispId(1)]
        INetFwPolicy LocalPolicy
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [ComImport, TypeIdentifier, Guid("D46D2478-9AC9-4008-9DC7-5563CE5536CC")]
    public interface INetFwPolicy
    {
        [DispId(1)]
        INetFwProfile CurrentProfile
        {
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Does not extend INetFwPolicy; its only declared member is Rules with DispId 7.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("98325047-C671-4174-8D81-DEFCD3F03186")]
    public interface INetFwPolicy2
    {
        [DispId(7)]
        INetFwRules Rules
        {
            [DispId(7)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [ComImport, TypeIdentifier, Guid("174A0DDA-E9F9-449D-993B-21AB667CA456")]
    public interface INetFwProfile
    {
        [DispId(2)]
        bool FirewallEnabled
        {
            [DispId(2)]
            get;
            [param: In]
            [DispId(2)]
            set;
        }

        [DispId(10)]
        INetFwAuthorizedApplications AuthorizedApplications
        {
            [DispId(10)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    [ComImport, Guid("AF230D27-BABA-4E42-ACED-F524F22CFCE2"), TypeIdentifier]
    public interface INetFwRule
    {
        [DispId(1)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(1)]
            set;
        }
        [DispId(2)]
        string Description
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(2)]
            set;
        }
        [DispId(3)]
        string ApplicationName
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(3)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(3)]
            set;
        }
        /// <summary>
        /// InterfaceTypes crosses as a BSTR string, not a number.
        /// </summary>
        [DispId(13)]
        string InterfaceTypes
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(13)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(13)]
            set;
        }
        [DispId(14)]
        bool Enabled
        {
            [DispId(14)]
            get;
            [param: In]
            [DispId(14)]
            set;
        }
        /// <summary>
        /// Takes NET_FW_ACTION_ values, so BLOCK (0) or ALLOW (1).
        /// </summary>
        [DispId(18)]
        NET_FW_ACTION_ Action
        {
            [DispId(18)]
            get;
            [param: In]
            [DispId(18)]
            set;
        }
    }

    [ComImport, TypeIdentifier, Guid("9C4C6277-5027-441E-AFAE-CA1F542DA009")]
    public interface INetFwRules : IEnumerable
    {
        [DispId(2)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] INetFwRule rule);
        /// <summary>
        /// Same enumerator pattern as INetFwAuthorizedApplications: DispId -4 plus the IEnumVARIANT
        /// custom marshaler.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
