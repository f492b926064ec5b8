/// <summary>
/// Handles displaying local notifications for various uses.
/// </summary>
public interface INotifications
{
	void Register();

	void ClearNotifications();

	void EnqueueNotification(NotificationParameters notification);

	/// <summary>
	/// Called once after the last EnqueueNotification of a batch.
	/// </summary>
	void FinishedAddingNotifications();
}
