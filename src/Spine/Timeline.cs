/*
 * Declares one interface for applying a timeline to a skeleton between two times.
 */
using System.Collections.Generic;

namespace Spine {
	public interface Timeline {
		void Apply (Skeleton skeleton, float lastTime, float time, List<Event> events, float alpha);
	}
}
