/// <summary>
/// Two bundle kinds, NON_BUNDLE first with value 0, then AUDIO_BUNDLE.
/// </summary>
public enum BundleType
{
	NON_BUNDLE,
	AUDIO_BUNDLE
}
