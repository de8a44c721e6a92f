/*
 * Mail folders: inbox or outbox.
 */
namespace CALVENEX
{
	public enum MailType
	{
		inbox,
		outbox
	}
}
