/*
 * Builds a stage background by running a script whose commands are the private ScriptMember
 * methods below. Each command forwards to one of seven components created in Generate, and after
 * the script has run, Generate calls their finishing methods and returns them as a tuple. Asset
 * names arrive as float indices into one combined name table. Rebuild reruns only the script's
 * rebuild label against a supplied camera and the components left from the previous Generate.
 */
using System;
using System.Linq;
using Masa.ScriptEngine;
using Masa.Util;
using Microsoft.Xna.Framework;
namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
    public class BackGroundGenerator
    {
        public static string[] Table;
        static BackGroundGenerator()
        {
            // Names are concatenated in a fixed order: model keys, then billboard textures, ground
            // textures and sky textures. An index therefore selects from whichever list its
            // position falls in.
            Table = _.Model.GetKeys().Concat(BillBoardManager.Textures)
                .Concat(GroundMananger.Table)
                .Concat(SkySphere.Table).ToArray();
        }

        /// <summary>
        /// The float is truncated toward zero, so 3.7 selects Table[3].
        /// </summary>
        private string LookUp(float index)
        {
            return Table[(int)index];
        }

        private Camera camera;
        private InstancedObjectManager obj;
        private BillBoardManager bill;
        private GroundMananger ground;
        private NonInstancedObjectManager nonInstance;
        private SkySphere sky;
        private BackGroundChipManager chip;

        /// <summary>
        /// Script angles are in degrees. Each component passes through ValueOr0 before being
        /// converted to radians.
        /// </summary>
        private Vector3 CreateRotationVector(float rx, float ry, float rz)
        {
            return new Vector3(MathHelper.ToRadians(rx.ValueOr0()), MathHelper.ToRadians(ry.ValueOr0()), MathHelper.ToRadians(rz.ValueOr0()));
        }

        [ScriptMember("start", OptionName = new[] { "angle" }, OptionArgNum = new[] { 3 })]
        private void Start(float x, float y, float z, float rx, float ry, float rz)
        {
            camera.Start(x, y, z, CreateRotationVector(rx, ry, rz));
        }

        [ScriptMember("camera", OptionName = new[] { "turn", "angle" }, OptionArgNum = new[] { 1, 3 })]
        private void PutPoint(float time, float x, float y, float z, float turn, float rx, float ry, float rz)
        {
            camera.PutPoint(time, x, y, z, turn, CreateRotationVector(rx, ry, rz));
        }

        [ScriptMember("rcamera", OptionName = new[] { "turn", "angle" }, OptionArgNum = new[] { 1, 3 })]
        private void PutRelativePoint(float time, float x, float y, float z, float turn, float rx, float ry, float rz)
        {
            camera.PutRelativePoint(time, x, y, z, turn, CreateRotationVector(rx, ry, rz));
        }

        [ScriptMember("reset_camera")]
        private void ResetCamera()
        {
            camera.Reset();
        }

        [ScriptMember("obj")]
        private void PutObject(float name, float x, float y, float z)
        {
            obj.PutObject(LookUp(name), x, y, z);
        }

        [ScriptMember("single")]
        private void PutSingleObject(float name, float x, float y, float z)
        {
            nonInstance.PutObject(LookUp(name), x, y, z);
        }

        [ScriptMember("bill", OptionName = new[] { "size", "rotate" }, OptionArgNum = new[] { 2, 1 })]
        private void Put(float name, float x, float y, float z, float width, float height, float rotate)
        {
            bill.Put(LookUp(name), x, y, z, width, height, rotate);
        }

        [ScriptMember("defaultSize")]
        private void DefaultSize(float name, float width, float height)
        {
            bill.DefaultSize(LookUp(name), width, height);
        }

        /// <summary>
        /// One Light instance is shared by the non-instanced objects, instanced objects and chips;
        /// billboards, ground and sky do not receive it.
        /// </summary>
        [ScriptMember("light", OptionName = new[] { "dir", "color" }, OptionArgNum = new[] { 3, 3 })]
        private void SetLight(float x, float y, float z, float r, float g, float b)
        {
            Light light = new Light(new Vector3(x, y, z), new Vector3(r, g, b));
            nonInstance.Light = light;
            obj.Light = light;
            chip.Light = light;
        }

        [ScriptMember("ground", OptionName = new[] { "center", "size", "normal" }, OptionArgNum = new[] { 3, 2, 3 })]
        private void PutGround(float name, float cx, float cy, float cz,
            float width, float height, float nx, float ny, float nz)
        {
            var texture = LookUp(name);
            // A NaN cx makes the center fall back to the origin, and NaN checks on width and nx
            // choose among the three Put overloads: texture only, center with size, or center with
            // size and normal.
            var center = cx.IsNan() ? Vector3.Zero : new Vector3(cx, cy, cz);

            if (width.IsNan())
            {
                this.ground.Put(texture);
            }
            else if (nx.IsNan())
            {
                this.ground.Put(center, texture, width, height);
            }
            else
            {
                this.ground.Put(center, texture, new Vector2(width, height), new Vector3(nx, ny, nz));
            }
        }

        [ScriptMember("chip", new[] { "size", "rot" }, new[] { 2, 1 })]
        private void PutChip(float name, float cx, float cy, float cz, float width, float height, float rot)
        {
            // Unlike the other arguments, only rot goes through ValueOr0 here; the remaining
            // values are passed to the chip manager unchanged.
            chip.Put(LookUp(name), cx, cy, cz, width, height, rot.ValueOr0());
        }

        [ScriptMember("fog")]
        private void SetFog(float r, float g, float b, float dist)
        {
            Vector3 color = new Vector3(r, g, b);
            // The fog reaches all six drawable components; the camera is not among them.
            foreach (BackGroundComponentBase bg in new BackGroundComponentBase[] { obj, ground, bill, sky, chip, nonInstance })
            {
                bg.SetFogColor(color, dist);
            }
        }

        [ScriptMember("sky")]
        private void SetSky(float tex)
        {
            this.sky.Init(LookUp(tex));
        }

        /// <summary>
        /// Fresh components are created before the script runs, because each command writes into
        /// these fields. Running the script fills them, and only then are the camera, instanced
        /// objects, billboards, non-instanced objects and chips finalized. Ground and sky get no
        /// finishing call here.
        /// </summary>
        public Tuple<InstancedObjectManager, Camera, BillBoardManager, GroundMananger, NonInstancedObjectManager, SkySphere, BackGroundChipManager> Generate(string fileName)
        {
            // ファイルの読み込み
            camera = new Camera();
            obj = new InstancedObjectManager();
            bill = new BillBoardManager();
            ground = new GroundMananger();
            nonInstance = new NonInstancedObjectManager();
            sky = new SkySphere();
            chip = new BackGroundChipManager();
            ScriptRunner runner = @_.STG.Script.GetScript(this, fileName);
            runner.Update();
            camera.Make();
            obj.Setup();
            bill.Make();
            nonInstance.Make();
            chip.Make();
            return new Tuple<InstancedObjectManager, Camera, BillBoardManager, GroundMananger, NonInstancedObjectManager, SkySphere, BackGroundChipManager>(obj, camera, bill, ground, nonInstance, sky, chip);
        }

        /// <summary>
        /// Only the camera field is replaced. Any command run by the rebuild label other than a
        /// camera command acts on the components from the last Generate, and on a generator that
        /// has never run Generate those fields are null.
        /// </summary>
        public void Rebuild(string fileName, Camera camera)
        {
            // 再読み込み
            this.camera = camera;
            ScriptRunner runner = @_.STG.Script.GetScript(this, fileName);
            // Only the action under the rebuild label runs, in the runner's environment, instead
            // of a full Update. Camera.Make then finalizes the points it added.
            runner.GetLabelAction("rebuild").Invoke(runner.Environment);
            camera.Make();
        }
    }
}
