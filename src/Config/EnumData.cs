/*
 * Builds the lists of id and label pairs that option combo boxes show, with one static list per
 * enum. Each subclass fills its list in its static constructor, which runs before the list is
 * first read, by passing labels to Generate. Generate pairs labels with enum values by position,
 * so the labels must follow the enum's value order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Config
{
	#region Base
	/// <summary>
	/// コンボボックス用汎用データ
	/// </summary>
	/// <typeparam name="T">コンボボックスのキー要素</typeparam>
	internal abstract class EnumDataBase<T>
	{
		/// <summary>
		/// The enum value the entry stands for, while Display holds the text shown for it.
		/// </summary>
		public T Id { get; set; }
		public string Display { get; set; }

		protected EnumDataBase(T m, string txt)
		{
			Id = m;
			Display = txt;
		}

		protected static List<S> Generate<S>(params string[] texts) where S : EnumDataBase<T>
		{
			// Looks up a public constructor taking (T, string); every subclass here declares one,
			// so the lookup succeeds.
			var cons = typeof(S).GetConstructor(new Type[] { typeof(T), typeof(string) });

			// GetEnumValues returns values sorted by their underlying number, and Zip stops at the
			// shorter sequence, so any surplus label or enum value is dropped. For example, three
			// labels against four values give a three-item list.
			return typeof(T).GetEnumValues().Cast<T>().Zip(texts, (T m, string s) => (S)cons.Invoke(new object[] { m, s })).ToList();
		}
	}
	#endregion

	#region FPS
	/// <summary>
	/// FPS変更用コンボボックスデータ
	/// </summary>
	internal class FPSData : EnumDataBase<FPSMode>
	{
		/// <summary>
		/// FPS項目
		/// </summary>
		public static List<FPSData> FPSItems { get; set; }

		public FPSData(FPSMode m, string txt)
			: base(m, txt)
		{
		}

		static FPSData()
		{
			// Three labels, mapped in order to the first three FPSMode values.
			FPSItems = Generate<FPSData>(
				"60FPS",
				"30FPS",
				"20FPS"
				);
		}
	}
	#endregion

	#region ValueData
	/// <summary>
	/// 値変更用コンボボックスデータ
	/// </summary>
	internal class ValueData : EnumDataBase<DigitalValue>
	{
		/// <summary>
		/// 値一覧
		/// </summary>
		public static List<ValueData> ValueItems { get; set; }
		public ValueData(DigitalValue v, string txt)
			: base(v, txt)
		{
		}

		/// <summary>
		/// 静的コンストラクタ
		/// </summary>
		static ValueData()
		{
			// Five labels, paired in order with DigitalValue's values.
			ValueItems = Generate<ValueData>(
				"0%",
				"25%",
				"50%",
				"75%",
				"100%"
				);
		}

	}
	#endregion

	#region EffectData
	/// <summary>
	/// エフェクトデータ
	/// </summary>
	internal class EffectData : EnumDataBase<EffectMode>
	{
		/// <summary>
		/// 値一覧
		/// </summary>
		public static List<EffectData> EffectItems { get; set; }

		static EffectData()
		{
			// The same four labels as the background list, each bound to an EffectMode value by
			// position.
			EffectItems = Generate<EffectData>(
				"なし",
				"軽快",
				"標準",
				"最大"
				);
		}
		public EffectData(EffectMode m, string txt)
			: base(m, txt)
		{ }
	}
	#endregion

	#region BackGroundData
	/// <summary>
	/// 背景データ
	/// </summary>
	internal class BackGroundData : EnumDataBase<BackGroundMode>
	{
		/// <summary>
		/// 値一覧
		/// </summary>
		public static List<BackGroundData> BackGroundItems { get; set; }

		static BackGroundData()
		{
			BackGroundItems = Generate<BackGroundData>(
				"なし",
				"軽快",
				"標準",
				"最大"
				);
		}
		public BackGroundData(BackGroundMode m, string txt)
			: base(m, txt)
		{ }
	}
	#endregion

	#region TwitterAfterPlayData
	/// <summary>
	/// リプレイ後のデータ
	/// </summary>
	internal class TwitterAfterPlayData : EnumDataBase<TwitterAfterPlayType>
	{
		/// <summary>
		/// 項目
		/// </summary>
		public static List<TwitterAfterPlayData> TwitterAfterPlayItems { get; set; }

		static TwitterAfterPlayData()
		{
			// Three choices, paired with TwitterAfterPlayType values by position, so reordering
			// the enum changes which value each label selects.
			TwitterAfterPlayItems = Generate<TwitterAfterPlayData>(
				"投稿する",
				"確認する",
				"投稿しない"
				);
		}
		public TwitterAfterPlayData(TwitterAfterPlayType m, string txt)
			: base(m, txt)
		{ }
	}
	#endregion

	#region TwitterAchieveData
	/// <summary>
	/// 自己ベスト更新後のデータ
	/// </summary>
	internal class TwitterAchieveData : EnumDataBase<TwitterAchieveType>
	{
		/// <summary>
		/// 項目
		/// </summary>
		public static List<TwitterAchieveData> TwitterAchieveItems { get; set; }

		static TwitterAchieveData()
		{
			// Two choices, so only the first two TwitterAchieveType values get entries.
			TwitterAchieveItems = Generate<TwitterAchieveData>(
				"投稿する",
				"投稿しない"
				);
		}
		public TwitterAchieveData(TwitterAchieveType m, string txt)
			: base(m, txt)
		{ }
	}
	#endregion

	#region TextureFilterData
	/// <summary>
	/// テクスチャフィルタデータ
	/// </summary>
	internal class TextureFilterData : EnumDataBase<TextureFilterMode>
	{
		/// <summary>
		/// 項目
		/// </summary>
		public static List<TextureFilterData> TextureFilterItems { get; set; }

		public TextureFilterData(TextureFilterMode m, string txt)
			: base(m, txt)
		{ }

		static TextureFilterData()
		{
			// Three filter labels, paired with TextureFilterMode values by position.
			TextureFilterItems = Generate<TextureFilterData>(
				"補間しない",
				"線形フィルタ",
				"異方性フィルタ"
				);
		}
	}
	#endregion
}
