/*
 * Declares a COM interop surface for a radio-interface proxy: a struct of operator name strings
 * and an IUnknown-based interface whose methods read and change phone radio settings such as
 * identity numbers, facility locks, call waiting, forwarding, barring, operator selection and
 * mute. Values come back through out parameters, and several methods also report a status code in
 * a trailing out parameter.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Quavilor.Phone.Native
{
    using UINT = UInt32;
    using DWORD = UInt32;
    using WORD = UInt16;

    #region // struct
    /// <summary>
    /// This type enforces none of the length limits; the field comments only record what the native
    /// side expects.
    /// </summary>
    public struct RILOPERATORNAMES
    {
	    public DWORD   cbSize;			//structure validity checking
		public DWORD	 dwParams;						//(see RIL_PARAM_OPNAMES_xxx flags)
		public string szLongName;				//256 max
		public string szShortName;				//256 max
		public string szNumName; 				//256 max
		public string szCountryCode;			//3 max
    }
    #endregion

    #region // Quavilor.Phone.Native. [ ISecProxyRILInterface ]
	/// <summary>
	/// Being IUnknown-only, each method maps to a vtable slot after the three IUnknown slots in
	/// declaration order, and a failing HRESULT surfaces as a .NET exception because none of the
	/// methods preserve signatures.
	/// </summary>
	[ComImport, Guid("CA785B58-3211-46ee-B2B8-13F0CFA18C17"), InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)] 
    public interface ISecProxyRILInterface 
    {
        //NOTE: Do not ommit methods even if they're not used. The order of methods in the interface must match the order in native mSecRIL_Proxy.dll.

        #region // secProxyRILCmds
        void GetProxyVersion([Out] out UINT version);
		/// <summary>
		/// It must stay declared so every later method keeps its slot position.
		/// </summary>
		void Reserved();
        void ChekcAPI( UINT apiID, [Out] out UINT result );

		void GetIMSI( [Out, MarshalAs(UnmanagedType.BStr)] out string IMSI );
		void GetIMEI( [Out, MarshalAs(UnmanagedType.BStr)] out string IMEI );
		void GetLockingStatus( UINT m_dwLockFacility , [Out] out UINT pdwLockStatus, [Out] out UINT pdwResult );
        void GetCallWaitingStatus( [Out] out UINT pdwInfoClass, [Out] out UINT pdwResult );
        void SetCallWaitingStatus( UINT dwInfoClass, UINT dwStatus, [Out] out UINT pdwResult );
        /// <summary>
        /// The operator data arrives as a SAFEARRAY of raw bytes, with the entry count reported
        /// separately in pdwCount.
        /// </summary>
        void GetOperatorList( [Out, MarshalAs(UnmanagedType.SafeArray)] out byte[] info, [Out] out UINT pdwCount, [Out] out UINT pdwResult );
        /// <summary>
        /// The caller supplies a native pointer that must stay valid for the duration of the call.
        /// </summary>
        void SetCurrentOperator( DWORD dwMode, IntPtr info, [Out] out UINT pdwResult );
		/// <summary>
		/// Without MarshalAs, this out string uses the COM interface default of BSTR.
		/// </summary>
		void GetCallForwardingSettings(UINT dwReason, UINT dwAddressID, [Out]out DWORD pdwStatus, [Out]out DWORD pdwNumType, [Out] out string pwszAddress, [Out] out DWORD pdwDelayTime, [Out] out DWORD pdwResult);
		void AddCallForwardingSettings(DWORD dwReason, DWORD dwInfoClass, string wszAddress, DWORD dwDelayTime, [Out] out DWORD pdwResult);
		void RemoveCallForwardingSettings(DWORD dwReason, DWORD dwInfoClass, [Out] out DWORD pdwResult);
        void RIL_Devspecific2DWORD( DWORD dwCmdID, [Out] out DWORD pdwParam1, [Out] out DWORD pdwParam2, [Out] out DWORD pdwResult );
		void GetCallBarringStatus(DWORD dwType, DWORD dwInfoClass, string szPassword, [Out] out DWORD pdwBarringStatus, [Out] out DWORD pdwResult);
		void SetCallBarringStatus(DWORD dwType, DWORD dwInfoClass, string szPassword, DWORD dwBarringStatus, [Out] out DWORD pdwResult);
		void GetAudioMute( [Out] out DWORD dwEnable );
        void SetAudioMute( DWORD dwEnable );
        void Hangup();
		void PerformImeiCompare( [Out, MarshalAs(UnmanagedType.BStr)] out string strSalesCode, [Out] out DWORD dwResult, [Out, MarshalAs(UnmanagedType.BStr)] out string strErrorMessage);
		void SetLockingStatus( DWORD m_dwLockFacility, string pPasswd, [Out] out DWORD m_dwStatus, [Out] out DWORD pdwResult);
        void CallBlockerUpdateInfo( string pwszUpdatedUserInfo, DWORD dwOpMode, [Out] out DWORD dwResult );
        /// <summary>
        /// With no MarshalAs, this array uses the COM interface default of SAFEARRAY.
        /// </summary>
        void GetCBConfig( [Out] out DWORD dwTotal, [Out] out DWORD dwSize, out byte[] lpBuffer );
        void SetCBConfig( DWORD dwTotal, DWORD dwSize, byte[] lpBuffer );
        #endregion
    }

	#endregion
}
