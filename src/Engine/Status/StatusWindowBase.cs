/*
 * Base for title-screen menu windows. It keeps a frame counter that Update advances and exposes
 * the title engine's input. Input is held back until the counter passes TitleEngine.InputWaitTime.
 * It also wraps navigation (adding a child window, going back) and the menu sounds. Draw paints
 * the shared background, so subclasses call base.Update and base.Draw before their own work. The
 * constructor flags choose which selection arrows DrawArrow shows.
 */
using ObdaDor.Onryo.Chara;
using ObdaDor.Onryo.Engine.Data;

namespace ObdaDor.Onryo.Engine.Status
{
    using Masa.Util;
    using Masa.Util.Input;

    /// <summary>
    /// ステータスウィンドウのベースクラスです．
    /// </summary>
    public abstract class StatusWindowBase
    {
        /// <summary>
        /// カウンタの値を取得もしくは設定を行います．
        /// </summary>
        protected int Count { get; private set; }

        /// <summary>
        /// TitleEngineを取得もしくは設定を行います．
        /// </summary>
        protected TitleEngine Title
        {
            get
            {
                return _.Title;
            }
        }

        /// <summary>
        /// 入力を取得もしくは設定を行います．
        /// </summary>
        protected ControlState Input
        {
            get
            {
                return this.Title.Input;
            }
        }

        /// <summary>
        /// ステータスウィンドウのベースクラスを初期化する
        /// </summary>
        public StatusWindowBase(bool selectHorizontal, bool selectVertical)
        {
            this.horizontal = selectHorizontal;
            this.vertical = selectVertical;
        }

        /// <summary>
        /// キーの入力を受け付けるかを返します．
        /// </summary>
        /// <returns>boolを返します</returns>
        protected bool IsAcceptInput()
        {
            // Count starts at 0 and rises once per Update, so the first InputWaitTime updates
            // after a window opens ignore input.
            return this.Count > TitleEngine.InputWaitTime;
        }

        /// <summary>
        ///  ウィンドウの更新を行う
        /// </summary>
        /// <remarks>
        /// 本クラスの更新処理ではカウンタを増やす処理しかない
        /// </remarks>
        public virtual void Update()
        {
            this.Count++;
        }

        /// <summary>
        /// 子ウィンドウを追加します．
        /// </summary>
        /// <param name="window">子ウィンドウのウィンドウ要素を指定します．</param>
        protected void AddChild(StatusWindowBase window)
        {
            this.Title.Add(window);
            // Resets this window's own counter, so the input wait applies again when it becomes
            // active after the child closes.
            this.Count = 0;
        }

        /// <summary>
        /// ウィンドウを描画する
        /// </summary>
        public virtual void Draw()
        {
            this.Title.DrawBackGround();
        }

        /// <summary>
        /// このステータスウィンドウを閉じて、親ウィンドウに戻る処理
        /// </summary>
        protected void Close()
        {
            // Only asks the title engine to go back; disposing any resources is left to the
            // subclass.
            this.Title.Back();
        }

        /// <summary>
        /// アクティブな子ウィンドウが閉じたときに実行されます．
        /// </summary>
        public virtual void OnActive()
        {
        }

        /// <summary>
        /// 指示決定音を鳴らします．
        /// </summary>
        protected void Enter()
        {
            _.Audio.Play(SoundEffect.MenuEnter);
        }

        /// <summary>
        /// 指示キャンセル音を鳴らします．
        /// </summary>
        protected void Cancell()
        {
            _.Audio.Play(SoundEffect.MenuCancell);
        }

        /// <summary>
        /// 選択を表す矢印を描画します．
        /// </summary>
        protected void DrawArrow()
        {
            // Passes the constructor's flags so the title engine draws horizontal and/or vertical
            // arrows.
            this.Title.DrawArrow(horizontal, vertical);
        }

        /// <summary>
        /// 水平方向の矢印を描画するかを表す値を取得もしくは設定を行います
        /// </summary>
        private bool horizontal;

        /// <summary>
        /// 垂直方向の矢印を描画するかを表す値を取得もしくは設定を行います
        /// </summary>
        private bool vertical;
    }
}
