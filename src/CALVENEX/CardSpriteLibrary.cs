/*
 * Holds a sprite for each card and a shared _shirt sprite in a ScriptableObject asset, reached
 * through a lazily resolved static instance. The constructor fills 36 entries with suit and value
 * so each card has a slot in the serialized array. GetCardSprite then searches those entries for a
 * card's sprite.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace CALVENEX
{
    [CreateAssetMenu(fileName = "CardData", menuName = "AziWorldClub/CardData", order = 1)]
    public class CardSpriteLibrary : ScriptableObject
    {
        [SerializeField] 
        private CardInfo[] cards;
        [SerializeField]
        private Sprite _shirt;
        
        /// <summary>
        /// Cache behind the instance property. The constructor writes it, Awake clears it, and the
        /// property fills it.
        /// </summary>
        private static CardSpriteLibrary _instance;

        /// <summary>
        /// Sets defaults for a new object: four blocks of nine entries, with spades at 0 to 8,
        /// diamonds 9 to 17, hearts 18 to 26 and clubs 27 to 35, each running six to ace. This
        /// order differs from Card's integer codes, so an index here is not a card code. Unity's
        /// deserialization writes saved field values over these defaults when an asset loads.
        /// </summary>
        public CardSpriteLibrary()
        {
            _instance = this;
            
            cards = new CardInfo[36];

            for (int i = 0; i < 9; i++)
            {
                cards[i].suit = CardSuit.spades;
            }
            for (int i = 9; i < 18; i++)
            {
                cards[i].suit = CardSuit.diamonds;
            }
            for (int i = 18; i < 27; i++)
            {
                cards[i].suit = CardSuit.hearts;
            }
            for (int i = 27; i < 36; i++)
            {
                cards[i].suit = CardSuit.clubs;
            }

            cards[0].value = CardValue.six;
            cards[9].value = CardValue.six;
            cards[18].value = CardValue.six;
            cards[27].value = CardValue.six;
            
            cards[1].value = CardValue.seven;
            cards[10].value = CardValue.seven;
            cards[19].value = CardValue.seven;
            cards[28].value = CardValue.seven;
            
            cards[2].value = CardValue.eight;
            cards[11].value = CardValue.eight;
            cards[20].value = CardValue.eight;
            cards[29].value = CardValue.eight;
            
            cards[3].value = CardValue.nine;
            cards[12].value = CardValue.nine;
            cards[21].value = CardValue.nine;
            cards[30].value = CardValue.nine;
            
            cards[4].value = CardValue.ten;
            cards[13].value = CardValue.ten;
            cards[22].value = CardValue.ten;
            cards[31].value = CardValue.ten;
            
            cards[5].value = CardValue.jack;
            cards[14].value = CardValue.jack;
            cards[23].value = CardValue.jack;
            cards[32].value = CardValue.jack;
            
            cards[6].value = CardValue.queen;
            cards[15].value = CardValue.queen;
            cards[24].value = CardValue.queen;
            cards[33].value = CardValue.queen;
            
            cards[7].value = CardValue.king;
            cards[16].value = CardValue.king;
            cards[25].value = CardValue.king;
            cards[34].value = CardValue.king;
            
            cards[8].value = CardValue.ace;
            cards[17].value = CardValue.ace;
            cards[26].value = CardValue.ace;
            cards[35].value = CardValue.ace;
        }

        public static Sprite shirt => instance._shirt;

        /// <summary>
        /// Clears the cache the constructor set, so the next access to instance goes back to the
        /// Resources lookup.
        /// </summary>
        private void Awake()
        {
            _instance = null;
        }
        
        /// <summary>
        /// Resolves in this order: the cached object, then the CardData asset from a Resources
        /// folder, then a fresh instance logged as an error. The fresh instance has the
        /// constructor's suits and values but no sprites assigned, so lookups through it return
        /// null sprites.
        /// </summary>
        private static CardSpriteLibrary instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                _instance = (CardSpriteLibrary)Resources.Load("CardData");

                if (_instance != null)
                {
                    return _instance;
                }
                
                _instance = ScriptableObject.CreateInstance<CardSpriteLibrary>();
                Logger.LogError("CardSpriteLibrary: loaded instance from resources is null, created instance");
                return _instance;
            }
        }
        
        /// <summary>
        /// Searches the entries in order for a matching suit and value, and returns the first
        /// match's sprite, or null if no entry matches.
        /// </summary>
        public static Sprite GetCardSprite(Card card)
        {
            foreach (CardInfo info in instance.cards)
            {
                if (card.suit == info.suit && card.value == info.value)
                {
                    return info.sprite;
                }
            }

            return null;
        }
    }
}
