/*
 * Tracks total play time and three kinds of unlock flags, persisting them in history.dat. The
 * constructor loads the file and falls back to defaults on any failure. Update advances the play
 * counter, and SaveData writes the same fields back in the same order. Each flag is an Unlocker,
 * which remembers when it is first opened so callers can react once.
 */
using System;
using System.Linq;
using System.IO;

namespace ObdaDor.Onryo
{
    public class PlayHistoryManager
    {
        ulong playTime;

        public PlayHistoryManager()
        {
            // The array is sized before LoadData because its length tells the read loop to read
            // three flags.
            this.StagePracticeUnlock = new Unlocker[3];
            this.LoadData();
        }

        private void LoadData()
        {
            try
            {
                // The layout is an 8-byte play time followed by one byte each for the mode flag,
                // the custom flag and three stage practice flags, 13 bytes in all.
                using(var br = new BinaryReader(File.OpenRead(FileName)))
                {
                    playTime = br.ReadUInt64();

                    MappoUnlock = new Unlocker(br.ReadBoolean());

                    CustomUnlock = new Unlocker(br.ReadBoolean());

                    for (int i = 0; i < StagePracticeUnlock.Length; i++)
                    {
                        StagePracticeUnlock[i] = new Unlocker(br.ReadBoolean());
                    }
                }
            }
            catch
            {
                // A missing or short file lands here. Fields already read are replaced as well, so
                // a partial load never survives.
                SetDefault();
                @_.Log("プレイ履歴データを初期化しました");
            }
        }

        private void SetDefault()
        {
            playTime = 0;
            MappoUnlock = new Unlocker(false);
            CustomUnlock = new Unlocker(false);

            StagePracticeUnlock = Enumerable.Range(0, 3).Select(i => new Unlocker(false)).ToArray();
        }

        public void SaveData()
        {
            try
            {
                // OpenWrite does not truncate, but each save writes the fixed 13-byte record from
                // the start.
                using (var bw = new BinaryWriter(File.OpenWrite(FileName)))
                {
                    bw.Write(playTime);

                    bw.Write(MappoUnlock.IsOpened);

                    bw.Write(CustomUnlock.IsOpened);

                    for (int i = 0; i < StagePracticeUnlock.Length; i++)
                    {
                        bw.Write(StagePracticeUnlock[i].IsOpened);
                    }
                }
            }
            catch
            {
                @_.Log("プレイ履歴データの保存に失敗しました");
            }
        }

        public void Update()
        {
            playTime++;
        }

        public Unlocker MappoUnlock { get; private set; }
        public Unlocker CustomUnlock { get; private set; }

        public Unlocker[] StagePracticeUnlock { get; private set; }

        private static readonly string FileName = "history.dat";

        public class Unlocker
        {
            bool isOpened, first;

            /// <summary>
            /// Only a change from closed to open sets first. Values given to the constructor never
            /// do, so flags already open on load raise no first-time event.
            /// </summary>
            public bool IsOpened { get { return isOpened; } set { if(value && !isOpened) first = true; isOpened = value; } }

            /// <summary>
            /// Returns true exactly once after an opening, then clears the mark.
            /// </summary>
            public bool CheckFirst()
            {
                if (first)
                {
                    first = false;
                    return true;
                }
                else
                {
                    return false;
                }
            }

            public Unlocker(bool open)
            {
                isOpened = open;
            }
        }
    }
}
