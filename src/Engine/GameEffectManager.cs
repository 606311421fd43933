/*
 * Central effects hub for a stage. It holds script-driven particles, score popups, two lists of
 * general effects (normal and top layer), and a blur helper. Update advances every effect and
 * drops the finished ones. Draw renders the particles, then the general effects and score popups
 * in one sprite batch, and DrawTop renders the top-layer list in a separate batch for use later in
 * the frame. The constructor reads @_.STG.Script and @_.STG.Field, so the STG engine must already
 * be set up.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Masa.Util;
using ObdaDor.Onryo.Engine;
using ObdaDor.Onryo.Engine.Status;
using Masa.ParticleEngine;
using Masa.ScriptEngine;
using ObdaDor.Onryo.Engine.Graphic;
using System.IO;
using System.Linq;

namespace ObdaDor.Onryo.Engine
{
    class GameEffectManager
    {
        LinkedList<GeneralEffectBase> GeneralEffectList;
        LinkedList<GeneralEffectBase> TopGeneralEffectList;
        ScriptEffectManager ScriptEffect;
        BlurEffect Blur;

        ShipType ship;

        ScoreEffectManager scoreEffect;

        Effect particleEffect;

        /// <summary>
        /// Read on every call, so switching to None stops particle updating, drawing and spawning
        /// at once. The per-particle disabling in InitScriptEffect, though, happens only at
        /// construction.
        /// </summary>
        bool ParticleEnabled
        {
            get
            {
                return @_.Config.Effect != Config.EffectMode.None;
            }
        }

        public GameEffectManager(ShipType sh)
        {
            @_.Log("エフェクトの生成を開始します");
            particleEffect = @_.Game.Content.Load<Effect>("effect\\particle");
            GeneralEffectList = new LinkedList<GeneralEffectBase>();
            TopGeneralEffectList = new LinkedList<GeneralEffectBase>();
            scoreEffect = new ScoreEffectManager();
            this.ship = sh;
            InitScriptEffect(@_.STG.Script);
            Blur = new BlurEffect(STGEngine.PlayWidth, STGEngine.PlayHeight);
        }

        public void MakeGeneralEffect(GeneralEffectBase effect)
        {
            GeneralEffectList.AddLast(effect);
        }

        public void MakeTopGeneralEffect(GeneralEffectBase effect)
        {
            TopGeneralEffectList.AddLast(effect);
        }

        public void MakeScoreEffect(Vector2 pos, int val)
        {
            scoreEffect.Set(pos, val);
        }

        public void Update()
        {
            if (ParticleEnabled)
            {
                ScriptEffect.Update();
            }

            scoreEffect.Update();


            // The predicate passed in is true for effects whose Update returned false, marking
            // those as finished. Each effect's Update runs once per frame.
            GeneralEffectList.ForAllWithRemove(i => !i.Update());

            TopGeneralEffectList.ForAllWithRemove(i => !i.Update());
        }

        public void Draw()
        {
            if (ParticleEnabled)
            {
                ScriptEffect.Draw();
            }

            @_.Sprite.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            foreach (var item in GeneralEffectList)
            {
                item.Draw();
            }

            // Score popups share the batch and are drawn after the general effects, so they appear
            // on top of them.
            scoreEffect.Draw();

            @_.Sprite.End();
        }

        public void DrawTop()
        {
            @_.Sprite.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
            foreach (var item in TopGeneralEffectList)
            {
                item.Draw();
            }

            @_.Sprite.End();
        }


        /// <summary>
        /// drawMethod renders into the blur's offscreen target between Begin and End. The blurred
        /// result is then composited onto target, tinted by color. DrawColorBlur differs only in
        /// the shader technique it uses.
        /// </summary>
        public void DrawBlur(Action drawMethod, RenderTarget2D target, Vector4 color)
        {
            Blur.Begin();
            drawMethod.Invoke();
            Blur.End(target, color);
        }

               public void DrawColorBlur(Action drawMethod, RenderTarget2D target, Vector4 color)
        {
            Blur.Begin();
            drawMethod.Invoke();
            Blur.EndColor(target, color);
        }

        #region Script
        void InitScriptEffect(ScriptManager script)
        {
            // Each particle texture path is mapped to @_.Texture.Particle by its file name without
            // extension, e.g. a path ending in "x.png" uses the key "x".
            var datas =
                ParticleManagerInitializerManager.LoadPMIDatas(@"data/script/efprj.efprj")
                .Select(i => i.CreatePMI(s => @_.Texture.Particle[Path.GetFileNameWithoutExtension(s)])).ToArray();

            ScriptEffect = new ScriptEffectManager(script, @_.Graphic.Device, particleEffect, ParticleMode.Normal,
                @_.STG.Field.DrawFrame.Width, @_.STG.Field.DrawFrame.Height, datas, @_.EfRand);
            ScriptEffect.LoadDirectoryScript("effect");

            // Disables the particles cut by the current effect level plus those the chosen ship
            // never uses. A name in both lists is simply disabled twice.
            GetRankedParticleName(@_.Config.Effect)
                .Concat(GetCharacterNotUseParticleList(ship))
                .ForAll(s => ScriptEffect.SetParticleEnable(s, false));
        }

        /// <summary>
        /// A silent no-op while particles are off, so callers need not check the config.
        /// </summary>
        public void MakeEffect(string name, Vector2 pos)
        {
            if (ParticleEnabled)
                ScriptEffect.Set(name, pos);
        }

        public void MakeEffect(string name, Vector2 pos, float arg0, float arg1, float arg2)
        {
            if (ParticleEnabled)
                ScriptEffect.Set(name, pos, arg0, arg1, arg2);
        }
        #endregion

        /// <summary>
        /// Any ship type not listed gets an empty array, so nothing extra is disabled.
        /// </summary>
        string[] GetCharacterNotUseParticleList(ShipType ship)
        {
            string[] rtValue = new string[0];
            switch (ship)
            {
                case ShipType.Masakado:
                    rtValue = new string[] { "spirit", "dec", "petal", "thunder" };
                    break;

                case ShipType.Nanashi:
                    rtValue = new string[] { "water", "napalm", "petal", "thunder" };
                    break;

                case ShipType.Michizane:
                    rtValue = new string[] { "spirit", "dec", "water", "napalm" };
                    break;
            }
            return rtValue;
        }

        /// <summary>
        /// Lists the names to disable for an effect level. Heavy disables none, Normal disables the
        /// first 5, and Lite disables 13. Any other mode, None included, disables all 16.
        /// </summary>
        IEnumerable<string> GetRankedParticleName(Config.EffectMode mode)
        {
            if (mode != Config.EffectMode.Heavy)
            {
                yield return "blue";
                yield return "white";
                yield return "aura";
                yield return "dead_on";
                yield return "shock";

                if (mode != Config.EffectMode.Normal)
                {
                    yield return "orange";
                    yield return "water";
                    yield return "spirit";
                    yield return "dec";
                    yield return "purple";

                    yield return "petal";
                    yield return "thunder";

                    yield return "jet";
                    if (mode != Config.EffectMode.Lite)
                    {
                        yield return "napalm";
                        yield return "damage";
                        yield return "near_p";
                    }
                }
            }
        }
    }
}
