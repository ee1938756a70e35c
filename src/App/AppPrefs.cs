/*
 * Keeps app state strings in the ZDatabase singleton under fixed keys. Each setter calls WriteEnc
 * and its getter calls ReadEncString with the same key, so a value can only be read back through
 * the matching pair. The session entry can be removed on its own, while Clear drops every field at
 * once.
 */
using UnityEngine;
using ZDataBase;
using App.Model;

namespace App
{
    namespace Data
    {
        public static class AppPrefs
        {
            /// <summary>
            /// すべての設定をクリアする。
            /// </summary>
            public static void Clear()
            {
                // Removes every field in the database, not only the keys used here, so game state,
                // session, ADV setting and the notification flag are all gone afterwards.
                ZDatabase.instance.RemoveAllFields();
            }

            /// <summary>
            /// ゲーム中の状態を保存する。
            /// </summary>
            /// <param name="serializedState">ゲーム状態をシリアライズした値。</param>
            public static void SetGameState(string serializedState)
            {
                // Each call overwrites the previous game state stored under the same key.
                ZDatabase.instance.WriteEnc("game_state", serializedState);
            }

            /// <summary>
            /// ゲーム中の状態を取得する。
            /// </summary>
            /// <returns>ゲーム状態をシリアライズした値。</returns>
            public static string GetGameState()
            {
                return ZDatabase.instance.ReadEncString("game_state");
            }

            /// <summary>
            /// セッションデータを保存する。
            /// </summary>
            /// <param name="serializedData">セッションデータをシリアライズした値。</param>
            public static void SetSession(string serializedData)
            {
                // The "session_data" key is shared by SetSession, GetSession and DeleteSession, so
                // renaming it means changing all three.
                ZDatabase.instance.WriteEnc("session_data", serializedData);
            }

            /// <summary>
            /// セッションデータを取得する。
            /// </summary>
            /// <returns>セッションデータをシリアライズした値。</returns>
            public static string GetSession()
            {
                return ZDatabase.instance.ReadEncString("session_data");
            }

            /// <summary>
            /// セッションデータを削除する。
            /// </summary>
            public static void DeleteSession()
            {
                // Removes only the session entry and leaves the other keys untouched.
                ZDatabase.instance.RemoveField("session_data");
            }

            /// <summary>
            /// ADVの設定を保存する
            /// </summary>
            /// <param name="serializedData">ADVの設定をシリアライズした値。</param>
            public static void SetAdvSetting(string serializedData)
            {
                ZDatabase.instance.WriteEnc("adv_setting", serializedData);
            }

            /// <summary>
            /// ADVの設定を取得する。
            /// </summary>
            /// <returns>ADVの設定をシリアライズした値。</returns>
            public static string GetAdvSetting()
            {
                return ZDatabase.instance.ReadEncString("adv_setting");
            }

            public static void SetRegisteredNotification(bool registered)
            {
                // Stores a bool, while the other setters store strings.
                ZDatabase.instance.WriteEnc("notification_state", registered);
            }
        }
    }
}
