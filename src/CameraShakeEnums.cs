/// <summary>
/// How CameraShake picks each frame's offset on one axis. CHAOTIC is a random value within the
/// strength; SINE starts moving in the positive direction and COSINE in the negative one, one full
/// wave per shake.
/// </summary>
public enum CameraShakeMode
{
	CHAOTIC,
	SINE,
	COSINE
}

/// <summary>
/// How CameraShake.Ease scales the shake over its duration. CONSTANT keeps full strength; IN modes
/// grow from nothing to full strength, OUT modes shrink from full strength to nothing; IN_OUT grows
/// over the first half and shrinks over the second.
/// </summary>
public enum CameraEaseMode
{
	CONSTANT,
	IN,
	IN_QUAD,
	IN_CUBIC,
	OUT,
	OUT_QUAD,
	OUT_CUBIC,
	IN_OUT
}
