/*
 * Exposes a native radio-interface proxy, reached through COM, as a set of static calls. A single
 * lazily created instance registers a COM DLL with ComBridge under a fixed class id, creates the
 * proxy co-class, and keeps it cast to its interface. Every static method goes through
 * GetInstance, so the first call to any of them performs the registration. Each then forwards its
 * arguments unchanged to the interface method of the same name and returns results through out
 * parameters. Status codes come back in the result outputs and are not checked here.
 */
using System;
using Microsoft.Phone.InteropServices;

namespace Quavilor.Phone.Native
{
    public class RIL
    {
        /// <summary>
        /// These hold the created co-class object and the same object viewed through its interface.
        /// Both are set by Initialize and are null before it runs.
        /// </summary>
        private COSecRILProxy m_CoClass;
        private ISecProxyRILInterface m_CoInterface;
        /// <summary>
        /// The sole instance, created on the first GetInstance call.
        /// </summary>
        private static RIL m_single;

        /// <summary>
        /// Private, so instances come only from GetInstance.
        /// </summary>
        private RIL()
        {
        }

        public static RIL GetInstance()
        {
            // Initialize runs right after construction, so the instance returned has its interface
            // set unless registration or creation throws.
            if (m_single == null)
            {
                m_single = new RIL();
                m_single.Initialize();
            }
            return m_single;
        }

        /// <summary>
        /// Registration comes first so that ComBridge knows the class id when COSecRILProxy is
        /// instantiated on the next line.
        /// </summary>
        public void Initialize()
        {
            ComBridge.RegisterComDll("CallBlockApp_SecProxyClient.dll", new Guid("89DE267C-9F5A-43f5-895C-B891F0F64C6E"));
            m_CoClass = new COSecRILProxy();
            // This is a direct cast, so an object that does not implement the interface throws
            // InvalidCastException here.
            m_CoInterface = (ISecProxyRILInterface)m_CoClass;
        }

        public ISecProxyRILInterface GetComInterface()
        {
            return m_CoInterface;
        }

        /// <summary>
        /// Gives callers the raw interface for calls that this class does not wrap.
        /// </summary>
        public static ISecProxyRILInterface CallInterface()
        {
            return GetInstance().GetComInterface();
        }

        public static void GetIMSI(out string IMSI)
        {
            GetInstance().GetComInterface().GetIMSI(out IMSI);
        }

        public static void GetIMEI(out string IMEI)
        {
            GetInstance().GetComInterface().GetIMEI(out IMEI);
        }

        /// <summary>
        /// Facility, status and result values pass through as raw numbers; their meaning is defined
        /// on the native side.
        /// </summary>
        public static void GetLockingStatus(uint m_dwLockFacility, out uint pdwLockStatus, out uint pdwResult)
        {
            GetInstance().GetComInterface().GetLockingStatus(m_dwLockFacility, out pdwLockStatus, out pdwResult);
        }

        public static void GetCallWaitingStatus(out uint pdwInfoClass, out uint pdwResult)
        {
            GetInstance().GetComInterface().GetCallWaitingStatus(out pdwInfoClass, out pdwResult);
        }

        public static void SetCallWaitingStatus(uint dwInfoClass, uint dwStatus, out uint pdwResult)
        {
            GetInstance().GetComInterface().SetCallWaitingStatus(dwInfoClass, dwStatus, out pdwResult);
        }

        public static void GetOperatorList(out byte[] info, out uint pdwCount, out uint pdwResult)
        {
            GetInstance().GetComInterface().GetOperatorList(out info, out pdwCount, out pdwResult);
        }

        /// <summary>
        /// info is an unmanaged pointer passed as is, so the caller must keep the memory it points
        /// to valid for the duration of the call.
        /// </summary>
        public static void SetCurrentOperator(uint dwMode, IntPtr info, out uint pdwResult)
        {
            GetInstance().GetComInterface().SetCurrentOperator(dwMode, info, out pdwResult);
        }

        public static void GetCallForwardingSettings(uint dwReason, uint dwAddressID, out uint pdwStatus, out uint pdwNumType, out string pwszAddress, out uint pdwDelayTime, out uint pdwResult)
        {
            GetInstance().GetComInterface().GetCallForwardingSettings(dwReason, dwAddressID, out pdwStatus, out pdwNumType, out pwszAddress, out pdwDelayTime, out pdwResult);
        }

        public static void AddCallForwardingSettings(uint dwReason, uint dwInfoClass, string wszAddress, uint dwDelayTime, out uint pdwResult)
        {
            GetInstance().GetComInterface().AddCallForwardingSettings(dwReason, dwInfoClass, wszAddress, dwDelayTime, out pdwResult);
        }

        public static void RemoveCallForwardingSettings(uint dwReason, uint dwInfoClass, out uint pdwResult)
        {
            GetInstance().GetComInterface().RemoveCallForwardingSettings(dwReason, dwInfoClass, out pdwResult);
        }

        public static void RIL_Devspecific2DWORD(uint dwCmdID, out uint pdwParam1, out uint pdwParam2, out uint pdwResult)
        {
            GetInstance().GetComInterface().RIL_Devspecific2DWORD(dwCmdID, out pdwParam1, out pdwParam2, out pdwResult);
        }

        public static void GetCallBarringStatus(uint dwType, uint dwInfoClass, string szPassword, out uint pdwBarringStatus, out uint pdwResult)
        {
            GetInstance().GetComInterface().GetCallBarringStatus(dwType, dwInfoClass, szPassword, out pdwBarringStatus, out pdwResult);
        }

        public static void SetCallBarringStatus(uint dwType, uint dwInfoClass, string szPassword, uint dwBarringStatus, out uint pdwResult)
        {
            GetInstance().GetComInterface().SetCallBarringStatus(dwType, dwInfoClass, szPassword, dwBarringStatus, out pdwResult);
        }

        public static void GetAudioMute(out uint dwEnable)
        {
            GetInstance().GetComInterface().GetAudioMute(out dwEnable);
        }

        public static void SetAudioMute(uint dwEnable)
        {
            GetInstance().GetComInterface().SetAudioMute(dwEnable);
        }

        public static void PerformImeiCompare(out string strSalesCode, out uint dwResult, out string strErrorMessage)
        {
            GetInstance().GetComInterface().PerformImeiCompare(out strSalesCode, out dwResult, out strErrorMessage);
        }

        public static void CallBlockerUpdateInfo(string pwszUpdatedUserInfo, uint dwOpMode, out uint dwResult)
        {
            GetInstance().GetComInterface().CallBlockerUpdateInfo(pwszUpdatedUserInfo, dwOpMode, out dwResult);
        }
    }
}
