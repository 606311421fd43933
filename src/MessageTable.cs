/*
 * Holds fixed Japanese display strings, grouped in arrays that callers index by position.
 */
namespace ObdaDor.Onryo
{
    public static class MessageTable
    {
        /// <summary>
        /// Entries 0 to 5 are the prompt, the yes and no answers, and the in-progress, success and
        /// failure states of posting play results.
        /// </summary>
        public static readonly string[] TwitterMessage = new string[] 
        {
            "プレイ結果をTwitterに投稿しますか?",
            "はい",
            "いいえ",
            "投稿中です...",
            "投稿成功",
            "投稿失敗"
        };

        /// <summary>
        /// Three names, in the same order as the three ships that ScoreResultWindow's selector
        /// indexes.
        /// </summary>
        public static readonly string[] ShipName = new string[] 
        {
            "将門",
            "七死",
            "道真"
        };

        public static readonly string[] StageName = new string[] 
        {
            "第壱幕",
            "第弐幕",
            "第参幕",
            "第四幕",
            "ALL",
            "全編"
        };

        /// <summary>
        /// Two entries, matching the labels ScoreResultWindow draws for difficulty indices 0 and 1.
        /// </summary>
        public static readonly string[] ModeName = new string[] 
        {
            "本編",
            "末法"
        };

        public static readonly string Practice = "練習";

        public static readonly string Point = "点";

        public static readonly string ReplaySaveMessage = "リプレイの保存先を選択して下さい";

        public static readonly string[] NotificationMessages = 
        {
            "『末法編』が開放されました。\nこの世の地獄をご覧ください。",
            "『お好み編』が開放されました。\nあなただけの末法をどうぞ。"
        };
    }
}
