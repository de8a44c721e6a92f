/*
 * One purchasable pack in the payment UI. Setting chips, aziks, price, modifier or the ad flag
 * stores the value and updates its label or visibility at once. OnClick raises the event wired in
 * the inspector. On iPhone the ad badge is hidden at Start.
 */
using NLExtensions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CALVENEX.Payments {
	public class BuyItem : MonoBehaviour {
		[System.Serializable]
		public class ClickEvent : UnityEvent { }

		[SerializeField]
		private ClickEvent onClick;

		[SerializeField]
		private Text chipsText;
		[SerializeField]
		private Image aziksField;
		[SerializeField]
		private GameObject aziksObject;
		[SerializeField]
		private Text aziksText;
		[SerializeField]
		private Text priceText;
		[SerializeField]
		private GameObject adObject;
		[SerializeField]
		private Text modText;

		[SerializeField]
		private int _chipsCount = 0;
		[SerializeField]
		private int _aziksCount = 0;
		[SerializeField]
		private float _price = 0;
		[SerializeField]
		private bool _ad = false;
		[SerializeField]
		private int _id = -1;
		[SerializeField]
		private float _mod = 1f;

		/// <summary>
		/// Values below 1 are ignored and the old modifier stays. The label appears only above 1: 2
		/// shows "X2", while 1 hides it.
		/// </summary>
		public float mod {
			set {
				if (value >= 1f) {
					_mod = value;
					modText.text = "X" + mod;
					modText.gameObject.SetActive(mod > 1f);
				}
			}
			get {
				return _mod;
			}
		}

		public int id {
			get {
				return _id;
			}
			private set {
				_id = value;
			}
		}

		private bool ad {
			get {
				return _ad;
			}
			set {
				_ad = value;
				adObject.SetActive(ad);
			}
		}

		public int chipsCount {
			set {
				_chipsCount = value;
				chipsText.text = chipsCount.IntToStr();
			}
			get {
				return _chipsCount;
			}
		}

		/// <summary>
		/// The aziks block is hidden at zero, but its text is still rewritten, to "+0".
		/// </summary>
		public int aziksCount {
			set {
				_aziksCount = value;
				aziksObject.SetActive(aziksCount > 0);
				aziksText.text = "+" + aziksCount;
			}
			get {
				return _aziksCount;
			}
		}

		/// <summary>
		/// The label is the plain float followed by " EUR", with no rounding applied here.
		/// </summary>
		public float price {
			set {
				_price = value;
				priceText.text = price + " EUR";
			}
			get {
				return _price;
			}
		}

		public void OnClick() {
			onClick.Invoke();
		}

		private void Start() {
			if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer)
				ad = false;
		}

		/// <summary>
		/// Assigning each property to itself reruns its setter, so the labels follow inspector
		/// edits in the editor.
		/// </summary>
		private void OnValidate() {
			chipsCount = chipsCount;
			aziksCount = aziksCount;
			price = price;
			ad = ad;
			mod = mod;
		}
	}
}
