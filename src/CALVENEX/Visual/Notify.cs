using System;
using CALVENEX.Visual;

namespace CALVENEX.Visual
{
    [Serializable]
    public class Notify
    {
        /// <summary>
        /// сообщение, которое отображается на экране
        /// </summary>
        public string msg;
        /// <summary>
        /// тип сообщения
        /// </summary>
        public NotifyType type;
        /// <summary>
        /// id пользователя, пригласившего в игру, если данное сообщение само по себе
        /// является приглашением в игру
        /// </summary>
        public int friendId;
        /// <summary>
        /// номер стола, на котором данное приглашение было отправлено
        /// </summary>
        public int tableId;

        /// <summary>
        /// The friendId and tableId fields are left at 0 by both constructors and have to be set
        /// separately for invitations.
        /// </summary>
        public Notify(string msg, NotifyType type)
        {
            this.msg = msg;
            this.type = type;
        }

        /// <summary>
        /// A message without an explicit type is shown as std.
        /// </summary>
        public Notify(string msg)
        {
            this.msg = msg;
            this.type = NotifyType.std;
        }
    }
}
