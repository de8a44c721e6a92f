/*
 * Shows one chat template's text in the current language on its Text component and forwards
 * clicks, with that template, to the handler its list assigned.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using NLPool;
using SimpleLocalizator;

namespace CALVENEX.Chat
{
	public class ChatTemplateButton : MonoBehaviour {

		Text _text;
		Text text {
			get {
				if(_text == null) {
					_text = GetComponent<Text>();
				}

				return _text;
			}
		}

		ChatTemplate _template;
		public ChatTemplate template {
			get {
				return _template;
			} set {
				_template = value;
				text.text = LanguageManager.currentLanguage == Language.russian ? template.rus : template.eng;

			}
		}

		public Action<ChatTemplate> onClick;

		public void OnClick() {
			if(onClick != null) onClick(template);
		}

	}
}
