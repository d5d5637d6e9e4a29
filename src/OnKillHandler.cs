/// <summary>
/// Parameterless callback with no result, raised without any data.
/// </summary>
public delegate void OnKillHandler();
