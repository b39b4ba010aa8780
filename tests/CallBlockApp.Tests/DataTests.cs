/*
 * Checks the app's data layer apart from the page flow. It covers the saved block list format and
 * how InitializeData loads it into MainPage.CallBlockList, and the criteria text of each entry. It
 * also covers how RilCBMsgConfig parses and packs cell broadcast configs, the SettingsHelper
 * store, and RIL calls that read back what was set. Each test starts from emptied isolated storage
 * through PhoneTest, so a file or setting only exists if the test writes it.
 */
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using MemoryDiagnostic;
using Quavilor.Phone.Native;
using Xunit;

namespace CallBlockApp.Tests
{
    public class DataTests : PhoneTest
    {
        /// <summary>
        /// Flattens the loaded list into one string, with entries joined by ";" and fields by ",",
        /// so one assert checks order, fields and criteria text together.
        /// </summary>
        private static string Entries()
        {
            return string.Join(";", MainPage.CallBlockList.Select(d => d.CALLBLOCKNAME + "," + d.CALLBLOCKNUM + "," + d.CALLBLOCKCRITERIA + "," + d.CALLBLOCKCRITERIASTRING));
        }

        [Fact]
        public void CriteriaTextFollowsEachCriteria()
        {
            Assert.Equal("Exactly the same as", new CallBlockData { CALLBLOCKCRITERIA = 0 }.CALLBLOCKCRITERIASTRING);
            Assert.Equal("Starts with", new CallBlockData { CALLBLOCKCRITERIA = 1 }.CALLBLOCKCRITERIASTRING);
            Assert.Equal("Include", new CallBlockData { CALLBLOCKCRITERIA = 2 }.CALLBLOCKCRITERIASTRING);
        }

        [Fact]
        public void InitializeDataReadsTheSavedListInFileOrder()
        {
            // With no saved file, loading gives an empty list rather than failing.
            MainPage.InitializeData();
            Assert.Empty(MainPage.CallBlockList);

            // Saved records are name@number@criteria, each closed by "$", written as UTF-16
            // (Encoding.Unicode), the same encoding the loader reads.
            using (StreamWriter writer = new StreamWriter(IsolatedStorageFile.GetUserStoreForApplication().CreateFile("BlockedUserInfo.txt"), Encoding.Unicode))
                writer.Write("Zed@0109999@2$Ann@0101111@0$");
            MainPage.InitializeData();
            // Zed stays before Ann, so entries keep file order and are not sorted by name.
            Assert.Equal("Zed,0109999,2,Include;Ann,0101111,0,Exactly the same as", Entries());
            // The raw file text is also kept unchanged in m_strBlockedUserInfo.
            Assert.Equal("Zed@0109999@2$Ann@0101111@0$", MainPage.m_strBlockedUserInfo);
        }

        [Fact]
        public void WrittenEntriesAreReadBack()
        {
            // Writing reports true, and the same format round-trips through InitializeData.
            Assert.True(MainPage.WriteBlockedUserInfo2File("Bob@0102222@1$Cy@0103333@0$"));
            MainPage.InitializeData();
            Assert.Equal("Bob,0102222,1,Starts with;Cy,0103333,0,Exactly the same as", Entries());
        }

        [Fact]
        public void CellBroadcastConfigExpandsRangesAndMakesRawDataBack()
        {
            // Parsing accepts 0 in the first word; the next three words are dwParams 3,
            // dwBroadcastMsgLangs 7 and fAccept 1, followed by four min/max channel ranges.
            uint[] words = { 0, 3, 7, 1, 50, 52, 60, 60, 51, 51, 998, 1001 };
            byte[] raw = words.SelectMany(System.BitConverter.GetBytes).ToArray();
            RilCBMsgConfig config = RilCBMsgConfig.ParseData(4, (uint)raw.Length, raw);

            // Ranges are split into one entry per channel, sorted ascending. 50–52 gives 50, 51
            // and 52, the repeated 51 is kept once, and 998–1001 yields only 998 and 999.
            Assert.Equal(new uint[] { 50, 51, 52, 60, 998, 999 }, config.channelList.Select(r => r.dwMin).ToArray());
            Assert.True(config.channelList.All(r => r.dwMin == r.dwMax));
            Assert.Equal(3u, config.dwParams);
            Assert.Equal(7u, config.dwBroadcastMsgLangs);
            Assert.True(config.fAccept);

            byte[] made = RilCBMsgConfig.MakeRawData(config);
            // Packing puts the total byte size first: four header words of 4 bytes (16) plus six
            // channel entries of two words (8 bytes each), 64 in all. Each channel follows as an
            // equal min and max pair.
            uint[] expected = { 16 + 8 * 6, 3, 7, 1, 50, 50, 51, 51, 52, 52, 60, 60, 998, 998, 999, 999 };
            Assert.Equal(expected.SelectMany(System.BitConverter.GetBytes).ToArray(), made);
        }

        [Fact]
        public void SettingsKeepValuesAndGiveTheDefaultOtherwise()
        {
            SettingsHelper.Set("count", 5);
            Assert.True(SettingsHelper.IsExistKey("count"));
            Assert.Equal(5, SettingsHelper.Get("count", 0));
            Assert.Equal("none", SettingsHelper.Get("missing", "none"));

            // Asking for a long where an int was stored gives the default and also removes the
            // key, as the next assert shows.
            Assert.Equal(7L, SettingsHelper.Get("count", 7L));
            Assert.False(SettingsHelper.IsExistKey("count"));

            SettingsHelper.Set("name", "Ann");
            // RemovetKey reports true for a key that exists, and afterwards Get falls back to the
            // default.
            Assert.True(SettingsHelper.RemovetKey("name"));
            Assert.Equal("", SettingsHelper.Get("name", ""));
        }

        [Fact]
        public void EveryRilCallReachesTheRadioLayerAndBringsItsAnswerBack()
        {
            uint result, status, numType, delay, value1, value2;
            string text, message;
            byte[] bytes;

            // With nothing set, the identity queries give empty strings and the query calls report
            // 0 in their result.
            RIL.GetIMSI(out text);
            Assert.Equal("", text);
            RIL.GetIMEI(out text);
            Assert.Equal("", text);
            RIL.PerformImeiCompare(out text, out result, out message);
            Assert.Equal(0u, result);
            RIL.GetOperatorList(out bytes, out status, out result);
            Assert.Equal(0u, status);
            RIL.SetCurrentOperator(1, System.IntPtr.Zero, out result);
            RIL.RIL_Devspecific2DWORD(9, out value1, out value2, out result);
            Assert.Equal(0u, result);

            // Each Set call below is followed by the matching Get with the same leading arguments,
            // checking that the radio layer keeps the value and hands it back.
            RIL.CallInterface().SetLockingStatus(2, "1234", out status, out result);
            RIL.GetLockingStatus(2, out status, out result);
            Assert.Equal(1u, status);

            RIL.SetCallWaitingStatus(1, 1, out result);
            RIL.GetCallWaitingStatus(out value1, out result);
            Assert.Equal(1u, value1);

            RIL.AddCallForwardingSettings(4, 1, "0105555", 20, out result);
            // Forwarding added for one reason reads back as active (status 1) with the same number
            // and delay; after removal it reads back status 0.
            RIL.GetCallForwardingSettings(4, 0, out status, out numType, out text, out delay, out result);
            Assert.Equal(new object[] { 1u, "0105555", 20u }, new object[] { status, text, delay });
            RIL.RemoveCallForwardingSettings(4, 1, out result);
            RIL.GetCallForwardingSettings(4, 0, out status, out numType, out text, out delay, out result);
            Assert.Equal(0u, status);

            RIL.SetCallBarringStatus(3, 1, "0000", 1, out result);
            RIL.GetCallBarringStatus(3, 1, "0000", out status, out result);
            Assert.Equal(1u, status);

            RIL.SetAudioMute(1);
            RIL.GetAudioMute(out value1);
            Assert.Equal(1u, value1);

            // The block list update takes the serialized records plus a trailing number and
            // reports 0.
            RIL.CallBlockerUpdateInfo("Ann@0101111@0$", 0, out result);
            Assert.Equal(0u, result);
        }
    }
}
