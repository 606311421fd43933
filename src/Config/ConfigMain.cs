/*
 * Holds the game's user settings and saves them to config.xml through reflection. Save writes
 * every public property tagged with ConfigSave as a child element of the root, named after the
 * property and holding its text value. Load reads each one back by the same name: ints and bools
 * are parsed directly, and any other type goes through Enum.Parse. Pad and keyboard bindings live
 * in two arrays indexed by ButtonType and are exposed as PadButtonN and KeyButtonN properties, so
 * the same reflection pass saves them. A missing or unreadable file falls back to SetDefault.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Masa.Util.Input;

using ObdaDor.Onryo.Engine.Graphic;
using Masa.Util;
using System.Reflection;
using Microsoft.Xna.Framework.Input;
using ObdaDor.Onryo.Engine.Status;
using Microsoft.Xna.Framework.Audio;

namespace Config
{
    /// <summary>
    /// GetItems looks for this marker, and tagging a public property with it is all Save and Load
    /// need to include it. The property name is the XML element name, so renaming a tagged property
    /// makes older files fail to load and fall back to defaults.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    class ConfigSaveAttribute : Attribute
    {
        public ConfigSaveAttribute() { }
    }

    public class ConfigManager
    {
        public const string ConfigFileName="config.xml";
        public const string ConfigRootName = "root";

        public const string TwitterConfigFileName = "twitter.xml";

        /// <summary>
        /// Each array has one slot per ButtonType value, indexed by casting the enum to int. Pad
        /// slots hold codes from PadConfig.ButtonToInt, and key slots hold Keys values cast to int.
        /// </summary>
        public int[] PadButtons;
        public int[] KeyButtons;

        /// <summary>
        /// Count of ButtonType names, used as the length of both binding arrays. Indexing by
        /// (int)ButtonType relies on every value lying in 0 to ButtonNumber - 1.
        /// </summary>
        private readonly int ButtonNumber;

        [ConfigSave]
        public bool IsWindowMode { get; set; }

        [ConfigSave]
        public bool ForceFPS { get; set; }

        [ConfigSave]
        public bool ShowHitRect { get; set; }

        [ConfigSave]
        public DigitalValue VolumeSE { get; set; }
        [ConfigSave]
        public DigitalValue VolumeBGM { get; set; }

        [ConfigSave]
        public FPSMode FPS { get; set; }
        [ConfigSave]
        public EffectMode Effect { get; set; }

        [ConfigSave]
        public bool BulletAura { get; set; }

        [ConfigSave]
        public bool SpiritEffect { get; set; }

        [ConfigSave]
        public bool BloodEffect { get; set; }

        [ConfigSave]
        public bool BackGroundParticleHide { get; set; }


        [ConfigSave]
        public BackGroundMode BackGround { get; set; }

        [ConfigSave]
        public FPSMode BackGroundFPS { get; set; }

        [ConfigSave]
        public DigitalValue Brightness { get; set; }

        [ConfigSave]
        public int LeverDead { get; set; }

        [ConfigSave]
        public TwitterAfterPlayType TwitterAfterPlay { get; set; }

        [ConfigSave]
        public TwitterAchieveType TwitterAchieve { get; set; }

        [ConfigSave]
        public TwitterAchieveType TwitterBoot { get; set; }

        [ConfigSave]
        public TextureFilterMode TextureFilter { get; set; }

        /// <summary>
        /// Each PadButtonN and KeyButtonN property is a view onto one array slot, so reflection can
        /// save and load bindings as plain ints. N follows the order Attack, Bomb, Near, Auto,
        /// Pause.
        /// </summary>
        [ConfigSave]
        public int PadButton1
        {
            get { return PadButtons[(int)ButtonType.Attack]; }
            set { PadButtons[(int)ButtonType.Attack] = value; }
        }
        [ConfigSave]
        public int PadButton2
        {
            get { return PadButtons[(int)ButtonType.Bomb]; }
            set { PadButtons[(int)ButtonType.Bomb] = value; }
        }
        [ConfigSave]
        public int PadButton3
        {
            get { return PadButtons[(int)ButtonType.Near]; }
            set { PadButtons[(int)ButtonType.Near] = value; }
        }
        [ConfigSave]
        public int PadButton4
        {
            get { return PadButtons[(int)ButtonType.Auto]; }
            set { PadButtons[(int)ButtonType.Auto] = value; }
        }
        [ConfigSave]
        public int PadButton5
        {
            get { return PadButtons[(int)ButtonType.Pause]; }
            set { PadButtons[(int)ButtonType.Pause] = value; }
        }
        [ConfigSave]
        public int KeyButton1
        {
            get { return KeyButtons[(int)ButtonType.Attack]; }
            set { KeyButtons[(int)ButtonType.Attack] = value; }
        }
        [ConfigSave]
        public int KeyButton2
        {
            get { return KeyButtons[(int)ButtonType.Bomb]; }
            set { KeyButtons[(int)ButtonType.Bomb] = value; }
        }
        [ConfigSave]
        public int KeyButton3
        {
            get { return KeyButtons[(int)ButtonType.Near]; }
            set { KeyButtons[(int)ButtonType.Near] = value; }
        }
        [ConfigSave]
        public int KeyButton4
        {
            get { return KeyButtons[(int)ButtonType.Auto]; }
            set { KeyButtons[(int)ButtonType.Auto] = value; }
        }
        [ConfigSave]
        public int KeyButton5
        {
            get { return KeyButtons[(int)ButtonType.Pause]; }
            set { KeyButtons[(int)ButtonType.Pause] = value; }
        }

        private Action<int> updateButtonAction;

        public ConfigManager()
            : this(null)
        { }

        /// <summary>
        /// Both arrays are allocated here, so the button properties can be read or written right
        /// after construction. Their entries stay 0 until SetDefault or Load fills them.
        /// </summary>
        public ConfigManager(Action<int> updateButton)
        {
            ButtonNumber = Enum.GetNames(typeof(ButtonType)).Count();
            PadButtons = new int[ButtonNumber];
            KeyButtons = new int[ButtonNumber];

            updateButtonAction = updateButton;
        }

        /// <summary>
        /// Writes a config.xml that holds only default values, overwriting any existing file.
        /// </summary>
        public static void MakeDefaultConfig()
        {
            var m = new ConfigManager();
            m.SetDefault();
            m.Save();
        }

        /// <summary>
        /// Five of the seven arguments come from the configurable bindings. The fifth and seventh
        /// are fixed (-1 here, Enter and F1 in GetKeyboardConfig), so those slots cannot be rebound
        /// through this class.
        /// </summary>
        public PadConfig GetPadConfig()
        {
            return new PadConfig(
                PadButton1, PadButton2, PadButton3, PadButton4, -1, PadButton5, -1);
        }
        public KeyboardConfig GetKeyboardConfig()
        {
            return new KeyboardConfig(
                KeyButton1, KeyButton2, KeyButton3, KeyButton4, (int)Keys.Enter, KeyButton5, (int)Keys.F1);
        }


        /// <summary>
        /// Assigns defaults to every saved property except ShowHitRect and BackGroundFPS, which
        /// keep the value they already had. Load also calls this after a failed read, so those two
        /// are the only properties that keep values loaded before the failure.
        /// </summary>
        public void SetDefault()
        {
            IsWindowMode = true;
            VolumeSE = DigitalValue.Val100;
            VolumeBGM = DigitalValue.Val100;

            FPS = FPSMode.Sixty;
            Effect = EffectMode.Heavy;

            BackGround = BackGroundMode.Heavy;
            BackGroundParticleHide = false;

            Brightness = DigitalValue.Val75;

            LeverDead = 200;
            SetButton(ButtonType.Attack, Buttons.A);
            SetButton(ButtonType.Bomb, Buttons.B);
            SetButton(ButtonType.Near, Buttons.X);
            SetButton(ButtonType.Auto, Buttons.Y);
            SetButton(ButtonType.Pause, Buttons.Start);


            SetKey(ButtonType.Attack, Keys.Z);
            SetKey(ButtonType.Bomb, Keys.X);
            SetKey(ButtonType.Near, Keys.C);
            SetKey(ButtonType.Auto, Keys.LeftShift);
            SetKey(ButtonType.Pause, Keys.Escape);

            TwitterAfterPlay = TwitterAfterPlayType.Not;
            TwitterAchieve = TwitterAchieveType.Not;
            TwitterBoot = TwitterAchieveType.Not;

            ForceFPS = false;
            BulletAura = true;
            SpiritEffect = true;
            BloodEffect = true;
            TextureFilter = TextureFilterMode.Anisotropic;
        }


        /// <summary>
        /// Type.GetProperties returns public properties in no fixed order, so element order in the
        /// saved file may vary. Load looks elements up by name, so the order does not affect
        /// reading them back.
        /// </summary>
        private IEnumerable<PropertyInfo> GetItems()
        {
            return
                from i in typeof(ConfigManager).GetProperties()
                where (i.GetCustomAttributes(typeof(ConfigSaveAttribute),true)).Length!=0
                select i;
        }

        /// <summary>
        /// XElement stores each value as text: ints as digits, bools as true or false, and enum
        /// values by member name. These are the forms that int.Parse, bool.Parse and Enum.Parse
        /// accept back.
        /// </summary>
        private void SaveAll(XElement parent)
        {
            var properties = GetItems();
            foreach (var property in properties)
            {
                WriteValue(parent, property.Name, property.GetValue(this, null));
            }
        }
        /// <summary>
        /// A missing element makes parent.Element return null, so reading its Value throws. The
        /// exception reaches Load, which resets to defaults.
        /// </summary>
        private void LoadAll(XElement parent)
        {
            var properties = GetItems();
            foreach (var property in properties)
            {
                object value = GetValue(property.PropertyType, parent, property.Name);
                if (value == null)
                {
                    throw new Exception("設定ファイルに項目が存在しない?");
                }
                property.SetValue(this, value, null);
            }
        }

        public void Load()
        {
            // With no file present, defaults are set but no file is written.
            if (!File.Exists(ConfigFileName))
            {
                SetDefault();
                return;
            }
            // Any failure while opening the file, parsing the XML or converting a value is caught
            // and also ends in SetDefault.
            try
            {
                using (var stream = File.OpenRead(ConfigFileName))
                {
                    var root = XDocument.Load(stream).Root;
                    LoadAll(root);
                }
            }
            catch (Exception)
            {
                SetDefault();
            }
        }

        /// <summary>
        /// Dispatches on the property's declared type: int and bool have their own parsers, and
        /// every other type goes to Enum.Parse, which throws for a non-enum type. A setting of
        /// another kind needs its own branch here.
        /// </summary>
        private static object GetValue(Type tp, XElement parent, string name)
        {
            if (tp == typeof(int))
            {
                return GetIntValue(parent, name);
            }
            else if (tp == typeof(bool))
            {
                return GetBoolValue(parent, name);
            }
            return GetEnumValue(tp, parent, name);
            
        }

        private static bool CompareType<T,S>()
        {
            return typeof(T) == typeof(S);
        }

        private static int GetIntValue(XElement parent, string name)
        {
            return int.Parse(parent.Element(name).Value);
        }

        private static bool GetBoolValue(XElement parent, string name)
        {
            return bool.Parse(parent.Element(name).Value);
        }

        private static T GetEnumValue<T>(XElement parent, string name)
        {
            return (T)Enum.Parse(typeof(T), parent.Element(name).Value);
        }

        private static object GetEnumValue(Type tp,XElement parent, string name)
        {
            return Enum.Parse(tp, parent.Element(name).Value);
        }

        /// <summary>
        /// Builds the whole document in memory and writes it in one call at the end, and
        /// XDocument.Save replaces any existing config.xml.
        /// </summary>
        public void Save()
        {
            var d = new XDocument(
                new XDeclaration("1.0", "utf-8", "yes")
                );
            d.Add(new XElement(ConfigRootName));
            var parent = d.Root;
            
            SaveAll(parent);
            
            d.Save(ConfigFileName);
        }

        private static void WriteValue(XElement parent, string name, object value)
        {
            parent.Add(new XElement(name, value));
        }





        private int GetButton(ButtonType bt)
        {
            return PadButtons[(int)bt];
        }
        private void SetButton(ButtonType bt, int val)
        {
            PadButtons[(int)bt] = val;
        }
        /// <summary>
        /// Stores the code from PadConfig.ButtonToInt rather than the Buttons value, which is the
        /// form GetPadConfig passes on.
        /// </summary>
        private void SetButton(ButtonType bt, Buttons val)
        {
            PadButtons[(int)bt] = PadConfig.ButtonToInt(val);
        }

        /// <summary>
        /// Keyboard slots hold the Keys enum's numeric value, the same form as the fixed Enter and
        /// F1 codes in GetKeyboardConfig.
        /// </summary>
        private void SetKey(ButtonType bt, Keys val)
        {
            KeyButtons[(int)bt] = (int)val;
        }
    }
}
