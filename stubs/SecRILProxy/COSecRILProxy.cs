/*
 * Stand-in for the native radio-layer proxy, the COM class of CallBlockApp_SecProxyClient.dll. There
 * is no COM and no radio here, so it is a plain class compiled into the app's assembly. Each call
 * prints "RIL: <method> <arguments>"; each Set/Add/Remove keeps what it is given and the matching
 * Get gives it back; facts of the device that nothing sets are empty; every result is 0 (success).
 */
using System;
using System.Collections.Generic;

namespace Quavilor.Phone.Native
{
    public class COSecRILProxy : ISecProxyRILInterface
    {
        private readonly Dictionary<uint, string> lockingPasswords = new Dictionary<uint, string>();
        private readonly Dictionary<uint, uint> callWaiting = new Dictionary<uint, uint>();
        private readonly Dictionary<uint, Tuple<uint, string, uint>> callForwarding = new Dictionary<uint, Tuple<uint, string, uint>>();
        private readonly Dictionary<uint, uint> callBarring = new Dictionary<uint, uint>();
        private uint audioMute;
        private uint cbTotal;
        private uint cbSize;
        private byte[] cbBuffer = new byte[0];

        private static void Log(string method, params object[] arguments)
        {
            for (int i = 0; i < arguments.Length; i++)
            {
                if (arguments[i] is byte[])
                    arguments[i] = BitConverter.ToString((byte[])arguments[i]);
            }
            Console.WriteLine(("RIL: " + method + " " + string.Join(" ", arguments)).TrimEnd());
        }

        public void GetProxyVersion(out uint version)
        {
            Log("GetProxyVersion");
            version = 0;
        }

        public void Reserved()
        {
            Log("Reserved");
        }

        public void ChekcAPI(uint apiID, out uint result)
        {
            Log("ChekcAPI", apiID);
            result = 0;
        }

        public void GetIMSI(out string IMSI)
        {
            Log("GetIMSI");
            IMSI = "";
        }

        public void GetIMEI(out string IMEI)
        {
            Log("GetIMEI");
            IMEI = "";
        }

        // A facility is locked while a password is set for it.
        public void GetLockingStatus(uint m_dwLockFacility, out uint pdwLockStatus, out uint pdwResult)
        {
            Log("GetLockingStatus", m_dwLockFacility);
            pdwLockStatus = lockingPasswords.ContainsKey(m_dwLockFacility) ? 1u : 0u;
            pdwResult = 0;
        }

        public void SetLockingStatus(uint m_dwLockFacility, string pPasswd, out uint m_dwStatus, out uint pdwResult)
        {
            Log("SetLockingStatus", m_dwLockFacility, pPasswd);
            if (string.IsNullOrEmpty(pPasswd))
                lockingPasswords.Remove(m_dwLockFacility);
            else
                lockingPasswords[m_dwLockFacility] = pPasswd;
            GetLockingStatus(m_dwLockFacility, out m_dwStatus, out pdwResult);
        }

        // The info classes whose call waiting is on.
        public void GetCallWaitingStatus(out uint pdwInfoClass, out uint pdwResult)
        {
            Log("GetCallWaitingStatus");
            pdwInfoClass = 0;
            foreach (KeyValuePair<uint, uint> pair in callWaiting)
            {
                if (pair.Value != 0)
                    pdwInfoClass |= pair.Key;
            }
            pdwResult = 0;
        }

        public void SetCallWaitingStatus(uint dwInfoClass, uint dwStatus, out uint pdwResult)
        {
            Log("SetCallWaitingStatus", dwInfoClass, dwStatus);
            callWaiting[dwInfoClass] = dwStatus;
            pdwResult = 0;
        }

        public void GetOperatorList(out byte[] info, out uint pdwCount, out uint pdwResult)
        {
            Log("GetOperatorList");
            info = new byte[0];
            pdwCount = 0;
            pdwResult = 0;
        }

        public void SetCurrentOperator(uint dwMode, IntPtr info, out uint pdwResult)
        {
            Log("SetCurrentOperator", dwMode, info);
            pdwResult = 0;
        }

        public void GetCallForwardingSettings(uint dwReason, uint dwAddressID, out uint pdwStatus, out uint pdwNumType, out string pwszAddress, out uint pdwDelayTime, out uint pdwResult)
        {
            Log("GetCallForwardingSettings", dwReason, dwAddressID);
            Tuple<uint, string, uint> setting;
            bool found = callForwarding.TryGetValue(dwReason, out setting);
            pdwStatus = found ? 1u : 0u;
            pdwNumType = found ? setting.Item1 : 0u;
            pwszAddress = found ? setting.Item2 : "";
            pdwDelayTime = found ? setting.Item3 : 0u;
            pdwResult = 0;
        }

        public void AddCallForwardingSettings(uint dwReason, uint dwInfoClass, string wszAddress, uint dwDelayTime, out uint pdwResult)
        {
            Log("AddCallForwardingSettings", dwReason, dwInfoClass, wszAddress, dwDelayTime);
            callForwarding[dwReason] = Tuple.Create(dwInfoClass, wszAddress, dwDelayTime);
            pdwResult = 0;
        }

        public void RemoveCallForwardingSettings(uint dwReason, uint dwInfoClass, out uint pdwResult)
        {
            Log("RemoveCallForwardingSettings", dwReason, dwInfoClass);
            callForwarding.Remove(dwReason);
            pdwResult = 0;
        }

        public void RIL_Devspecific2DWORD(uint dwCmdID, out uint pdwParam1, out uint pdwParam2, out uint pdwResult)
        {
            Log("RIL_Devspecific2DWORD", dwCmdID);
            pdwParam1 = 0;
            pdwParam2 = 0;
            pdwResult = 0;
        }

        public void GetCallBarringStatus(uint dwType, uint dwInfoClass, string szPassword, out uint pdwBarringStatus, out uint pdwResult)
        {
            Log("GetCallBarringStatus", dwType, dwInfoClass, szPassword);
            callBarring.TryGetValue(dwType, out pdwBarringStatus);
            pdwResult = 0;
        }

        public void SetCallBarringStatus(uint dwType, uint dwInfoClass, string szPassword, uint dwBarringStatus, out uint pdwResult)
        {
            Log("SetCallBarringStatus", dwType, dwInfoClass, szPassword, dwBarringStatus);
            callBarring[dwType] = dwBarringStatus;
            pdwResult = 0;
        }

        public void GetAudioMute(out uint dwEnable)
        {
            Log("GetAudioMute");
            dwEnable = audioMute;
        }

        public void SetAudioMute(uint dwEnable)
        {
            Log("SetAudioMute", dwEnable);
            audioMute = dwEnable;
        }

        public void Hangup()
        {
            Log("Hangup");
        }

        public void PerformImeiCompare(out string strSalesCode, out uint dwResult, out string strErrorMessage)
        {
            Log("PerformImeiCompare");
            strSalesCode = "";
            dwResult = 0;
            strErrorMessage = "";
        }

        public void CallBlockerUpdateInfo(string pwszUpdatedUserInfo, uint dwOpMode, out uint dwResult)
        {
            Log("CallBlockerUpdateInfo", pwszUpdatedUserInfo, dwOpMode);
            dwResult = 0;
        }

        public void GetCBConfig(out uint dwTotal, out uint dwSize, out byte[] lpBuffer)
        {
            Log("GetCBConfig");
            dwTotal = cbTotal;
            dwSize = cbSize;
            lpBuffer = cbBuffer;
        }

        public void SetCBConfig(uint dwTotal, uint dwSize, byte[] lpBuffer)
        {
            Log("SetCBConfig", dwTotal, dwSize, lpBuffer);
            cbTotal = dwTotal;
            cbSize = dwSize;
            cbBuffer = lpBuffer;
        }
    }
}
