/*
 * Keeps Unity sprites on a singleton, indexed by name in a dictionary alongside an integer ID.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class _Sprite {
	public int sprite_ID;
	public string sprite_Name;
	public Sprite sprite;
	public _Sprite(int id  , string name , Sprite sp){
	
		this.sprite_ID = id;
		this.sprite_Name = name;
		this.sprite = sp;
	}
}


public class Sprites_Cool<T> : SingleFramework<Sprites_Cool<T>> {
	
	public Dictionary<string , _Sprite> dicSprites = new Dictionary<string, _Sprite>();
	
	public _Sprite GetSpriteByName(string IndexName){
	
		_Sprite value;
		// Unknown names give null, and a null name throws ArgumentNullException.
		dicSprites.TryGetValue(IndexName , out value);
		return value;
		
	}
}
