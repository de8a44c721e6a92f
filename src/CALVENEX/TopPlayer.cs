/*
 * Holds one leaderboard entry; assigning link registers that address with AssetManager so its
 * sprite can start loading, while a null or empty link is stored but not registered.
 */
using UnityEngine;
using System;
using CALVENEX.AssetSystem;

namespace CALVENEX
{
	[Serializable]
	public class TopPlayer
	{
		public long chips;
		public int number;	
		public string username = string.Empty;	
		public int id;	
        private string _link = string.Empty;
		public TopPlayer(int number, string username, long chips, int id)
		{		
			this.username = username;
			this.chips = chips;
			this.number = number;
			this.id = id;	
		}

        public string link
        {
            get
            {
                return _link;
            }
            set
            {
                _link = value;
                AssetManager.Load(link);
            }
        }
	}
}
