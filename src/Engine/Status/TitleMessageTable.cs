/*
 * Maps each title-menu window type to the help text shown for it. A separate position-indexed pair
 * of strings covers the posting prompt; a window type missing from this table has no text.
 */
using System;
using System.Collections.Generic;

namespace ObdaDor.Onryo.Engine.Status
{
    static class TitleMessageTable
    {
        public static readonly Dictionary<Type, string> Informations = new Dictionary<Type, string>
        {
            { typeof(MainTitle),"攻撃ボタン:決定" }, //メインタイトル
            { typeof(ShipSelect),"攻撃ボタン:ゲーム開始 ボムボタン:タイトルに戻る" }, //難易度 & 機体選択
            { typeof(ScoreResultWindow),"攻撃ボタン:実績画面 ボムボタン:タイトルに戻る" }, //スコアメニュー
            { typeof(ReplaySaveWindow),"攻撃ボタン:リプレイ保存 ボムボタン:保存しないでタイトルへ" }, //リプレイ保存確認
            { typeof(ReplaySelectWindow),"攻撃ボタン:リプレイ再生 ボムボタン:タイトルに戻る" }, //リプレイ選択
            { typeof(AchievementWindow),"攻撃ボタン:スコア画面 ボムボタン:タイトルに戻る" }, //実績
            { typeof(ConfigWindow),"上下:項目変更 左右:設定変更 ボムボタン:タイトルに戻る" },//設定
            { typeof(PadConfigWindow),"操作に割り当てるボタンを押してください" }, //操作設定
            { typeof(PracticeWindow), "上下:項目変更 左右:設定変更 攻撃ボタン:開始 ボムボタン:戻る"} //練習モード
        };

        /// <summary>
        /// Indexed by position rather than by type: in entry 0 the two buttons differ, while in
        /// entry 1 both return to the title.
        /// </summary>
        public static readonly string[] TwitterInformations = new string[] {
            "攻撃ボタン:決定 ボムボタン:タイトルに戻る","攻撃ボタン:タイトルに戻る ボムボタン:タイトルに戻る"
        };
    }
}
