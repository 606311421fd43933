/*
 * Runs the script-driven particle effects drawn behind the playfield. When the background mode is
 * Lite or None, the constructor returns early and leaves ScriptEffect and Makers null, so the
 * stage, clear, update and draw methods then do nothing. Otherwise the constructor loads the
 * particle shader, the particle settings and the bgparticle and effectmaker scripts. SetStage
 * enables a stage's particle types and queues makers, each paired with an optional per-frame hook.
 * Update advances particles and makers, and Draw renders them with the background's view matrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Masa.ParticleEngine;
using Masa.Util;
using Microsoft.Xna.Framework;
using Masa.ScriptEngine;
using ObdaDor.Onryo.Engine.Graphic;
using Microsoft.Xna.Framework.Graphics;
using System.IO;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
    public class BackGroundParticleManager
    {
        ScriptEffectManager ScriptEffect;

        LinkedList<ScriptEffectMakerSet> Makers;

        readonly Effect effect;

        /// <summary>
        /// The setter forwards to ScriptEffect when it exists. In the constructor it runs before
        /// ScriptEffect is created, so the value is only stored and then passed to the
        /// ScriptEffectManager constructor.
        /// </summary>
        public Matrix Projection
        {
            get { return projection; }
            set
            {
                if (ScriptEffect != null)
                {
                    ScriptEffect.Projection = value;
                }
                projection = value;
            }
        }

        Matrix projection;
        public BackGroundParticleManager(BackGroundManager manager)
        {
            if (_.Config.BackGround == Config.BackGroundMode.Lite || _.Config.BackGround == Config.BackGroundMode.None)
            {
                return;
            }

            var sm = _.STG.Script;


            effect = _.Game.Content.Load<Effect>("effect" + Path.DirectorySeparatorChar + "particle");



            Makers = new LinkedList<ScriptEffectMakerSet>();

            Projection = manager.ParticleProjection;

            // Texture names in the project file are looked up by file name without extension in
            // the particle texture table.
            ScriptEffect = new ScriptEffectManager(sm, _.Game.GraphicsDevice, effect, ParticleMode.BackGround, 
                Projection,
                new Vector2(manager.RenderTarget.Width, manager.RenderTarget.Height),
                ParticleManagerInitializerManager.LoadPMIFromFile(@"data/script/back.efprj", s => _.Texture.Particle[Path.GetFileNameWithoutExtension(s)]).ToArray(),
                _.EfRand);

            ScriptEffect.LoadDirectoryScript("bgparticle");

            // The table of bgparticle script keys is assigned before the effectmaker scripts are
            // loaded, because LoadFromDirectory receives it as an argument.
            ScriptEffectMaker.Table = sm.EnumrateDirectoryScriptByKey("bgparticle").ToArray();


            sm.LoadFromDirectory(@"effectmaker", typeof(ScriptEffectMaker), ScriptEffectMaker.Table);
        }

        public void SetStage(int number)
        {
            if (ScriptEffect == null || Makers == null)
            {
                return;
            }

            // Stage 5 skips the global disable and builds on what the previous stage left enabled
            // and queued. It turns off only the fuda types and adds flame and smoke.
            if (number == 5)
            {
                SetStage4Extra();
                return;
            }

            // Disabling only stops particle types; makers already queued from a previous stage
            // remain until Clear or until their Update returns false.
            ScriptEffect.SetAllParticleEnable(false);
            // Stage 3, or any number not listed, leaves every particle type disabled and queues no
            // makers.
            switch (number)
            {
                case 1:
                    SetStage1();
                    break;
                case 2:
                    SetStage2();
                    break;
                case 3:
                    break;
                case 4:
                    SetStage4();
                    break;
            }
        }

        void SetStage1()
        {
            ScriptEffect.SetParticleEnable("firebug",true);
            Makers.AddLast(
                new ScriptEffectMakerSet(
                    new ScriptEffectMaker(ScriptEffect, "ef_firebug", Vector3.Zero),Follow
                    ));
        }

        /// <summary>
        /// Unlike the stage setups, this adds no maker and disables nothing. It enables ghost_smoke
        /// and emits it once at the origin through Set.
        /// </summary>
        public void SetStage1Extra()
        {
            if (ScriptEffect != null)
            {
                ScriptEffect.SetParticleEnable("ghost_smoke",true);
                ScriptEffect.Set("ghost_smoke", Vector3.Zero);
            }
        }

        void SetStage2()
        {
            ScriptEffect.SetParticleEnable("rain", true);
            Makers.AddLast(
                new ScriptEffectMakerSet(
                    new ScriptEffectMaker(ScriptEffect, "ef_rain", Vector3.Zero),Follow
                    ));
        }

        void SetStage4()
        {
            ScriptEffect.SetParticleEnable("fuda1", true);
            ScriptEffect.SetParticleEnable("fuda2", true);
            ScriptEffect.SetParticleEnable("gold", true);
            Makers.AddLast(
                new ScriptEffectMakerSet(
                    new ScriptEffectMaker(ScriptEffect, "ef_fuda", Vector3.Zero), Follow
                    ));
            // The gold maker gets an empty hook, so it stays at the origin instead of following
            // the background like the fuda maker.
            Makers.AddLast(
                new ScriptEffectMakerSet(
                    new ScriptEffectMaker(ScriptEffect,"ef_gold", Vector3.Zero), a => { }
                ));
        }

        void SetStage4Extra()
        {
            ScriptEffect.SetParticleEnable("fuda1", false);
            ScriptEffect.SetParticleEnable("fuda2", false);

            SetParticlesEnable("flame", "smoke");

            // A null hook is allowed because ScriptEffectMakerSet skips it, so this maker also
            // stays at the origin.
            Makers.AddLast(
                new ScriptEffectMakerSet(
                    new ScriptEffectMaker(ScriptEffect, "ef_flame_tower", Vector3.Zero), null
                    ));
        }

        void SetParticlesEnable(params string[] items)
        {
            foreach (var i in items)
            {
                ScriptEffect.SetParticleEnable(i, true);
            }
        }

        /// <summary>
        /// Keeps a maker's position on the current background position. As a hook, it runs before
        /// the maker's own Update each frame.
        /// </summary>
        void Follow(ScriptEffectMaker maker)
        {
            maker.Position = _.STG.BackGround.Position;
        }

        /// <summary>
        /// Types are disabled first and makers dropped so nothing emits again, and then particles
        /// already alive are removed.
        /// </summary>
        public void Clear()
        {
            if (ScriptEffect != null)
            {
                ScriptEffect.SetAllParticleEnable(false);
                Makers.Clear();
                ScriptEffect.ClearParticle();
            }
        }

        public void Update()
        {
            if (ScriptEffect != null)
            {
                ScriptEffect.Update();
                // Each maker is removed once its Update returns false.
                Utility.ForAllWithRemove(Makers, i =>
                {
                    return i.Update();
                });
            }
        }

        public void Draw()
        {
            if (ScriptEffect != null)
            {
                ScriptEffect.Draw(_.STG.BackGround.View);
            }
        }

        /// <summary>
        /// Pairs a maker with an optional hook that runs just before each maker Update, so the
        /// maker updates with the position the hook has set.
        /// </summary>
        class ScriptEffectMakerSet
        {
            readonly ScriptEffectMaker Maker;
            readonly Action<ScriptEffectMaker> UpdateAction;

            public ScriptEffectMakerSet(ScriptEffectMaker maker ,Action<ScriptEffectMaker> update)
            {
                Maker = maker;
                UpdateAction = update;
            }

            public bool Update()
            {
                if (UpdateAction != null)
                {
                    UpdateAction(Maker);
                }
                return Maker.Update();
            }
        }
    }
}
