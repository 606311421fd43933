/*
 * Title-screen window listing achievements in a grid of four per row, ordered by number. The
 * selected achievement's name, comment and unlock date are shown at the top. A PlaneSelecter holds
 * the selection. Update moves the selection, handles confirm (opening a score result window) and
 * cancel, and recomputes the first visible row. Draw paints a translucent panel, the grid from
 * that row on, and the details. Selection and grid position are matched to achievement numbers, so
 * the code relies on numbers running consecutively from 1.
 */
using ObdaDor.Onryo.Chara;

namespace ObdaDor.Onryo.Engine.Status
{
    using System;
    using System.Linq;
    using Masa.Util;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using ObdaDor.Onryo.Engine.Data;

    /// <summary>
    /// 取得した実績の情報を一覧するウィンドウです．
    /// </summary>
    public class AchievementWindow : StatusWindowBase, IDisposable
    {
        /// <summary>
        /// 番号順に並べた実績の一覧を取得します．
        /// </summary>
        private readonly Achievement[] achievements;

        /// <summary>
        /// レンダーターゲットを取得もしくは設定を行います．
        /// </summary>
        private RenderTarget2D window;

        /// <summary>
        /// 開始する行を取得もしくは設定を行います
        /// </summary>
        private int startLine;
        
        /// <summary>
        /// Tracks the zero-based selection over all achievements, laid out LineLength per row and
        /// moving horizontally.
        /// </summary>
        private PlaneSelecter Selecter;

        /// <summary>
        /// 選択中の実績の番号を取得します．
        /// </summary>
        private int NowIndex
        {
            get
            {
                // Converts the zero-based selecter index to the one-based achievement number that
                // Draw and SelectedItem compare against.
                return this.Selecter.Index + 1;
            }
        }

        /// <summary>
        /// 一列の数を表す値を取得もしくは設定を行います．
        /// </summary>
        private const int LineLength = 4;

        /// <summary>
        /// 実績一覧のウィンドウを初期化します．
        /// </summary>
        public AchievementWindow()
            : base(true, true)
        {
            // Sorting by number lines the array order up with the selecter index and the grid
            // rows.
            this.achievements = _.Achievements.Items.OrderBy(i => i.Number).ToArray();

            this.Selecter = new PlaneSelecter(
                this.Input, this.achievements.Count(), TitleEngine.InputLoopTime, TitleEngine.InputLoopBeginTime, LineLength, SelectDirection.Horizontal);

            this.MakeWindow();
        }

        /// <summary>
        /// 窓を作成します．
        /// </summary>
        private void MakeWindow()
        {
            // A 640 by 100 panel is cleared to opaque grey once; Draw later shows it at half alpha
            // behind the detail text.
            this.window = new RenderTarget2D(_.Graphic.Device, 640, 100);
            _.Graphic.SetRenderTarget(this.window);
            _.Graphic.ClearTarget(new Color(0.5f, 0.5f, 0.5f, 1.0f));
            _.Graphic.SetRenderTarget(null);
        }

        #region Update,Draw

        /// <summary>
        ///  ウィンドウの更新を行います
        /// </summary>
        public override void Update()
        {
            base.Update();

            this.Selecter.Update();

            // Inputs are ignored until the base counter has passed the title engine's wait time.
            if (this.IsAcceptInput())
            {
                if (this.Input.A.JustPush)
                {
                    // Going back first and then adding the score result window means the new
                    // window follows this one's removal; the render target is released because
                    // this window is finished.
                    this.Close();
                    _.Title.Add(new ScoreResultWindow());
                    this.Enter();
                    this.Dispose();
                }

                if (this.Input.B.JustPush)
                {
                    this.Cancell();
                    this.Close();
                    this.Dispose();
                }
            }

            // 開始する行の更新処理
            this.startLine = Math.Max(0, this.Selecter.Index / LineLength - 5);
        }

        /// <summary>
        /// ウィンドウの描画処理
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            // 窓を描画
            _.Sprite.Draw(this.window, Vector2.Zero, new Color(1f, 1f, 1f, 0.5f));
            int line_count = 0;
            int element_count = 0;
            // Rows are grouped by (Number - 1) / 4 and the first startLine rows are skipped, where
            // startLine = max(0, selected row - 5); e.g. index 27 is row 6, so one row is skipped
            // and the selection lands on the sixth visible line at y = 370.
            foreach (var row in
                this.achievements.GroupBy(a => ((a.Number - 1) / LineLength)).Skip(this.startLine))
            {
                element_count = 0;
                foreach (var achievement in row)
                {
                    Color c = TitleEngine.SelectionColor(this.NowIndex == achievement.Number, achievement.Unlocked);
                    // Four columns 152 units apart starting at x = 16, and rows 50 units apart
                    // starting at y = 120.
                    Vector2 pos = new Vector2(element_count * 152 + 16, line_count * 50 + 120);

                    string text = this.ClampString(achievement.Name);

                    // The selected entry first gets a shadow offset by (-3, 3), drawn beneath the
                    // main text.
                    if (this.NowIndex == achievement.Number)
                    {
                        _.Font.DrawString(
                            FontType.Middle, text, pos + new Vector2(-3, 3), TitleEngine.ShadowColor());
                    }

                    _.Font.DrawString(FontType.Middle, text, pos, c);
                    element_count++;
                }

                line_count++;
            }

            // 選択中の実績の詳細を描画
            { 
                Achievement selected = this.SelectedItem();

                _.Font.DrawString(
                    FontType.Middle,
                    selected.Number + "番 " + selected.Name + "\n" + selected.Comment,
                    new Vector2(20, 20),
                    Color.Black);

                if (selected.Unlocked)
                {
                    // The unlock date is shown only for unlocked achievements, right-aligned at x
                    // = 620.
                    _.Font.DrawStringRight(FontType.Middle, selected.UnlockDate.ToString(), new Vector2(620, 20), Color.Black);
                }

                this.DrawArrow();
                this.Title.DrawInformationText(this);
            }
        }

        /// <summary>
        /// 選択している Achievement を返します
        /// </summary>
        private Achievement SelectedItem()
        {
            // First throws if no achievement carries the selected number.
            return this.achievements.First(a => a.Number == this.NowIndex);
        }

        #endregion
        /// <summary>
        /// Releases the render target made in MakeWindow; Update calls it when the window closes by
        /// either button.
        /// </summary>
        public void Dispose()
        {
            this.window.Dispose();
        }

        /// <summary>
        /// 大きな文字列を縮めます
        /// </summary>
        private string ClampString(string name)
        {
            // Names of up to five characters are kept; longer ones keep four characters plus
            // "...", so a six-character name becomes seven characters.
            if (name.Length <= 5)
            {
                return name;
            }

            return name.Substring(0, 4) + "...";
        }
    }
}
