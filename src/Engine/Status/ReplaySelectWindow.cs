/*
 * Concrete replay list on the title screen. Back returns to the previous title window. Selecting
 * an existing, valid slot records this window on the title engine and starts a game from that
 * slot's replay file. Draw adds the information text after the base list.
 */
namespace ObdaDor.Onryo.Engine.Status
{
    using Microsoft.Xna.Framework;

    /// <summary>
    /// リプレイを選択できるウィンドウです．
    /// </summary>
    public class ReplaySelectWindow : ReplaySelectBase
    {

        /// <summary>
        /// 戻るときの動作を実装します．
        /// </summary>
        protected override void Back()
        {
            _.Title.Back();
        }

        /// <summary>
        /// 選択した行のリプレイを再生します．
        /// </summary>
        /// <param name="index">行のインデックスを指定します．</param>
        protected override void Select(int index)
        {
            // Empty or invalid slots do nothing here, though the base class has already played the
            // enter sound.
            if (this.ExistAt(index) && this.IsValidAt(index))
            {
                // The title engine keeps this window alongside starting the game from the slot's
                // replay file.
                this.Title.ReplayWindow = this;
                this.Title.StartGame(new GameStartData(ReplayManager.GetFileName(index)));
            }
        }

        #region Update,Draw

        /// <summary>
        /// 描画
        /// </summary>
        public override void Draw()
        {
            base.Draw();
            this.Title.DrawInformationText(this);
        }
        #endregion
    }
}
