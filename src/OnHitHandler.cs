/// <summary>
/// Callback given an integer score, returning nothing to its caller.
/// </summary>
public delegate void OnHitHandler(int score);
