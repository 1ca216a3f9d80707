/*
 * Shows user messages at four levels, each taking a title and subtitle.
 */
namespace DalveLix.Services
{
	public interface INotification
	{
		void Info(string title, string subtitle);

		void Success(string title, string subtitle);

		void Warning(string title, string subtitle);

		void Error(string title, string subtitle);
	}
}
