/*
 * Models a broadcast-message configuration and converts it to and from the flat byte layout used
 * by the native interface. The layout is a 16-byte header, with cbSize, dwParams,
 * dwBroadcastMsgLangs and fAccept at offsets 0, 4, 8 and 12, followed by 8 bytes per range
 * (minimum, then maximum). ParseData expands every range it reads into single-channel entries.
 * AddChannel rejects repeated single channels and channels of 1000 and above. GetConfigStruct and
 * MakeRawData write the list back out in the same layout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Quavilor.Phone.Native
{
    public class RilCBMsgConfig
    {
        public uint cbSize;
        public uint dwParams;
        public uint dwBroadcastMsgLangs;
        public bool fAccept;
        public List<RILRANGE> channelList;

        public RilCBMsgConfig()
        {
            channelList = new List<RILRANGE>();
        }

        public uint GetCbSize()
        {
            // The size is a 16-byte header plus 8 bytes per range; for 3 channels this is 16 + 24
            // = 40.
            return (uint)(16 + 8 * channelList.Count);
        }

        public static RILRANGE GetRange(int channel)
        {
            return new RILRANGE() { dwMin = (uint)channel, dwMax = (uint)channel };
        }

        public bool Contains(RILRANGE range)
        {
            bool bFound = false;
            // Only single-channel ranges are ever matched. A range whose dwMin differs from dwMax
            // returns false, so AddChannel does not detect it as a duplicate.
            if (range.dwMin == range.dwMax)
            {
                foreach (RILRANGE item in channelList)
                {
                    if (item.dwMin == item.dwMax && item.dwMin == range.dwMin)
                    {
                        bFound = true;
                    }
                }
            }
            return bFound;
        }

        public void AddChannel(RILRANGE range)
        {
            // Example: adding channel 50 twice stores it once, and channel 1000 is not stored at
            // all.
            if (!Contains(range) && range.dwMin < 1000u && range.dwMax < 1000u)
            {
                channelList.Add(range);
            }
        }

        public override string ToString()
        {
            string strResult = "cbSize:" + cbSize;
            strResult = strResult + " dwParam : " + dwParams;
            strResult = strResult + " dwBroadcastMsgLangs : " + dwBroadcastMsgLangs;
            strResult = strResult + " fAccept : " + fAccept;
            strResult = strResult + " channelList :" + channelList.Count;
            return strResult;
        }

        public static RilCBMsgConfig ParseData(uint total, uint size, byte[] rawData)
        {
            RilCBMsgConfig config = new RilCBMsgConfig();
            config.cbSize = BitConverter.ToUInt32(rawData, 0);
            config.dwParams = BitConverter.ToUInt32(rawData, 4);
            config.dwBroadcastMsgLangs = BitConverter.ToUInt32(rawData, 8);
            // BitConverter reads one byte for the bool, so only offset 12 is checked and bytes 13
            // to 15 are ignored.
            config.fAccept = BitConverter.ToBoolean(rawData, 12);
            // total is the number of ranges; rawData must hold at least 16 + 8 × total bytes, or
            // BitConverter throws.
            for (int i = 0; i < (int)total; i++)
            {
                uint dwMin = BitConverter.ToUInt32(rawData, 16 + i * 8);
                uint dwMax = BitConverter.ToUInt32(rawData, 16 + i * 8 + 4);
                if (dwMin == dwMax)
                {
                    config.AddChannel(GetRange((int)dwMin));
                }
                else
                {
                    // A range such as 50 to 52 becomes channels 50, 51 and 52, each passed through
                    // AddChannel's limit and duplicate checks.
                    for (uint channel = dwMin; channel <= dwMax; channel++)
                    {
                        config.AddChannel(GetRange((int)channel));
                    }
                }
            }
            return config;
        }

        public RILCBMSGCONFIG GetConfigStruct()
        {
            RILCBMSGCONFIG config = default(RILCBMSGCONFIG);
            config.cbSize = GetCbSize();
            config.dwBroadcastMsgLangs = dwBroadcastMsgLangs;
            config.dwParams = dwParams;
            config.fAccept = fAccept;
            config.channelList = new byte[channelList.Count * 8];
            for (int i = 0; i < channelList.Count; i++)
            {
                // Each range takes 8 bytes, so entry i starts at byte i × 8 within the channel
                // bytes.
                BitConverter.GetBytes(channelList[i].dwMin).CopyTo(config.channelList, i * 8);
                BitConverter.GetBytes(channelList[i].dwMax).CopyTo(config.channelList, i * 8 + 4);
            }
            return config;
        }

        public static byte[] MakeRawData(RilCBMsgConfig cbConfg)
        {
            byte[] rawData = null;
            // The size comes from GetCbSize, so the cbSize written at offset 0 equals the buffer
            // length.
            uint size = cbConfg.GetCbSize();
            rawData = new byte[size];
            RILCBMSGCONFIG config = cbConfg.GetConfigStruct();
            BitConverter.GetBytes(config.cbSize).CopyTo(rawData, 0);
            BitConverter.GetBytes(config.dwParams).CopyTo(rawData, 4);
            BitConverter.GetBytes(config.dwBroadcastMsgLangs).CopyTo(rawData, 8);
            // GetBytes(bool) yields one byte, leaving offsets 13 to 15 zero in the new array
            // before the channels start at offset 16.
            BitConverter.GetBytes(config.fAccept).CopyTo(rawData, 12);
            config.channelList.CopyTo(rawData, 16);
            return rawData;
        }

        public struct RILCBMSGCONFIG
        {
            public uint cbSize;
            public uint dwParams;
            public uint dwBroadcastMsgLangs;
            public bool fAccept;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public byte[] channelList;
        }

        public struct RILRANGE
        {
            public uint dwMin;
            public uint dwMax;
        }
    }
}
