/*
 * A serializable record of one pending sprite add or remove, holding the resource and its sprite
 * info.
 */
using UnityEngine;

namespace SimpleSpritePacker
{
	[System.Serializable]
	public class SPAction
	{
		public enum ActionType
		{
		 	Sprite_Add,
			Sprite_Remove,
		}
		
		public ActionType actionType;
		public UnityEngine.Object resource;
		public SPSpriteInfo spriteInfo;
	}
}
