using System.Collections;
using UnityEngine;

namespace CALVENEX.Visual {
	/// <summary>
	/// Moves a seat's chip between the seat and the pot: a bet lands on the pot, a won pot on the
	/// seat; the chip shows at its end point for a moment, then hides.
	/// </summary>
	public class ChipAnimator : MonoBehaviour {
		[SerializeField]
		private Transform chip;
		[SerializeField]
		private Vector3 potPosition;
		[SerializeField]
		private float showTime = 0.5f;

		public void OnBet() {
			Land(potPosition);
		}

		public void OnPot() {
			Land(transform.position);
		}

		private void Land(Vector3 end) {
			chip.position = end;
			chip.gameObject.SetActive(true);
			StopAllCoroutines();
			if (gameObject.activeInHierarchy)
				StartCoroutine(Hide());
			else
				chip.gameObject.SetActive(false);
		}

		private IEnumerator Hide() {
			yield return new WaitForSeconds(showTime);
			chip.gameObject.SetActive(false);
		}
	}
}
