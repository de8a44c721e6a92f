/*
 * Draws one seat for the AziPlayer set in the inspector or found in the parents. This covers name,
 * bet, cards, bribes, dealer circle, crown, action effects, the turn or join timer bar, chat
 * bubbles and two small menus. OnEnable first resets the visuals through SetDefaults, then
 * subscribes to the player's events and to static events from PlayEventManager, UIManager,
 * ChatManager and FriendsManager; OnDisable removes them. Many handlers end in RefreshCurrent,
 * which decides whether a timer runs. Each of the three coroutine fields holds at most one running
 * coroutine, which is stopped before a new one starts. The static onClick lets every seat close
 * its menus when another seat is clicked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CALVENEX.AssetSystem;
using CALVENEX.Chat;
using CALVENEX.Friends;
using NLExtensions;
using SimpleLocalizator;
using UnityEngine;

namespace CALVENEX.Visual
{
    public class PlayerVisualizer : MonoBehaviour
    {
        [SerializeField] Sprite top10;
        [SerializeField] Sprite top20;
        [SerializeField] Sprite top30;
        /// <summary>
        /// Maximum characters kept from the username on both name labels.
        /// </summary>
        [SerializeField] int maxPlayerNameLength = 15;
        [SerializeField] TextMesh playerNameText;
        [SerializeField] BetVisualizer playerBetText;
        [SerializeField] PlayerHandVisualizer handVisualizer;
        [SerializeField] SpriteBribeSlider bribeSlider;
        [SerializeField] SpriteBarController turnBar;
        [SerializeField] GameObject rootGraphic;
        [SerializeField] GameObject betObject;
        [SerializeField] GameObject reconnectLabel;
        [SerializeField] ChipAnimator chipAnimator;
        [SerializeField] SpriteRenderer crown;
        [SerializeField] GameObject shortMenu;
        [SerializeField] GameObject infoMenu;
        [SerializeField] GameObject shortGiftsButton;
        [SerializeField] GameObject messageBubbleObject;
        [SerializeField] TextMesh messageBubbleText;
        [SerializeField] GameObject addToFriendButton;
        [SerializeField] GameObject sendMsgButton;
        [SerializeField] MeshHorizontalLayoutGroup buttonsGroup;
        [Header("InfoReferences")]
        [SerializeField] TextMesh infoPlayerNameText;
        [SerializeField] TextMesh chipsText;
        [SerializeField] TextMesh levelText;
        [SerializeField] TextMesh gamesText;
        [Header("Avatar references")]
        [SerializeField] SpriteRenderer defaultAvatar;
        [SerializeField] SpriteRenderer avatarImage;
        [SerializeField] SpriteSize spriteSize;
        [Header("Effects")]
        [SerializeField] SpriteRenderer callCircle;
        [SerializeField] SpriteRenderer foldCircle;
        [SerializeField] SpriteRenderer raiseCircle;
        [SerializeField] SpriteRenderer[] activeEffects;
        [SerializeField] SpriteRenderer dealerCircle;
        [SerializeField] SpriteRenderer localPlayerCircle;
        [Header("Effects message")]
        [SerializeField] SpriteRenderer callMessage;
        [SerializeField] SpriteRenderer foldMessage;
        [SerializeField] SpriteRenderer raiseMessage;
        [SerializeField] Transform messageTransform;
        [SerializeField] MultiLanguageTextMesh messageText;
        [SerializeField] Vector2 leftMessagePos;
        [SerializeField] Vector2 rightMessagePos;
        /// <summary>
        /// Multiplied into the current scale each time OnStartLocalPlayer runs.
        /// </summary>
        [SerializeField] float localScale = 1.2f;
        [SerializeField] float effectsHideDelay = 2f;
        /// <summary>
        /// Alpha for avatar and name while the player is out of the hand; onAlpha is used while in
        /// it.
        /// </summary>
        [SerializeField] float offAlpha = 0.49f;
        [SerializeField] float onAlpha = 1;
        [Header("Transforms")]
        [SerializeField] Transform hand;
        [SerializeField] Transform bet;
        [SerializeField] Transform bribeOne;
        [SerializeField] Transform bribeTwo;
        [Header("Settings")]
        [SerializeField] float maxVisualTimeRatio = 0.97f;
        [SerializeField] Color chatMsgColor;
        [SerializeField] Color inviteMsgColor;
        [SerializeField] Color nameFriendColor;
        [SerializeField] Color nameStdColor = Color.white;

        [SerializeField] AziPlayer player;

        /// <summary>
        /// Handles kept so a restart can stop the previous run first.
        /// </summary>
        Coroutine hideActionCoroutine;
        Coroutine turnVisualizeCoroutine;
        Coroutine tableMessageHideCoroutine;

        /// <summary>
        /// Set from PlayEventManager.onActiveTurn. A turn timer needs this, currentPlayer and
        /// inGame all true.
        /// </summary>
        bool activeTurn;
        bool _shortMenuOpened;
        bool _infoMenuOpened;

        /// <summary>
        /// Shared by all instances; each seat also listens to it through OnOtherClick.
        /// </summary>
        public static Action<PlayerVisualizer> onClick;
        public static Action<int> onChatClick;

        /// <summary>
        /// Last known game state, starting at lobby. Table info and stage events overwrite it, and
        /// the join timer and bet animation read it.
        /// </summary>
        GameState state = GameState.lobby;

        /// <summary>
        /// Pending bubble messages, shown one at a time for 2 seconds each.
        /// </summary>
        Queue<PlayerNotify> notifyQueue = new Queue<PlayerNotify>();

        /// <summary>
        /// The GameObject is touched only when the value changes. SetDefaults sets the backing
        /// fields directly after forcing both menus off.
        /// </summary>
        bool shortMenuOpened
        {
            get { return _shortMenuOpened; }
            set
            {
                if (_shortMenuOpened != value)
                {
                    _shortMenuOpened = value;
                    shortMenu.SetActive(shortMenuOpened);
                }
            }
        }

        bool infoMenuOpened
        {
            get { return _infoMenuOpened; }
            set
            {
                if (_infoMenuOpened != value)
                {
                    _infoMenuOpened = value;
                    infoMenu.SetActive(infoMenuOpened);
                }
            }
        }

        /// <summary>
        /// Does nothing when nobody has subscribed to onChatClick.
        /// </summary>
        public void SendMessageClick()
        {
            if (onChatClick != null)
                onChatClick(player.id);
        }

        /// <summary>
        /// Sends the friend request and queues an invite-colored bubble on this seat.
        /// </summary>
        public void AddFriendClick()
        {
            FriendsManager.AddFriend(player.id);
            AddMessage(new PlayerNotify(LanguageManager.GetString(245), PlayerNotifyType.invite));
        }

        void OnTableClick()
        {
            shortMenuOpened = false;
            infoMenuOpened = false;
        }

        /// <summary>
        /// The broadcast makes every other seat close its menus. This seat ignores its own
        /// broadcast, so its short menu stays open.
        /// </summary>
        public void OnIconClick()
        {
            shortMenuOpened = true;

            if (onClick != null)
                onClick(this);
        }

        /// <summary>
        /// Swaps the short menu for the info menu.
        /// </summary>
        public void OnInfoClick()
        {
            shortMenuOpened = false;
            infoMenuOpened = true;
        }

        public void OnBuyGiftsClick()
        {
            shortMenuOpened = false;
            infoMenuOpened = false;
        }

        public void OnGiftsInfoClick()
        {
            shortMenuOpened = false;
            infoMenuOpened = false;
        }

        /// <summary>
        /// Only clicks on other seats close this seat's menus.
        /// </summary>
        void OnOtherClick(PlayerVisualizer visual)
        {
            if (visual != this)
                OnTableClick();
        }

        void OnChipsChanged()
        {
        }

        void OnLevelChanged()
        {
            levelText.text = player.level.ToString();
        }

        /// <summary>
        /// Both the games and win-games events rebuild the same "wins / games" text.
        /// </summary>
        void OnGamesChanged()
        {
            gamesText.text = player.winGames + " / " + player.games;
        }

        void OnWinGamesChanged()
        {
            gamesText.text = player.winGames + " / " + player.games;
        }

        /// <summary>
        /// The player's GameObject is renamed to the username. The timer is refreshed here only in
        /// the editor.
        /// </summary>
        void OnPlayerReconnectingChanged()
        {
            player.gameObject.name = player.username;

            if (TechManager.isEditor)
                RefreshCurrent();
        }

        void OnPlayerInitJoinChanged()
        { RefreshCurrent(); }

        /// <summary>
        /// The table's numeric state is cast straight to GameState.
        /// </summary>
        void OnAllTableInfoRefresh(TableInfo info)
        { state = (GameState)info.state; }


        /// <summary>
        /// The comparison uses the old state before it is overwritten, so the order matters. For an
        /// in-game player, entering trade animates a bet, and so does moving from trade to play.
        /// Play to play does not.
        /// </summary>
        void OnStageChanged(GameState newState)
        {
            if (player.inGame)
            {
                if (newState == GameState.trade || (newState == GameState.play && state != GameState.play))
                {
                    chipAnimator.OnBet();
                }
            }

            state = newState;


            // A stage change can start or stop the join timer, which depends on state.
            RefreshCurrent();

        }

        void OnPlayWin(int id, string playerName)
        {
            if (player.id == id)
            {
                // The pot animation plays only on the winner's seat.
                chipAnimator.OnPot();
            }
        }

        void OnPlayerNameChanged()
        {
            string pName = player.username.CropString(maxPlayerNameLength);
            playerNameText.text = pName;
            infoPlayerNameText.text = pName;
        }

        void OnPlayerBetChanged()
        {
            playerBetText.valueBet = player.bet;
        }

        void OnCardsCountChanged(int count)
        {
            handVisualizer.count = count;
        }

        /// <summary>
        /// Stopping the pending hide gives a new action the full effectsHideDelay. A join action
        /// skips the effects and only animates a bet.
        /// </summary>
        void OnPlayerAction(PlayerAction action)
        {
            if (hideActionCoroutine != null)
                StopCoroutine(hideActionCoroutine);

            if (action != PlayerAction.join)
            {
                // At most one circle and one message are on, matching the action. Any other action
                // turns all three off and keeps the current labelID, yet the hide is still
                // scheduled.
                callCircle.enabled = action == PlayerAction.call;
                raiseCircle.enabled = action == PlayerAction.raise;
                foldCircle.enabled = action == PlayerAction.fold;

                callMessage.enabled = action == PlayerAction.call;
                raiseMessage.enabled = action == PlayerAction.raise;
                foldMessage.enabled = action == PlayerAction.fold;

                switch (action)
                {
                    case PlayerAction.call:
                        messageText.labelID = 82;
                        break;
                    case PlayerAction.raise:
                        messageText.labelID = 81;
                        break;
                    case PlayerAction.fold:
                        messageText.labelID = 83;
                        break;
                }

                hideActionCoroutine = StartCoroutine(HideAction());
            }
            else
            {
                chipAnimator.OnBet();
            }
        }

        void OnPlayerInGameChanged()
        {
            // Out-of-hand players are dimmed by alpha only. The RGB of avatar and name is kept, so
            // OnFriends' name color survives.
            float alpha = player.inGame ? onAlpha : offAlpha;

            Color col = defaultAvatar.color;
            col.a = alpha;
            defaultAvatar.color = col;

            col = avatarImage.color;
            col.a = alpha;
            avatarImage.color = col;

            col = playerNameText.color;
            col.a = alpha;
            playerNameText.color = col;

            // The bet display exists only while the player is in the hand.
            betObject.SetActive(player.inGame);

            RefreshCurrent();
        }

        void OnPlayerCurrentChanged()
        {
            RefreshCurrent();
        }

        /// <summary>
        /// The server-sent time replaces the full limit as the timer's starting value.
        /// </summary>
        void OnCustomTime(int time)
        {
            RefreshCurrent(true, time);
        }

        /// <summary>
        /// The running timer is always stopped first. A turn timer starts when this is the current,
        /// active, in-game player. A join timer starts when the player has no initJoin, the state
        /// is join, and they are not in the game. Either branch notifies UIManager for the local
        /// player. If neither starts, the bar is zeroed.
        /// </summary>
        void RefreshCurrent(bool customTime = false, int time = 0)
        {
            if (turnVisualizeCoroutine != null)
            {
                StopCoroutine(turnVisualizeCoroutine);
                turnVisualizeCoroutine = null;
            }

            bool turnActive = player.currentPlayer && activeTurn && player.inGame;
            SwitchActiveEffects(turnActive);

            if (turnActive)
            {
                if (player.isLocalPlayer)
                    UIManager.instance.OnTurn();

                turnVisualizeCoroutine = StartCoroutine(TurnVisualize(WaitKind.turn, customTime, time));
            }
            else if (!player.initJoin && state == GameState.join && !player.inGame)
            {
                if (player.isLocalPlayer)
                    UIManager.instance.OnTurn();

                turnVisualizeCoroutine = StartCoroutine(TurnVisualize(WaitKind.join, customTime, time));
            }

            if (turnVisualizeCoroutine == null)
                if (turnBar.value > 0)
                    turnBar.value = 0;
        }

        void OnPlayerDealerChanged()
        {
            dealerCircle.enabled = player.dealer;
        }

        void OnPlayerBribesChanged()
        {
            bribeSlider.value = player.bribes;
        }

        /// <summary>
        /// The root graphic is shown here because SetDefaults hides it until a seat is known. The
        /// index passes through TransformIndex to pick a dummy, and its positions are applied while
        /// each transform keeps its own z.
        /// </summary>
        public void OnPlayerPosChanged(int index)
        {
            if (!rootGraphic.activeInHierarchy)
                rootGraphic.SetActive(true);

            int posIndex = AziPlayerPlacement.TransformIndex(index);
            PlayerDummy dummy = AziPlayerPlacement.dummies[posIndex];

            player.transform.position = dummy.playerPos;
            bet.localPosition = new Vector3(dummy.betPos.x, dummy.betPos.y, bet.localPosition.z);
            hand.localPosition = new Vector3(dummy.handPos.x, dummy.handPos.y, hand.localPosition.z);
            hand.localEulerAngles = new Vector3(0, 0, dummy.handRot);
            bribeOne.localPosition = new Vector3(dummy.bribeOnePos.x, dummy.bribeOnePos.y, bribeOne.localPosition.z);
            bribeTwo.localPosition = new Vector3(dummy.bribeTwoPos.x, dummy.bribeTwoPos.y, bribeTwo.localPosition.z);

            // The position stays zero for message sides other than left and right.
            Vector2 messagePos = Vector3.zero;

            switch (dummy.messageSide)
            {
                case (HorizontalSide.left):
                    messagePos = leftMessagePos;
                    break;
                case (HorizontalSide.right):
                    messagePos = rightMessagePos;
                    break;
            }

            messageTransform.localPosition = new Vector3(messagePos.x, messagePos.y, messageTransform.localPosition.z);

            // Friend buttons and name color are refreshed for the new seat.
            OnFriends();
        }

        void OnStartLocalPlayer()
        {
            // Enlarges the local seat and shows its marker circle.
            transform.localScale *= localScale;
            localPlayerCircle.enabled = true;
        }

        void OnActiveTurn(bool activeTurn)
        {
            this.activeTurn = activeTurn;
            RefreshCurrent();
        }

        /// <summary>
        /// A link that yields no sprite keeps the current avatar.
        /// </summary>
        void OnAvatarRefresh(string link)
        {
            Sprite sprite = AssetManager.GetSpriteLink(link);

            if (sprite != null)
            {
                avatarImage.sprite = sprite;
                spriteSize.Refresh();
            }
        }

        /// <summary>
        /// Ranks 1–10, 11–20 and 21–30 pick the three crown sprites. For example, top 15 shows
        /// top20. Above 30 the crown shows with its previous sprite, and 0 or less hides it.
        /// </summary>
        void OnIsTop()
        {
            if (player.top > 0)
            {
                if (player.top <= 10)
                    crown.sprite = top10;
                else if (player.top <= 20)
                    crown.sprite = top20;
                else if (player.top <= 30)
                    crown.sprite = top30;

                crown.gameObject.SetActive(true);
            }
            else
                crown.gameObject.SetActive(false);
        }

        void OnTableMessage(int id, string message)
        {
            // Table chat is shown only on the sender's seat.
            if (player.id == id)
                AddMessage(new PlayerNotify(message, PlayerNotifyType.chat));
        }

        /// <summary>
        /// If no bubble is showing, the message appears at once; otherwise it waits in the queue.
        /// </summary>
        void AddMessage(PlayerNotify msg)
        {
            notifyQueue.Enqueue(msg);

            if (!messageBubbleObject.activeInHierarchy)
                NextMessage();
        }

        /// <summary>
        /// Each shown message schedules HideBubble, which calls back here after 2 seconds. The
        /// queue drains at one message per 2 seconds and hides the bubble when empty.
        /// </summary>
        void NextMessage()
        {
            if (notifyQueue.Count > 0)
            {
                var msg = notifyQueue.Dequeue();
                messageBubbleText.text = msg.text;
                messageBubbleText.color = msg.type == PlayerNotifyType.chat ? chatMsgColor : inviteMsgColor;
                messageBubbleObject.SetActive(true);

                if (tableMessageHideCoroutine != null)
                    StopCoroutine(tableMessageHideCoroutine);

                tableMessageHideCoroutine = StartCoroutine(HideBubble());
            }
            else
                messageBubbleObject.SetActive(false);
        }

        IEnumerator HideBubble()
        {
            yield return new WaitForSeconds(2);
            NextMessage();
        }

        /// <summary>
        /// The bar starts full. The loop ends when time runs out, the player stops being current
        /// (turn), or the state leaves join (join). The bar shows remaining/maxTime; for example,
        /// 9.7 left of 19.4 shows 0.5.
        /// </summary>
        IEnumerator TurnVisualize(WaitKind kind, bool customTime = false, float time = 0)
        {
            turnBar.value = 1f;

            float maxTime = 0;

            switch (kind)
            {
                case (WaitKind.turn):
                    maxTime = maxVisualTimeRatio * GameParameters.maxTurnTime;
                    break;
                case (WaitKind.join):
                    maxTime = maxVisualTimeRatio * GameParameters.maxJoinTime;
                    break;
                default:
                    maxTime = maxVisualTimeRatio * GameParameters.maxTurnTime;
                    break;
            }

            // Without a custom time, the timer starts from the full scaled limit.
            if (!customTime)
                time = maxTime;

            while (time > 0 && ((kind == WaitKind.turn && player.currentPlayer) || (kind == WaitKind.join && state == GameState.join)))
            {
                time -= Time.deltaTime;
                yield return null;
                turnBar.value = time / maxTime;
            }

            turnBar.value = 0;
        }


        /// <summary>
        /// The invite bubble appears on the sender's seat when they invited the local profile. It
        /// never shows on the local player's own seat.
        /// </summary>
        void OnAddFriend(int fromId, int toId)
        {
            if (!player.isLocalPlayer)
            {
                if (fromId == player.id && toId == CoreManager.profile.id)
                {
                    AddMessage(new PlayerNotify(LanguageManager.GetString(246), PlayerNotifyType.invite));
                }
            }
        }

        void OnFriends()
        {
            bool isFriend = FriendsManager.IsFriend(player.id);

            // The alpha stays, so a player out of the hand keeps the dimmed name.
            Color nameColor = isFriend ? nameFriendColor : nameStdColor;
            nameColor.a = playerNameText.color.a;
            playerNameText.color = nameColor;
            // Message is offered only to friends, and add-friend only to non-friends without a
            // pending invite. Neither shows on the local seat.
            sendMsgButton.SetActive(!player.isLocalPlayer && isFriend);
            addToFriendButton.SetActive(!player.isLocalPlayer && !isFriend && !FriendsManager.IsInvite(player.id));

            // The layout is rebuilt because buttons were just shown or hidden.
            buttonsGroup.Refresh();
        }

        /// <summary>
        /// SetDefaults runs before subscribing, so the visuals start clean. A player must be found
        /// here, since every subscription dereferences it.
        /// </summary>
        void OnEnable()
        {
            if (player == null)
                player = GetComponentInParent<AziPlayer>();

            SetDefaults();

            player.onUsernameChanged += OnPlayerNameChanged;
            player.onBetChanged += OnPlayerBetChanged;
            player.onCardsCountChanged += OnCardsCountChanged;
            player.onPlayerAction += OnPlayerAction;
            player.onBribesChanged += OnPlayerBribesChanged;
            player.onVisualPosChanged += OnPlayerPosChanged;
            player.onPlayerDealerChanged += OnPlayerDealerChanged;
            player.onPlayerInGameChanged += OnPlayerInGameChanged;
            player.onPlayerCurrentPlayerChanged += OnPlayerCurrentChanged;
            player.onStartLocalPlayer += OnStartLocalPlayer;
            player.onPlayerIconChanged += OnAvatarRefresh;
            player.onInitJoinChanged += OnPlayerInitJoinChanged;
            player.onIsTopChanged += OnIsTop;
            player.onReconnectingChanged += OnPlayerReconnectingChanged;
            player.onCustomTime += OnCustomTime;
            player.onLevelChanged += OnLevelChanged;
            player.onGamesChanged += OnGamesChanged;
            player.onWinGamesChanged += OnWinGamesChanged;
            FriendsManager.onFriendsChanged += OnFriends;

            PlayerVisualizer.onClick += OnOtherClick;
            PlayEventManager.onActiveTurn += OnActiveTurn;
            PlayEventManager.onStateRefresh += OnStageChanged;
            PlayEventManager.onPlayWin += OnPlayWin;
            PlayEventManager.onAllTableInfoRefresh += OnAllTableInfoRefresh;
            PlayEventManager.onAddFriend += OnAddFriend;
            UIManager.onTableClick += OnTableClick;
            ChatManager.onTableMessage += OnTableMessage;

            // Fills the info texts once, since their events only fire on later changes.
            OnLevelChanged();
            OnGamesChanged();
            OnWinGamesChanged();
            OnFriends();
        }

        void OnDisable()
        {
            PlayEventManager.onActiveTurn -= OnActiveTurn;
            PlayEventManager.onStateRefresh -= OnStageChanged;
            PlayEventManager.onPlayWin -= OnPlayWin;
            PlayEventManager.onAllTableInfoRefresh -= OnAllTableInfoRefresh;
            PlayEventManager.onAddFriend -= OnAddFriend;
            UIManager.onTableClick -= OnTableClick;

            player.onUsernameChanged -= OnPlayerNameChanged;
            player.onBetChanged -= OnPlayerBetChanged;
            player.onCardsCountChanged -= OnCardsCountChanged;
            player.onPlayerAction -= OnPlayerAction;
            player.onBribesChanged -= OnPlayerBribesChanged;
            player.onVisualPosChanged -= OnPlayerPosChanged;
            player.onPlayerDealerChanged -= OnPlayerDealerChanged;
            player.onPlayerInGameChanged -= OnPlayerInGameChanged;
            player.onPlayerCurrentPlayerChanged -= OnPlayerCurrentChanged;
            player.onStartLocalPlayer -= OnStartLocalPlayer;
            player.onPlayerIconChanged -= OnAvatarRefresh;
            player.onInitJoinChanged -= OnPlayerInitJoinChanged;
            player.onIsTopChanged -= OnIsTop;
            player.onReconnectingChanged -= OnPlayerReconnectingChanged;
            player.onCustomTime -= OnCustomTime;
            player.onLevelChanged -= OnLevelChanged;
            player.onGamesChanged -= OnGamesChanged;
            player.onWinGamesChanged -= OnWinGamesChanged;
            FriendsManager.onFriendsChanged -= OnFriends;

            PlayerVisualizer.onClick -= OnOtherClick;
            ChatManager.onTableMessage -= OnTableMessage;
        }

        /// <summary>
        /// The root graphic stays hidden until OnPlayerPosChanged gives a seat.
        /// OnPlayerInGameChanged applies the alpha and bet visibility and also runs RefreshCurrent.
        /// </summary>
        void SetDefaults()
        {
            if (rootGraphic.activeInHierarchy)
                rootGraphic.SetActive(false);

            reconnectLabel.SetActive(false);

            playerBetText.valueBet = 0;
            bribeSlider.value = 0;
            handVisualizer.count = 0;

            callCircle.enabled = false;
            raiseCircle.enabled = false;
            foldCircle.enabled = false;

            callMessage.enabled = false;
            raiseMessage.enabled = false;
            foldMessage.enabled = false;
            messageText.labelID = 44;

            OnIsTop();
            SwitchActiveEffects(false);
            OnPlayerInGameChanged();

            shortMenu.SetActive(false);
            infoMenu.SetActive(false);
            _shortMenuOpened = _infoMenuOpened = false;
            messageBubbleObject.SetActive(false);
        }

        /// <summary>
        /// After effectsHideDelay the action effects are cleared. The active turn effects are also
        /// switched off even if the turn is still running.
        /// </summary>
        IEnumerator HideAction()
        {
            yield return new WaitForSeconds(effectsHideDelay);

            callCircle.enabled = false;
            raiseCircle.enabled = false;
            foldCircle.enabled = false;

            callMessage.enabled = false;
            raiseMessage.enabled = false;
            foldMessage.enabled = false;
            messageText.labelID = 44;

            SwitchActiveEffects(false);
        }

        /// <summary>
        /// Turns every active-turn effect renderer on or off together.
        /// </summary>
        void SwitchActiveEffects(bool value)
        {
            for (int i = 0; i < activeEffects.Length; i++)
            {
                activeEffects[i].enabled = value;
            }
        }
    }
}
