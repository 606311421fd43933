/*
 * Shows the settings screen. Row 0 opens pad configuration, and each later row is an
 * OptionSelecterBase that edits one Config property. A vertical LinearSelecter picks the row, and
 * only the selected option receives Update, so left and right change just that setting. The
 * selectors write into Config as they change. B then saves Config, reapplies audio volume and
 * closes the window.
 */
using System;
using Masa.Util.Input;
using Microsoft.Xna.Framework;
using Masa.Util;

namespace ObdaDor.Onryo.Engine.Status
{
    public class ConfigWindow : StatusWindowBase
    {
        //Static
        public static string[] ButtonNames = new string[] { "攻撃", "ボム", "呪殺", "連射", "ポーズ", "完了" };

        LinearSelecter mainSelecter;

        OptionSelecterBase[] optionSelecter;

        public ConfigWindow()
            : base(true, true)
        {
            var boolData = new string[] { "あり", "なし" };

            // The array order is the row order below the pad row. Each EnumOptionSelecter's last
            // argument names a Config property that OptionSelecter reads and writes by reflection,
            // so a name with no matching property makes GetProperty return null and construction
            // fail.
            optionSelecter = 
            new OptionSelecterBase[] {
                new EnumOptionSelecter<Config.FPSMode>("描画頻度", Config.FPSData.FPSItems, "FPS"),
                new BoolOptionSelecter("当たり判定表示", boolData, "ShowHitRect"),
                new EnumOptionSelecter<Config.DigitalValue>("効果音音量", Config.ValueData.ValueItems, "VolumeSE"),
                new EnumOptionSelecter<Config.DigitalValue>("BGM音量", Config.ValueData.ValueItems, "VolumeBGM"),
                new EnumOptionSelecter<Config.EffectMode>("エフェクトの質", Config.EffectData.EffectItems, "Effect"),
                new BoolOptionSelecter("敵弾の装飾", boolData, "BulletAura"),
                new BoolOptionSelecter("霊力取得エフェクト", boolData, "SpiritEffect"),
                new BoolOptionSelecter("出血エフェクト", boolData, "BloodEffect"),
                new EnumOptionSelecter<Config.FPSMode>("背景描画頻度", Config.FPSData.FPSItems, "BackGroundFPS"),
                new EnumOptionSelecter<Config.DigitalValue>("背景明度", Config.ValueData.ValueItems, "Brightness"),
                new EnumOptionSelecter<Config.BackGroundMode>("背景の質", Config.BackGroundData.BackGroundItems, "BackGround"),
                new BoolOptionSelecter("背景演出を控える",new string[]{"有効","無効"}, "BackGroundParticleHide"),

                new EnumOptionSelecter<Config.TwitterAfterPlayType>("プレイ後の投稿", Config.TwitterAfterPlayData.TwitterAfterPlayItems, "TwitterAfterPlay"),
                new EnumOptionSelecter<Config.TwitterAchieveType>("実績解除時の投稿", Config.TwitterAchieveData.TwitterAchieveItems, "TwitterAchieve"),
            };

            // One extra entry is made for the pad configuration row at index 0, so row n edits
            // optionSelecter[n - 1].
            mainSelecter = new LinearSelecter(Input, optionSelecter.Length + 1, TitleEngine.InputLoopTime, TitleEngine.InputLoopBeginTime, SelectDirection.Portrait);
        }

        public override void Update()
        {
            base.Update();

            mainSelecter.Update();

            if (mainSelecter.Index != 0)
            {
                // Only the highlighted option is updated, so horizontal input never changes rows
                // that are not selected.
                optionSelecter[mainSelecter.Index - 1].Update();
            }

            if (IsAcceptInput() && mainSelecter.Index == 0)
            {
                if (Input.A.JustPush)
                {
                    // Pad configuration opens as a child window of this one.
                    AddChild(new PadConfigWindow());

                    this.Enter();
                }
            }

            if (Input.B.JustPush && IsAcceptInput())
            {
                // Saving happens only on leaving, since the selectors have already written their
                // values into Config. Volume is reapplied so new sound settings take effect.
                @_.Config.Save();

                @_.Audio.SetVolume();

                this.Close();

                this.Cancell();
            }
        }

        public override void Draw()
        {
            base.Draw();
            Func<int, Color> c = (it) => TitleEngine.SelectionColor(mainSelecter.Index == it, true);
            DrawString("操作設定", 0, 30, c(0));
            for (int i = 0; i < optionSelecter.Length; i++)
            {
                DrawString(optionSelecter[i].Caption, i + 1, 30, c(i + 1));
                // Each value is drawn at x=360 on its caption's row, showing the label of the
                // option's current index.
                DrawString(optionSelecter[i].Item[optionSelecter[i].Index], i + 1, 360, c(i + 1));
            }
            DrawArrow();
            Title.DrawInformationText(this);
        }

        //Method
        private void DrawString(string txt, int line, float x, Color color)
        {
            @_.Font.DrawString(FontType.Config, txt, new Vector2(x, line * 30 + 10), color);
        }
    }
}
