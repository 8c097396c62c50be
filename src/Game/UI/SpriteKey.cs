using System.Collections.Generic;
using Onyx;
using UnityEngine;

namespace Game.UI
{
	public enum DynamicAtlasType
	{
		ItemIcons
	}

	/// <summary>
	/// A sprite: its atlas and its name there.
	/// </summary>
	public struct SpriteKey
	{
		public SpriteKey(UIAtlas atlas, string spriteName)
		{
			Atlas = atlas;
			SpriteName = spriteName;
		}

		public static SpriteKey Empty
		{
			get { return new SpriteKey(); }
		}

		public UIAtlas Atlas { get; private set; }

		public string SpriteName { get; private set; }

		public void CopyDataToSprite(UISprite sprite)
		{
			sprite.atlas = Atlas;
			sprite.spriteName = SpriteName;
		}
	}

	/// <summary>
	/// The UI's atlases: the action bar's, and atlases built as their sprites are asked for. The art
	/// is not part of these scripts, so every atlas is a blank placeholder.
	/// </summary>
	public class UIAtlasManager : SingletonBehavior<UIAtlasManager>
	{
		private readonly Dictionary<DynamicAtlasType, UIAtlas> m_dynamicAtlases = new Dictionary<DynamicAtlasType, UIAtlas>();

		public UIAtlas ActionBar { get; private set; }

		protected override void OnyxAwake()
		{
			base.OnyxAwake();
			ActionBar = ResourceManager.GetOrAddComponent<UIAtlas>(gameObject);
		}

		public SpriteKey GetKeyForDynamicSprite(DynamicAtlasType atlasType, string spriteName)
		{
			UIAtlas atlas;
			if (!m_dynamicAtlases.TryGetValue(atlasType, out atlas))
			{
				GameObject atlasObject = new GameObject(atlasType.ToString());
				atlasObject.transform.SetParent(transform);
				m_dynamicAtlases[atlasType] = atlas = atlasObject.AddComponent<UIAtlas>();
			}
			return new SpriteKey(atlas, spriteName);
		}
	}
}
