/// <summary>
/// Easing curve of the smooth camera scroll, smooth object move and escort steps: In is a
/// quarter-cosine ease-in, Out a quarter-sine ease-out, and InOutSmooth a smoothstep.
/// </summary>
public enum EaseType
{
	In,
	Out,
	InOutSmooth
}
