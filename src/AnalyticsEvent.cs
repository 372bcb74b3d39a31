/*
 * Two value-type records hold one analytics event and its per-section level entries. Each record
 * writes itself as a JSON object by appending to a StringBuilder that the caller supplies.
 * AnalyticsEvent.ToJson writes its scalar fields through JsonHelp.Append in a fixed key order.
 * When level entries exist, it then nests each entry's own ToJson output inside a levelEvents
 * array.
 */
using System.Collections.Generic;
using System.Text;

public struct AnalyticsEvent
{
	public string Type;
	public string MATId;
	public string GameSession;
	/// <summary>
	/// Holds Unix seconds in UTC once Analytics.LogEvent has stamped it.
	/// </summary>
	public long Time;
	/// <summary>
	/// Holds whole minutes since local midnight, truncated by the cast in LogEvent.
	/// </summary>
	public long LocalMinutesSinceDayStart;
	public long Level;
	public bool LevelSuccess;
	public string PowerUp;
	public string Build;
	public string Os;
	public string DeviceModel;
	public string DeviceId;
	public string DeviceName;
	public long DaysSinceInstall;
	public long HoursPlayed;
	public long CoinsIncomeGame;
	public long CoinsIncomeStore;
	public long CoinsExpenses;
	public string Data;
	public long Value;
	public string ABTest;
	/// <summary>
	/// The list is a reference inside a struct, so every copy of the event shares one list. It is
	/// written to the JSON only when it is non-null and non-empty.
	/// </summary>
	public List<AnalyticsLevelEvent> LevelEvents;

	public void ToJson(StringBuilder builder)
	{
		builder.Append("{");

		// Passed by ref through every Append call, then read again before levelEvents to decide
		// whether a separator is needed.
		var wrotePrevious = false;
		JsonHelp.Append(builder, "type", Type, ref wrotePrevious);
		JsonHelp.Append(builder, "matId", MATId, ref wrotePrevious);
		JsonHelp.Append(builder, "gameSession", GameSession, ref wrotePrevious);
		JsonHelp.Append(builder, "localMinutesSinceDayStart", LocalMinutesSinceDayStart, ref wrotePrevious);
		JsonHelp.Append(builder, "time", Time, ref wrotePrevious);
		JsonHelp.Append(builder, "level", Level, ref wrotePrevious);
		JsonHelp.Append(builder, "levelSuccess", LevelSuccess, ref wrotePrevious);
		JsonHelp.Append(builder, "powerUp", PowerUp, ref wrotePrevious);
		JsonHelp.Append(builder, "build", Build, ref wrotePrevious);
		JsonHelp.Append(builder, "os", Os, ref wrotePrevious);
		JsonHelp.Append(builder, "deviceModel", DeviceModel, ref wrotePrevious);
		JsonHelp.Append(builder, "deviceId", DeviceId, ref wrotePrevious);
		JsonHelp.Append(builder, "deviceName", DeviceName, ref wrotePrevious);
		JsonHelp.Append(builder, "daysSinceInstall", DaysSinceInstall, ref wrotePrevious);
		JsonHelp.Append(builder, "hoursPlayed", HoursPlayed, ref wrotePrevious);
		JsonHelp.Append(builder, "coinsIncomeGame", CoinsIncomeGame, ref wrotePrevious);
		JsonHelp.Append(builder, "coinsIncomeStore", CoinsIncomeStore, ref wrotePrevious);
		JsonHelp.Append(builder, "coinsExpenses", CoinsExpenses, ref wrotePrevious);
		JsonHelp.Append(builder, "data", Data, ref wrotePrevious);
		JsonHelp.Append(builder, "value", Value, ref wrotePrevious);
		JsonHelp.Append(builder, "abtest", ABTest, ref wrotePrevious);

		if (LevelEvents != null && LevelEvents.Count > 0)
		{
			if (wrotePrevious)
				builder.Append(", ");
			
			builder.Append("\"levelEvents\":[");
			for (var i = 0; i < LevelEvents.Count; i++)
			{
				LevelEvents[i].ToJson(builder);
				// Separators go only between elements. With three entries, indices 0 and 1 each
				// append one and index 2 does not.
				if (i < LevelEvents.Count - 1)
					builder.Append(", ");
			}
			builder.Append("]");
		}

		builder.Append("}");
	}
}

/// <summary>
/// Records one section outcome, added by Recorder.AddLevelEvent. Value holds success, fail or
/// revive.
/// </summary>
public struct AnalyticsLevelEvent
{
	public string Scene;
	public string Section;
	public string Value;
	public bool SlowMo;
	
	public void ToJson(StringBuilder builder)
	{
		builder.Append("{");
		
		var wrotePrevious = false;
		JsonHelp.Append(builder, "scene", Scene, ref wrotePrevious);
		JsonHelp.Append(builder, "section", Section, ref wrotePrevious);
		JsonHelp.Append(builder, "value", Value, ref wrotePrevious);
		JsonHelp.Append(builder, "slowMo", SlowMo, ref wrotePrevious);

		builder.Append("}");
	}
}
