/*
 * Holds one player's account data as serializable fields behind properties that call onChanged
 * when a value is stored. Most numeric and flag setters notify only when the value actually
 * differs, while avatar, email and dayMessage notify on any non-null value and drop null without a
 * sound. Setting experience also recomputes leftExperience through MathExtensions.GetLeftExp, and
 * Reset writes fields directly so it raises no notification.
 */
using UnityEngine;
using System;
using NLExtensions;

namespace CALVENEX
{
	[Serializable]
	public class Profile
	{
        #region settings
        /// <summary>
        /// Shared by all instances; every read of number increments it first, so the first read
        /// returns 1, the next 2, and so on.
        /// </summary>
        static int _number = 0;
        static int number
        {
            get
            {
                _number++;
                return _number;
            }
        }

        string _userName = string.Empty;
        string _avatar = string.Empty;
        string _dayMessage = string.Empty;
        string _email = string.Empty;

        int _id;
        long _aziks;
        long _chips;
        int _level;
        long _experience;
        /// <summary>
        /// Derived from experience and changed only through its own setter, which raises no
        /// onChanged; the experience setter's notification covers it.
        /// </summary>
        long _leftExperience;

        long _gamesCount;
        long _winnerCount;

        bool _blockAds = false;
        long _chatUnbanTime = 0;

        /// <summary>
        /// Invoked synchronously inside each setter after the new value is stored, so handlers
        /// already read the new value; a null delegate just skips notification.
        /// </summary>
        public Action onChanged;

        #endregion

        #region constructors

        /// <summary>
        /// Runs before any handler can be attached, so these assignments raise no onChanged; the
        /// int chips is widened to the long property.
        /// </summary>
        public Profile(int id, string userName, int chips)
		{
			this.id = id;
			this.userName = userName;
			this.chips = chips;
		}

		public Profile()
		{
		}

        public string avatar
        {
            get
            {
                return _avatar;
            }
            set {
                // A null assignment is dropped, which keeps avatar non-null; an equal value still
                // notifies because old and new are not compared.
                if (value != null)
                {
                    _avatar = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public string email
        {
            get { return _email; }
            set
            {
                if (value != null)
                {
                    _email = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }
        public bool HasEmail()
        {
            // True only for a non-empty address.
            return email != null && email.Length > 0;
        }

        public string dayMessage
        {
            get
            {
                return _dayMessage;
            }
            set
            {
                if (value != null)
                {
                    _dayMessage = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        /// <summary>
        /// Writes backing fields, so no onChanged fires, and sets id to -1; email, chatUnbanTime
        /// and leftExperience keep their previous values.
        /// </summary>
        public void Reset()
        {
            _id = -1;
            _userName = string.Empty;
            _aziks = 0;
            _chips = 0;
            _experience = 0;
            _level = 0;
            _gamesCount = 0;
            _winnerCount = 0;
            _blockAds = false;
            _avatar = string.Empty;
            _dayMessage = string.Empty;
        }

        public bool blockAds
        {
            get
            {
                return _blockAds;
            }
            set
            {
                // Compared before storing so that assigning the current value raises no
                // notification.
                if (_blockAds != value) {
                    _blockAds = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public long chatUnbanTime
        {
            get
            {
                return _chatUnbanTime;
            }
            set
            {
                if (_chatUnbanTime != value)
                {
                    _chatUnbanTime = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public long leftExperience
        {
            get
            {
                return _leftExperience;
            }
            set
            {
                if (_leftExperience != value)
                {
                    _leftExperience = value;
                }
            }
        }

        public string idLog {
            get
            {
                // For userName "player1" and id 7 this yields "[player1, id:7]".
                return "[" + userName + ", id:" + id + "]";
            }
        }

        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                // The usual change check; Reset's -1 bypasses it because Reset writes _id
                // directly.
                if (_id != value) {
                    _id = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public string userName
        {
            get
            {
                return _userName;
            }
            set
            {
                // A null current name always counts as changed, and assigning null over a
                // non-empty name counts as changed too, since CompareTo ranks any string above
                // null.
                if (_userName == null || _userName.CompareTo(value) != 0)
                {
                    _userName = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public long aziks
        {
            get
            {
                return _aziks;
            }
            set
            {
                if (_aziks != value)
                {
                    _aziks = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public long chips
        {
            get
            {
                return _chips;
            }
            set
            {
                if (_chips != value)
                {
                    _chips = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public int level
        {
            get
            {
                return _level;
            }
            set
            {
                if (_level != value)
                {
                    _level = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public long experience
        {
            get
            {
                return _experience;
            }
            set
            {
                if (_experience != value)
                {
                    _experience = value;
                    // Recomputed before onChanged runs, so handlers see a leftExperience that
                    // matches the new experience.
                    leftExperience = MathExtensions.GetLeftExp(experience);
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public long gamesCount
        {
            get
            {
                return _gamesCount;
            }
            set
            {
                if (_gamesCount != value)
                {
                    _gamesCount = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }

        public long winnerCount
        {
            get
            {
                return _winnerCount;
            }
            set
            {
                if (_winnerCount != value)
                {
                    _winnerCount = value;
                    if (onChanged != null)
                        onChanged();
                }
            }
        }
        #endregion

        public override string ToString()
        {
            // Leaves out email, dayMessage and chatUnbanTime.
            return string.Format("[Profile: id:{0}, name:{1}, aziks:{2}, chips:{3}, level:{4}, exp:{5}, leftExp:{6}, gamesCount:{7}, winnerCount:{8}, blockAds:{9}, avatar:{10}]", id, userName, aziks, chips, level, experience, leftExperience, gamesCount, winnerCount, blockAds, avatar);
        }
	}
}
