/*
 * Represents a playing card as a suit and value pair with value equality. It converts cards to and
 * from the integer codes 1 to 36 that CardsFromIntArray and IntArrayFromCards read and write.
 * CardToInt and IntToCard form a two-way table, and the list and array helpers apply them element
 * by element, keeping order.
 */
using System;
using System.Collections.Generic;

namespace CALVENEX
{
    /// <summary>
    /// Marked Serializable so Unity can show and save it as a field value.
    /// </summary>
    [Serializable]
    public struct Card
    {
        public CardSuit suit;
        public CardValue value;

        public Card(CardSuit suit, CardValue value)
        {
            this.suit = suit;
            this.value = value;
        }

        /// <summary>
        /// Both operators defer to Equals(object), so == compares suit and value rather than
        /// identity. The right-hand card is boxed on each comparison.
        /// </summary>
        public static bool operator ==(Card c1, Card c2)
        {
            return c1.Equals(c2);
        }
        
        public static bool operator !=(Card c1, Card c2)
        {
            return !c1.Equals(c2);
        }

        public override string ToString()
        {
            return suit + " " + value;
        }

        /// <summary>
        /// Maps 1 to 4 onto hearts, diamonds, clubs and spades. Any other number, including 0,
        /// falls back to hearts.
        /// </summary>
        public static CardSuit GetCardSuit(int suit)
        {
            return suit switch
            {
                1 => CardSuit.hearts,
                2 => CardSuit.diamonds,
                3 => CardSuit.clubs,
                4 => CardSuit.spades,
                _ => CardSuit.hearts
            };
        }

        /// <summary>
        /// One static list shared by every caller, so every use refers to the same object.
        /// </summary>
        public static List<Card> emptyCards = new List<Card>();
        
        /// <summary>
        /// Codes are laid out in suit blocks of nine: clubs 1 to 9, diamonds 10 to 18, hearts 19 to
        /// 27 and spades 28 to 36, with six to ace ascending inside each block. Example: queen of
        /// diamonds is six steps after base 10, giving 16. A value outside six to ace maps to its
        /// suit's six, and an unknown suit returns 1.
        /// </summary>
        public static int CardToInt(Card c)
        {
            if (c.suit == CardSuit.hearts)
            {
                return c.value switch
                {
                    CardValue.six => 19,
                    CardValue.seven => 20,
                    CardValue.eight => 21,
                    CardValue.nine => 22,
                    CardValue.ten => 23,
                    CardValue.jack => 24,
                    CardValue.queen => 25,
                    CardValue.king => 26,
                    CardValue.ace => 27,
                    _ => 19
                };
            }
            if (c.suit == CardSuit.diamonds)
            {
                return c.value switch
                {
                    CardValue.six => 10,
                    CardValue.seven => 11,
                    CardValue.eight => 12,
                    CardValue.nine => 13,
                    CardValue.ten => 14,
                    CardValue.jack => 15,
                    CardValue.queen => 16,
                    CardValue.king => 17,
                    CardValue.ace => 18,
                    _ => 10
                };
            }
            if (c.suit == CardSuit.clubs)
            {
                return c.value switch
                {
                    CardValue.six => 1,
                    CardValue.seven => 2,
                    CardValue.eight => 3,
                    CardValue.nine => 4,
                    CardValue.ten => 5,
                    CardValue.jack => 6,
                    CardValue.queen => 7,
                    CardValue.king => 8,
                    CardValue.ace => 9,
                    _ => 1
                };
            }
            if (c.suit == CardSuit.spades)
            {
                return c.value switch
                {
                    CardValue.six => 28,
                    CardValue.seven => 29,
                    CardValue.eight => 30,
                    CardValue.nine => 31,
                    CardValue.ten => 32,
                    CardValue.jack => 33,
                    CardValue.queen => 34,
                    CardValue.king => 35,
                    CardValue.ace => 36,
                    _ => 28
                };
            }
            return 1;
        }

        /// <summary>
        /// Inverse of CardToInt for codes 1 to 36. Any other code, such as 0 or 37, gives the six
        /// of spades, whose own code is 28, so an out-of-range code does not survive a round trip.
        /// </summary>
        public static Card IntToCard(int code)
        {
            switch (code)
            {
                case 1: return new Card(CardSuit.clubs, CardValue.six);
                case 2: return new Card(CardSuit.clubs, CardValue.seven);
                case 3: return new Card(CardSuit.clubs, CardValue.eight);
                case 4: return new Card(CardSuit.clubs, CardValue.nine);
                case 5: return new Card(CardSuit.clubs, CardValue.ten);
                case 6: return new Card(CardSuit.clubs, CardValue.jack);
                case 7: return new Card(CardSuit.clubs, CardValue.queen);
                case 8: return new Card(CardSuit.clubs, CardValue.king);
                case 9: return new Card(CardSuit.clubs, CardValue.ace);

                case 10: return new Card(CardSuit.diamonds, CardValue.six);
                case 11: return new Card(CardSuit.diamonds, CardValue.seven);
                case 12: return new Card(CardSuit.diamonds, CardValue.eight);
                case 13: return new Card(CardSuit.diamonds, CardValue.nine);
                case 14: return new Card(CardSuit.diamonds, CardValue.ten);
                case 15: return new Card(CardSuit.diamonds, CardValue.jack);
                case 16: return new Card(CardSuit.diamonds, CardValue.queen);
                case 17: return new Card(CardSuit.diamonds, CardValue.king);
                case 18: return new Card(CardSuit.diamonds, CardValue.ace);

                case 19: return new Card(CardSuit.hearts, CardValue.six);
                case 20: return new Card(CardSuit.hearts, CardValue.seven);
                case 21: return new Card(CardSuit.hearts, CardValue.eight);
                case 22: return new Card(CardSuit.hearts, CardValue.nine);
                case 23: return new Card(CardSuit.hearts, CardValue.ten);
                case 24: return new Card(CardSuit.hearts, CardValue.jack);
                case 25: return new Card(CardSuit.hearts, CardValue.queen);
                case 26: return new Card(CardSuit.hearts, CardValue.king);
                case 27: return new Card(CardSuit.hearts, CardValue.ace);

                case 28: return new Card(CardSuit.spades, CardValue.six);
                case 29: return new Card(CardSuit.spades, CardValue.seven);
                case 30: return new Card(CardSuit.spades, CardValue.eight);
                case 31: return new Card(CardSuit.spades, CardValue.nine);
                case 32: return new Card(CardSuit.spades, CardValue.ten);
                case 33: return new Card(CardSuit.spades, CardValue.jack);
                case 34: return new Card(CardSuit.spades, CardValue.queen);
                case 35: return new Card(CardSuit.spades, CardValue.king);
                case 36: return new Card(CardSuit.spades, CardValue.ace);
                default: return new Card(CardSuit.spades, CardValue.six);
            }
        }

        /// <summary>
        /// A null array gives an empty list rather than null. The list's capacity is set to the
        /// input length, and order is kept.
        /// </summary>
        public static List<Card> CardsFromIntArray(int[] a)
        {
            List<Card> cards = new List<Card>(a?.Length ?? 0);

            if (a != null)
            {
                for (int i = 0; i < a.Length; i++)
                {
                    cards.Add(IntToCard(a[i]));
                }
            }
            
            return cards;
        }

        /// <summary>
        /// Inverse of CardsFromIntArray, keeping list order. An empty list gives an empty array.
        /// </summary>
        public static int[] IntArrayFromCards(List<Card> cards)
        {
            int[] a = new int[cards.Count];

            for (int i = 0; i < cards.Count; i++)
            {
                a[i] = CardToInt(cards[i]);
            }

            return a;
        }

        /// <summary>
        /// Compares the suit and value of a boxed Card. Null or any other type, including an int
        /// code, is never equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            //1
            //Check for null
            if (obj == null)
                return false;
 
            //2
            //Check for same type
            if (GetType() != obj.GetType())
                return false;
 
            //3
            //Cast to compare
            Card c = (Card)obj;

            return c.value == value && c.suit == suit;
        }
 
        /// <summary>
        /// Equal cards always produce the same sum of the two hashes. Different cards can still
        /// collide, and hashed collections resolve that through Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return suit.GetHashCode() + value.GetHashCode();
        }
    }
}
