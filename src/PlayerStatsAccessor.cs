/// <summary>
/// Holds per-player score values: Score, TotalScore and BestCombo are readable by anyone but
/// settable only by subclasses, and PlayerStatsAccessor is a concrete subclass that adds no
/// members.
/// </summary>
public abstract class PlayerStats
{
	private int m_totalScore;
	private int m_curScore;
	private int m_bestCombo;
	private int m_remainingContinues;
	private int m_remainingLives;

	protected PlayerStats () { }

	public int Score
	{
		get { return m_curScore; }
		protected set { m_curScore = value; }
	}

	public int TotalScore
	{
		get { return m_totalScore; }
		protected set { m_totalScore = value; }
	}

	public int BestCombo
	{
		get { return m_bestCombo; }
		protected set { m_bestCombo = value; }
	}
}

public class PlayerStatsAccessor : PlayerStats
{
	public PlayerStatsAccessor()
	{
	}
}
