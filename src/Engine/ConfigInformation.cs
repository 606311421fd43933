using Microsoft.Xna.Framework.Input;
using Masa.Util;
using Masa.Util.Input;
using Microsoft.Xna.Framework;


namespace ObdaDor.Onryo.Engine
{
}
