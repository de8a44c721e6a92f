using System.Collections.Generic;

namespace CALVENEX.Networking {
	/// <summary>
	/// Queue shared by the socket's thread (Enqueue) and the main thread (Count, Dequeue).
	/// </summary>
	public class ConcurrentQueue<T> {
		readonly Queue<T> queue = new Queue<T>();

		public int Count {
			get {
				lock(queue) {
					return queue.Count;
				}
			}
		}

		public void Enqueue(T item) {
			lock(queue) {
				queue.Enqueue(item);
			}
		}

		public T Dequeue() {
			lock(queue) {
				return queue.Dequeue();
			}
		}
	}
}
