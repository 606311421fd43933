using System;
using System.Collections.Generic;
using System.Linq;
using Masa.Util;
using Microsoft.Xna.Framework;

namespace ObdaDor.Onryo.Engine.Graphic.BackGround
{
	/// <summary>
	/// カメラ用ポイント
	/// </summary>
	class CameraPoint
	{
		/// <summary>
		/// その場所に至るまでの時間
		/// </summary>
		public int Time;
		/// <summary>
		/// 座標
		/// </summary>
		public Vector3 Position;
		/// <summary>
		/// 目標角度に到達するまでにかかる時間
		/// </summary>
		public int Turn;
		/// <summary>
		/// 目標角度
		/// </summary>
		public Vector3 Angle;

		public CameraPoint(float t, Vector3 pos, float turn, Vector3 rot)
		{
			// Time and Turn are truncated to whole frames.
			this.Time = (int)t;
			this.Position = pos;
			this.Turn = (int)turn;
			this.Angle = rot;
		}
	}

	/// <summary>
	/// カメラクラス
	/// </summary>
	public class Camera
	{
		/// <summary>
		/// カメラ回転にデフォルトでかかる時間
		/// </summary>
		const int CameraTurnTime = 120;

		/// <summary>
		/// 現在の座標
		/// </summary>
		public Vector3 Position
		{
			get;
			private set;
		}

		/// <summary>
		/// アッパーベクトル 縦方向
		/// </summary>
		Vector3 Upper;
		/// <summary>
		/// 現在のベクトル
		/// </summary>
		Vector3 Velocity;
		/// <summary>
		/// 加速度
		/// </summary>
		Vector3 Accel;
		/// <summary>
		/// カメラ視線ベクトル
		/// </summary>
		Vector3 Target;
		/// <summary>
		/// 視線ベクトルの加速度
		/// </summary>
		Vector3 TargetAccel;

		/// <summary>
		/// 登録されたカメラポイント
		/// </summary>
		List<CameraPoint> Points;

		/// <summary>
		/// 現在の再生カウント
		/// </summary>
		int Count;
		/// <summary>
		/// 目標カウント
		/// </summary>
		int AccelCount;

		/// <summary>
		/// 現在目標としているポイント
		/// </summary>
		int ActivePoint;

		/// <summary>
		/// 視線ベクトルを取得する
		/// </summary>
		public Vector3 ViewVector
		{
			get
			{
				return Vector3.Normalize(Target);
			}
		}

		/// <summary>
		/// カメラポイントを実時間で登録
		/// </summary>
		public void PutPoint(float time, float x, float y, float z, float turn, Vector3 rot)
		{
			Points.Add(
				new CameraPoint(
					time,
					new Vector3(x, y, z),
					turn.IsNan() ? CameraTurnTime : turn,
					rot));
		}


		/// <summary>
		/// stgは初期登録されたキャラの角度を現在角度として扱うため、startメソッドを用意する
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="rot"></param>
		public void Start(float x, float y, float z, Vector3 rot)
		{
			Points.Add(new CameraPoint(0, new Vector3(x, y, z), CameraTurnTime, rot));
		}

		/// <summary>
		/// 登録カメラポイントを相対リストから作成
		/// Makeの前に使う
		/// </summary>
		/// <param name="time"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <param name="turn"></param>
		/// <param name="rot"></param>
		public void PutRelativePoint(float time, float x, float y, float z, float turn, Vector3 rot)
		{
			// Needs at least one existing point, such as one added by Start; on an empty list Last
			// throws.
			CameraPoint prev = Points.Last();

			Points.Add(
				new CameraPoint(
					prev.Time + time,
					new Vector3(x, y, z) + prev.Position,
					turn.IsNan() ? CameraTurnTime : turn,
					rot));
		}


		/// <summary>
		/// カメラポイントを初期化
		/// </summary>
		public void Reset()
		{
			Points.Clear();
			Count = 0;
			ActivePoint = 0;
			AccelCount = 0;
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public Camera()
		{
			Points = new List<CameraPoint>();

			Upper = Vector3.Up;
			Velocity = Vector3.Zero;
		}

		/// <summary>
		/// カメラポイントを追加した後はこれを実行する
		/// </summary>
		public void Make()
		{
			// The comparer subtracts Times, which is fine for frame counts but would overflow for
			// extreme values.
			Points.Sort((x, y) => x.Time - y.Time);

			AccelCount = 0;
			Accel = Vector3.Zero;
			TargetAccel = Vector3.Zero;

			// Needs at least two points after sorting. Two points with equal Time would divide by
			// zero in GetVelocity.
			ActivePoint++;
			Velocity = GetVelocity(ActivePoint);
			Target = GetTarget(Points[ActivePoint - 1].Angle, Velocity);

			// Only Position is taken from point 0; Count is not reset here, so Reset has to be
			// called before putting new points.
			Position = Points[0].Position;
		}

		/// <summary>
		/// 姿勢と速度から目線ベクトルを取得
		/// </summary>
		/// <param name="angle"></param>
		/// <param name="velocity"></param>
		/// <returns></returns>
		Vector3 GetTarget(Vector3 angle, Vector3 velocity)
		{
			return Vector3.Normalize(Vector3.Transform(velocity, 
				Matrix.CreateFromYawPitchRoll(angle.Y, angle.X, angle.Z)));
		}

		/// <summary>
		/// 必要な速度を取得
		/// </summary>
		/// <param name="next"></param>
		/// <returns></returns>
		Vector3 GetVelocity(int next)
		{
			return
				(Points[next].Position - Points[next - 1].Position) /
				(Points[next].Time - Points[next - 1].Time);
		}

		/// <summary>
		/// 最終地点記録用 カメラ位置を反映させる
		/// </summary>
		public void Update()
		{
			Count++;

			if (AccelCount > 0)
			{
				Velocity += Accel;
				Target += TargetAccel;
				AccelCount--;
			}

			Position += Velocity;

			// 次のポイントチェック
			if (Count == Points[ActivePoint].Time - Points[ActivePoint].Turn / 2)
			{
				// 指定時間経過時
				NextPoint();
			}
		}

		/// <summary>
		/// 次のカメラポイントを予約
		/// </summary>
		void NextPoint()
		{
			if (ActivePoint + 1 >= Points.Count)
			{
				// 次ポイントがない
				return;
			}

			// The change is spread evenly over Turn frames; a Turn of 0 would divide by zero.
			AccelCount = Points[ActivePoint].Turn;
			ActivePoint++;

			Vector3 velocity = GetVelocity(ActivePoint);
			// The view direction is rotated from the new travel direction by that point's angle.
			Vector3 target = GetTarget(Points[ActivePoint].Angle, velocity);

			Accel = (velocity - Velocity) / AccelCount;
			TargetAccel = (target - Target) / AccelCount;
		}

		/// <summary>
		/// 現在適用されているビュー
		/// </summary>
		/// <returns></returns>
		public Matrix GetView()
		{
			return Matrix.CreateLookAt(
				Position,
				Position + Target,
				Upper);
		}
	}
}
