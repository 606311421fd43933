/*
 * Loads the achievement list from a space-separated text file, sorts it by ID, and restores each
 * item's unlocked flag and date from a binary save file read in that same sorted order. Unlock
 * marks an item once, plays a sound, queues an on-screen notice and, if the config says Post,
 * sends a post through @_.Twitter. Update and Draw act only on the front of the queue, so notices
 * appear one after another, each for 180 frames. Save writes the same per-item layout that the
 * constructor reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Xna.Framework;
using ObdaDor.Onryo.Engine;

namespace ObdaDor.Onryo
{
    public class AchievementManager
    {
        public Achievement[] Items
        {
            get;
            private set;
        }

        public int ItemCount
        {
            get
            {
                return Items.Length;
            }
        }

        const string SavePath = "achv.dat";

        public AchievementManager()
        {
            // Number is the item's line position plus one, taken before sorting. Unlock(id)
            // indexes the sorted array, so id is a position in ID order, not a Number.
            Items = (from item in File.ReadAllLines("data/script/achv.csv", Encoding.Default).Select((line, index) => new Achievement(index, line))
                     orderby item.ID
                     select item).ToArray();

            if (File.Exists(SavePath))
            {
                try
                {
                    // Each item takes one bool and one Int64 from DateTime.ToBinary. If the file
                    // is short or unreadable, the catch leaves items read before the failure with
                    // loaded values and the rest at their defaults.
                    using (BinaryReader reader = new BinaryReader(File.OpenRead(SavePath)))
                    {
                        for (int a = 0; a < Items.Length; a++)
                        {
                            Items[a].Unlocked = reader.ReadBoolean();
                            Items[a].UnlockDate = DateTime.FromBinary(reader.ReadInt64());
                        }
                    }
                }
                catch (Exception) { @_.Log("実績データの読み込みでエラー発生"); }
            }

            // The queue is created after loading, so a load failure still leaves the manager
            // usable.
            drawQueue = new Queue<UnlockItem>();
        }

        public void Save()
        {
            try
            {
                using (BinaryWriter writer = new BinaryWriter(File.OpenWrite(SavePath)))
                {
                    foreach (var item in Items)
                    {
                        writer.Write(item.Unlocked);
                        writer.Write(item.UnlockDate.ToBinary());
                    }
                }
            }
            catch { @_.Log("実績データの保存でエラー発生"); }
        }

        Queue<UnlockItem> drawQueue;

        /// <summary>
        /// Only the front notice counts down. When its Update returns false it is dequeued, and the
        /// next notice starts on the following frame.
        /// </summary>
        public void Update()
        {
            if (drawQueue.Any())
            {
                var stillShowing = drawQueue.Peek().Update();
                if (!stillShowing)
                {
                    drawQueue.Dequeue();
                }
            }
        }

        /// <summary>
        /// An item that is already unlocked is ignored, so repeat calls give no second sound,
        /// notice or post. An id outside the array throws.
        /// </summary>
        public void Unlock(int id)
        {
            var item = Items[id];
            if (!item.Unlocked)
            {
                item.Unlock();
                @_.Audio.Play(SoundEffect.Unlock);
                drawQueue.Enqueue(new UnlockItem(item.Name));
                if(@_.Config.TwitterAchieve == Config.TwitterAchieveType.Post)
                @_.Twitter.Post("実績解除:" + item.Name + "\n" + item.Comment + " #怨霊");
            }
        }

        public void Draw()
        {
            if (drawQueue.Any())
            {
                drawQueue.Peek().Draw();
            }
        }
    }

    /// <summary>
    /// On-screen unlock notice holding a frame countdown and a shortened name.
    /// </summary>
    class UnlockItem
    {
        readonly string Name;
        int count;

        public UnlockItem(string name)
        {
            count = 180;
            // Names of 7 or more characters keep their first 6 and get "..." added, so an
            // 8-character name shows 6 characters plus "...". Names of 6 or fewer are unchanged.
            if (name.Length >= 7) { name = name.Substring(0, 6) + "..."; }
            Name = name;
        }

        /// <summary>
        /// Starting from 180, this returns false on the 180th call, which tells the manager to
        /// dequeue the notice.
        /// </summary>
        public bool Update()
        {
            count--;
            return count != 0;
        }

        public void Draw()
        {
            @_.Sprite.Begin();

            @_.Sprite.Draw(@_.Texture.Title["achievement"], new Vector2(454, 354), Color.White);
            @_.Font.DrawString(FontType.Achievement, "実績解除", new Vector2(460, 365), Color.White);
            @_.Font.DrawString(FontType.Achievement, Name, new Vector2(460, 410), Color.White);

            @_.Sprite.End();
        }


    }

    public class Achievement
    {
        public bool Unlocked { get; set; }
        public DateTime UnlockDate { get; set; }

        public readonly int ID;
        public readonly int Number;
        public readonly string Name, Comment;
        /// <summary>
        /// The line is split on single spaces into ID, name and comment, so name and comment cannot
        /// contain spaces. UnlockDate starts as now and is replaced by loaded data.
        /// </summary>
        public Achievement(int lineIndex, string line)
        {
            Number = lineIndex + 1;
            var split = line.Split(' ');
            ID = int.Parse(split[0]);
            Name = GetText(split[1]);
            Comment = GetText(split[2]);
            Unlocked = false;
            UnlockDate = DateTime.Now;
        }

        static string GetText(string token)
        {
            // Drops the first and last character, e.g. a quoted token of 5 characters gives the
            // inner 3. A token shorter than 2 characters throws.
            return token.Substring(1, token.Length - 2);
        }

        public void Unlock()
        {
            Unlocked = true;
            UnlockDate = DateTime.Now;
        }
    }
}
