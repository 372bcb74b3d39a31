/*
 * Same lazy shared-instance pattern; both setters discard their argument and only log an
 * unsupported-platform message.
 */
using UnityEngine;

	public class ChartboostConfig {
		static ChartboostConfig mInstance;

		public ChartboostConfig ()
		{}

		public static ChartboostConfig Instance {
			get {
				// First access builds the instance; later ones return it.
				if (mInstance == null) {
					mInstance = new ChartboostConfig();
				}

				return mInstance;
			}
		}

		public void setAppId(string appId)
		{
			Debug.Log("Unsupported platform");
		}

		public void setAppSignature(string appSignature)
		{
			Debug.Log("Unsupported platform");
		}
	}
