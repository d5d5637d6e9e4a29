/// <summary>
/// Callback given seconds; XAnimationController's ShakeCamera clip event raises it.
/// </summary>
public delegate void OnShakeCameraHandler(float sec);
