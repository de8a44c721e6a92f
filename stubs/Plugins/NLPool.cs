// Stand-in for the NLPool object pool (PoolManager, PoolObject); written from the callers in src (see README).
using System.Collections.Generic;
using UnityEngine;

namespace NLPool {
	public static class PoolManager {
		static readonly Dictionary<int, GameObject> prefabs = new Dictionary<int, GameObject>();
		static readonly Dictionary<int, Stack<PoolObject>> free = new Dictionary<int, Stack<PoolObject>>();
		static GameObject root;

		/// The start registers each prefab under its id; registering an id again replaces the prefab.
		public static void Register( int id, GameObject prefab ) {
			prefabs[id] = prefab;
			free.Remove( id );
		}

		public static PoolObject Get( uint id ) {
			return Get( (int)id );
		}

		/// A returned object of that id if one is left, else a new copy of the prefab; active either way.
		public static PoolObject Get( int id ) {
			Stack<PoolObject> stack;
			if( free.TryGetValue( id, out stack ) ) {
				while( stack.Count > 0 ) {
					PoolObject reused = stack.Pop();
					if( reused != null ) {
						reused.pooled = false;
						reused.gameObject.SetActive( true );
						return reused;
					}
				}
			}
			GameObject prefab;
			if( !prefabs.TryGetValue( id, out prefab ) || prefab == null ) {
				Debug.LogError( "PoolManager: no prefab registered for id " + id );
				return null;
			}
			GameObject copy = Object.Instantiate( prefab );
			copy.name = prefab.name;
			PoolObject obj = copy.GetComponent<PoolObject>();
			if( obj == null ) {
				obj = copy.AddComponent<PoolObject>();
			}
			obj.id = id;
			obj.pooled = false;
			copy.SetActive( true );
			return obj;
		}

		internal static void Return( PoolObject obj ) {
			if( obj.pooled ) {
				return;
			}
			if( root == null ) {
				root = new GameObject( "Pool" );
				Object.DontDestroyOnLoad( root );
			}
			obj.pooled = true;
			obj.gameObject.SetActive( false );
			obj.transform.SetParent( root.transform, false );
			Stack<PoolObject> stack;
			if( !free.TryGetValue( obj.id, out stack ) ) {
				stack = new Stack<PoolObject>();
				free[obj.id] = stack;
			}
			stack.Push( obj );
		}
	}

	public class PoolObject : MonoBehaviour {
		public int id;
		internal bool pooled;

		/// Deactivates the object and keeps it for the next Get of the same id.
		public void Return() {
			PoolManager.Return( this );
		}
	}
}
