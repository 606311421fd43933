/*
 * Starts attract-mode playback of a randomly chosen valid replay, and reports when any input
 * should interrupt it.
 */
using System;
using System.Linq;
using Masa.Util.Input;
using ObdaDor.Onryo.Engine.Status;

namespace ObdaDor.Onryo.Engine
{
    public static class DemoPlayer
    {
        public static bool Begin()
        {
            // Invalid replays are filtered out first; if none remain, Begin returns false and
            // nothing starts.
            var list = ReplayManager.EnumerateReplay().Where(i => ReplayManager.IsValidItem(i)).ToArray();

            if (!list.Any())
            {
                return false;
            }

            Random rand = new Random();

            // Sorting by a fresh random key per element and taking the first gives a random pick
            // among the valid replays.
            BeginPlay(list.OrderBy(s => rand.NextDouble()).First());

            return true;
        }

        public static bool BreakInput()
        {
            // True on the frame any control is newly pressed.
            return @_.Input.ControlState.Inputs.Any(b => b.JustPush);
        }

        static void BeginPlay(int index)
        {
            @_.Title.StartGame(new GameStartData(ReplayManager.GetFileName(index)));
        }

        static void BeginPlay(string name)
        {
            @_.Title.StartGame(new GameStartData(name));
        }
    }
}
