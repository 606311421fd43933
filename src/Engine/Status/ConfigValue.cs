/*
 * Pairs an option's display label with the config value it stands for: OptionSelecter shows Key
 * and writes Value.
 */
namespace ObdaDor.Onryo.Engine.Status
{
    struct ConfigValue<T>
    {
        public readonly string Key;

        public readonly T Value;

        public ConfigValue(string key, T value)
        {
            Key = key;
            Value = value;
        }
    }
}
