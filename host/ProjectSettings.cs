// The project's settings that Unity keeps beside the scripts, not in them.
using UnityEngine;

namespace Host
{
	public static class ProjectSettings
	{
		/// Script Execution Order: the global ticker counts each fixed step before the scene tickers tick it.
		public static void Apply()
		{
			Engine.ExecutionOrder["GlobalTicker"] = -100;
		}
	}
}
