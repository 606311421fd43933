/*
 * Runs the title screen's particle effects from scripts. The constructor loads packed scripts and
 * builds a screen-space particle manager sized to the window, with textures looked up by file
 * name. It then starts a smoke effect at the origin. Update and Draw forward to the particle
 * manager each frame.
 */
using System;
using System.IO;
using System.Linq;
using Masa.ScriptEngine;
using Microsoft.Xna.Framework;
using Masa.ParticleEngine;
using ObdaDor.Onryo.Engine.Graphic;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine
{
    public class TitleEffectManager
    {
        ScriptEffectManager Particle;

        ScriptManager script;

        public TitleEffectManager()
        {
            @_.Log("タイトルエフェクトの読み込みを開始します");

            script = new ScriptManager(@"data/script/");
            script.LoadPackedScript(@"data/script.dat");

            Particle = new ScriptEffectManager(script, @_.Graphic.Device,
                @_.Game.Content.Load<Effect>(@"effect\particle"), ParticleMode.ScreenPosition,
                MainWindow.WindowWidth, MainWindow.WindowHeight,
                ParticleManagerInitializerManager.LoadPMIFromFile(@"data/script/title.efprj",
                s => @_.Texture.Particle[Path.GetFileNameWithoutExtension(s)]).ToArray(), new Random());

            Particle.LoadDirectoryScript("title_effect");

            Particle.SetAllParticleEnable(true);

            Particle.Set("smoke", Vector2.Zero);
        }

        public void Update()
        {
            Particle.Update();
        }

        public void Draw()
        {
            // Draw must be called inside an open sprite batch: it ends the batch before the
            // particle draw and reopens it afterwards for the caller.
            @_.Sprite.End();

            Particle.Draw();

            @_.Sprite.Begin();
        }
    }
}
