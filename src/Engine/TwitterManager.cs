/*
 * Wraps the posting client so that a failing client load does not stop the game. If loading
 * throws, the error is logged and client stays null. After that, Post does nothing, and the
 * callback form reports failure.
 */
using System;

namespace ObdaDor.Onryo.Engine
{
    public class TwitterManager
    {
        OnryoTwitterClient client;

        public TwitterManager()
        {
            try
            {
                client = OnryoTwitterClient.Load();

                if (@_.Config.TwitterBoot == Config.TwitterAchieveType.Post)
                {
                    // A boot message is posted only when the config asks for it.
                    Post("#怨霊 を起動しました");
                }
            }
            catch(Exception e)
            {
                @_.Log("Twitter連携機能の初期化に失敗");

                @_.Log(e.ToString());
            }
        }

        public void Post(string msg)
        {
            if (client != null)
            {
                client.Post(msg, x => { });
            }
        }

        public void Post(string msg, Action<bool> callback)
        {
            if (client != null)
            {
                // The callback gets true on success and false on error; without a client it gets
                // false immediately.
                client.Post(msg, x => callback(true), e => callback(false));
            }
            else
            {
                callback(false);
            }
        }
    }
}
