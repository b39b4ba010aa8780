/*
 * Static wrapper over the app's isolated-storage settings dictionary that checks, removes, reads
 * with a fallback default and writes keys, saving after each write.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;

namespace MemoryDiagnostic
{
    public class SettingsHelper
    {
        //
        // クラス変数
        //
        private static IsolatedStorageSettings isolatedSettings =
                                    IsolatedStorageSettings.ApplicationSettings;

        //
        // クラスメソッド
        //

        // 存在チェック *********************************************
        public static bool IsExistKey(string keyName)
        {
            return isolatedSettings.Contains(keyName);
        }

        // 値 削除 *************************************************
        public static bool RemovetKey(string keyName)
        {
            return isolatedSettings.Remove(keyName);
        }
        
        // 値 取得 *************************************************
        public static T Get<T>(string keyName, T defaultValue)
        {
            //
            // isolatedStorage管理が壊れた場合、格納データにアクセスできなくなる
            // その状態で、１回アクセスすると自動的に該当キーデータが削除されるらしく
            // 先ほどのアクセス時のみ例外が起こる
            //
            try
            {
                if (isolatedSettings.Contains(keyName))
                {
                    // Unboxing cast: the stored value must be exactly T, so an int stored and read
                    // as long throws into the catch.
                    return (T)isolatedSettings[keyName];
                }
            }
            catch
            {
                // 一度アクセスしたら自動で壊れたデータが閉じられるので念のため消す
                isolatedSettings.Remove(keyName);
            }
            // Reached when the key is missing or a read or cast failed; a failing key has been
            // removed, so later reads also get the default.
            return defaultValue;
        }

        // 値保存 *************************************************
        public static void Set(string keyName, object value)
        {
            if (isolatedSettings.Contains(keyName))
            {
                // Object comparison is by reference, so a boxed value type never matches and is
                // always rewritten and saved.
                if (isolatedSettings[keyName] != value)
                {
                    isolatedSettings[keyName] = value;
                    isolatedSettings.Save();
                }
            }
            else
            {
                // Add rejects an existing key, hence the Contains branch.
                isolatedSettings.Add(keyName, value);
                isolatedSettings.Save();
            }
        }


    }
}
