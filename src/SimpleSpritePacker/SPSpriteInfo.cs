/*
 * Pairs a source asset with its packed sprite, exposing a display name and a comparison size, and
 * orders instances by name.
 */
using UnityEngine;

namespace SimpleSpritePacker
{
	[System.Serializable]
	public class SPSpriteInfo : System.IComparable<SPSpriteInfo>
	{
		public Object source;
		public Sprite targetSprite;
		
		public string name 
		{
			get {
				if(targetSprite != null) return targetSprite.name;
				if(source != null) return source.name;
				return string.Empty;
			}
		}
		
		public Vector2 sizeForComparison
		{
			get 
			{
				// The size comes from source first: a Texture2D's pixel size or a Sprite's rect.
				// targetSprite is used only when source is null, and a source of any other type
				// gives zero.
				if(source != null)
				{
					if(source is Texture2D)
						return new Vector2(((Texture2D)source).width, ((Texture2D)source).height);
					else if(source is Sprite)
						return ((Sprite)source).rect.size;
				} 
				else if(targetSprite != null)	
				{
					return targetSprite.rect.size;	
				}
				
				return Vector2.zero;
 			}
		}
		
		public int CompareTo(SPSpriteInfo other)
		{
			// Uses culture-sensitive string comparison, and an entry with neither object compares
			// by the empty string.
			return name.CompareTo(other.name);	
		}
	}
}
