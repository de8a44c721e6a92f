/*
 * Holds one friend entry and defines equality over all five fields, so two entries with the same
 * id differ if name, level, avatar or online state changed.
 */
using System;
using System.Collections.Generic;
using NLPool;
using UnityEngine;
using UnityEngine.UI;

namespace CALVENEX.Friends
{
	[SerializeField]
	public class Friend {

		public int id = 0;
		public string username = string.Empty;
		public int level = 0;
		public string avatar = string.Empty;
		public bool online = false;

		public Friend(int id) {
			this.id = id;
		}

		public override bool Equals(object obj) {
		    var x = obj as Friend;

		    if (x != null) {
                return (x.id == id && x.username.Equals(username) && x.level == level && avatar.Equals(x.avatar) && online == x.online);
            }

		    return false;
		}

		public override int GetHashCode() {
		    // The hash combines the same five fields that Equals compares, keeping the hashes of
		    // equal entries equal.
		    var hashCode = 1866900012;
		    hashCode = hashCode * -1521134295 + id.GetHashCode();
		    hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(username);
		    hashCode = hashCode * -1521134295 + level.GetHashCode();
		    hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(avatar);
		    hashCode = hashCode * -1521134295 + online.GetHashCode();
		    return hashCode;
        }
    }
}
