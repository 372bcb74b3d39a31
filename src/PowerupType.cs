/// <summary>
/// Kind of a power-up pickup; no value is read in code.
/// </summary>
public enum PowerupType {
}
