/*
 * Renders the stage's 3D background into an offscreen target sized to the play area. BeginStage
 * sets the far clipping plane for the stage and builds components with BackGroundGenerator,
 * keeping only those the background quality setting allows. Update advances the camera, particles
 * and sky. Draw renders the components in a fixed order into RenderTarget, then restores render
 * state and the default target. BeginStage must run before Update or Draw because Camera is only
 * assigned there, and Clear drops everything between stages.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	/// <summary>
	/// 背景を管理するクラス　　　　　
	/// </summary>
    public class BackGroundManager
    {
        /// <summary>
        /// 射影行列プロパティ
        /// </summary>
        public Matrix Projection { get; private set; }

        /// <summary>
        /// パーティクルのための射影行列プロパティ
        /// </summary>
        public Matrix ParticleProjection { get; private set; }

		/// <summary>
		/// ビュー行列
		/// </summary>
		public Matrix View;

		/// <summary>
		/// 背景描画をするときのカメラ
		/// </summary>
        private Camera Camera;

		/// <summary>
		/// グラフィックデバイス
		/// </summary>
		private GraphicsDevice Device;

		/// <summary>
		/// 背景の描画先
		/// </summary>
		public readonly RenderTarget2D RenderTarget;

		/// <summary>
		/// ラスタライザステート
		/// </summary>
		private RasterizerState Raster;

		/// <summary>
		/// ビューポート
		/// </summary>
		private Viewport Viewport;

		/// <summary>
		/// インスタンシング描画するオブジェクト
		/// </summary>
		private InstancedObjectManager BackObjectManager;

		/// <summary>
		/// インスタンシング描画しないオブジェクト
		/// </summary>
		private NonInstancedObjectManager NonInstancedObjects;

		/// <summary>
		/// 空
		/// </summary>
		public SkySphere Sky;

		/// <summary>
		/// 地面
		/// </summary>
		private GroundMananger Ground;

		/// <summary>
		/// チップ
		/// </summary>
		private BackGroundChipManager Chips;

		/// <summary>
		/// 背景パーティクル
		/// </summary>
		private BackGroundParticleManager ParticleManager;

		/// <summary>
		/// ビルボード
		/// </summary>
		private BillBoardManager BillBoard;

		/// <summary>
		/// カメラの位置
		/// </summary>
        public Vector3 Position { get { return Camera.Position; } }

		/// <summary>
		/// カメラの向いている方向
		/// </summary>
		public Vector3 ViewVector { get { return Camera.ViewVector; } }

		/// <summary>
		/// コンストラクタ　描画先とパーティクルを用意する
		/// </summary>
		public BackGroundManager()
		{
			Device = @_.Graphic.Device;
			// Depth24 gives the 3D components a depth buffer, and PreserveContents keeps the
			// finished image after the device switches back to the default target.
			RenderTarget = new RenderTarget2D( Device , STGEngine.PlayWidth , STGEngine.PlayHeight , false , SurfaceFormat.Color , DepthFormat.Depth24 , 0 , RenderTargetUsage.PreserveContents );
			// Covers the whole offscreen target; Draw assigns it to the device each frame after
			// binding the target.
			Viewport = new Viewport( 0 , 0 , RenderTarget.Width , RenderTarget.Height );
			Raster = RasterizerState.CullCounterClockwise;
			ParticleManager = new BackGroundParticleManager( this );
		}

		/// <summary>
		/// 射影行列をセットするメソッド  
		/// ステージごとに遠景のクリッピングをどこまで行うか設定する。
		/// </summary>
		/// <param name="far">遠側クリッピング平面までの距離</param>
		private void SetProjection( float far )
        {
            // Both matrices use a 45° field of view and the same far plane; the particle matrix's
            // near plane is 8 instead of 2, so particles closer than 8 units are clipped.
            Projection = Matrix.CreatePerspectiveFieldOfView( (float)Math.PI / 4 , Viewport.AspectRatio , 2 , far );
            ParticleProjection = Matrix.CreatePerspectiveFieldOfView( (float)Math.PI / 4 , Viewport.AspectRatio , 8 , far );
            // The particle manager holds its own copy, so any change of far plane must go through
            // this method to keep the two in step.
            ParticleManager.Projection = ParticleProjection;
        }

		/// <summary>
		/// ステージを開始するときのメソッド
		/// 射影行列のセットをしたあと、各ステージごとに背景を生成する。
		/// </summary>
		/// <param name="number">ステージ番号</param>
		public void BeginStage( int number )
        {
            // Stage 4 clips at 1200, stage 3 at 200 and every other number at 100; numbers outside
            // 1 to 4 get a projection but no background.
            if( number == 4 )SetProjection( 1200 );
			else if( number == 3)SetProjection( 200 );
			else SetProjection( 100 );

			switch( number )
			{	
				case 1: { Create( "st1" , number ); break; }
				case 2: { Create( "st2" , number ); break; }
				case 3: { Create( "st3" , number ); break; }
				case 4: Create( "st4" , number ); break;
			}
        }

		/// <summary>
		/// 特殊ステージでの背景を生成するメソッド  
		/// ステージ１の隕石流入部分での背景演出や、
		/// ステージ４の大砲打ち抜き部分の演出を行う
		/// </summary>
        public void ExtraMake()
        {
            // Stage 1 only adds a particle effect. Stage 4 rebuilds "st4" around the existing
            // camera, switches particles to set 5, adds the broken tower when that object group
            // exists, and pulls the far plane in from 1200 to 250.
            switch( @_.STG.StageNumber )
            {
                case 1: ParticleManager.SetStage1Extra(); break;
                case 4:
                    new BackGroundGenerator().Rebuild( "st4" , Camera );
                    ParticleManager.SetStage( 5 );
                    if( NonInstancedObjects != null ) NonInstancedObjects.PutBrokenTower();
                    SetProjection( 250 );
                    break;
            }
        }

		/// <summary>
		/// 作る
		/// </summary>
		/// <param name="stageName">ステージ名</param>
		/// <param name="number">ステージ番号</param>
		private void Create( string stageName , int number)
        {
            var generator = new BackGroundGenerator();
            var data = generator.Generate( stageName );

			// The cases chain with goto, so each mode takes its own parts plus those of every
			// lighter mode: Heavy adds sky and chips, Normal adds ground and billboards, Lite adds
			// both object managers, and all four keep the camera.
			switch( @_.Config.BackGround )
			{
				case Config.BackGroundMode.None: Camera = data.Item2; break;

				case Config.BackGroundMode.Lite:
				NonInstancedObjects = data.Item5; BackObjectManager = data.Item1; goto case Config.BackGroundMode.None;

				case Config.BackGroundMode.Normal: Ground = data.Item4; BillBoard = data.Item3; goto case Config.BackGroundMode.Lite;

				case Config.BackGroundMode.Heavy: Sky = data.Item6; Chips = data.Item7; goto case Config.BackGroundMode.Normal;
			}

            // When background particles are hidden, the particle manager is not given a stage and
            // stays in its cleared state.
            if( !@_.Config.BackGroundParticleHide )
            {
                ParticleManager.SetStage( number );
            }
        }

		/// <summary>
		/// オブジェクトをクリアする
		/// </summary>
		public void Clear()
        {
            // Nulling the components lets Draw's null checks skip them, and GC.Collect forces a
            // garbage collection right after the stage data is released.
            BillBoard = null;
            BackObjectManager = null;
            NonInstancedObjects = null;
            Camera = null ;
            Ground = null ;
            Sky = null ;
			Chips = null;
			ParticleManager.Clear();
            GC.Collect();
        }

		/// <summary>
		/// 更新する
		/// </summary>
		public void Update()
        {
			// カメラの更新
			Camera.Update();
			// パーティクルの更新
			if( ParticleManager != null ) ParticleManager.Update();
			// 空の更新
			if( Sky != null ) Sky.Update();
		}

		/// <summary>
		/// 背景を描画する
		/// </summary>
		public void Draw()
        {
            // Binds the target, then its viewport, then refreshes the view from the camera before
            // any component draws.
            @_.Graphic.SetRenderTarget( RenderTarget );
            Device.Viewport = Viewport;

            View = Camera.GetView();

            @_.Graphic.ClearTarget( Color.Black );

			// 空と地面
            if( Sky != null ) Sky.Draw();
            // Draw order is sky, ground, chips, instanced objects, other objects, billboards, then
            // particles last.
            if( Ground != null ) Ground.Draw();

			// チップ
			if( Chips != null )Chips.Draw();

			// その他
            if( BackObjectManager != null ) BackObjectManager.Draw();
            if( NonInstancedObjects != null ) NonInstancedObjects.Draw();
            if( BillBoard != null ) BillBoard.Draw();
            if( ParticleManager != null ) ParticleManager.Draw();
            
            // Resets blending, culling and depth state that components may have changed, before
            // returning to the default target.
            SetRenderState();
            @_.Graphic.SetRenderTarget( null );
        }
		
		/// <summary>
		/// レンダリングステートの設定
		/// </summary>
        private void SetRenderState()
        {
            Device.BlendState = BlendState.AlphaBlend;
            Device.RasterizerState = Raster;
            Device.DepthStencilState = DepthStencilState.Default;
        }

		/// <summary>
		/// テクスチャフィルターの設定
		/// </summary>
        public void SetTextureFilter()
        {
            // Maps the configured filter to a wrapping sampler; any other value leaves the current
            // sampler unchanged.
            switch( @_.Config.TextureFilter )
            {
                case Config.TextureFilterMode.Point: { @_.Graphic.SetSamplerState( SamplerState.PointWrap ); break; }
                case Config.TextureFilterMode.Linear: { @_.Graphic.SetSamplerState( SamplerState.LinearWrap ); break; }
                case Config.TextureFilterMode.Anisotropic: { @_.Graphic.SetSamplerState( SamplerState.AnisotropicWrap ); break; }
            }
        }
    }
}
