/*
 * Exposes an event bus and dirty marking, optionally forcing a save or prompt sending.
 */
using com.torvinex.eventbus;

public interface IPlayerProfile
{
	EventBus EventBus { get; }

	void MarkDirty();
	void MarkDirty(bool forceSave, bool needsSendingSoon);
}
