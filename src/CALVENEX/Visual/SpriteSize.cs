using UnityEngine;

namespace CALVENEX.Visual
{
	/// <summary>
	/// Scales this object's SpriteRenderer so that any sprite put in it (a downloaded avatar or
	/// gift picture of any pixel size) covers the same size in world units.
	/// </summary>
	public class SpriteSize : MonoBehaviour
	{
		[SerializeField]
		private Vector2 size = Vector2.one;

		public void Refresh()
		{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
			if (spriteRenderer == null || spriteRenderer.sprite == null)
				return;

			Rect rect = spriteRenderer.sprite.rect;
			float pixelsPerUnit = spriteRenderer.sprite.pixelsPerUnit;
			if (rect.width <= 0 || rect.height <= 0)
				return;

			transform.localScale = new Vector3(size.x * pixelsPerUnit / rect.width, size.y * pixelsPerUnit / rect.height, 1f);
		}
	}
}
