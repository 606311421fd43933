/*
 * Lets the player set up a practice run as a vertical list of rows, each row a horizontal selector
 * whose entries are actions that write one setting field. On the A button the current action of
 * every row is run, filling ship, difficulty, stage and the four rank values, and those fields are
 * then passed in a GameStartData to the title's StartGame. Draw lays out the row labels and, for
 * each row, the current choice flanked by its two wrapping neighbours.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Masa.Util;
using Masa.Util.Input;


namespace ObdaDor.Onryo.Engine.Status {
    public class PracticeWindow : StatusWindowBase{
        ItemSelecter<string, ItemSelecter<string, Action>> mainSelecter;
        /// <summary>
        /// Seven row selectors in the order ship, difficulty, stage, then the four rank rows;
        /// Update runs their selected actions in this order.
        /// </summary>
        ItemSelecter<string, Action>[] childSelecter;

        ShipType shipType;
        Difficulty difficulty;
        int stage;
        double rankVel;
        double rankNum;
        double rankWidth;
        double rankPace;

        public PracticeWindow()
            : base(true, true) {

            var selectShip = new string[3] { "将門", "七死", "道真" }.Zip(new ShipType[3] { ShipType.Masakado, ShipType.Nanashi, ShipType.Michizane }, (n, t) => new Tuple<string, Action>(n, () => shipType = t));
            var selectDifficulty = new string[2] { "本編", "末法編" }.Zip(new Difficulty[2] { Difficulty.Normal, Difficulty.Extreme }, (n, d) => new Tuple<string, Action>(n, () => difficulty = d));
            // Without the MappoUnlock flag only the first difficulty entry is offered.
            if (!@_.History.MappoUnlock.IsOpened) selectDifficulty = selectDifficulty.Take(1);

            var selectStage = new string[5] { "第壱幕", "第弐幕", "第参幕", "第四幕", "全編" }
                .Zip(new int[5] { 1, 2, 3, 4, -1 }, (n, s) => new Tuple<string, Action>(n, () => stage = s));
            // Unless CustomUnlock is open, the stage list is cut to one more than the number of
            // opened stage practice unlocks; with two opened, the first three entries remain.
            if (!@_.History.CustomUnlock.IsOpened) selectStage = selectStage.Take(@_.History.StagePracticeUnlock.Count(i => i.IsOpened) + 1);

            Func<Action<double>, IEnumerable<Tuple<string, Action>>> defRank = act => new Tuple<string, Action>[1] 
                { new Tuple<string, Action>("標準", () => act(double.NaN))};
            // Every rank row starts with a default entry that writes NaN; with CustomUnlock open
            // it also gets entries labelled 0 to 4 that write i * 0.02, so choosing "3" sets 0.06.
            Func<Action<double>, IEnumerable<Tuple<string, Action>>> selectRank =
                @_.History.CustomUnlock.IsOpened ? (Func<Action<double>, IEnumerable<Tuple<string, Action>>>)(act => 
                    defRank(act).Concat(Enumerable.Range(0, 5).Select(i => new Tuple<string, Action>(i.ToString(), () => act(i * 0.02))))) : defRank;
            childSelecter = new IEnumerable<Tuple<string, Action>>[]{
                selectShip, selectDifficulty, selectStage, selectRank(i => rankVel = i), selectRank(i => rankNum = i), 
                selectRank(i => rankWidth = i), selectRank(i => rankPace = i)}.Select(i => new ItemSelecter<string, Action>(Input, i, TitleEngine.InputLoopTime, TitleEngine.InputLoopBeginTime, SelectDirection.Horizontal)).ToArray();
            mainSelecter = new ItemSelecter<string, ItemSelecter<string, Action>>(Input, childSelecter.Zip(new string[]
                { "自機", "モード", "ステージ", "弾速ランク", "弾数ランク", "弾幅ランク", "周期ランク" }, (s, n) => new Tuple<string, ItemSelecter<string, Action>>(n, s)),
                    TitleEngine.InputLoopTime, TitleEngine.InputLoopTime, SelectDirection.Vertical);
        }

        public override void Update() {
            base.Update();

            if (IsAcceptInput()) {
                if (Input.A.JustPush) {
                    // The selected actions must run before GameStartData is built, since until
                    // then the fields hold only their defaults.
                    foreach (var i in childSelecter) i.SelectedItem.Item2();
                    Title.PracticeWindow = this;
                    Enter();
                    @_.Title.StartGame(new GameStartData(shipType, difficulty, stage, new RankParams(rankVel, rankNum, rankWidth, rankPace)));
                }
                if (Input.B.JustPush) {
                    this.Close();
                    this.Cancell();
                }
            }

            // The main selector moves between rows; only the row now selected then takes
            // horizontal input.
            mainSelecter.Update();
            mainSelecter.SelectedItem.Item2.Update();
        }

        public override void Draw() {
            base.Draw();

            // Row 0 sits at y 30 and each row is 60 pixels lower, so row 3 is at 210.
            Func<int, float> toY = row => row * 60f + 30;

            var labelRows = mainSelecter.EnumrateKeys().Select((item, index) => new { item, index });
            var font = FontType.Practice;
            foreach (var v in labelRows) @_.Font.DrawString(font, v.item.Item, new Vector2(30, toY(v.index)), TitleEngine.SelectionColor(false, v.item.Selected));
            var optionRows = mainSelecter.EnumrateValues().Select((subSelecter, index) => new { subSelecter, index });
            foreach (var v in optionRows) {
                var y = toY(v.index);
                var sub = v.subSelecter.Item;

                var x = 360;
                @_.Font.DrawString(font, sub.SelectedItem.Item1, new Vector2(x, y), TitleEngine.SelectionColor(true, v.subSelecter.Selected));

                foreach (var side in new int[] { -1, 1 }) {
                    @_.Font.DrawString(font,
                        sub.EnumrateKeys().ElementAt(MathUtil.PositiveMod(sub.Index + side, sub.OptionCount)).Item,
                        new Vector2(x + 120 * side, y), TitleEngine.SelectionColor(false, v.subSelecter.Selected));
                }
            }
                
            DrawArrow();

            @_.Title.DrawInformationText(this);
        }
    }
}
