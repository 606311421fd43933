/*
 * Binds a horizontal option list to one property of the global Config through reflection. It
 * starts at the entry matching the property's current value and writes the new value back whenever
 * the selection changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ObdaDor.Onryo.Engine.Status
{
    abstract partial class OptionSelecter<T> : OptionSelecterBase
    {
        const int SelectFreq = 30;

        private ConfigValue<T>[] values;

        private System.Reflection.PropertyInfo bindingProperty;

        private object bindingTarget;

        /// <summary>
        /// Binds the config property named propName on _.Config and starts at its current value.
        /// </summary>
        protected OptionSelecter(string caption, IEnumerable<ConfigValue<T>> items, string propName)
            : base(caption, items.Select(i => i.Key))
        {
            values = items.ToArray();
            bindingTarget = @_.Config;
            bindingProperty = bindingTarget.GetType().GetProperty(propName);
            // The cast unboxes the property value, so the property type must be T or this throws.
            var current = (T)bindingProperty.GetValue(bindingTarget, null);
            // FindIndex returns -1 when no entry equals the current value, and Math.Max then
            // starts at entry 0.
            Index = Math.Max(0, Array.FindIndex(values, v => EqualityComparer<T>.Default.Equals(v.Value, current)));
        }

        public override bool Update()
        {
            bool changed = base.Update();

            if (changed)
            {
                // Config is changed immediately, and persisting it is left to the caller.
                bindingProperty.SetValue(bindingTarget, values[Index].Value, null);
            }

            return changed;
        }
    }
}
