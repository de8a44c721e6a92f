/*
 * Turns JSON replies into model lists and plain collections. Each parser follows one pattern:
 * deserialize with Newtonsoft into a list of string-keyed dictionaries or an int collection,
 * swallow any exception, then read each field by key through the NLExtensions getters and build
 * one object per entry in reply order. The bool says whether the text parsed at all. The out
 * result is never null, so a false return still hands back an empty collection, and a JSON empty
 * array gives true with an empty list. The methods share no state and can be called in any order.
 */
using UnityEngine;
using CALVENEX;
using System.Collections.Generic;
using NLExtensions;
using CALVENEX.JSON;
using CALVENEX.Achievements;
using CALVENEX.Friends;
using CALVENEX.Chat;
using Newtonsoft.Json;
using System;

namespace CALVENEX {
    public static class AziJsonParser {

		// ---------------- User enters whole data -------------
		public static bool ParseUnread( string json, out Dictionary<int, int> result ) {
			// Assigned before the try so the out parameter is set on every path; a null
			// deserialization result is replaced by an empty dictionary before returning false.
			result = new Dictionary<int, int>();
			// Newtonsoft turns the JSON object's property names into int keys, so {"12":3} gives
			// key 12 with value 3. A non-numeric name throws, and the method returns false with
			// the empty dictionary.
			try {
				result = JsonConvert.DeserializeObject<Dictionary<int, int>>( json );
			} catch {
				return false;
			}
			
			if ( result == null ) {
				result = new Dictionary<int, int>();
				return false;
			}
			return true;
		}

		// ---------------- Friends ---------------------------
		public static bool ParseFriends( string json, out List<Friend> result ) {
			result = new List<Friend>();
			
			List<Dictionary<string,object>> parsedJson = null;
			try {
				// Any exception, such as one from malformed text, leaves parsedJson null, which
				// sends control to the false branch. The same holds in the parsers below.
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( json );
			} catch {}
			
			if ( parsedJson != null ) {
				Friend frFriend;
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					// The id goes through the Friend constructor and the other fields are set by
					// key, one Friend per entry.
					frFriend = new Friend( parsedJson[i].GetIntValue( "id" ) );
					frFriend.username = parsedJson[i].GetStringValue( "username" );
					frFriend.avatar = parsedJson[i].GetStringValue( "avatar" );
					frFriend.level = parsedJson[i].GetIntValue( "level" );
					frFriend.online = parsedJson[i].GetBooleanValue( "online" );

					result.Add( frFriend );
				}
				return true;
			} else {
				return false;
			}
		}

		// ---------------- Chat ------------------------------
		public static bool ParseChatTemplates( string json, out List<ChatTemplate> result ) {
			result = new List<ChatTemplate>();
			
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( json );
			} catch {}
			
			if ( parsedJson != null ) {
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					// Only the id, eng and rus keys are read from each entry.
					ChatTemplate chTemplate = new ChatTemplate( parsedJson[i].GetIntValue( "id" ) );
					chTemplate.eng = parsedJson[i].GetStringValue( "eng" );
					chTemplate.rus = parsedJson[i].GetStringValue( "rus" );
					result.Add( chTemplate );
				}
				return true;
			} else {
				return false;
			}
		}
		public static bool ParseChat( string json, out List<ChatMessage> result ) {
			result = new List<ChatMessage>();
			
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( json );
			} catch {}
			
			if ( parsedJson != null ) {
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					ChatMessage chmsg = new ChatMessage( parsedJson[i].GetStringValue( "text" ) );
					chmsg.id = parsedJson[i].GetIntValue( "id" );
					// Both date and dateCreate come from the same date_create_unix key, so they
					// always hold equal values.
					chmsg.date = parsedJson[i].GetLongValue( "date_create_unix" );
					chmsg.mode = parsedJson[i].GetIntValue( "mode" );
					chmsg.recipient = parsedJson[i].GetIntValue( "recipient" );
					chmsg.sender = parsedJson[i].GetIntValue( "sender" );
					chmsg.readed = parsedJson[i].GetBooleanValue( "readed" );
					chmsg.userFromName = parsedJson[i].GetStringValue( "sender_name" );
					chmsg.dateCreate = parsedJson[i].GetLongValue( "date_create_unix" );
					result.Add( chmsg );
				}
				return true;
			} else {
				return false;
			}
		}

		// ---------------- Gifts -----------------------------
		public static bool ParseGifts( string jsonString, out List<Gift> result ) {
			result = new List<Gift>();
			
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( jsonString );
			} catch {}
			
			if ( parsedJson != null ) {
				List<object> gifts = null;
				// The reply is an array of groups, and each group holds its own gifts array. Null
				// groups and groups without the key are skipped, every gift is flattened into one
				// list, and group-level fields are ignored.
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					if ( parsedJson[i] == null ) {
						continue;
					}
					if ( parsedJson[i].ContainsKey( "gifts" ) == false ) {
						continue;
					}
					object gifts_obj = parsedJson[i]["gifts"];
					// Newtonsoft leaves the nested list as a JArray; it is turned into dictionaries
					// here, and anything else gives null, so the group adds nothing.
					gifts = gifts_obj is Newtonsoft.Json.Linq.JArray array ? new List<object>( array.ToObject<List<Dictionary<string,object>>>() ) : null;
					
					if ( gifts != null ) {
						Dictionary<string,object> gift;
						for ( int j = 0; j < gifts.Count; j += 1 ) {
							gift = gifts[j] as Dictionary<string,object>;
							
							// cat_id and price_azik map to categoryId and priceAziks, and price is
							// read as a long.
							Gift gf = new Gift();
							gf.id = gift.GetIntValue( "id" );
							gf.categoryId = gift.GetIntValue( "cat_id" );
							gf.name = gift.GetStringValue( "name" );
							gf.price = gift.GetLongValue( "price" );
							gf.time = gift.GetIntValue( "time" );
							gf.priceAziks = gift.GetIntValue( "price_azik" );
							gf.link = gift.GetStringValue( "link" );
							
							result.Add( gf );
						}
					}
				}
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// Unlike ParseGifts, this reply is a flat array, and each entry also carries the sender's
		/// id and name.
		/// </summary>
		public static bool ParseUserGifts( string jsonString, out List<Gift> result ) {
			result = new List<Gift>();
			
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( jsonString );
			} catch {}
			
			if ( parsedJson != null ) {
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					Gift gf = new Gift();
					gf.id = parsedJson[i].GetIntValue( "id" );
					gf.name = parsedJson[i].GetStringValue( "name" );
					
					// difference is read as a float and rounded with Math.Round's default to-even
					// rule before the int cast, so 2.5 gives 2 and 3.5 gives 4.
					gf.time = (int) Math.Round( parsedJson[i].GetFloatValue( "difference" ) );
					
					gf.fromId = parsedJson[i].GetIntValue( "user_from_id" );
					gf.fromName = parsedJson[i].GetStringValue( "from_name" );
					gf.link = parsedJson[i].GetStringValue( "link" );
					
					result.Add( gf );
				}
				return true;
			} else {
				return false;
			}
		}
		
		// ---------------- Goods -----------------------------
		public static bool ParseGoods( string jsonString, out List<GoodInfo> result ) {
			result = new List<GoodInfo>();
			
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( jsonString );
			} catch {}
			
			if ( parsedJson != null ) {
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					// GoodInfo takes id, chips, aziks, price and modifier in that order. price is
					// the only value read as a float.
					GoodInfo goodInfo = new GoodInfo( 	parsedJson[i].GetIntValue( "id" ), parsedJson[i].GetIntValue( "chips" ), 
														parsedJson[i].GetIntValue( "aziks" ), parsedJson[i].GetFloatValue( "price" ), parsedJson[i].GetIntValue( "modifier" ) );
					result.Add( goodInfo );
				}
				return true;
			} else {
				return false;
			}
		}

		// ---------------- Rooms -----------------------------
		public static bool ParseRooms( string jsonString, out List<Room> result ) {
			result = new List<Room>();
			
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( jsonString );
			} catch {}
			
			if ( parsedJson != null ) {
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					Room raw = new Room();
					raw.id = parsedJson[i].GetIntValue( "id" );
					raw.nameEng = parsedJson[i].GetStringValue( "name_eng" );
					raw.nameRus = parsedJson[i].GetStringValue( "name_rus" );
					// date_create is kept as the raw string and is not parsed into a date.
					raw.dateCreated = parsedJson[i].GetStringValue( "date_create" );
					raw.minBet = parsedJson[i].GetIntValue( "min_bet" );
					raw.maxBet = parsedJson[i].GetIntValue( "max_bet" );
					result.Add( raw );
				}
				return true;
			} else {
				return false;
			}

		}

		// ---------------- IntArray --------------------------
		public static bool ParseIntArray( string jsonString, out int[] result ) {
			result = new int[]{};
			
			try {
				// A "null" reply deserializes to null, which is replaced by the empty array below.
				result = JsonConvert.DeserializeObject<int[]>( jsonString );
				
				if ( result != null ) {
					return true;
				}
			} catch {}

			result = new int[]{};
			return false;
		}
		/// <summary>
		/// Same contract as ParseIntArray but for a List. The empty list made first stays in result
		/// when parsing fails, so no reset is needed.
		/// </summary>
		public static bool ParseIntList( string jsonString, out List<int> result ) {
			result = new List<int>();
			List<int> tmp = null;
			
			try {
				tmp = JsonConvert.DeserializeObject<List<int>>( jsonString );
				
				if ( tmp != null ) {
					result = tmp;
					return true;
				}
			} catch {}
			
			return false;
		}

		// ---------------- Achieves --------------------------
		public static bool ParseAchieves( string jsonString, out List<Achieve> result ) {
			result = new List<Achieve>();
			
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( jsonString );
			} catch {}
			
			if ( parsedJson != null ) {
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					Achieve raw = new Achieve( parsedJson[i].GetIntValue( "id" ) );
					raw.aziks = parsedJson[i].GetLongValue( "aziks" );
					raw.chips = parsedJson[i].GetLongValue( "chips" );
					raw.link = parsedJson[i].GetStringValue( "link" );
					raw.descriptionEng = parsedJson[i].GetStringValue( "description_eng" );
					raw.descriptionRus = parsedJson[i].GetStringValue( "description_rus" );
					raw.androidId = parsedJson[i].GetStringValue( "android_id" );
					raw.appStoreLink = parsedJson[i].GetStringValue( "app_store_link" );
					raw.googlePlayLink = parsedJson[i].GetStringValue( "google_play_link" );
					raw.appImageLink = parsedJson[i].GetStringValue( "app_image_link" );
					// The type text is handed to Achieve.ParseType after all other fields are set.
					raw.ParseType( parsedJson[i].GetStringValue( "type" ) );
					result.Add( raw );
				}
				return true;
			} else {
				return false;
			}
			
		}
        
		
		// ---------------- TopPlayers -------------------------
		public static bool ParseTopPlayers( string jsonString, out List<TopPlayer> result, bool downloadLink = true ) {
			result = new List<TopPlayer>();
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( jsonString );
			} catch {}
			
			if ( parsedJson != null ) {
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					string name = parsedJson[i].GetStringValue( "username" );
					long chip = parsedJson[i].GetLongValue( "chips" );
					int id = parsedJson[i].GetIntValue( "id" );
					string link = parsedJson[i].GetStringValue( "avatar" );
					// Rank is the 1-based position in the reply, so the server's order decides it:
					// the third entry gets rank 3.
					TopPlayer raw = new TopPlayer( i + 1, name, chip, id );
					// With downloadLink false the avatar is still read but not stored, so link
					// keeps whatever TopPlayer gives it.
					if ( downloadLink ) {
						raw.link = link;
					}
					result.Add( raw );
				}
				return true;
			} else {
				result = new List<TopPlayer>();
				return false;
			}
			
		}
		
		public static bool ParseAvatars( string jsonString, out List<string> result ) {
			result = new List<string>();
			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( jsonString );
			} catch {}
			
			if ( parsedJson != null ) {
				string str = string.Empty;
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					str = parsedJson[i].GetStringValue( "link" );
					// Entries with a missing or empty link are dropped, so the result can be
					// shorter than the reply. A reply whose links are all empty still returns
					// true.
					if ( string.IsNullOrEmpty( str ) == false ) {
						result.Add( str );
					}
				}
				return true;
				
			} else {
				return false;
			}
			
		} // ParseAvatars

		public static bool ParseTables( string jsonString, out List<Table> result ) {
			result = new List<Table>();
			
			// Marker replies count as success with an empty list, before any parsing: a null or
			// empty string, any text containing "no tables" or "no rooms" (case-sensitive), or
			// exactly "empty". Other text that is not a JSON array returns false.
			if ( string.IsNullOrEmpty( jsonString ) == true 
				 || jsonString.Contains( "no tables" ) == true 
				 || jsonString.Contains( "no rooms" ) == true 
				 || jsonString.Equals( "empty" ) == true ) {
				return true;
			}

			List<Dictionary<string,object>> parsedJson = null;
			try {
				parsedJson = JsonConvert.DeserializeObject<List<Dictionary<string,object>>>( jsonString );
			} catch {}
			
			if ( parsedJson != null ) {
				for ( int i = 0; i < parsedJson.Count; i += 1 ) {
					Table table = new Table();
					table.id = parsedJson[i].GetIntValue( "id" );
					table.maxPlayers = parsedJson[i].GetIntValue( "maxPlayers" );
					table.currentPlayers = parsedJson[i].GetIntValue( "currentPlayers" );
					table.suit = parsedJson[i].GetIntValue( "suit" );
					table.bet = parsedJson[i].GetIntValue( "bet" );
					table.roomId = parsedJson[i].GetIntValue( "bind_room_tables" );
					table.userId = parsedJson[i].GetIntValue( "bind_tables_users_creator" );
					table.tableName = parsedJson[i].GetStringValue( "tableName" );
					table.isPrivate = parsedJson[i].GetBooleanValue( "privateTable" );
					table.commission = parsedJson[i].GetIntValue( "commission" );
					result.Add( table );
				}
				return true;
				
			} else {
				return false;
			}
			
		} // ParseTables
		
    }
}
