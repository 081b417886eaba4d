/// <summary>
/// The value of each achievement is its bit index in the save data: SaveData.MarkAchievementUnlocked
/// writes IDs 0 to 31 to achieves1 and IDs 32 and up to achieves2. Platinum is awarded when IDs 0
/// to 36 are all set, so the 37 achievements it covers come first and Platinum itself lies outside
/// that range. WonVSMatch, the only one earned in versus mode, is last and outside the Platinum
/// mask. GameState.AchievementReported has one entry per value (39). Values are written out
/// because reordering or inserting would move bits in existing saves.
/// </summary>
public enum GameAchievement
{
	// Campaign progress
	First = 0,
	BeatSrRoberto = 1,
	BeatHarddy = 2,
	BeatEspirro = 3,
	BeatJujurandir = 4,
	BeatCyberBruno = 5,
	BeatFinalBoss = 6,
	BeatBigFinalBoss = 7,
	BeatDonaGraca = 8,
	EnteredBonusStage1 = 9,
	EnteredBonusStage2 = 10,

	// Endings (FinalSceneController)
	FinishedIzzyOnEasy = 11,
	FinishedOnNormal = 12,
	FinishedOnHard = 13,
	FinishedOnElite = 14,
	DidntUsedSuper = 15,
	FinishedWithSadiv66 = 16,
	FinishedWithCoOp = 17,
	FinishedWith4Core = 18,
	FinishedWith4Girls = 19,
	FinishedWithBackers = 20,
	FinishedWithCouple = 21,

	// Shop upgrades (ComboShopController), in character ID order 1 to 11
	JurasFullyUpgraded = 22,
	IzzyFullyUpgraded = 23,
	BrunoFullyUpgraded = 24,
	EvansFullyUpgraded = 25,
	Sadiv66FullyUpgraded = 26,
	HannaFullyUpgraded = 27,
	BebbaFullyUpgraded = 28,
	RenataFullyUpgraded = 29,
	DriFullyUpgraded = 30,
	DanielFullyUpgraded = 31,
	MiguelFullyUpgraded = 32,
	AllFullyUpgraded = 33,

	// Statistics and pick-ups
	Lost99Lives = 34,
	Beat100SameEnemy = 35,
	GotFood = 36,

	// Awarded when IDs 0 to 36 are all unlocked (bit 5 of achieves2)
	Platinum = 37,

	// Versus mode; not part of the Platinum mask (bit 6 of achieves2)
	WonVSMatch = 38
}
