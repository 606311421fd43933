using System;

namespace ObdaDor.Onryo.Engine.Status
{
    abstract partial class OptionSelecter<T> : OptionSelecterBase
    {
        const int SelectFreq = 30;

        private ConfigValue<T>[] values;

        private System.Reflection.PropertyInfo bindingValue;

        private object bindingTarget;

        /// <summary>
        /// Writes the chosen value into the bound config property by reflection only when the
        /// selection changed.
        /// </summary>
        public override bool Update()
        {
            bool r = base.Update();

            if (r)
            {
                // values and Index must share order, so each label lines up with its value.
                bindingValue.SetValue(bindingTarget, values[Index].Value, null);
            }

            return r;
        }
    }
}
