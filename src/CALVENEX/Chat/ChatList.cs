/*
 * Fills a list with one pooled button per chat template, rebuilding it whenever ChatManager
 * reports new templates, and sends the chosen template's id through the chat controller before
 * sliding the list away with animator triggers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NLPool;

namespace CALVENEX.Chat
{
	public class ChatList : MonoBehaviour {

		[SerializeField]
		Transform parent;

		[SerializeField]
		ChatController chat;

        [SerializeField]
        Animator animator;

		List<PoolObject> spawned = new List<PoolObject>();

		RectTransform _rect;
		RectTransform rect {
			get {
				if(_rect == null) {
					_rect = GetComponent<RectTransform>();
				}

				return _rect;
			}
		}

		void OnEnable() {
			ChatManager.onChatTemplates += UpdateTemplates;
		}

		void OnDisable() {
			ChatManager.onChatTemplates -= UpdateTemplates;	
		}

		void Start() {
			UpdateTemplates();
		}

		private void UpdateTemplates() {
			// Old buttons have their click handler cleared before going back to the pool, so a
			// pooled object does not keep calling OnClick here.
			if(spawned.Count > 0) {
				for(int i = 0; i < spawned.Count; i++) {
					spawned[i].GetComponent<ChatTemplateButton>().onClick = null;
					spawned[i].Return();
				}

				spawned.Clear();
			}

			for(int i = 0; i < ChatManager.templates.Count; i++) {
				PoolObject obj = PoolManager.Get(15);
				obj.transform.SetParent(parent, false);
				obj.transform.localScale = Vector3.one;
				spawned.Add(obj);

				ChatTemplateButton button = obj.GetComponent<ChatTemplateButton>();
				button.onClick = OnClick;
				button.template = ChatManager.templates[i];
			}
		}

		void OnClick(ChatTemplate template) {
			chat.Send(template.id.ToString());
			Hide();
		}

        public void Show() {
            // The panel counts as hidden when pushed left past half its width; e.g. with width
            // 400, x of -300 is hidden so Show fires its trigger, while Hide fires only at x of
            // -200 or more.
            if(rect.anchoredPosition.x < -rect.rect.width * 0.5f) {
                animator.SetTrigger("Show");
            }
        }

        public void Hide() {
            if(rect.anchoredPosition.x >= -rect.rect.width * 0.5f) {
                animator.SetTrigger("Hide");
            }
        }
	}
}
