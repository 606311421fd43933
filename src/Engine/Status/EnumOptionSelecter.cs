/*
 * Adapts a list of enum config entries into an option selector, in list order. Each entry's
 * Display becomes the label and its Id the value written to Config.
 */
using System.Collections.Generic;
using System.Linq;

namespace ObdaDor.Onryo.Engine.Status
{
    class EnumOptionSelecter<T> : OptionSelecter<T>
    {
        public EnumOptionSelecter(string caption, IEnumerable<Config.EnumDataBase<T>> items, string propName)
            : base(caption, items.Select(i => new ConfigValue<T>(i.Display, i.Id)), propName)
        {
        }
    }
}
