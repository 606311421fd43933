/*
 * Keeps the top five scores for each difficulty and ship in a three-dimensional array. The array
 * is loaded from a binary file at construction and rewritten after each score that ranks. The file
 * holds doubles in difficulty, then ship, then rank order, the order of both the read and write
 * loops. InputScore uses GetRank to find the slot, shifts lower scores down and saves. Two static
 * helpers format scores for display.
 */
namespace ObdaDor.Onryo.Engine.Status
{
    using Microsoft.Xna.Framework;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using ObdaDor.Onryo.Chara;

    /// <summary>
    /// 各モードの ハイスコアランキングを管理するクラスです。
    /// </summary>
    public class ScoreManager
    {
        public static readonly int ScoreDigit = 9;

        /// <summary>
        /// ハイスコア上位保存数を取得します．
        /// </summary>
        private const int Ranks = 5;

        /// <summary>
        /// スコア記録のファイルパスを取得します．
        /// </summary>
        private readonly string ScoreFilePath = "score.dat";

        /// <summary>
        /// ハイスコアを保存している 配列
        /// 軸(Difficulty,ShipType,RankNum)
        /// </summary>
        private double[,,] HighScores;

        /// <summary>
        /// 得点管理クラスを初期化します．
        /// </summary>
        public ScoreManager()
        {
            this.LoadScore();
        }

        /// <summary>
        /// 各ランキングのスコアを返します
        /// </summary>
        public IEnumerable<double> GetHighScores(Difficulty dif, ShipType ship)
        {
            for (int i = 0; i < this.HighScores.GetLength(2); i++)
            {
                // Yields ranks from best (index 0) to fifth.
                yield return this.HighScores[(int)dif, (int)ship, i];
            }
        }

        /// <summary>
        /// スコアを文字列にします
        /// </summary>
        public static string ScoreToString(double score)
        {
            if (score >= 100000000)
            {
                // The full-width characters are literal text, so 123456789 becomes "1億2345万6789"
                // and 35000 in the next branch becomes a full-width space then "3万5000".
                return score.ToString("#億####万####");
            }
            else if (score >= 10000)
            {
                return score.ToString("　####万####");
            }
            else
            {
                return score.ToString("　　###0");
            }
        }

        /// <summary>
        /// ポイントの値を11文字の固定長文字列として返す
        /// </summary>
        public static string ScoreToStringFixed(double score)
        {
            // PadLeft adds spaces on the left until the string is 11 characters; longer strings
            // are left as they are.
            return ScoreToString(score).PadLeft(11);
        }

        /// <summary>
        /// スコア記録のファイルを読み込みます
        /// </summary>
        public void LoadScore()
        {
            // Dimensions come from the enum value counts, and indexing casts enums to int, so both
            // enums need values running from 0 without gaps.
            this.HighScores = new double[Enum.GetValues(typeof(Difficulty)).Length, Enum.GetValues(typeof(ShipType)).Length, Ranks];

            Action<Func<int, int, int, double>> assignScore = act =>
            {
                for (int i = 0; i < this.HighScores.GetLength(0); i++)
                {
                    for (int j = 0; j < this.HighScores.GetLength(1); j++)
                    {
                        for (int k = 0; k < this.HighScores.GetLength(2); k++)
                        {
                            // 値を与える
                            this.HighScores[i, j, k] = act(i, j, k);
                        }
                    }
                }
            };

            BinaryReader reader = null;
            try
            {
                try
                {
                    // ファイルを読み込み
                    reader = new BinaryReader(File.OpenRead(this.ScoreFilePath));
                    // Reads one double per entry in the same difficulty, ship, rank order that
                    // SaveScore writes.
                    assignScore((i, j, k) => (reader.ReadDouble()));
                }
                catch (IOException)
                {
                    // A missing file or a short one (end of stream is an IOException) refills
                    // every entry with defaults, 50000 for rank 0 down to 10000 for rank 4,
                    // discarding anything read so far.
                    assignScore((i, j, k) => ((Ranks - k) * 10000));
                }
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
        }

        /// <summary>
        /// ハイスコアを取得します．
        /// </summary>
        /// <param name="type">自機の種類を指定します</param>
        public double GetHighScore(ShipType type, Difficulty df)
        {
            // 最優秀な人の得点を返す
            return this.HighScores[(int)df, (int)type, 0];
        }

        /// <summary>
        /// スコアを記録します．
        /// </summary>
        /// <param name="score">得点を指定します．</param>
        /// <param name="ship">機体の種類を指定します．</param>
        public void InputScore(double score, ShipType ship, Difficulty dif)
        {
            // ランクを決める。
            int rank = this.GetRank(score, ship, dif);

            // GetRank returns 5 when the score beats no entry; nothing changes and nothing is
            // saved.
            if (rank == this.HighScores.GetLength(2))
            {
                // 挿入データが最下位よりも小さい。
                return;
            }
            else
            {
                int shipIndex = (int)ship;
                int difficultyIndex = (int)dif;

                // フィールドを移動して挿入
                for (int i = this.HighScores.GetLength(2) - 1; i >= rank + 1; i--)
                {
                    this.HighScores[difficultyIndex, shipIndex, i] = this.HighScores[difficultyIndex, shipIndex, i - 1];
                }

                this.HighScores[difficultyIndex, shipIndex, rank] = score;
            }

            this.SaveScore();
        }

        /// <summary>
        /// スコアを書き込む
        /// </summary>
        private void SaveScore()
        {
            BinaryWriter writer = null;
            try
            {
                try
                {
                    // Any exception while opening or writing is caught and discarded, so a failed
                    // save leaves only the in-memory table updated.
                    writer = new BinaryWriter(
                        File.OpenWrite(this.ScoreFilePath));

                    for (int i = 0; i < this.HighScores.GetLength(0); i++)
                    {
                        for (int j = 0; j < this.HighScores.GetLength(1); j++)
                        {
                            for (int k = 0; k < this.HighScores.GetLength(2); k++)
                            {
                                writer.Write(this.HighScores[i, j, k]);
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            finally
            {
                if (writer != null)
                {
                    writer.Dispose();
                }
            }
        }

        /// <summary>
        /// 指定のデータがどのランクなのかを返します。
        /// </summary>
        /// <returns>ハイスコアに含まれていない場合 5が返されます</returns>
        private int GetRank(double score, ShipType ship, Difficulty dif)
        {
            // Starts at Ranks, the value meaning the score did not qualify.
            int rank = Ranks;
            int shipIndex = (int)ship;

            // 低いほうから挿入比較
            for (int i = this.HighScores.GetLength(2) - 1; i >= 0; i--)
            {
                // Scanning from the lowest rank upward keeps the best rank the score beats; a
                // score equal to a stored one is not greater, so it goes below it.
                if (score > this.HighScores[(int)dif, shipIndex, i])
                {
                    rank = i;
                }
            }

            return rank;
        }
    }
}
