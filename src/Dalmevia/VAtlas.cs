/*
 * Resolves sprites by name from two parallel lists, spriteNameList and spriteList, paired by
 * index. The name lookup is built on the first query with a non-empty name, and later queries read
 * from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Dalmevia {
	public class VAtlas : MonoBehaviour {
		public List<string> spriteNameList = new List<string>();
		public List<Sprite> spriteList = new List<Sprite>();

		private Dictionary<string,Sprite> _name2sprite_dict = new Dictionary<string, Sprite> ();

		public Sprite GetSpriteByName(string name) {
			if (string.IsNullOrEmpty (name)) {
				return null;
			}

			// The lookup fills only while it is empty, so list edits made after that are not seen.
			// A duplicate name keeps its first sprite. A name with no sprite at its index is
			// logged and skipped.
			if (this._name2sprite_dict.Count == 0) {
				for (int i = 0, iMax = this.spriteNameList.Count; i < iMax; i++) {
					if (this.spriteList.Count > i) {
						if (this._name2sprite_dict.ContainsKey (this.spriteNameList [i])) {
							Debug.LogError ("资源异常,同名资源?");
						} else {
							this._name2sprite_dict.Add (this.spriteNameList [i], this.spriteList [i]);
						}
					} else {
						Debug.LogError ("图籍异常?");
					}
				}
			}

			Sprite __tmpSprite = null;
			// An unknown name logs a warning and returns null.
			if (!this._name2sprite_dict.TryGetValue (name, out __tmpSprite)) {
				Debug.LogWarning (this.gameObject.name+" 图集不包含[Sprite]" + name);
			}
			return __tmpSprite;
		}
	}
}
