/*
 * Makes a horizontal LinearSelecter over a list of labels, driven by the title input, and keeps
 * the caption and labels for drawing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Masa.Util.Input;

namespace ObdaDor.Onryo.Engine.Status
{
    abstract class OptionSelecterBase : Masa.Util.LinearSelecter
    {
        const int SelectFrq = 30;

        public readonly string[] Item;

        public readonly string Caption;

        public OptionSelecterBase(string caption, IEnumerable<string> items)
            : base(@_.Title.Input, items.Count(), SelectFrq, Masa.Util.SelectDirection.Landscape)
        {
            Caption = caption;

            // Item order matches the selector index, so Item[Index] is the label of the current
            // choice.
            Item = items.ToArray();
        }
    }
}
