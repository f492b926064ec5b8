/*
 * Keeps one shared event bus that the alliance commands fire their results on.
 */
using com.torvinex.alliances;
using com.torvinex.eventbus;

namespace com.torvinex.pangolin.alliances.events {
	public static class AllianceEventBus {
		public static EventBus EventBus = new EventBus();
	}
}
