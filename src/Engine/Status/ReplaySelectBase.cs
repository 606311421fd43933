/*
 * Abstract replay list with 12 rows per page across 5 pages, giving 60 slots whose headers are
 * loaded once at construction. One LinearSelecter picks the row and another picks the page
 * horizontally. SelectedIndex combines them into a slot index. Update sends confirm to Select with
 * that slot and cancel to Back, both implemented by subclasses. Draw prints each row of the
 * current page. A null header marks an empty slot. IsValidAt and HeaderAt read the header
 * directly, so callers check ExistAt first, as the shown callers do.
 */
namespace ObdaDor.Onryo.Engine.Status
{
    using System;
    using System.Linq;
    using Masa.Util;
    using Microsoft.Xna.Framework;

    /// <summary>
    /// リプレイ選択用の画面です。
    /// </summary>
    /// <remarks>
    /// リプレイ保存数が増える場合は LineNum の数を調整してください
    /// </remarks>
    public abstract class ReplaySelectBase : StatusWindowBase
    {
        /// <summary>
        /// リプレイ情報のヘッダー情報を格納する配列です。
        /// </summary>
        private ExtraReplayHeader[] headers;

        /// <summary>
        /// 1ページの行数を取得します．
        /// </summary>
        private readonly int LineNum = 12;

        /// <summary>
        /// ページの最大数を取得もしくは設定を行います．
        /// </summary>
        private readonly int PageNum = 5;

        /// <summary>
        /// インデックス選択用のオブジェクトを取得もしくは設定を行います．
        /// </summary>
        private LinearSelecter indexSelecter;

        /// <summary>
        /// ページ選択用のオブジェクトを取得もしくは設定を行います．
        /// </summary>
        private LinearSelecter pageSelecter;

        /// <summary>
        /// 現在の選択されている各行の値を取得します
        /// </summary>
        protected int SelectedIndex
        {
            get
            {
                // Example: row 3 on page 2 gives 3 + 12 * 2 = 27.
                return this.indexSelecter.Index + (this.LineNum * this.pageSelecter.Index);
            }
        }

        /// <summary>
        /// リプレイを初期化します．
        /// </summary>
        public ReplaySelectBase()
            : base(true, true)
        {
            // The row selecter spans LineNum entries; the page selecter below spans PageNum pages
            // and moves horizontally.
            this.indexSelecter = new LinearSelecter(
                this.Input, this.LineNum, 10);

            this.pageSelecter = new LinearSelecter(
                this.Input, this.PageNum, 15, SelectDirection.Horizontal);

            this.LoadReplayHeader();
        }

        /// <summary>
        /// リプレイのヘッダーを読み込みます．
        /// </summary>
        private void LoadReplayHeader()
        {
            // Asks for LineNum * PageNum = 60 headers; Draw and the helpers index this array up to
            // slot 59.
            this.headers = ReplayManager.GetExtraHeaders(this.LineNum * this.PageNum);
        }

        /// <summary>
        /// 指定された行にリプレイが存在するかどうかを判定します．
        /// </summary>
        /// <param name="index">リプレイのインデックスを指定します．</param>
        /// <returns>指定した行にリプレイがあるならばtrue,ないならばfalse</returns>
        protected bool ExistAt(int index)
        {
            return this.headers[index] != null;
        }

        /// <summary>
        /// 指定された行にあるリプレイが有効かどうかを判定します．
        /// </summary>
        /// <param name="index">リプレイのインデックスを指定します．</param>
        /// <returns>リプレイが有効ならtrue</returns>
        protected bool IsValidAt(int index)
        {
            return this.headers[index].IsValid;
        }

        /// <summary>
        /// 指定された行のリプレイを取得します．
        /// </summary>
        /// <param name="index">リプレイのインデックスを指定します．</param>
        /// <returns>ExtraReplayHeaderを返します．</returns>
        protected ExtraReplayHeader HeaderAt(int index)
        {
            return this.headers[index];
        }

        /// <summary>
        /// 戻るときの動作を実装する．
        /// </summary>
        protected abstract void Back();

        /// <summary>
        /// 指定された行でエンターキーが押されたときの動作を実装します．
        /// </summary>
        /// <param name="index">行のインデックスを指定します．</param>
        protected abstract void Select(int index);

        #region Update,Draw

        /// <summary>
        /// 更新する
        /// </summary>
        public override void Update()
        {
            base.Update();

            this.indexSelecter.Update();
            this.pageSelecter.Update();

            if (this.IsAcceptInput())
            {
                if (this.Input.A.JustPush)
                {
                    // The enter sound plays before Select, even if the subclass then ignores the
                    // slot.
                    this.Enter();
                    this.Select(this.SelectedIndex);
                }

                if (this.Input.B.JustPush)
                {
                    this.Cancell();
                    this.Back();
                }
            }
        }

        /// <summary>
        /// 描画する
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            for (int i = 0; i < this.LineNum; i++)
            {
                int index = i + (this.LineNum * this.pageSelecter.Index);
                Vector2 pos = new Vector2(40, 45 + (i * 33));

                // 選択中なら影を写す
                if (i == this.indexSelecter.Index)
                {
                    _.Font.DrawString(FontType.Middle, this.GetLineString(index), pos + new Vector2(-3, 3), TitleEngine.ShadowColor());
                }

                // Rows count as enabled only if the slot exists and is valid; the null test comes
                // first so IsValidAt is never reached on an empty slot.
                _.Font.DrawString(
                    FontType.Middle,
                    this.GetLineString(index),
                    pos,
                    TitleEngine.SelectionColor(i == this.indexSelecter.Index, this.headers[index] != null && this.IsValidAt(index)));

                this.DrawArrow();
            }
        }

        /// <summary>
        /// 1行分の文字列を取得します．
        /// </summary>
        /// <param name="index">行のインデックスを指定します．</param>
        /// <returns>取得された行を表す文字列が返されます.</returns>
        private string GetLineString(int index)
        {
            // Slot numbers are shown one-based and zero-padded to two digits, e.g. slot 4 becomes
            // "05:".
            string str = (index + 1).ToString("00:");

            ExtraReplayHeader header = this.headers[index];
            if (header != null)
            {
                // A header that exists but fails validation gets a fixed label and none of the
                // details below.
                if (!header.IsValid)
                {
                    str += "Invalid Data";
                    return str;
                }

                // Arrival is one-based into the stage names; replays flagged as all-practice use
                // entry 5 instead.
                string stage_name = ObdaDor.Onryo.MessageTable.StageName[header.Arrival - 1];
                if (header.IsPractice == ReplayManager.AllPracticeValue)
                {
                    stage_name = ObdaDor.Onryo.MessageTable.StageName[5];
                }

                // A line reads slot, ship, a space, mode, stage, the 11-character score, the point
                // label and, for any non-zero practice flag, the practice marker.
                str += ObdaDor.Onryo.MessageTable.ShipName[header.ShipType];
                str += " ";
                str += ObdaDor.Onryo.MessageTable.ModeName[header.Mode];
                str += stage_name;
                str += ScoreManager.ScoreToStringFixed(header.Score);
                str += MessageTable.Point;

                if (header.IsPractice != 0)
                {
                    str += MessageTable.Practice;
                }
            }
            else
            {
                str += "No Data";
            }

            return str;
        }
        #endregion
    }
}
